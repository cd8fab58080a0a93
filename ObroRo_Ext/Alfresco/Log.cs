/*
 * Writes log text or XML documents to files in a given directory, and does nothing when that
 * directory is null or empty.
 */
using System.IO;
using System.Xml;

namespace ObroRo_Ext.Alfresco
{
	public class Log
	{
		private readonly bool m_Log = false;
		private readonly string m_LogDir = string.Empty;

		internal Log(string logDir)
		{
			m_Log = !string.IsNullOrEmpty(logDir);
			if (m_Log)
			{
				m_LogDir = logDir;
			}
		}

		private string FileName(string functionName)
		{
			// Each call makes a new name from the local time to the millisecond plus the function
			// name, so calls in the same millisecond share one file.
			return Path.Combine(m_LogDir, string.Format(@"{0} {1}.txt",
				System.DateTime.Now.ToString("MM-dd-yyyy HH.mm.ss.fff"), functionName));
		}

		internal void Write(string functionName, string content)
		{
			if (m_Log)
			{
				StreamWriter sw = File.AppendText(FileName(functionName));
				sw.WriteLine(content);
				sw.Close();
			}
		}

		internal void Save(XmlDocument batchXml, string functionName)
		{
			if (m_Log)
			{
				batchXml.Save(FileName(functionName));
			}
		}
	}
}
