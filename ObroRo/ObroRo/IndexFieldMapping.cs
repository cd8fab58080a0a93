/*
 * Holds one pairing of a Kofax index field (name and id) with a destination field name, which can
 * be stored with a Serializer and rebuilt with a Deserializer under key-prefixed entry names.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Common;
using GALRANIA.Common.Kofax;
namespace ObroRo
{
    class IndexFieldMapping
    {
        internal readonly string KofaxFieldName = String.Empty;

        internal readonly int KofaxFieldId = -1;

        internal readonly string DestinationFieldName = String.Empty;

        internal IndexFieldMapping(string kofaxFieldName, int kofaxFieldId, string destinationFieldName)
        {
            KofaxFieldName = kofaxFieldName;
            KofaxFieldId = kofaxFieldId;
            DestinationFieldName = destinationFieldName;
        }

        /// <summary>
        /// Rebuilds a mapping from the entries written by Serialize under the same key; any stored
        /// version other than 0 throws.
        /// </summary>
        internal IndexFieldMapping(Deserializer reader, string key, IEnumerable<KfxIndexField> kofaxFields)
        {
            if (reader.ReadInt32(key + ".Version") == 0)
            {
                KofaxFieldName = reader.ReadString(key + ".KofaxFieldName");
                KofaxFieldId = reader.ReadInt32(key + ".KofaxFieldID");
                DestinationFieldName = reader.ReadString(key + ".DestinationFieldName");
            }
            else
            { 
                throw new Exception("Deserialization: Unexpected version."); 
            }
        }
        /// <summary>
        /// Writes version 0 first, which the reading constructor checks; the entry suffixes must
        /// stay identical to those it reads.
        /// </summary>
        internal void Serialize(Serializer writer, string key)
        {
            writer.Write(key + ".Version", 0);
            writer.Write(key + ".KofaxFieldName", KofaxFieldName);
            writer.Write(key + ".KofaxFieldID", KofaxFieldId);
            writer.Write(key + ".DestinationFieldName", DestinationFieldName);
        }
        public override string ToString()
        {
            // Puts the destination name first, so destination "Amount" and Kofax field "Total"
            // give "Amount - Total".
            return string.Format("{1} - {0}", KofaxFieldName, DestinationFieldName);
        }
    }
}
