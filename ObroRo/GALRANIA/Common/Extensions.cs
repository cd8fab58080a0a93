using System.Linq;

namespace GALRANIA.Common
{
    /// <summary>
    /// String helpers used as extension methods.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Keeps the letters and digits only, e.g. "Kofax Capture 11" gives "KofaxCapture11".
        /// </summary>
        internal static string ToAlphaNum(this string text)
        {
            return new string(text.Where(char.IsLetterOrDigit).ToArray());
        }
    }
}
