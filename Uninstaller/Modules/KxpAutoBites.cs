/*
 * Removes one installed application recorded as an "AB" record. Deserialize accepts only format
 * version 2000 and lets the reading constructor consume the stream up to the "XX" tag, keeping the
 * application's name, id and string id. Uninstall uses those values to delete, in order, the
 * program folder under Program Files, the desktop and Start menu shortcuts, and a .lnk of the same
 * name in the startup folder. It then removes the product registry entry and finally the folder
 * with the same string id under common application data.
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
    public class KxpAutoBites : IModule, ISerializable
    {
        #region Constructors

        public KxpAutoBites()
        {
        }

        /// <summary>
        /// A leading string array is read and discarded before the tagged records. An "AB" record
        /// gives the name, id and string id, followed by three ignored strings. A "JP" record is
        /// one ignored string array, and other tags read nothing further. If several "AB" records
        /// appear, the last one wins. If none appears, the three fields stay null and the
        /// Path.Combine calls in Uninstall throw.
        /// </summary>
        public KxpAutoBites(int installVersion, TextDeserializer reader)
        {
            this.m_InstallVersion = installVersion;

            reader.ReadArrayString();

            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "AB":
                        this.m_ApplicationName = reader.ReadString();
                        this.m_ApplicationId = reader.ReadString();
                        this.m_ApplicationStringId = reader.ReadString();
                        reader.ReadString();
                        reader.ReadString();
                        reader.ReadString();
                        break;

                    case "JP":
                        reader.ReadArrayString();
                        break;
                }
            }
        }

        #endregion

        #region IModule implementation

        public Guid TypeId
        {
            get { return new Guid("{A121DB81-5CE3-4DE9-85A8-607D0F799D59}"); }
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
        /// Reads the Int32 format version. For 2000 only, it passes the rest of the stream to the
        /// reading constructor; any other version throws.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new KxpAutoBites(version, reader);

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
        /// Only install version 2000 is handled, and any other throws naming the label. Warnings
        /// stay empty for this module.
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

                //  StartUp shortcut.
                path = Path.Combine(Utilities.GetSpecialName(Uninstaller.Common.Utilities.SpecialName.StartupMenu, ""), this.m_ApplicationName + ".lnk");
                // The startup shortcut's file name is the application name plus .lnk, and it is
                // deleted only when present.
                if (File.Exists(path)) File.Delete(path);

                //  Application configuration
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
