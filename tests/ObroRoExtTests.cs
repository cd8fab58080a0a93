using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>ObroRo_Ext.exe run with argument files against a loopback listener.</summary>
    public class ObroRoExtTests : IDisposable
    {
        private readonly string m_Folder = Support.NewFolder();
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly List<string[]> m_Requests = new List<string[]>();
        private readonly string m_Url;

        public ObroRoExtTests()
        {
            // HttpListener prefixes must end in "/". The port is a free one on loopback.
            m_Url = string.Format("http://127.0.0.1:{0}/", Support.FreePort());
            m_Listener.Prefixes.Add(m_Url);
            m_Listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            // Closing the listener makes GetContext throw, which ends Serve through its empty
            // catch.
            m_Listener.Close();
        }

        /// <summary>Records each request (method, URL, content type, authorization, body).</summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = m_Listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (m_Requests)
                        m_Requests.Add(new[] { context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Request.ContentType, context.Request.Headers["Authorization"], body });
                    // A POST reply's id is the body length: "<entry>new</entry>" has 18
                    // characters, hence <id>18</id>.
                    byte[] reply = Encoding.UTF8.GetBytes("POST" == context.Request.HttpMethod ? "<entry><id>" + body.Length + "</id></entry>" : string.Empty);
                    // The count is read after adding, so the first request sees 1 and gets 201, as
                    // every POST does. Other requests get 200.
                    context.Response.StatusCode = "POST" == context.Request.HttpMethod || 1 == m_Requests.Count ? 201 : 200;
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        private int Run(params string[] lines)
        {
            string argumentFile = Path.Combine(m_Folder, "arguments.txt");
            File.WriteAllLines(argumentFile, lines);
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Support.OutDirectory, "ObroRo_Ext.exe") + "\" " + argumentFile) { UseShellExecute = false }))
            {
                // The tool has sent all its requests by the time it exits, so m_Requests is
                // complete afterwards.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private string[] Put(string content, bool noChunk)
        {
            string file = Path.Combine(m_Folder, "content.tif");
            File.WriteAllText(file, content);
            // ChunkSize=4 splits 10 bytes into 4, 4 and 2. The later chunks go to the id without
            // ";1.0" and add append=true.
            return new[] { "Version=2", "Method=PUT", "MediaLink=" + m_Url + "content?id=%2Fdoc%3B1.0", "FileName=" + file, "MimeType=image/tiff", "Timeout=30", "Authorization=dXNlcjpwYXNz", "NoChunk=" + noChunk, "ChunkSize=4", "LogDir=" };
        }

        [Fact]
        public void PutSendsChunksAndAppendsTheLaterOnes()
        {
            // The exit code is the HTTP status of the last request.
            Assert.Equal(200, Run(Put("0123456789", false)));
            Assert.Equal(new[] { "/content?id=%2Fdoc%3B1.0", "/content?id=%2Fdoc&append=true", "/content?id=%2Fdoc&append=true" }, m_Requests.Select(request => request[1]));
            Assert.Equal("0123456789", string.Concat(m_Requests.Select(request => request[4])));
            Assert.All(m_Requests, request => Assert.Equal(new[] { "PUT", "image/tiff", "Basic dXNlcjpwYXNz" }, new[] { request[0], request[2], request[3] }));
        }

        [Fact]
        public void PutSendsTheWholeFileWithoutChunks()
        {
            Assert.Equal(200, Run(Put("0123456789", true)));
            Assert.Equal("0123456789", m_Requests.Single()[4]);
        }

        [Fact]
        public void PostSavesTheReply()
        {
            string result = Path.Combine(m_Folder, "result.xml");
            Assert.Equal(200, Run("Version=2", "Method=POST", "MediaLink=" + m_Url + "children?id=%2F", "Request=<entry>new</entry>", "Result=" + result, "Authorization=dXNlcjpwYXNz", "LogDir="));
            Assert.Equal(new[] { "POST", "/children?id=%2F", "application/atom+xml; type=entry", "Basic dXNlcjpwYXNz", "<entry>new</entry>" }, m_Requests.Single());
            Assert.Contains("<id>18</id>", File.ReadAllText(result));
        }

        [Fact]
        public void BadArgumentFileGives406AndSavesTheException()
        {
            string[] lines = Put("0123", false);
            // Index 5 is the Timeout line, which must be a number.
            lines[5] = "Timeout=soon";
            // The exit code is the HTTP status, as far as the system keeps it (8 bits here).
            Assert.Equal((int)HttpStatusCode.NotAcceptable & 0xFF, Run(lines) & 0xFF);
            // The tool saves its exception beside the argument file as arguments.bin.
            Exception saved = ObroRo.Alfresco.Exceptions.ExternalExeException.Deserialize(Path.Combine(m_Folder, "arguments.bin"));
            Assert.IsType<FormatException>(saved);
            // An unreadable argument file sends no request.
            Assert.Empty(m_Requests);
        }
    }
}
