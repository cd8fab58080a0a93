/*
 * Removes the language data files of a PDF text-recognition module and, once none remain, the
 * module folder and its registration. The constructor reads the application id and a process-name
 * array first, then tagged sections up to an "XX" record, where "SP" gives application details and
 * "LG" the installed language names. Uninstall deletes files whose names start with a listed
 * language followed by a dot.
 */
using System;
using System.IO;

using Uninstaller.Common;

namespace Uninstaller.Modules
{
    public class WinMetaServerSearchablePdf : IModule
    {
        #region ISerializable members

        public Guid TypeId { get { return new Guid("{2B9154A0-E631-4E1D-9DE3-9AB30E48520D}"); } }
        public String Label { get { return "Windows,Applications"; } }
        public String Category { get { return "Module"; } }

        #endregion

        #region WinMetaServerSearchablePdf

        public WinMetaServerSearchablePdf() {}

        public WinMetaServerSearchablePdf(int installVersion, TextDeserializer reader)
        {
            m_InstallVersion = installVersion;

            // These two records come before the tagged sections and are read in this order; the
            // process names are discarded.
            m_ApplicationId = reader.ReadString();
            /* m_ApplicationProcessNames = */ reader.ReadArrayString();

            String tag;
            while ("XX" != (tag = reader.ReadString()))
            {
                switch (tag)
                {
                case "SP":                    
                    m_ApplicationName = reader.ReadString();
                    m_ApplicationStringId = reader.ReadString();
                    /* m_ApplicationGuid =  */   reader.ReadString();
                    m_ApplicationExe =  reader.ReadString();
                    /* m_ApplicationVersion = */ reader.ReadString();                    
                    break;
                case "LG":
                    // Without an LG section m_Languages stays empty, and Uninstall deletes no
                    // language files.
                    m_Languages = reader.ReadArrayString();
                    break;
                }
            }
        }

        #endregion

        #region IModule members

        /// <summary>
        /// Only version 2000 is accepted; other versions throw before anything else is read.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            switch(reader.ReadInt32()) 
            {
            case 2000: return new WinMetaServerSearchablePdf(2000, reader);
            }
            throw new Exception("Deserialization: Unexpected version.");
        }

        public void Serialize(TextSerializer writer) { throw new Exception(); }

        public void IsUninstallAllowed() {}

        public void Uninstall(bool silent, String expressBin, String expressDb, String captureBin, String totalAgilityBin, out String[] warnings) 
        {
            warnings = new String[0];    
            if (m_InstallVersion == 2000) 
            {
                // Remove temporary files and clean up empty folders
                var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "DorreNia\\Programs\\SearchablePdf\\tessdata");
                // Called before the folder is listed; Directory.GetFiles throws
                // DirectoryNotFoundException for a missing folder.
                Utilities.CreateDirectory(dataFolder);
                foreach (String language in m_Languages)
                {
                    foreach (String file in Directory.GetFiles(dataFolder, "*.*", SearchOption.TopDirectoryOnly))
                    {
                        // Matching is by file-name prefix plus a dot and is case-sensitive:
                        // language "eng" removes "eng.dat" but not "english.dat".
                        if (Path.GetFileName(file).StartsWith(language + "."))
                        {
                            Utilities.DeleteFile(file, true);
                        }
                    }         
                }

                // Only when no files are left at the top of the data folder is the whole module
                // folder removed and the product unregistered; otherwise the registration stays
                // for the remaining languages.
                if (0 == Directory.GetFiles(dataFolder, "*.*").Length)
                {
                    Utilities.DeleteDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "DorreNia\\Programs\\SearchablePdf"));
                        
                    // Clean up the registry
                    Utilities.UnregisterProduct(m_ApplicationId);
                }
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
        private readonly String m_ApplicationExe;
        private readonly String[] m_Languages = new String[0];

        #endregion
    }
}
