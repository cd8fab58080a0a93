/*
 * Removes a validation application that the installer set up, using details read from the
 * uninstall data. Deserialize accepts only version 2000 and passes the reader to the constructor,
 * which reads tagged sections until an "XX" record and keeps the name and ids from an "MV"
 * section. Uninstall deletes the program folder, its start menu shortcuts, its registration and
 * its data folder.
 */
using System;
using System.IO;

using Uninstaller.Common;

namespace Uninstaller.Modules
{
    public class WinMetaServerValidate : IModule
    {
        #region ISerializable members

        public Guid TypeId { get { return new Guid("{D1A31DB6-D223-48B7-B646-2FE943896395}"); } }
        public String Label { get { return "Windows,Applications"; } }
        public String Category { get { return "Module"; } }

        #endregion

        #region WinMetaServerValidate

        public WinMetaServerValidate() {}

        public WinMetaServerValidate(int installVersion, TextDeserializer reader)
        {
            m_InstallVersion = installVersion;

            String tag;
            // Only MV consumes values. Its seven fields must be read in the writer's order,
            // including the four that are dropped, so that later tags line up.
            while ("XX" != (tag = reader.ReadString()))
            {
                switch (tag)
                {                
                case "MV":                    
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
        /// Reads the version record and builds a new instance from the rest; the caller uses the
        /// returned object.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            switch(reader.ReadInt32()) 
            {
            case 2000: return new WinMetaServerValidate(2000, reader);
            }
            throw new Exception("Deserialization: Unexpected version.");
        }

        public void Serialize(TextSerializer writer) { throw new Exception(); }

        /// <summary>
        /// Never blocks the uninstall.
        /// </summary>
        public void IsUninstallAllowed() {}

        public void Uninstall(bool silent, String expressBin, String expressDb, String captureBin, String totalAgilityBin, out String[] warnings) 
        {
            // No warnings are ever produced.
            warnings = new String[0];    
            // Instances from the parameterless constructor carry version 0 and throw here.
            if (m_InstallVersion == 2000) 
            {
                // Unlike the administration module, no external uninstaller runs from this folder
                // before it is deleted.
                var installFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "DorreNia\\Programs\\Validation");
    
                // Remove the application files
                Utilities.DeleteDirectory(installFolder);
                
                // Remove start menu shortcuts
                Utilities.DeleteShortcuts("MetaServer Operator");

                // Clean up the registry
                Utilities.UnregisterProduct(m_ApplicationId);

                // Remove temporary files and clean up empty folders
                Utilities.DeleteDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DorreNia\\Programs\\Validation"));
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
