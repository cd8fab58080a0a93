/*
 * Removes one application described by a "CI" record. The reading constructor keeps the name, id
 * and string id, skipping three strings and a string array per record until "XX". Deserialize
 * accepts only format version 2000, and Uninstall removes the application's folders, shortcuts and
 * registry entry without returning warnings.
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
    public class WinCreateInstaller : IModule, ISerializable
    {
        #region Constructors

        public WinCreateInstaller()
        {
        }

        /// <summary>
        /// Unlike the "BA" layout, there is no leading string array. Each record holds a name, id
        /// and string id, then three ignored strings and one ignored string array. A later "CI"
        /// record overwrites earlier values. With none, the fields stay null and the Path.Combine
        /// calls in Uninstall throw.
        /// </summary>
        public WinCreateInstaller(int installVersion, TextDeserializer reader)
        {
            this.m_InstallVersion = installVersion;

            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "CI":
                        this.m_ApplicationName = reader.ReadString();
                        this.m_ApplicationId = reader.ReadString();
                        this.m_ApplicationStringId = reader.ReadString();
                        reader.ReadString();
                        reader.ReadString();
                        reader.ReadString();
                        reader.ReadArrayString();
                        break;
                }
            }
        }

        #endregion

        #region IModule implementation

        public Guid TypeId
        {
            get { return new Guid("{5A41BEE5-BE59-4116-9C75-8770C7B514C1}"); }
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
        /// Reads the Int32 version and builds a populated instance only for 2000; other versions
        /// throw.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new WinCreateInstaller(version, reader);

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
        /// Same removal sequence as the other Windows applications, under DorreNia\Programs in both
        /// Program Files and common data.
        /// </summary>
        public void Uninstall(bool silent, string expressBin, string expressDb, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            warnings = new string[0];

            if (this.m_InstallVersion == 2000)
            {
                // The path variable first holds Program Files and is then reused for common
                // application data. Only version 2000 reaches this branch; other versions throw
                // naming the label.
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
