/*
 * Reads typed settings from a custom-property store, where every key is prefixed with a root and a
 * dot. Each typed reader parses the text that ReadString returns. Composite values are spread
 * across sub-keys: Size uses .Width and .Height, Color uses .A, .R, .G and .B, and a password uses
 * .Version and .Value. Path values can begin with a %SpecialFolder% tag, which is expanded to the
 * local folder path. The dispose pattern is present, but it releases nothing of its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text;
using GALRANIA.Common.Kofax;
using Kofax.ReleaseLib;

namespace GALRANIA.Common
{
    public class Deserializer : IDisposable
    {
        internal Deserializer(string keyRoot, ICustomProperties2 properties)
        {
            m_KeyRoot = keyRoot;
            m_Properties = properties;
        }
        ~Deserializer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// This is empty, so both Dispose and the finalizer do no cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        internal string ReadString(string key)
        {
            // For example, with root "Export" and key "Path", this looks up "Export.Path". The
            // property is read inside a ComDisposer scope, so the wrapper is disposed as soon as
            // Value has been returned.
            CustomProperty customProperty = m_Properties.TryGetValue(string.Format("{0}.{1}", m_KeyRoot, key));
            using (new ComDisposer(customProperty))
                return customProperty.Value;
        }

        internal bool ReadBoolean(string key)
        {
            return Convert.ToBoolean(ReadString(key), CultureInfo.InvariantCulture);
        }

        internal int ReadInt32(string key)
        {
            return Convert.ToInt32(ReadString(key), CultureInfo.InvariantCulture);
        }

        internal long ReadInt64(string key)
        {
            return Convert.ToInt64(ReadString(key), CultureInfo.InvariantCulture);
        }

        internal Guid ReadGuid(string key)
        {
            return new Guid(ReadString(key));
        }

        internal Size ReadSize(string key)
        {
            return new Size(ReadInt32(key + ".Width"), ReadInt32(key + ".Height"));
        }

        internal Color ReadColor(string key)
        {
            // The sub-keys are read in the order A, R, G, B, which matches the parameters of
            // Color.FromArgb. A value outside 0..255 makes FromArgb throw.
            return Color.FromArgb(
                ReadInt32(key + ".A"),
                ReadInt32(key + ".R"),
                ReadInt32(key + ".G"),
                ReadInt32(key + ".B"));
        }

        internal string ReadPassword(string key)
        {
            // The value is read before the version is checked, so the .Value key must exist for
            // every version. Only version 1 is Base64-decoded as UTF-8, and any other version
            // returns an empty string.
            int VersionNumber = ReadInt32(key + ".Version");
            string sPassword = ReadString(key + ".Value");
            if (1 == VersionNumber)
                return Encoding.UTF8.GetString(Convert.FromBase64String(sPassword));
            else
                return string.Empty;
        }

        internal string ReadPath(string key)
        {
            return ExpandPathTag(ReadString(key));
        }

        [SuppressMessage("ReSharper", "StringCompareIsCultureSpecific.1")]
        [SuppressMessage("ReSharper", "StringCompareIsCultureSpecific.2")]
        internal static string ExpandPathTag(string taggedPath)
        {
            // Only text starting with '%' is expanded. Empty or untagged paths are returned
            // unchanged.
            if (0 < taggedPath.Length && '%' == taggedPath[0])
            {
                foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)))
                {
                    string tag = string.Format("%{0}%", folder);
                    // Matches the tag prefix without regard to case and keeps the rest of the
                    // path. For example, "%desktop%\out" becomes the Desktop folder path followed
                    // by "\out".
                    if (0 == string.Compare(tag, 0, taggedPath, 0, tag.Length, true))
                        return Environment.GetFolderPath(folder) + taggedPath.Substring(tag.Length);
                }
                // A path that starts with '%' but matches no special-folder name is an error; it
                // is not passed through.
                throw new Exception(string.Format("Unexpected path tag: {0}", taggedPath));
            }
            return taggedPath;
        }

        private readonly string m_KeyRoot;
        private readonly ICustomProperties2 m_Properties;
    }
}
