/*
 * Writes session logs to disk when a root folder is given, and does nothing otherwise. The
 * constructor picks the first free numbered subfolder under the root for this session. Write and
 * Save put timestamped files there, while WriteError puts them in a named subfolder of the root
 * itself. Every write checks the flag set once in the constructor, so calls on a Log built with a
 * null or empty root have no effect.
 */
using System;
using System.IO;
using System.Xml;
using GALRANIA.Common;

namespace CB_Alfresco.Alfresco
{
    /// <summary>
    /// This class is used for capturing information.
    /// </summary>
    public class Log
    {
        #region Private Fields

        /// <summary>
        /// True only when a non-empty root was given; Dir stays empty when it is false.
        /// </summary>
        private readonly bool mLog;

        #endregion Private Fields

        #region Public Properties

        public string Dir => mLogDir;

        #endregion Public Properties

        #region Private Fields

        // main log directory where all images/logos will be found.
        private readonly string mRoot = string.Empty;

        // where the log will be capturing information for this session.
        private readonly string mLogDir = string.Empty;

        #endregion Private Fields

        #region Internal Constructors

        internal Log(string root)
        {
            mLog = !string.IsNullOrEmpty(root);
            if (mLog)
            {
                mRoot = root;

                // Make sure the root directory exists.
                Directory.CreateDirectory(root);

                // Tries 000, 001, 002 and so on; if 000 and 001 exist, the session uses 002. The
                // loop has no upper bound, and D3 pads to at least three digits, so 1000 comes
                // after 999.
                for (int i = 0; ; ++i)
                {
                    mLogDir = Path.Combine(root, $"{i:D3}");
                    if (!Directory.Exists(mLogDir))
                    {
                        Directory.CreateDirectory(mLogDir);
                        break;
                    }
                }
            }
        }

        #endregion Internal Constructors

        #region Private Methods

        private string FileName(string functionName)
        {
            // The millisecond timestamp keeps most repeated calls with the same function name in
            // separate files.
            return Path.Combine(mLogDir, $"{DateTime.Now:MM-dd-yyyy HH.mm.ss.fff} {functionName}.txt");
        }

        private string FileName(string directory, string documentName)
        {
            // Create the directory to the file if it doesn't already exist
            string dir = Path.Combine(mRoot, directory);
            // Unlike the session folder, this path sits under the root, not under the numbered
            // session directory.
            Utilities.CreateDirectory(dir);
            return Path.Combine(dir, $"{DateTime.Now:MM-dd-yyyy HH.mm.ss.fff} {documentName}.txt");
        }

        #endregion Private Methods

        #region Internal Methods

        internal void Write(string functionName, string content)
        {
            if (mLog)
            {
                // AppendText creates the file or appends to it if the same name is produced twice.
                StreamWriter writer = File.AppendText(FileName(functionName));
                writer.WriteLine(content);
                writer.Close();
            }
        }

        internal void WriteError(string directory, string documentName, string content)
        {
            if (mLog)
            {
                StreamWriter sw = File.AppendText(FileName(directory, documentName));
                sw.WriteLine(content);
                sw.Close();
            }
        }

        internal void Save(XmlDocument batchXml, string functionName)
        {
            if (mLog)
            {
                // XmlDocument.Save overwrites a file with the same name instead of appending.
                batchXml.Save(FileName(functionName));
            }
        }

        #endregion Internal Methods
    }
}
