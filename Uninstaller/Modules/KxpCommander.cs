/*
 * Removes one installed application described by a "CC" record. The reading constructor stores the
 * name, id and string id, and Deserialize builds it only for format version 2000. Uninstall
 * deletes the program folder under Program Files, the application's shortcuts, its product
 * registry entry and then the matching folder under common application data, reporting no
 * warnings.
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
    public class KxpCommander : IModule, ISerializable
    {
        #region Constructors

        public KxpCommander()
        {
        }

        /// <summary>
        /// Each "CC" record yields a name, id and string id, then three ignored strings and one
        /// ignored string array. A later record overwrites an earlier one, and other tags read
        /// nothing more. With no "CC" record the fields stay null, and the Path.Combine calls in
        /// Uninstall throw.
        /// </summary>
        public KxpCommander(int installVersion, TextDeserializer reader)
        {
            this.m_InstallVersion = installVersion;

            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "CC":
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
            get { return new Guid("{4F043339-2D2C-41CC-9077-51734520FD11}"); }
        }

        public string Label
        {
            get { return "Express,Applications"; }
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
        /// Reads the Int32 format version and builds a populated instance only for 2000; other
        /// versions throw.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new KxpCommander(version, reader);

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
        /// Follows the same order as the other application modules but has no startup-folder
        /// shortcut step. Versions other than 2000 throw naming the label.
        /// </summary>
        public void Uninstall(bool silent, string expressBin, string expressDb, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            warnings = new string[0];

            if (this.m_InstallVersion == 2000)
            {
                string path;

                //  Application files ..
                path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"DorreNia\Express\Programs"), this.m_ApplicationStringId);
                Utilities.DeleteDirectory(path);

                //  Desktop and Start menu shortcuts.
                Utilities.DeleteShortcuts(this.m_ApplicationName);

                Utilities.UnregisterProduct(this.m_ApplicationId);

                //  User configuration files ...
                path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DorreNia\Express\Programs"), this.m_ApplicationStringId);
                Utilities.DeleteDirectory(path);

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
