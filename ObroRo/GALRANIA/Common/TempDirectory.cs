/*
 * Keeps one process-wide temporary directory and hands out unused file names inside it. Open sets
 * the directory and the counter once, until Close deletes the directory and resets all state.
 */
using System;
using System.IO;

namespace GALRANIA.Common
{
	internal class TempDirectory
	{
		internal static string	Path { get; private set; }
		internal static string ShortPath { get; private set; }
		/// <summary>
		/// Double-checked locking: the outer test skips the lock once Path is set, and the inner
		/// test stops a waiting thread from overwriting it. For example, fileNumberRoot 3 starts
		/// the counter at 3000000.
		/// </summary>
		internal static void Open(string stringId, int fileNumberRoot)
		{
			if (string.IsNullOrEmpty(Path))
			{
				lock (m_NewInstanceLock)
				{
					if (string.IsNullOrEmpty(Path))
					{
						Path = Utilities.GetSpecialName(Utilities.SpecialName.ExportTempDirectory, stringId);
						ShortPath = Utilities.GetShortPathName(Path);
						m_FileNumber = fileNumberRoot * 1000000;
                    }
				}
			}
		}
		internal static void Close()
		{
			if (!string.IsNullOrEmpty(Path))
			{
				Utilities.DeleteDirectory(Path, true);
			}
			Path = string.Empty;
			ShortPath = string.Empty;
			m_FileNumber = 0;
		}
		internal static string NewFileName(string fileExtension)
		{
			return NewFileName(Path, fileExtension);
		}
		internal static string NewShortFileName(string fileExtension)
		{
			return NewFileName(ShortPath, fileExtension);
		}
		/// <summary>
		/// Decrements before each try, so a start of 3000000 gives 002999999 plus the extension
		/// first. Existing files are skipped, and the call throws once the counter goes below zero.
		/// </summary>
		static string NewFileName(string path, string fileExtension)
		{
			if (string.IsNullOrEmpty(path))
				throw new Exception("TempDirectory not opened.");
			// The same lock as Open's: the counter is never read while Open sets it, nor by two threads at once.
			lock (m_NewInstanceLock)
				while (--m_FileNumber >= 0)
				{
					string tempFile = System.IO.Path.Combine(path, string.Format("{0:D9}{1}", m_FileNumber, fileExtension));
					if (!File.Exists(tempFile))
					{
						return tempFile;
					}
					
				}
			throw new Exception("No temp file name available.");
		}
		static readonly object m_NewInstanceLock = new object();
		static int m_FileNumber;
	}
}
