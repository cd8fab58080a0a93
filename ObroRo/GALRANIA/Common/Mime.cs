namespace GALRANIA.Common
{
    /// <summary>
    /// MIME types of file extensions.
    /// </summary>
    internal static class Mime
    {
        /// <summary>
        /// The MIME type of an extension such as ".TIF" or ".PDF"; an unknown one gives
        /// application/octet-stream.
        /// </summary>
        internal static string Type(string extension)
        {
            return System.Web.MimeMapping.GetMimeMapping("file" + extension);
        }
    }
}
