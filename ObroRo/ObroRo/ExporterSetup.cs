using GALRANIA.Common.Kofax;

using Kofax.ReleaseLib;

using System;
using System.Runtime.InteropServices;

namespace ObroRo
{
    /// <summary>
    /// Export Connector setup
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8B6BEBC9-F42A-4534-9C0A-3186CE1F22B4")]
    [ProgId("ObroRo.Setup")]
    [ComVisible(true)]
    public class ExporterSetup : IKfxReleaseSetupScript, IDisposable
    {
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // The child collections are released before their owner, each with
            // FinalReleaseComObject, which drops every runtime callable wrapper reference at once,
            // when they are COM objects.
            // Setting the property to null makes a second Dispose do nothing.
            if (this.SetupData != null)
            {
                if (Marshal.IsComObject(this.SetupData))
                {
                    Marshal.FinalReleaseComObject(this.SetupData.BatchFields);
                    Marshal.FinalReleaseComObject(this.SetupData.CustomProperties);
                    Marshal.FinalReleaseComObject(this.SetupData.IndexFields);
                    Marshal.FinalReleaseComObject(this.SetupData.Links);
                    Marshal.FinalReleaseComObject(this.SetupData);
                }
                this.SetupData = null;
            }
        }

        /// <summary>
        /// SetupData
        /// </summary>
        public ReleaseSetupData SetupData
        {
            get;
            set;
        }

        /// <summary>
        /// OpenScript
        /// </summary>
        public KfxReturnValue OpenScript()
        {
            // No work at open; the settings are loaded fresh from SetupData at each call.
            return KfxReturnValue.KFX_REL_SUCCESS;
        }

        /// <summary>
        /// RunUI
        /// </summary>
        public KfxReturnValue RunUI()
        {
            // The result of Setup is ignored, so canceling the dialog still returns success.
            new ExporterSettings(this.SetupData).Setup();
            return KfxReturnValue.KFX_REL_SUCCESS;
        }

        /// <summary>
        /// CloseScript
        /// </summary>
        public KfxReturnValue CloseScript()
        {
            // Releases the COM references held for SetupData; after this the script must not be
            // used again without new setup data.
            this.Dispose();
            return KfxReturnValue.KFX_REL_SUCCESS;
        }

        /// <summary>
        /// ActionEvent
        /// </summary>
        public KfxReturnValue ActionEvent(ref KfxActionValue actionId, ref string str1, ref string str2)
        {
            // Each event builds new settings from SetupData, so stored properties are read again
            // every time. Only the static open-setup flag carries over between events.
            return new ExporterSettings(this.SetupData).ActionEvent(actionId, str1, str2);
        }
    }
}
