using System;
using System.Linq;
using Uninstaller.Common;
using Uninstaller.Modules;

namespace Uninstaller
{
    /// <summary>
    /// The install record: version 2000, the module count, then for each module its TypeId
    /// followed by the module's own record.
    /// </summary>
    public class InstallRecord : ISerializable
    {
        /// <summary>
        /// Prototypes only: each is matched by TypeId, and its Deserialize builds the real instance
        /// from the stream. A record naming a type not listed here fails to load.
        /// </summary>
        private static readonly IModule[] ModuleTypes =
        {
            new KcConnectors(), new KxpConnectors(), new KxpCommander(), new KxpAutoBites(), new KxpJobsBatches(),
            new KxpScannerProfiles(), new WinBarCodeGenerator(), new WinCreateInstaller(), new WinMailMatcher(),
            new WinMetaServerAdmin(), new WinMetaServerServer(), new WinMetaServerSearchablePdf(), new WinMetaServerValidate(),
        };

        /// <summary>
        /// Gives an empty record whose Deserialize returns a filled instance.
        /// </summary>
        public InstallRecord()
        {
        }

        private InstallRecord(IModule[] modules)
        {
            Modules = modules;
        }

        /// <summary>
        /// The recorded modules, in the order they were installed.
        /// </summary>
        public IModule[] Modules { get; } = new IModule[0];

        public Guid TypeId { get { return new Guid("{6F1C2B7E-3D4A-4E59-9B1F-2A7C8D5E4F10}"); } }

        public string Label { get { return "Install record"; } }

        public string Category { get { return "Record"; } }

        public ISerializable Deserialize(TextDeserializer reader)
        {
            if (2000 != reader.ReadInt32())
                throw new Exception("Deserialization: Unexpected version.");
            // The count comes straight from the stream, and a negative value makes the array
            // allocation throw.
            var modules = new IModule[reader.ReadInt32()];
            for (var i = 0; i < modules.Length; i++)
            {
                var typeId = reader.ReadGuid();
                var moduleType = ModuleTypes.FirstOrDefault(module => module.TypeId == typeId);
                if (null == moduleType)
                    throw new Exception("Deserialization: Unknown module " + typeId + ".");
                // Each module reads its own version and fields, so the reader must end on the next
                // TypeId. One misread module shifts every module after it.
                modules[i] = (IModule)moduleType.Deserialize(reader);
            }
            return new InstallRecord(modules);
        }

        public void Serialize(TextSerializer writer) { throw new Exception(); }
    }
}
