/*
 * Removes one application described by a "BA" record. The reading constructor skips a leading
 * string array, stores the name, id and string id from "BA", and skips "BP" string arrays until
 * "XX". Deserialize builds it only for format version 2000. Uninstall works from these three
 * values and returns no warnings.
 */
#region using

using System;
using System.IO;

using Microsoft.Win32;
using Uninstaller.Common;
using Utilities = Uninstaller.Common.Utilities;

#endregion

namespace Uninstaller.Modules
{
    public class WinBarCodeGenerator : IModule, ISerializable
    {
        #region Constructors

        public WinBarCodeGenerator()
        {
        }

        /// <summary>
        /// The last "BA" record read sets the fields. Without one they stay null, and the
        /// Path.Combine calls in Uninstall throw. The three strings after the string id are read
        /// only to advance.
        /// </summary>
        public WinBarCodeGenerator(int installVersion, TextDeserializer reader)
        {
            this.m_InstallVersion = installVersion;

            // A leading string array precedes the tagged records and is discarded.
            reader.ReadArrayString();

            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "BA":
                        this.m_ApplicationName = reader.ReadString();
                        this.m_ApplicationId = reader.ReadString();
                        this.m_ApplicationStringId = reader.ReadString();
                        reader.ReadString();
                        reader.ReadString();
                        reader.ReadString();
                        break;

                    case "BP":
                        reader.ReadArrayString();
                        break;
                }
            }
        }

        #endregion

        #region IModule implementation

        public Guid TypeId
        {
            get { return new Guid("{436745C2-894B-46CD-86DE-62613A89DEB1}"); }
        }

        public string Label
        {
            get { return "Windows,Applications"; }
        }

        #endregion

        #region IComponent implementation

        public string Category
        {
            get { return "Module"; }
        }

        #endregion

        #region ISerializable interface

        /// <summary>
        /// Works as a factory on a parameterless instance. It reads the Int32 version and, for 2000
        /// only, hands the rest of the stream to the reading constructor; other versions throw.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new WinBarCodeGenerator(version, reader);

            throw new Exception("Deserialization: Unexpected version.");
        }

        public void Serialize(TextSerializer writer)
        {
            throw new Exception();
        }

        #endregion

        #region Public methods

        public void IsUninstallAllowed()
        {
        }

        /// <summary>
        /// Deletes the program folder and shortcuts, then the registry product entry, then the
        /// common data folder. All paths live under DorreNia\Programs.
        /// </summary>
        public void Uninstall(bool silent, string expressBin, string expressDb, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            // Warnings stay empty. A version other than 2000 skips the removal and throws naming
            // the label.
            warnings = new string[0];

            if (this.m_InstallVersion == 2000)
            {
                // The same relative folder, the Programs path plus the string id, is built once
                // under Program Files and once under common application data. The path variable is
                // reused for both roots.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                Utilities.DeleteDirectory(Path.Combine(Path.Combine(path, @"DorreNia\Programs"), this.m_ApplicationStringId));
                Utilities.DeleteShortcuts(this.m_ApplicationName);

                Utilities.UnregisterProduct(this.m_ApplicationId);

                path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                Utilities.DeleteDirectory(Path.Combine(Path.Combine(path, @"DorreNia\Programs"), this.m_ApplicationStringId));

                return;
            }

            throw new Exception("Uninstall '" + this.Label + "': Unexpected version.");
        }

        #endregion

        #region Variables

        private readonly int m_InstallVersion;
        private readonly string m_ApplicationName;
        private readonly string m_ApplicationId;
        private readonly string m_ApplicationStringId;

        #endregion
    }
}
