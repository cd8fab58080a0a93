using System.Runtime.InteropServices;
using Kofax.ReleaseLib;

namespace GALRANIA.Common.Kofax
{
    /// <summary>
    /// Interface to implement on your own release script class.
    /// </summary>
    [ComVisibleAttribute(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IKfxReleaseScript
    {
        /// <summary>
        /// Gets or sets the document data object passed to the script.
        /// </summary>
        ReleaseData DocumentData { get; set; }

        /// <summary>
        /// Called when the script object is first opened.
        /// </summary>
        /// <returns>
        /// Kofax.ReleaseLib.KfxReturnValue.SUCCESS - Open the script.
        /// Kofax.ReleaseLib.KfxReturnValue.FATAL_ERROR - Kofax Express will not use the script.
        /// </returns>
        KfxReturnValue OpenScript();

        /// <summary>
        /// Called when the document is ready to be released.
        /// </summary>
        /// <returns>
        /// Kofax.ReleaseLib.KfxReturnValue.SUCCESS - The document has be released
        /// Kofax.ReleaseLib.KfxReturnValue.ERROR - There has been an error releasing the document.
        /// </returns>
        KfxReturnValue ReleaseDoc();

        /// <summary>
        /// Called by Kofax Express when the document processing is complete.
        /// </summary>
        /// <returns>Not used.</returns>
        KfxReturnValue CloseScript();
    }

    /// <summary>
    /// Interface to implement on your own release setup class. Provides method to get setup values passed to the script.
    /// </summary>
    [ComVisibleAttribute(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IKfxReleaseSetupScript
    {
        /// <summary>
        /// Gets or sets the SetupData object passed to the script.
        /// </summary>
        ReleaseSetupData SetupData { get; set; }

        /// <summary>
        /// Called when the object is first opened.
        /// </summary>
        /// <returns>
        /// Kofax.ReleaseLib.KfxReturnValue.SUCCESS - Open the script.
        /// Kofax.ReleaseLib.KfxReturnValue.FATAL_ERROR - Kofax Express will not use the script.
        /// </returns>
        KfxReturnValue OpenScript();

        /// <summary>
        /// Called when Kofax Express will load the initialize displayed to adjust setup settings.
        /// </summary>
        /// <returns>
        /// Kofax.ReleaseLib.KfxReturnValue.SUCCESS - Continue
        /// Kofax.ReleaseLib.KfxReturnValue.ERROR - Stop.
        /// </returns>
        KfxReturnValue RunUI();

        /// <summary>
        /// Called by Kofax Express when the setup is complete.
        /// </summary>
        /// <returns>Not used.</returns>
        KfxReturnValue CloseScript();

        /// <summary>
        /// Called by Kofax Express to send an event while initializing.
        /// </summary>
        /// <param name="intActionId">
        /// An integer value that identifies which event occurred.
        /// Values for events are:
        /// Kofax.ReleaseLib.KfxActionValue.SET_SETUP_VALUE - Set a value to the name passed.
        /// Kofax.ReleaseLib.KfxActionValue.GET_SETUP_VALUE - Get a value to pass to Kofax Express.
        /// </param>
        /// <param name="strData1">The value that will be passed get or set in the script depending on the action being performed.</param>
        /// <param name="strData2">The name of the value that will be saved or retrieved depending on the action being performed.</param>
        /// <returns>Not used</returns>
        KfxReturnValue ActionEvent(ref KfxActionValue intActionId, ref string strData1, ref string strData2);

    }

    /// <summary>
    /// Values are explicit so they match the numbers reported by the capture host.
    /// </summary>
    internal enum KfxApplication
    {
        /// <summary>
        /// Kofax Capture Lite application is running.
        /// </summary>
        Capture = 0,

        /// <summary>
        /// Obsolete: Kofax Capture release 8.0 and earlier version application is running.
        /// </summary>
        OldCapture = 1,

        /// <summary>
        /// Kofax Express is running.
        /// </summary>
        Express = 2,

        /// <summary>
        /// Kofax Total Agility application is running.
        /// </summary>
        TotalAgility = 3
    }
}
