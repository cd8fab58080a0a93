/*
 * Accounts for recorded jobs and batches in the module stream without removing anything. The
 * reading constructor consumes "JN" records (one string array each) and "BN" records (two string
 * arrays each) up to the "XX" tag. This leaves the reader positioned after this module's data.
 * Deserialize builds it only for format version 2000, and Uninstall reports no warnings.
 */
#region using

using System;

using Microsoft.Win32;
using Uninstaller.Common;

#endregion

namespace Uninstaller.Modules
{
    public class KxpJobsBatches : IModule, ISerializable
    {
        #region Constructors

        public KxpJobsBatches()
        {
        }

        /// <summary>
        /// Payloads are read and discarded. Tags other than "JN" and "BN" read nothing further, so
        /// the next string is treated as a tag.
        /// </summary>
        public KxpJobsBatches(int installVersion, TextDeserializer reader)
        {
            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "JN":
                        reader.ReadArrayString();
                        break;

                    case "BN":
                        reader.ReadArrayString();
                        reader.ReadArrayString();
                        break;
                }
            }
        }

        #endregion

        #region IModule implementation

        public Guid TypeId
        {
            get { return new Guid("{C82F1F86-E779-4877-AE1A-20B65FB20DAE}"); }
        }

        public string Label
        {
            get { return "Express,Jobs and Batches"; }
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
        /// Reads the Int32 version and, for 2000 only, lets the reading constructor consume this
        /// module's records; other versions throw.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new KxpJobsBatches(version, reader);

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
        /// Assigns an empty warnings array and removes nothing, whatever the version.
        /// </summary>
        public void Uninstall(bool silent, string expressBin, string expressDb, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            warnings = new string[0];
        }

        #endregion
    }
}
