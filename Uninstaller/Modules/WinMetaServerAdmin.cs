/*
 * Removes one administration application that the installer set up, using details read from the
 * uninstall data. Deserialize reads a version record and, for version 2000, hands the reader to
 * the constructor, which reads tagged sections until an "XX" record. Uninstall then deletes the
 * files, shortcuts and registration, for that version only.
 */
using System;
using System.IO;

using Uninstaller.Common;

namespace Uninstaller.Modules
{
    public class WinMetaServerAdmin : IModule
    {
        #region ISerializable members

        public Guid TypeId { get { return new Guid("{40C8834B-D573-406A-87CF-3F6D86E47E60}"); } }
        public String Label { get { return "Windows,Applications"; } }
        public String Category { get { return "Module"; } }

        #endregion

        #region WinMetaServerAdmin

        public WinMetaServerAdmin() {}

        public WinMetaServerAdmin(int installVersion, TextDeserializer reader)
        {
            m_InstallVersion = installVersion;

            String tag;
            // Only the MA tag consumes values. Its layout must match what the installer wrote, so
            // the dropped fields are still read to keep the stream aligned.
            while ("XX" != (tag = reader.ReadString()))
            {
                switch (tag)
                {
                case "MA":                    
                    m_ApplicationName = reader.ReadString();
                    m_ApplicationId = reader.ReadString();
                    m_ApplicationStringId = reader.ReadString();
                    reader.ReadString(); // m_ApplicationGuid
                    reader.ReadString(); // m_ApplicationVersion
                    reader.ReadString(); // m_ApplicationExe
                    reader.ReadArrayString(); // m_ProcessNames
                    break;
                }
            }
        }

        #endregion

        #region IModule members

        /// <summary>
        /// Returns a new instance built from the stream rather than filling this one, which is why
        /// TextDeserializer.FromFile uses the return value.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            switch(reader.ReadInt32()) {
            case 2000: return new WinMetaServerAdmin(2000, reader);
            }
            throw new Exception("Deserialization: Unexpected version.");
        }

        /// <summary>
        /// Writing is not supported; every call throws.
        /// </summary>
        public void Serialize(TextSerializer writer) { throw new Exception(); }

        /// <summary>
        /// Never blocks the uninstall.
        /// </summary>
        public void IsUninstallAllowed() {}

        public void Uninstall(bool silent, String expressBin, String expressDb, String captureBin, String totalAgilityBin, out String[] warnings) 
        {
            warnings = new String[0];    
            // An instance from the parameterless constructor has version 0 and ends up in the
            // throwing branch.
            if (m_InstallVersion == 2000) 
            {
                // The external uninstaller is looked up inside this folder, so it has to run
                // before the folder is deleted; otherwise UninstallVrs finds no executable and
                // returns without doing anything.
                var installFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "DorreNia\\Programs\\Admin");

                // Do not stop the service. Other applications may be using it.

                // Uninstall VRS
                WinMetaServerServer.UninstallVrs(installFolder, "Admin");

                // Remove the application files
                Utilities.DeleteDirectory(installFolder);
                
                // Remove start menu shortcuts
                Utilities.DeleteShortcuts("MetaServer Admin");

                // Clean up the registry
                Utilities.UnregisterProduct(m_ApplicationId);

                // Remove temporary files and clean up empty folders
                Utilities.DeleteDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DorreNia\\Programs\\Admin"));
            } 
            else 
            {
                throw new Exception("Uninstall '" + Label + "': Unexpected version.");            
            }
        }
            
        #endregion

        #region Member data

        private readonly int    m_InstallVersion;
        private readonly String m_ApplicationName;
        private readonly String m_ApplicationId;        
        private readonly String m_ApplicationStringId;

        #endregion
    }
}
