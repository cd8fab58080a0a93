using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using CB_Alfresco.Alfresco.Exceptions;
using GALRANIA.Common;
using ObroRo;
using ObroRo.Alfresco.Exceptions;

namespace CB_Alfresco.Alfresco
{
    /// <summary>
    /// This class connects to an Alfresco server: the login web script for a ticket, then the CMIS
    /// 1.1 AtomPub binding. Entries are created and content is sent through ObroRo_Ext.exe.
    /// </summary>
    public class AlfrescoConnector
    {
        #region Private Constants

        private const string AppNamespace = "http://www.w3.org/2007/app";
        private const string AtomNamespace = "http://www.w3.org/2005/Atom";
        private const string CmisNamespace = "http://docs.oasis-open.org/ns/cmis/core/200908/";
        private const string CmisRaNamespace = "http://docs.oasis-open.org/ns/cmis/restatom/200908/";
        private const string TypeDescendants = "http://docs.oasis-open.org/ns/cmis/link/200908/typedescendants";
        private const string AtomPath = "/api/-default-/public/cmis/versions/1.1/atom";

        #endregion Private Constants

        #region Private Fields

        private Log m_Log = new Log(null);
        private string m_Url = string.Empty;
        private string m_Authorization = string.Empty;
        private string m_Ticket;
        private int m_Timeout = 100;
        private XmlDocument m_Service;

        #endregion Private Fields

        #region Public Properties

        public bool Connected { get; private set; }

        public string ServerName { get; private set; } = string.Empty;

        public string ServerVersion { get; private set; } = string.Empty;

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Logs in (Ticket) or keeps the user and password (Basic), then reads the service document.
        /// </summary>
        public void Open(string logDirectory, Uri url, string userName, string password, AuthorizationMode authorization, int timeout)
        {
            // Close comes first, so a second Open logs out the previous ticket and clears the old
            // service document and server name.
            Close();
            m_Log = new Log(logDirectory);
            m_Url = url.ToString().TrimEnd('/');
            m_Timeout = timeout;
            try
            {
                if (AuthorizationMode.Ticket == authorization)
                {
                    // Json escapes the credentials so a quote in the user name or password cannot
                    // end its JSON string early.
                    string reply = HttpWrapper.Post(m_Url + "/service/api/login", string.Format("{{\"username\":\"{0}\",\"password\":\"{1}\"}}", Json(userName), Json(password)));
                    m_Log.Write("Login", reply);
                    // Only a quoted "ticket" value counts. A reply without one is treated as a
                    // server that is not Alfresco, even when the request succeeded.
                    Match ticket = Regex.Match(reply, "\"ticket\"\\s*:\\s*\"([^\"]+)\"");
                    if (!ticket.Success)
                        throw new UrlIsNotAlfresco();
                    m_Ticket = ticket.Groups[1].Value;
                    // In Ticket mode the ticket alone is the authorization text. HttpWrapper.Get
                    // Base64-encodes it into a Basic header, the same way it encodes
                    // "user:password" in the other mode.
                    m_Authorization = m_Ticket;
                }
                else
                {
                    m_Authorization = userName + ":" + password;
                }
                m_Service = Get(AtomUrl, "Service");
            }
            catch (WebException ex)
            {
                // A 401 or 403 from either the login or the service document means bad
                // credentials. Any other HTTP or network failure, including one with no response,
                // means the URL is not an Alfresco server.
                HttpStatusCode? status = (ex.Response as HttpWebResponse)?.StatusCode;
                if (HttpStatusCode.Unauthorized == status || HttpStatusCode.Forbidden == status)
                    throw new InvalidCredentialsException();
                throw new UrlIsNotAlfresco();
            }
            catch (Exception ex) when (!(ex is UrlIsNotAlfresco))
            {
                // Other failures, such as a reply that is not XML, are reported the same way. The
                // filter lets the UrlIsNotAlfresco thrown above pass through unchanged.
                throw new UrlIsNotAlfresco();
            }

            // m_Service is read directly here because Service() refuses to run until Connected is
            // set below.
            XmlNode info = m_Service.SelectSingleNode("app:service/app:workspace/cmisra:repositoryInfo", Namespaces(m_Service));
            if (null == info)
                throw new UrlIsNotAlfresco();
            ServerName = Text(info, "cmis:productName");
            ServerVersion = Text(info, "cmis:productVersion");
            // Set last, so any failure above leaves the connector closed.
            Connected = true;
        }

        /// <summary>
        /// Logs the ticket out; does nothing when not connected.
        /// </summary>
        public void Close()
        {
            // Only a ticket login has something to log out. Delete turns a refused request into a
            // status code, which is ignored, so the state below is still cleared.
            if (Connected && null != m_Ticket)
            {
                HttpWrapper.Delete(m_Url + "/service/api/login/ticket/" + m_Ticket, m_Ticket);
            }
            Connected = false;
            m_Ticket = null;
            m_Service = null;
            ServerName = ServerVersion = string.Empty;
        }

        /// <summary>
        /// The document types of the server, sorted.
        /// </summary>
        public ContentType[] GetContentTypes()
        {
            // Each type keeps its own entry document so GetIndexFields can read its property
            // definitions later. Array.Sort uses the ordering that ContentType defines.
            ContentType[] contentTypes = TypeEntries("cmis:document").Select(entry => new ContentType(Text(entry.DocumentElement, "cmisra:type/cmis:id"), Text(entry.DocumentElement, "cmisra:type/cmis:displayName"), entry)).ToArray();
            Array.Sort(contentTypes);
            return contentTypes;
        }

        /// <summary>
        /// The aspects (CMIS secondary types) of the server, sorted.
        /// </summary>
        public Aspect[] GetAspects()
        {
            Aspect[] aspects = TypeEntries("cmis:secondary").Select(entry => new Aspect(Text(entry.DocumentElement, "cmisra:type/cmis:id"), Text(entry.DocumentElement, "cmisra:type/cmis:displayName"), entry)).ToArray();
            Array.Sort(aspects);
            return aspects;
        }

        /// <summary>
        /// The properties of a type entry, by query name. With creatableOnly, only those that a new
        /// document can be given and that the connector does not set itself (cmis:*).
        /// </summary>
        public IndexField[] GetIndexFields(XmlDocument typeXml, bool creatableOnly)
        {
            var fields = new List<IndexField>();
            // Matches every property definition element (propertyString, propertyDateTime and so
            // on) under the type.
            foreach (XmlNode definition in typeXml.DocumentElement.SelectNodes("cmisra:type/*[starts-with(local-name(), 'property')]", Namespaces(typeXml)))
            {
                string id = Text(definition, "cmis:id");
                // cmis:* properties are skipped because the connector sets the ones it needs
                // (type, name, aspects, description) itself. Read-only ones cannot be given on
                // creation.
                if (creatableOnly && ("readonly" == Text(definition, "cmis:updatability") || id.StartsWith("cmis:")))
                    continue;
                string name = Text(definition, "cmis:queryName");
                // The name falls back to the id when the definition has no query name. UploadFile
                // matches index field keys against this name.
                fields.Add(new IndexField(id, string.IsNullOrEmpty(name) ? id : name, Text(definition, "cmis:propertyType")));
            }
            return fields.ToArray();
        }

        /// <summary>
        /// The subfolders of a folder, or of the root folder when parent is null.
        /// </summary>
        public Folder[] GetFolders(Folder parent)
        {
            // The root children link comes from the service document; a subfolder's link comes
            // from its own entry.
            XmlDocument feed = Get(null == parent ? RootChildren : parent.Link, "Folders");
            var folders = new List<Folder>();
            foreach (XmlNode entry in feed.DocumentElement.SelectNodes("atom:entry", Namespaces(feed)))
            {
                // Documents and other non-folder objects in the feed are skipped.
                if ("cmis:folder" == Property(entry, "cmis:baseTypeId"))
                    folders.Add(new Folder(Property(entry, "cmis:name"), ChildrenLink(entry), parent?.Path));
            }
            // Sorted case-insensitively with the current culture, so the order can differ between
            // machines.
            return folders.OrderBy(folder => folder.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
        }

        /// <summary>
        /// Creates the document remoteName ("folder/.../name", folders made as needed) with its
        /// properties, then sends fileName as its content, whole or in chunks.
        /// </summary>
        public void UploadFile(string fileName, ContentType contentType, Aspect[] aspects, string remoteName, string mimeType, string description, Dictionary<string, string> indexFields, string dateFormat, bool noChunk, int chunkSize, bool checkOut)
        {
            // Empty segments are dropped, so "/a//b/c" gives the folders a and b and the document
            // c. A name made only of slashes is rejected.
            string[] parts = remoteName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (0 == parts.Length)
                throw new Exception("Invalid document name.");

            // Find the folder from the root, creating the missing ones.
            string children = RootChildren;
            string path = string.Empty;
            // Folders made here stay on the server even if a later step of the upload throws.
            foreach (string folder in parts.Take(parts.Length - 1))
            {
                path += "/" + folder;
                // Each level is looked up by its full path, and only a 404 leads to creating it in
                // the parent's children collection. An existing object at that path must have a
                // children link, or ChildrenLink throws.
                XmlDocument entry = GetObjectByPath(path) ?? PostEntry(children, NewEntry("cmis:folder", folder));
                children = ChildrenLink(entry.DocumentElement);
            }

            XmlDocument document = NewEntry(contentType.Id, parts.Last());
            if (0 != aspects.Length)
                AddProperty(document, "Id", "cmis:secondaryObjectTypeIds", aspects.Select(aspect => aspect.Id).ToArray());
            if (!string.IsNullOrEmpty(description))
                AddProperty(document, "String", "cmis:description", description);

            // Fields come from the content type and from every aspect. When two share a name, the
            // first one wins.
            IndexField[] fields = GetIndexFields(contentType.Xml, true).Concat(aspects.SelectMany(aspect => GetIndexFields(aspect.Xml, true))).ToArray();
            // Every key must exist, even with an empty value, so an unknown key fails before the
            // document is posted. Keys must match names exactly, case included.
            foreach (KeyValuePair<string, string> indexField in indexFields)
            {
                IndexField field = fields.FirstOrDefault(f => f.Name == indexField.Key);
                if (null == field)
                    throw new Exception(string.Format("Index field '{0}' does not exist.", indexField.Key));
                // An empty value is left out rather than sent as an empty property.
                if (string.IsNullOrEmpty(indexField.Value))
                    continue;
                // PropertyValue throws for a value that its type cannot parse.
                AddProperty(document, PropertyKind(field.PropertyType), field.Id, PropertyValue(field.PropertyType, indexField.Value, dateFormat));
            }

            // The query is joined with '&' when the children link already has one. checkOut
            // creates the document checked out instead of as a major version.
            XmlDocument created = PostEntry(children + (children.Contains("?") ? "&" : "?") + "versioningState=" + (checkOut ? "checkedout" : "major"), document);
            XmlNode mediaLink = created.DocumentElement.SelectSingleNode("atom:link[@rel='edit-media']/@href", Namespaces(created));
            if (null == mediaLink)
                throw new Exception("The server gave no content link for " + remoteName + ".");

            // NoChunk is written as "True" or "False", and numbers use the invariant culture, so
            // the external process reads them the same on every machine.
            RunExternal("PUT", new[]
            {
                "MediaLink=" + mediaLink.Value,
                "FileName=" + fileName,
                "MimeType=" + mimeType,
                "Timeout=" + m_Timeout.ToString(CultureInfo.InvariantCulture),
                "Authorization=" + EncodedAuthorization,
                "NoChunk=" + noChunk,
                "ChunkSize=" + chunkSize.ToString(CultureInfo.InvariantCulture),
                "LogDir=" + m_Log.Dir,
            }, null);
        }

        #endregion Public Methods

        #region Private Methods

        private string AtomUrl => m_Url + AtomPath;

        /// <summary>
        /// Base64 of the UTF-8 authorization text: the same bytes HttpWrapper.Get puts in its Basic
        /// header.
        /// </summary>
        private string EncodedAuthorization => Convert.ToBase64String(Encoding.UTF8.GetBytes(m_Authorization));

        private string RootChildren => Service("app:service/app:workspace/app:collection[cmisra:collectionType='root']/@href");

        /// <summary>
        /// Looked for beside this assembly's file, not in the current directory.
        /// </summary>
        private string ExternalExe => Path.Combine(Path.GetDirectoryName(typeof(AlfrescoConnector).Assembly.Location), "ObroRo_Ext.exe");

        private string Service(string xpath)
        {
            if (!Connected)
                throw new Exception("Not connected.");
            XmlNode node = m_Service.SelectSingleNode(xpath, Namespaces(m_Service));
            // A missing node means the service document lacks what the connector needs, which is
            // reported as a server that is not Alfresco.
            if (null == node)
                throw new UrlIsNotAlfresco();
            return node.InnerText;
        }

        private XmlDocument Get(string url, string functionName)
        {
            // The URL is logged before the request, so a failing call still leaves a trace.
            m_Log.Write(functionName, url);
            XmlDocument reply = HttpWrapper.Get(url, m_Authorization);
            m_Log.Save(reply, functionName);
            return reply;
        }

        /// <summary>
        /// The entries of every descendant of a base type, nested subtypes included.
        /// </summary>
        private IEnumerable<XmlDocument> TypeEntries(string baseTypeId)
        {
            string link = Service(string.Format("app:service/app:workspace/atom:link[@rel='{0}']/@href", TypeDescendants));
            // depth=-1 asks for subtypes at every level, and includePropertyDefinitions asks for
            // the definitions GetIndexFields reads. For a link with no query this gives
            // "...?typeId=cmis%3Adocument&depth=-1&includePropertyDefinitions=true".
            XmlDocument feed = Get(string.Format("{0}{1}typeId={2}&depth=-1&includePropertyDefinitions=true", link, link.Contains("?") ? "&" : "?", Uri.EscapeDataString(baseTypeId)), "Types");
            var entries = new List<XmlDocument>();
            // //atom:entry also finds entries in the nested children feeds. Entries without a type
            // element are skipped.
            foreach (XmlNode entry in feed.SelectNodes("//atom:entry[cmisra:type]", Namespaces(feed)))
            {
                var xml = new XmlDocument();
                // Each entry is copied into a document of its own, so its DocumentElement is the
                // entry and it stays usable apart from the feed.
                xml.AppendChild(xml.ImportNode(entry, true));
                entries.Add(xml);
            }
            return entries;
        }

        /// <summary>
        /// The entry of the object at a repository path, or null when there is none.
        /// </summary>
        private XmlDocument GetObjectByPath(string path)
        {
            string template = Service("app:service/app:workspace/cmisra:uritemplate[cmisra:type='objectbypath']/cmisra:template");
            // {path} gets the escaped path and every other placeholder is removed:
            // "...?p={path}&f={filter}" with "/a/b" gives "...?p=%2Fa%2Fb&f=".
            string url = Regex.Replace(template.Replace("{path}", Uri.EscapeDataString(path)), @"\{[^}]*\}", string.Empty);
            try
            {
                return Get(url, "ObjectByPath");
            }
            catch (WebException ex) when (HttpStatusCode.NotFound == (ex.Response as HttpWebResponse)?.StatusCode)
            {
                // Only a 404 means the object is absent; other errors still throw.
                return null;
            }
        }

        private static XmlDocument NewEntry(string objectTypeId, string name)
        {
            var entry = new XmlDocument();
            XmlElement root = entry.CreateElement("atom", "entry", AtomNamespace);
            entry.AppendChild(root);
            root.AppendChild(entry.CreateElement("atom", "title", AtomNamespace)).InnerText = name;
            // AddProperty appends to this cmisra:object/cmis:properties element, so it must exist
            // before the first property is added.
            root.AppendChild(entry.CreateElement("cmisra", "object", CmisRaNamespace)).AppendChild(entry.CreateElement("cmis", "properties", CmisNamespace));
            AddProperty(entry, "Id", "cmis:objectTypeId", objectTypeId);
            AddProperty(entry, "String", "cmis:name", name);
            return entry;
        }

        private static void AddProperty(XmlDocument entry, string kind, string id, params string[] values)
        {
            // The element name carries the type, such as propertyString. There is one cmis:value
            // per value, and no values gives an empty property.
            XmlElement property = entry.CreateElement("cmis", "property" + kind, CmisNamespace);
            property.SetAttribute("propertyDefinitionId", id);
            foreach (string value in values)
                property.AppendChild(entry.CreateElement("cmis", "value", CmisNamespace)).InnerText = value;
            entry.DocumentElement.SelectSingleNode("cmisra:object/cmis:properties", Namespaces(entry)).AppendChild(property);
        }

        private static string PropertyKind(string propertyType)
        {
            // Maps CMIS property types to the element suffix; an unknown type is sent as a string.
            switch (propertyType)
            {
                case "boolean": return "Boolean";
                case "integer": return "Integer";
                case "decimal": return "Decimal";
                case "datetime": return "DateTime";
                case "id": return "Id";
                case "uri": return "Uri";
                case "html": return "Html";
                default: return "String";
            }
        }

        /// <summary>
        /// An index value in its property's type: dates are read with the date format.
        /// </summary>
        private static string PropertyValue(string propertyType, string value, string dateFormat)
        {
            switch (propertyType)
            {
                case "datetime":
                    // The 'Z' is a literal: the parsed time is written as it is, with no time zone
                    // conversion.
                    return Utilities.ToDate(dateFormat, value).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
                case "integer":
                    // Non-numeric text throws FormatException, and values outside Int64 throw
                    // OverflowException.
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case "decimal":
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case "boolean":
                    // Convert.ToBoolean accepts only "true" or "false", in any case; other text
                    // throws.
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? "true" : "false";
                default:
                    return value;
            }
        }

        /// <summary>
        /// Creates an entry in a children collection through ObroRo_Ext; returns the new entry.
        /// </summary>
        private XmlDocument PostEntry(string children, XmlDocument entry)
        {
            // The external process writes the created entry to this file.
            string result = TempDirectory.NewShortFileName(".xml");
            m_Log.Save(entry, "Post");
            // Each argument is one line of the argument file, so line breaks in the XML are
            // written as character references, which parse back to the same text.
            RunExternal("POST", new[]
            {
                "MediaLink=" + children,
                "Request=" + entry.OuterXml.Replace("\r", "&#xD;").Replace("\n", "&#xA;"),
                "Result=" + result,
                "Authorization=" + EncodedAuthorization,
                "LogDir=" + m_Log.Dir,
            }, result);
            var reply = new XmlDocument { XmlResolver = null };
            // Loaded only after RunExternal returned without throwing. The resolver is off, so no
            // DTD or entity named in the file is fetched.
            reply.Load(result);
            m_Log.Save(reply, "PostReply");
            return reply;
        }

        /// <summary>
        /// Runs ObroRo_Ext.exe with an argument file; a failure throws the exception it saved, or
        /// the error text of its result file.
        /// </summary>
        private void RunExternal(string method, string[] arguments, string result)
        {
            string argumentFile = TempDirectory.NewShortFileName(".txt");
            // The argument file starts with the version and method lines, followed by one
            // key=value line per argument.
            File.WriteAllLines(argumentFile, new[] { "Version=2", "Method=" + method }.Concat(arguments));
            using (Process process = Process.Start(new ProcessStartInfo(ExternalExe, argumentFile) { UseShellExecute = false, CreateNoWindow = true }))
            {
                // Waits with no time limit until the process exits.
                process.WaitForExit();
                // The process reports success with exit code 200.
                if ((int)HttpStatusCode.OK == process.ExitCode)
                    return;
                // Failure details are looked for in this order: an exception saved beside the
                // argument file with the .bin extension, then the result file text, then a message
                // with the exit code.
                Exception exception = ExternalExeException.Deserialize(Path.ChangeExtension(argumentFile, ".bin"));
                if (null != exception)
                    throw exception;
                if (null != result && File.Exists(result))
                    throw new Exception(File.ReadAllText(result));
                throw new Exception(string.Format("{0} {1} failed ({2}).", Path.GetFileName(ExternalExe), method, process.ExitCode));
            }
        }

        private static string ChildrenLink(XmlNode entry)
        {
            // Only the down link of feed type is taken; down links with another type are ignored.
            XmlNode link = entry.SelectSingleNode("atom:link[@rel='down' and @type='application/atom+xml;type=feed']/@href", Namespaces(entry.OwnerDocument));
            if (null == link)
                throw new Exception("The server gave no children link for " + Property(entry, "cmis:name") + ".");
            return link.Value;
        }

        private static string Property(XmlNode entry, string id)
        {
            // Matches the property by id whatever its kind element is. A missing property gives an
            // empty string.
            return Text(entry, string.Format("cmisra:object/cmis:properties/*[@propertyDefinitionId='{0}']/cmis:value", id));
        }

        private static string Text(XmlNode node, string xpath)
        {
            // A document's OwnerDocument is null, so a document node supplies its own name table.
            XmlNode found = node.SelectSingleNode(xpath, Namespaces(node as XmlDocument ?? node.OwnerDocument));
            return null == found ? string.Empty : found.InnerText;
        }

        private static XmlNamespaceManager Namespaces(XmlDocument xml)
        {
            // These prefixes belong to the connector and need not match the ones in the server
            // XML; only the namespace URIs must match.
            var namespaces = new XmlNamespaceManager(xml.NameTable);
            namespaces.AddNamespace("app", AppNamespace);
            namespaces.AddNamespace("atom", AtomNamespace);
            namespaces.AddNamespace("cmis", CmisNamespace);
            namespaces.AddNamespace("cmisra", CmisRaNamespace);
            return namespaces;
        }

        private static string Json(string text)
        {
            // Backslashes are escaped first, so the ones added for quotes are not doubled: a"b\
            // becomes a\"b\\.
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #endregion Private Methods
    }
}
