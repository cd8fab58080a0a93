using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using ObroRo_Ext.Alfresco;

namespace ObroRo_Ext
{
    static class Program
    {
        /// <summary>
        /// HTTP/S strongly typed calls.
        /// </summary>
        [STAThread]
        static int Main()
        {
			string logDir = string.Empty;
			string argumentFile = string.Empty;

			try
			{
				string commandLine = Environment.CommandLine;
				if ('"' == commandLine[0])
				{
					// For example, "C:\p\Ext.exe" args.txt gives a closing-quote index of 12 in
					// the substring. Substring(14) then starts at the space, which Trim removes.
					commandLine = commandLine.Substring(/* strlen(R"(Program.exe" Args*/ 2 + commandLine.Substring(1).IndexOf('"'));
				} 
				else
				{
					int spaceIndex = commandLine.IndexOf(' ');
					if (-1 != spaceIndex)
					{
						commandLine = commandLine.Substring(/* strlen(R"(Program.exe Args)"*/ 1 + spaceIndex);
					}
				}
				argumentFile = commandLine.Trim();
				string[] Arguments = File.ReadAllLines(argumentFile);
				// The argument file has Version=2 and Method=... on its first two lines, then
				// Name=value lines at fixed positions. PUT needs exactly 10 lines and POST exactly
				// 7; any other shape returns 406.
				if (2 <= Arguments.Length)
				{
					if ("Version=2" == Arguments[0] && "Method=PUT" == Arguments[1])
					{
						if (10 == Arguments.Length)
						{
							// LogDir is read first, so a failure parsing the later arguments is
							// still logged to it.
							logDir = Argument(Arguments, 9, "LogDir");
							// The HTTP status becomes the exit code, for example 200 on success.
							return (int)HttpWrapperCmis11.Put(
								Argument(Arguments, 2, "MediaLink"), // command
								Argument(Arguments, 3, "FileName"), // fileName
								Argument(Arguments, 4, "MimeType"), // mimeType
								Convert.ToInt32(Argument(Arguments, 5, "Timeout")), // timeout
								Argument(Arguments, 6, "Authorization"), // authorization
								Convert.ToBoolean(Argument(Arguments, 7, "NoChunk")), // noChunk
								Convert.ToInt32(Argument(Arguments, 8, "ChunkSize")), // maxChunkSize
								logDir
							);
						}
					}
					else if ("Version=2" == Arguments[0] && "Method=POST" == Arguments[1])
					{
						if (7 == Arguments.Length)
						{
							logDir = Argument(Arguments, 6, "LogDir");
							return (int)HttpWrapperCmis11.Post(
								Argument(Arguments, 2, "MediaLink"), // command
								Argument(Arguments, 3, "Request"), // xmlRequest
								Argument(Arguments, 4, "Result"), // xmlResult
								Argument(Arguments, 5, "Authorization") // authorization
							);
						}
					}
				}
			}
			catch (Exception exception)
			{
				Log log = new Log(logDir);
				log.Write(@"Upload_Exception", exception.Message);
				// The connector reads it back beside the argument file: same name, .bin.
				try
				{
					ExternalExeException.Serialize(exception, Path.ChangeExtension(argumentFile, ".bin"));
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				// Under Mono the runtime can abort at exit while the closed connection's socket
				// work is still queued: a short pause lets it finish.
				System.Threading.Thread.Sleep(100);
			}

			// 406 is also returned after any exception, including one thrown by the upload itself.
			return (int)HttpStatusCode.NotAcceptable;
		}

		/// <summary>
		/// Each value must sit at its exact line and start with its name and "="; otherwise the
		/// exception is handled by Main's catch.
		/// </summary>
		private static string Argument(string[] arguments, int argumentNumber, string argumentName)
		{
			if (argumentNumber < arguments.Length && arguments[argumentNumber].StartsWith(argumentName + "="))
			{
				return arguments[argumentNumber].Substring(argumentName.Length + 1);
			}

			throw new Exception();
		}
	}
}
