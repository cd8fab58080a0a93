/*
 * Pairs an image format's display name with its numeric type. ToString returns the name, so lists
 * show it.
 */
namespace GALRANIA.Common.Kofax
{
    internal class KfxImageFileFormat
    {
        internal readonly string Name;
        internal readonly int ImageFormat;

        internal KfxImageFileFormat(string name, int imageFormat)
        {
            Name = name;
            ImageFormat = imageFormat;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
