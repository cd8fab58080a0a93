/*
 * Copies an index field's name, numeric ID and type out of its COM object into read-only fields.
 * ToString returns the name for display.
 */
using Kofax.ReleaseLib;

namespace GALRANIA.Common.Kofax
{
    internal class KfxIndexField
    {
        internal readonly string Name;
        internal readonly int Id;
        internal readonly KfxIndexFieldType FieldType;

        internal KfxIndexField(IIndexField indexField)
        {
            Name = indexField.Name;
            Id = indexField.FieldID;
            FieldType = indexField.Type;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
