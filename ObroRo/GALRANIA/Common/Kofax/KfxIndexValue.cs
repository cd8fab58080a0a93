/*
 * Holds one index field name and its value, both fixed once constructed.
 */
namespace GALRANIA.Common.Kofax
{
    internal class KfxIndexValue
    {
        internal string Name { get; private set; }
        internal string Value { get; private set; }

        internal KfxIndexValue(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
