/*
 * Holds a folder's name and link, and builds its slash-separated path from the parent's path.
 */
namespace CB_Alfresco.Alfresco
{
    /// <summary>
    /// This class wraps a folder in Alfresco.
    /// </summary>
    public class Folder
    {
        #region Internal Fields

        internal string Name;
        internal string Link;
        internal string Path;

        #endregion Internal Fields

        #region Internal Constructors

        internal Folder(string name, string link, string parentPath)
        {
            Name = name;
            Link = link;
            // A null or empty parent gives the bare name; parent "a/b" and name "c" give "a/b/c".
            Path = string.IsNullOrEmpty(parentPath) ? Name : parentPath + "/" + Name;
        }

        #endregion Internal Constructors
    }
}
