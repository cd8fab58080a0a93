using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Uninstaller.Common;

namespace Uninstaller.Modules
{
    /// <summary>
    /// Removes the server. It stops the service, closes the status process, runs the VRS
    /// uninstaller, and deletes program files, shortcuts and the registration. It clears the data
    /// folders but keeps databases, images, workflows, masters, tasks and the licence.
    /// </summary>
    public class WinMetaServerServer : IModule
    {
        #region ISerializable members

        public Guid TypeId { get { return new Guid("{80EFBAF5-0D50-40A7-9898-9C15A67D3735}"); } }
        public String Label { get { return "Windows,Applications"; } }
        public String Category { get { return "Module"; } }

        #endregion

        #region WinMetaServerServer

        public WinMetaServerServer() {}

        /// <summary>
        /// The id and process names precede the tagged groups without a tag. The groups end at
        /// "XX", and discarded reads keep the reader aligned.
        /// </summary>
        public WinMetaServerServer(int installVersion, TextDeserializer reader)
        {
            m_InstallVersion = installVersion;

            m_ApplicationId = reader.ReadString();
            /* m_ApplicationProcessNames = */ reader.ReadArrayString();

            String tag;
            while ("XX" != (tag = reader.ReadString()))
            {
                switch (tag)
                {                
                case "MS":                    
                    m_ApplicationName = reader.ReadString();
                    m_ApplicationStringId = reader.ReadString();
                    /* m_ApplicationGuid = */ reader.ReadString();
                    m_ApplicationExe = reader.ReadString();
                    /* m_ApplicationVersion = */ reader.ReadString();
                    break;
                case "WF":
                    m_WorkflowNames = reader.ReadArrayString();
                    break;
                case "TK":
                    m_TaskNames = reader.ReadArrayString();
                    break;
                }
            }
        }

          #endregion

        #region IModule members

        public ISerializable Deserialize(TextDeserializer reader)
        {
            switch(reader.ReadInt32()) 
            {
            case 2000: return new WinMetaServerServer(2000, reader);
            }
            throw new Exception("Deserialization: Unexpected version.");
        }

        public void Serialize(TextSerializer writer) { throw new Exception(); }

        /// <summary>
        /// Refuses the uninstall by throwing. Only an exe name in the record marks this module as
        /// the server, so generic records are never checked.
        /// </summary>
        public void IsUninstallAllowed() {
            // If VRS was installed with MetaServer and has a license...
            if (!String.IsNullOrEmpty(m_ApplicationExe))  // We know that it is MetaServer and not something else AND this is a generic module
            {
				// First look for MsData in C:, but if it doesn't exist use the path AppData\..\DorreNia\Programs\MetaServer\Data
				string programDataFolder = @"C:\DorreNia\MsData";
				// The data root may be in either of two places. The fixed folder on C: wins when
				// it exists; otherwise the one under common application data is used.
				if (!Directory.Exists(programDataFolder))
				{
					programDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DorreNia\Programs\MetaServer\Data");
				}
                var licenseFile =  Path.Combine(Path.Combine(programDataFolder, "License"), "MetaServer.CBLicense");
                if (File.Exists(licenseFile))
                {
                    // The first line of the licence file is its activation flag. "1" triggers the
                    // prompt; any other value passes without asking.
                    var lines = File.ReadAllLines(licenseFile);
                    // and the license is activated...
                    if ("1" == lines[0])
                    {
                        // Make sure the user really wants to uninstall
                        if (DialogResult.Yes != MessageBox.Show("If you want to install and use the license on another system,\r\nyou must deactivate your MetaServer license before uninstalling."
                                    + "\r\n\r\nDo you want to uninstall MetaServer anyway?", "WARNING: MetaServer License Detected", 
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                        {
                            // The default button is No, so pressing Enter keeps the licence. This
                            // exception leaves the check before any file is touched.
                            throw new Exception("MetaServer has not been uninstalled.");                            
                        }
                    }
                }                
            }
        }

        public void Uninstall(bool silent, String expressBin, String expressDb, String captureBin, String totalAgilityBin, out String[] warnings) 
        {
            warnings = new String[0];    
            if (m_InstallVersion == 2000) 
            {
                var installFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"DorreNia\Programs\MetaServer");

                // Stop the service
                var appExe = String.IsNullOrEmpty(m_ApplicationExe) ? ApplicationInstallLocation(m_ApplicationId) : Path.Combine(installFolder, m_ApplicationExe);
                
                // Watch out for a case where the install failed before the service could be setup
                var serviceWasInstalled = 0 < Process.GetProcessesByName("MetaService").Length;
                // A running process alone is not enough; the exe must exist too, since a failed
                // install may leave no service to unload. With no exe name, the path comes from
                // the registry location, which is empty on any read failure and so never exists.
                if (!File.Exists(appExe)) serviceWasInstalled = false;

                // Uninstall VRS
                if (!String.IsNullOrEmpty(m_ApplicationExe)) // We know that it is MetaServer and not something else AND this is a generic module
                {
                    // Stop the service first...
                    if (serviceWasInstalled)
                    {
                        // A nonzero exit from the unload throws here, so nothing is deleted while
                        // the service may still hold its files.
                        StopMetaServer(appExe);
                    }

                    // ...or close MS_Status first, even if the service wasn't installed.
                    // This will prevent corruption of the model files outside of the private VRS areas
                    // that are still currently in use.
                    foreach (var p in Process.GetProcessesByName("MS_Status"))
                    {
                        // WaitForExit has no timeout, so the uninstall waits as long as the status
                        // process takes to close.
                        p.CloseMainWindow();
                        p.WaitForExit();
                    }

                    // Uninstall VRS
                    UninstallVrs(installFolder, "MetaServer");
                
                    // Remove the application files
                    Utilities.DeleteDirectory(installFolder);                
                
                    // Remove start menu shortcuts
                    Utilities.DeleteShortcuts(String.Format(@"{0}/{1}", "MetaServer", "Start or restart"));
                    Utilities.DeleteShortcuts(String.Format(@"{0}/{1}", "MetaServer", "Stop"));
                    Utilities.DeleteShortcuts(String.Format(@"{0}/{1}", "MetaServer", "Info"));
                    Utilities.DeleteShortcuts(String.Format(@"{0}/{1}", "MetaServer", "Manage"));
                    // Desktop folders are removed for both the current user and all users, since
                    // either may hold the shortcuts.
                    Utilities.DeleteDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "MetaServer"));
                    Utilities.DeleteDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "MetaServer"));
                    // Shortcut to MS_Status is in Windows start folder, which is handled in core uninstaller (since it is not DorreNia specific)

                    // Clean up the registry
                    Utilities.UnregisterProduct(m_ApplicationId);

                    // For the MetaServer UI Installer, the MetaServer data folder will be removed by WiX and MSI.
                    // However, that will not work for MetaServer database migration.

                    // Remove data folders and clean up empty folders
                    var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DorreNia\Programs\MetaServer\Data");
                    // Both data roots are cleaned, whichever of them exist.
                    var dataFolder2 = @"C:\DorreNia\MsData";
                    foreach (var folder in new [] {dataFolder, dataFolder2})
                    {
                        if (!Directory.Exists(folder)) continue;

                        // Clean out the Data directory contents.
                        foreach (var subfolder in Directory.GetDirectories(folder, "*.*", SearchOption.TopDirectoryOnly))
                        {
                            var name = Path.GetFileName(subfolder);
                            // Names are compared case-insensitively. This loop skips these five
                            // user-data subfolders and touches only subfolders, never files at the
                            // top level.
                            if (0 == String.Compare(name, "DB", StringComparison.CurrentCultureIgnoreCase)) continue; // Don't delete Database
							if (0 == String.Compare(name, "Images", StringComparison.CurrentCultureIgnoreCase)) continue; // Don't delete Images
                            if (0 == String.Compare(name, "Workflows", StringComparison.CurrentCultureIgnoreCase)) continue; // Don't delete Workflows
							if (0 == String.Compare(name, "Masters", StringComparison.CurrentCultureIgnoreCase)) continue; // Don't delete Masters
                            if (0 == String.Compare(name, "Tasks", StringComparison.CurrentCultureIgnoreCase)) continue; // Don't delete Tasks

                            Utilities.DeleteDirectory(subfolder);
                        }                        
                    }

                    // Delete the second data folder, unless the loop above kept something in it
                    try { Directory.Delete(dataFolder2); } catch (Exception) { }            

                    // Clean out the programs folder, when there is one
                    var programsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DorreNia\Programs\MetaServer");
                    foreach (var subfolder in Directory.Exists(programsFolder) ? Directory.GetDirectories(programsFolder, "*.*", SearchOption.TopDirectoryOnly) : new String[0])
                    {
                        var name = Path.GetFileName(subfolder);
                        // Data is handled above, and License keeps the activation. Every other
                        // subfolder of the programs data folder is deleted.
                        if (0 == String.Compare(name, "Data", StringComparison.CurrentCultureIgnoreCase)) continue; // Don't delete because Data is handled above
                        if (0 == String.Compare(name, "License", StringComparison.CurrentCultureIgnoreCase)) continue; // Don't delete the License

                        Utilities.DeleteDirectory(subfolder);
                    }
                }
            } 
            else 
            {
                throw new Exception("Uninstall '" + Label + "': Unexpected version.");            
            }
        }


        /// <summary>
        /// Reads InstallLocation from the product key named by id. Any failure yields an empty
        /// string instead of an exception.
        /// </summary>
        internal static String ApplicationInstallLocation(String id)
        {
            try
            {
                return Utilities.RegistryValue(@"SOFTWARE\DorreNia\" + id, "InstallLocation");
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }


        /// <summary>
        /// Runs the server exe hidden with /unload and waits for it. A missing exe is not an error;
        /// a nonzero exit code is.
        /// </summary>
        private static void StopMetaServer(String metaServerExe)
        {
            if (!File.Exists(metaServerExe)) return;

            var p = new Process { StartInfo = { FileName = metaServerExe, Arguments = "/unload", WindowStyle = ProcessWindowStyle.Hidden } };
            p.Start();
            p.WaitForExit();
            if (0 != p.ExitCode)
            {
                throw new Exception(String.Format("Unable to stop the MetaServer service. Error #{0}.", p.ExitCode));
            }
        }

        /// <summary>
        /// Also used by the admin module. Runs the VRS uninstaller silently from the application's
        /// own folder, so callers must run it before deleting that folder.
        /// </summary>
        internal static void UninstallVrs(String applicationBinFolder, String moduleName)
        {
            var siUninstaller = Path.Combine(applicationBinFolder, "VRSSDKRTUninstaller.exe");
            
            // In case something went wrong during the install, we may not find the files
            if (!File.Exists(siUninstaller))
                return;
            // For folder C:\P\Admin and module Admin this gives -s DIR="C:\P\Admin" APP="Admin".
            // The quotes keep paths with spaces as one argument.
            var siUninstallerArguments = "-s DIR=\"" + applicationBinFolder + "\" APP=\"" + moduleName + "\"";

            var p = new Process { StartInfo = { FileName = siUninstaller, Arguments = siUninstallerArguments } };
            p.Start();
            p.WaitForExit();
        }

        #endregion

        #region Member data

        private readonly int    m_InstallVersion;
        private readonly String m_ApplicationName;
        private readonly String m_ApplicationId;        
        private readonly String m_ApplicationStringId;
        private readonly String m_ApplicationExe;
        private readonly String[] m_WorkflowNames = new String[0];
        private readonly String[] m_TaskNames = new String[0];

        #endregion
    }
}
