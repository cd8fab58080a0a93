/*
 * Sends CMIS requests over HTTP. Post sends an XML entry and saves the XML reply, or the error
 * message, to a result file. The public Put uploads a file one chunk per request through the
 * private Put. Post turns every exception into a status code, while Put lets file and network
 * exceptions reach its caller.
 */
using System.Net;
using System.IO;
using System.Xml;
using System.Text;
using ObroRo_Ext.Alfresco;

namespace ObroRo_Ext
{
	public class HttpWrapperCmis11
	{
		public static HttpStatusCode Post(string command, string xmlRequest, string xmlResult, string authorization)
		{
			try
			{
				byte[] data = Encoding.UTF8.GetBytes(xmlRequest);
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(command);

				if (false == string.IsNullOrEmpty(authorization))
				{
					request.Headers["Authorization"] = "Basic " + authorization;
				}

				request.KeepAlive = false;

				request.ContentType = "application/atom+xml; type=entry";
				request.Method = "POST";
				request.ContentLength = data.Length;

				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}

				using (WebResponse response = request.GetResponse())
				{
					using (Stream stream = response.GetResponseStream())
					{
						using (XmlTextReader reader = new XmlTextReader(stream))
						{
							XmlDocument xmlDocument = new XmlDocument();
							try
							{
								xmlDocument.Load(reader);
							}
							catch (System.Exception)
							{
								// Replaces the parser's own error, so the result file gets this
								// fixed message.
								throw new System.Exception("Invalid xml server reply.");
							}
							xmlDocument.Save(xmlResult);
						}
					}
				}
			}
			catch (System.Exception exception)
			{
				// The result file also takes the error text, so callers must check the returned
				// code before reading it as XML.
				File.WriteAllText(xmlResult, exception.Message);
				return HttpStatusCode.InternalServerError;
			}

			return HttpStatusCode.OK;
		}

		public static HttpStatusCode Put(string command, string fileName, string mimeType, int timeout, string authorization, bool noChunk, int maxChunkSize, string logDir)
		{
			Log log = new Log(logDir);
			long offset = 0;
			long counter = 0;
			string create = command;
			string append = command;
			// A command containing "%3Bpwc" is kept whole; otherwise everything from the last
			// "%3B" onward is cut before "&append=true" is added.
			int loc = -1 != append.LastIndexOf(@"%3Bpwc") ? -1 : append.LastIndexOf(@"%3B");
			if (0 <= loc)
			{
				append = append.Substring(0, loc);
			}
			append = append + @"&append=true";

			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				long fileLength = new FileInfo(fileName).Length;
				// With noChunk the single buffer holds the whole file, so one request sends it
				// all.
				long chunkSize = noChunk ? fileLength : maxChunkSize;
				byte[] buffer = new byte[chunkSize];

				// A zero-length file sends no request and still returns OK.
				while (offset < fileLength)
				{
					log.Write(@"Upload_" + offset.ToString(), chunkSize.ToString());
					// Only the first chunk goes to the unchanged command; later chunks go to the
					// append URL.
					HttpStatusCode result = Put(0 == offset ? create : append, fileStream, mimeType, timeout, authorization, offset, buffer);
					if (HttpStatusCode.OK != result && HttpStatusCode.Created != result)
					{
						log.Write(@"Upload_Error", result.ToString());
						System.Threading.Thread.Sleep(1000);
						return result;
					}
					// After every 11 successful chunks, the loop pauses for half a second.
					if (10 < ++counter)
					{
						System.Threading.Thread.Sleep(500);
						counter = 0;
					}
					// Offset grows by the full buffer length even when the last read is short. For
					// example, 2500 bytes in 1000-byte chunks gives offsets 0, 1000 and 2000, and
					// the last request carries 500 bytes.
					offset += buffer.Length;
				}
			}
			log.Write(@"Upload_Succeeded", "");
			return HttpStatusCode.OK;
		}

		private static HttpStatusCode Put(string command, FileStream fileStream, string mimeType, int timeout, string authorization, long offset, byte[] buffer)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(command);

			// Seeking on each call makes the chunk depend only on offset, not on earlier reads.
			fileStream.Position = offset;
			int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
			if (false == string.IsNullOrEmpty(authorization))
			{
				request.Headers["Authorization"] = "Basic " + authorization;
			}
			request.KeepAlive = false;
			request.ContentType = mimeType;
			request.Method = "PUT";
			request.ContentLength = bytesRead;
			// The timeout is given in seconds and converted to milliseconds.
			request.Timeout = timeout * 1000;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(buffer, 0, bytesRead);
			}

			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			{
				return response.StatusCode;
			}
		}
	}
}
