/*
 * Consumes scanner-profile records in the module stream without removing anything. The reading
 * constructor skips each "SP" record's string array until the "XX" tag, keeping the reader in step
 * for the modules after it. Deserialize accepts only format version 2000, and Uninstall returns an
 * empty warnings array.
 */
#region using

using System;

using Microsoft.Win32;
using Uninstaller.Common;

#endregion

namespace Uninstaller.Modules
{
    public class KxpScannerProfiles : IModule, ISerializable
    {
        #region Constructors

        public KxpScannerProfiles()
        {
        }

        /// <summary>
        /// Other tags read nothing more, so the next string is treated as a tag.
        /// </summary>
        public KxpScannerProfiles(int installVersion, TextDeserializer reader)
        {
            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "SP":
                        reader.ReadArrayString();
                        break;
                }
            }
        }

        #endregion

        #region IModule implementation

        public Guid TypeId
        {
            get { return new Guid("{717960A2-6269-40C2-8F96-1A321A27E290}"); }
        }

        public string Label
        {
            get { return "Express,Scanner Profiles"; }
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
        /// Builds an instance only for format version 2000, which consumes the module's records;
        /// other versions throw.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new KxpScannerProfiles(version, reader);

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
        /// No files or registry entries are touched; only the out parameter is set.
        /// </summary>
        public void Uninstall(bool silent, string expressBin, string expressDb, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            warnings = new string[0];
        }

        #endregion
    }
}
