/*
 * Objects with a Guid type, label and category that write themselves to text and read back an
 * instance.
 */
using System;

namespace Uninstaller.Common
{
    public interface ISerializable
    {
        Guid TypeId { get; }

        string Label { get; }

        string Category { get; }

        ISerializable Deserialize(Common.TextDeserializer reader);

        void Serialize(Common.TextSerializer writer);
   }
}
