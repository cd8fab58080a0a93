using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace CB_Alfresco.Alfresco
{
    /// <summary>
    /// This internal class wraps the HTTP access to the CMIS server.
    /// </summary>
    internal class HttpWrapper
    {
        #region Private Constants

        /// <summary>
        /// One mebibyte, 1024 * 1024 bytes.
        /// </summary>
        private const int ChunkSize = 1048576;

        #endregion Private Constants

        #region Internal Methods

        /// <summary>
        /// Sends a JSON body and returns the raw reply text; no authorization header is set on this
        /// path.
        /// </summary>
        internal static string Post(string command, string jsonRequest)
        {
            // Create the request object.
            byte[] bytes = Encoding.UTF8.GetBytes(jsonRequest);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(command);
            request.KeepAlive = false;
            request.ContentType = "application/json";
            request.Method = "Post";
            // Length is the UTF-8 byte count, not the string length, so non-ASCII text still
            // matches the body sent.
            request.ContentLength = bytes.Length;

            // make sure TLS 1.2 is turned back on before the request stream connects.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }

            return Reply(request);
        }

        /// <summary>
        /// authorization is the plain "user:password" text; it is Base64-encoded here into a Basic
        /// header, and a null or empty value sends no header.
        /// </summary>
        internal static XmlDocument Get(string command, string authorization)
        {
            // Create the request object.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(command);
            if (!string.IsNullOrEmpty(authorization))
            {
                // Setting the header directly sends credentials on the first request instead of
                // waiting for a challenge.
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(authorization));
            }

            request.KeepAlive = false;
            request.ContentType = "text/xml";
            request.Method = "GET";
            return XmlReply(request);
        }

        /// <summary>
        /// This method gets the XML content from the specified URL.
        /// </summary>
        /// <param name="command">The URL to go to.</param>
        /// <returns>The xml reply from the server.</returns>
        internal static XmlDocument Get(string command)
        {
            // No user name means no credentials are attached.
            return Get(command, null, null);
        }

        /// <summary>
        /// Credentials are offered only when the server challenges; a null userName sends none.
        /// </summary>
        internal static XmlDocument Get(string command, string userName, string password)
        {
            // Create the request object.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(command);

            if (userName != null)
            {
                request.Credentials = new NetworkCredential(userName, password);
            }

            request.KeepAlive = false;
            request.ContentType = "text/xml";
            request.Method = "GET";
            return XmlReply(request);
        }

        /// <summary>
        /// Returns the server status, or BadRequest for any failure, including network errors and
        /// non-success replies that GetResponse throws on.
        /// </summary>
        internal static HttpStatusCode Delete(string command, string authorization)
        {
            // Create the request object.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(command);
            if (!string.IsNullOrEmpty(authorization))
            {
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(authorization));
            }

            request.Method = "DELETE";

            // make sure TLS 1.2 is turned back on. Can only be set at program level, not in the http request.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            // ask for the reply using try catch to catch errors
            try
            {
                // ask for the reply using try catch to catch errors
                using (HttpWebResponse reply = (HttpWebResponse)request.GetResponse())
                {
                    return reply.StatusCode;
                }
            }
            catch (Exception)
            {
                return HttpStatusCode.BadRequest;
            }
        }


        /// <summary>
        /// Unlike Delete, failures here throw to the caller rather than being mapped to a status
        /// code.
        /// </summary>
        internal static HttpStatusCode Put(string command, string xmlRequest, string authorization)
        {
            // Create the request object.
            byte[] bytes = Encoding.UTF8.GetBytes(xmlRequest);

            // Create the request object.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(command);
            if (!string.IsNullOrEmpty(authorization))
            {
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(authorization));
            }

            request.KeepAlive = false;
            request.ContentType = "application/atom+xml; type=entry";
            request.Method = "PUT";

            request.ContentLength = bytes.Length;

            // make sure TLS 1.2 is turned back on. Can only be set at program level, not in the http request.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }

            // ask for the reply
            using (HttpWebResponse reply = (HttpWebResponse)request.GetResponse())
            {
                return reply.StatusCode;
            }
        }

        #endregion Internal Methods

        #region Private Methods

        private static string Reply(HttpWebRequest request)
        { // make sure TLS 1.2 is turned back on. Can only be set at program level, not in the http request.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            // ask for the reply
            using (WebResponse reply = request.GetResponse())
            {
                using (Stream stream = reply.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Parses the reply as XML with external entity resolution turned off; any parse failure
        /// becomes a generic exception.
        /// </summary>
        private static XmlDocument XmlReply(HttpWebRequest request)
        { // make sure TLS 1.2 is turned back on. Can only be set at program level, not in the http request.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            // ask for the reply
            using (WebResponse reply = request.GetResponse())
            {
                using (Stream stream = reply.GetResponseStream())
                {
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        // Prevents the parser from fetching DTDs or external entities named in the
                        // server reply.
                        reader.XmlResolver = null;
                        XmlDocument xml = new XmlDocument();
                        try
                        {
                            xml.Load(reader);
                        }
                        catch (Exception)
                        {
                            // The original parse error is discarded, so only this message reaches
                            // the caller.
                            throw new Exception("Invalid xml server reply.");
                        }
                        return xml;
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
