// STAND-IN: a small repository server in place of Alfresco, which these machines don't have. It
// serves Alfresco's login web script and the part of the CMIS 1.1 AtomPub binding that the connector
// speaks (see shared/cmis-notes.md), on http://127.0.0.1:<port>/alfresco and nothing else. Its
// repository is a folder tree on disk: a directory per repository folder, each document's content
// as a file and its properties beside it in "<name>.properties" (one "id=value" line a value). Its
// types, aspects and users come from model.txt. Every reply is computed from the request and the
// repository.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace CmisServer
{
    public class Server
    {
        private const string AppNs = "http://www.w3.org/2007/app";
        private const string AtomNs = "http://www.w3.org/2005/Atom";
        private const string CmisNs = "http://docs.oasis-open.org/ns/cmis/core/200908/";
        private const string CmisRaNs = "http://docs.oasis-open.org/ns/cmis/restatom/200908/";
        private const string AtomPath = "/api/-default-/public/cmis/versions/1.1/atom";
        private const string PropertiesExtension = ".properties";

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_Base;
        private readonly string m_Root;
        private readonly Model m_Model;
        private readonly Dictionary<string, string> m_Tickets = new Dictionary<string, string>();
        private Thread m_Thread;

        public Server(int port, string repositoryFolder, Model model)
        {
            m_Base = string.Format("http://127.0.0.1:{0}/alfresco", port);
            m_Root = Path.GetFullPath(repositoryFolder);
            m_Model = model;
            Directory.CreateDirectory(m_Root);
            m_Listener.Prefixes.Add(m_Base + "/");
            m_Listener.Prefixes.Add(string.Format("http://localhost:{0}/alfresco/", port));
        }

        public string Url => m_Base;

        private string Atom => m_Base + AtomPath;

        /// <summary>Starts serving on a thread of its own.</summary>
        public void Start()
        {
            m_Listener.Start();
            m_Thread = new Thread(Serve) { IsBackground = true };
            m_Thread.Start();
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Reply reply)
                {
                    Send(context.Response, reply.Status, "text/plain", Encoding.UTF8.GetBytes(reply.Message));
                }
                catch (Exception ex)
                {
                    Send(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
                Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Response.StatusCode);
            }
        }

        /// <summary>An HTTP error reply.</summary>
        private class Reply : Exception
        {
            internal readonly int Status;

            internal Reply(int status, string message) : base(message)
            {
                Status = status;
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.Substring("/alfresco".Length);
            string method = request.HttpMethod;
            if ("/service/api/login" == path && "POST" == method)
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string user = JsonValue(body, "username"), password = JsonValue(body, "password");
                if (null == user || !m_Model.Users.TryGetValue(user, out string expected) || expected != password)
                    throw new Reply(403, "Login failed.");
                string ticket = "TICKET_" + Guid.NewGuid().ToString("N");
                // Tickets here stay valid until deleted or until the server stops, unlike
                // Alfresco's, which expire.
                m_Tickets[ticket] = user;
                Send(response, 200, "application/json", Encoding.UTF8.GetBytes("{\"data\":{\"ticket\":\"" + ticket + "\"}}"));
                return;
            }

            string userName = Authenticate(request);
            if (null == userName)
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"Alfresco\"");
                throw new Reply(401, "Unauthorized.");
            }

            if (path.StartsWith("/service/api/login/ticket/") && "DELETE" == method)
            {
                if (!m_Tickets.Remove(path.Substring("/service/api/login/ticket/".Length)))
                    throw new Reply(404, "Unknown ticket.");
                Send(response, 200, "application/json", Encoding.UTF8.GetBytes("{}"));
                return;
            }

            // Any route not handled below gives 404, though Alfresco serves many more CMIS calls
            // under this path.
            if (!path.StartsWith(AtomPath))
                throw new Reply(404, "Not found.");
            string query = request.QueryString["id"];
            switch (method + " " + path.Substring(AtomPath.Length))
            {
                case "GET ":
                    SendXml(response, 200, "application/atomsvc+xml", ServiceDocument());
                    return;
                case "GET /typedesc":
                    SendXml(response, 200, "application/atom+xml;type=feed", TypeFeed(FindType(request.QueryString["typeId"]), "-1" == request.QueryString["depth"] ? int.MaxValue : ToInt(request.QueryString["depth"], 1)));
                    return;
                case "GET /type":
                    SendXml(response, 200, "application/atom+xml;type=entry", TypeEntry(null, FindType(query), 0).OwnerDocument);
                    return;
                case "GET /id":
                    SendXml(response, 200, "application/atom+xml;type=entry", ObjectEntry(null, ObjectPath(query)).OwnerDocument);
                    return;
                case "GET /path":
                    SendXml(response, 200, "application/atom+xml;type=entry", ObjectEntry(null, Local(request.QueryString["path"])).OwnerDocument);
                    return;
                case "GET /children":
                    SendXml(response, 200, "application/atom+xml;type=feed", Children(FolderPath(query)));
                    return;
                case "POST /children":
                    string created = Create(FolderPath(query), request, userName);
                    response.AddHeader("Location", Atom + "/id?id=" + Uri.EscapeDataString(Id(created)));
                    SendXml(response, 201, "application/atom+xml;type=entry", ObjectEntry(null, created).OwnerDocument);
                    return;
                case "PUT /content":
                    string document = ObjectPath(query);
                    if (!File.Exists(document + PropertiesExtension))
                        throw new Reply(404, "Not a document.");
                    bool hadContent = File.Exists(document);
                    bool append = "true" == request.QueryString["append"];
                    using (var file = new FileStream(document, append ? FileMode.Append : FileMode.Create))
                        request.InputStream.CopyTo(file);
                    var properties = ReadProperties(document);
                    properties["cmis:contentStreamMimeType"] = new List<string> { request.ContentType ?? "application/octet-stream" };
                    properties["cmis:contentStreamLength"] = new List<string> { new FileInfo(document).Length.ToString(CultureInfo.InvariantCulture) };
                    WriteProperties(document, properties);
                    Send(response, append || hadContent ? 200 : 201, "text/plain", new byte[0]);
                    return;
            }
            throw new Reply(404, "Not found.");
        }

        /// <summary>The user of the request's Basic authorization: user:password, or a ticket.</summary>
        private string Authenticate(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (null == header || !header.StartsWith("Basic "))
                return null;
            string text;
            try
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            int colon = text.IndexOf(':');
            if (-1 != colon)
                return m_Model.Users.TryGetValue(text.Substring(0, colon), out string password) && password == text.Substring(colon + 1) ? text.Substring(0, colon) : null;
            return m_Tickets.TryGetValue(text, out string user) ? user : null;
        }

        private XmlDocument ServiceDocument()
        {
            var xml = NewDocument();
            XmlElement workspace = Add(Add(xml, AppNs, "app:service"), AppNs, "app:workspace");
            Add(workspace, AtomNs, "atom:title", "-default-");
            XmlElement info = Add(workspace, CmisRaNs, "cmisra:repositoryInfo");
            Add(info, CmisNs, "cmis:repositoryId", "-default-");
            Add(info, CmisNs, "cmis:repositoryName", "Main Repository");
            Add(info, CmisNs, "cmis:vendorName", "Stand-in");
            Add(info, CmisNs, "cmis:productName", "Stand-in CMIS server");
            Add(info, CmisNs, "cmis:productVersion", "1.0");
            // The root folder id is "/", because every object id here is a repository path, unlike
            // Alfresco, whose ids are node references.
            Add(info, CmisNs, "cmis:rootFolderId", "/");
            Add(info, CmisNs, "cmis:cmisVersionSupported", "1.1");
            // The types and checkedout collections are announced but have no route, so fetching
            // them gives 404, while Alfresco serves both.
            foreach (string[] collection in new[] { new[] { "root", "/children?id=%2F" }, new[] { "types", "/types" }, new[] { "checkedout", "/checkedout" } })
            {
                XmlElement element = Add(workspace, AppNs, "app:collection");
                element.SetAttribute("href", Atom + collection[1]);
                Add(element, AtomNs, "atom:title", collection[0] + " collection");
                Add(element, CmisRaNs, "cmisra:collectionType", collection[0]);
            }
            Link(workspace, "http://docs.oasis-open.org/ns/cmis/link/200908/typedescendants", "application/atom+xml;type=feed", Atom + "/typedesc");
            foreach (string[] template in new[] { new[] { "objectbyid", "/id?id={id}&filter={filter}", "entry" }, new[] { "objectbypath", "/path?path={path}&filter={filter}", "entry" }, new[] { "typebyid", "/type?id={id}", "entry" } })
            {
                XmlElement element = Add(workspace, CmisRaNs, "cmisra:uritemplate");
                Add(element, CmisRaNs, "cmisra:template", Atom + template[1]);
                Add(element, CmisRaNs, "cmisra:type", template[0]);
                Add(element, CmisRaNs, "cmisra:mediatype", "application/atom+xml;type=" + template[2]);
            }
            return xml;
        }

        private Model.Type FindType(string id)
        {
            Model.Type type = m_Model.Types.FirstOrDefault(t => t.Id == id);
            if (null == type)
                throw new Reply(404, "Unknown type: " + id);
            return type;
        }

        private XmlDocument TypeFeed(Model.Type parent, int depth)
        {
            var xml = NewDocument();
            XmlElement feed = Add(xml, AtomNs, "atom:feed");
            Add(feed, AtomNs, "atom:title", parent.Id + " descendants");
            foreach (Model.Type child in m_Model.Types.Where(t => t.ParentId == parent.Id))
                TypeEntry(feed, child, depth - 1);
            return xml;
        }

        private XmlElement TypeEntry(XmlElement parent, Model.Type type, int depth)
        {
            XmlElement entry = Entry(parent, "urn:type:" + type.Id, type.DisplayName);
            Link(entry, "self", "application/atom+xml;type=entry", Atom + "/type?id=" + Uri.EscapeDataString(type.Id));
            XmlElement definition = Add(entry, CmisRaNs, "cmisra:type");
            Add(definition, CmisNs, "cmis:id", type.Id);
            Add(definition, CmisNs, "cmis:localName", type.Id.Split(':').Last());
            Add(definition, CmisNs, "cmis:displayName", type.DisplayName);
            Add(definition, CmisNs, "cmis:queryName", type.Id);
            Add(definition, CmisNs, "cmis:baseId", m_Model.BaseOf(type).Id);
            if (null != type.ParentId)
                Add(definition, CmisNs, "cmis:parentId", type.ParentId);
            Add(definition, CmisNs, "cmis:creatable", type.Creatable ? "true" : "false");
            foreach (Model.Property property in m_Model.PropertiesOf(type))
            {
                XmlElement element = Add(definition, CmisNs, "cmis:property" + Kind(property.PropertyType) + "Definition");
                Add(element, CmisNs, "cmis:id", property.Id);
                Add(element, CmisNs, "cmis:localName", property.Id.Split(':').Last());
                Add(element, CmisNs, "cmis:displayName", property.DisplayName);
                Add(element, CmisNs, "cmis:queryName", property.Id);
                Add(element, CmisNs, "cmis:propertyType", property.PropertyType);
                // Only cmis:secondaryObjectTypeIds is reported as multi-valued, whatever the model
                // says, while a real CMIS repository reports each property's own cardinality.
                Add(element, CmisNs, "cmis:cardinality", "cmis:secondaryObjectTypeIds" == property.Id ? "multi" : "single");
                Add(element, CmisNs, "cmis:updatability", property.Updatability);
                Add(element, CmisNs, "cmis:inherited", property.Owner == type ? "false" : "true");
                // Only cmis:name and cmis:objectTypeId are ever marked required, unlike Alfresco,
                // where a model property can be mandatory.
                Add(element, CmisNs, "cmis:required", "cmis:name" == property.Id || "cmis:objectTypeId" == property.Id ? "true" : "false");
            }
            if (0 < depth && m_Model.Types.Any(t => t.ParentId == type.Id))
                Add(entry, CmisRaNs, "cmisra:children").AppendChild(entry.OwnerDocument.ImportNode(TypeFeed(type, depth).DocumentElement, true));
            return entry;
        }

        private static string Kind(string propertyType)
        {
            return "datetime" == propertyType ? "DateTime" : char.ToUpperInvariant(propertyType[0]) + propertyType.Substring(1);
        }

        // ---------------------------------------------------------- Objects

        /// <summary>The local path of a repository path such as "/Sites/a".</summary>
        private string Local(string repositoryPath)
        {
            if (string.IsNullOrEmpty(repositoryPath) || '/' != repositoryPath[0])
                throw new Reply(400, "Invalid path: " + repositoryPath);
            string[] names = repositoryPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Any(name => "." == name || ".." == name || name.EndsWith(PropertiesExtension)))
                throw new Reply(400, "Invalid path: " + repositoryPath);
            string local = Path.Combine(new[] { m_Root }.Concat(names).ToArray());
            if (!Directory.Exists(local) && !File.Exists(local + PropertiesExtension))
                throw new Reply(404, "Not found: " + repositoryPath);
            return local;
        }

        /// <summary>The local path of an object id: its repository path, less any ";version".</summary>
        private string ObjectPath(string id)
        {
            if (null == id)
                throw new Reply(400, "No id.");
            int version = id.LastIndexOf(';');
            return Local(-1 == version ? id : id.Substring(0, version));
        }

        private string FolderPath(string id)
        {
            string local = ObjectPath(id);
            if (!Directory.Exists(local))
                throw new Reply(400, "Not a folder: " + id);
            return local;
        }

        private string RepositoryPath(string local)
        {
            return "/" + local.Substring(m_Root.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
        }

        /// <summary>
        /// A document's id adds ";" and its version label to the path, for example "/Sites/a;1.0",
        /// unlike Alfresco's node references.
        /// </summary>
        private string Id(string local)
        {
            if (Directory.Exists(local))
                return RepositoryPath(local);
            return RepositoryPath(local) + ";" + ReadProperties(local)["cmis:versionLabel"][0];
        }

        private XmlDocument Children(string folder)
        {
            var xml = NewDocument();
            XmlElement feed = Add(xml, AtomNs, "atom:feed");
            Add(feed, AtomNs, "atom:title", RepositoryPath(folder));
            foreach (string child in Directory.GetDirectories(folder).Concat(Directory.GetFiles(folder, "*" + PropertiesExtension).Select(file => file.Substring(0, file.Length - PropertiesExtension.Length))).OrderBy(name => name, StringComparer.Ordinal))
                ObjectEntry(feed, child);
            return xml;
        }

        private XmlElement ObjectEntry(XmlElement parent, string local)
        {
            bool folder = Directory.Exists(local);
            string id = Id(local);
            string name = local == m_Root ? string.Empty : Path.GetFileName(local);
            XmlElement entry = Entry(parent, "urn:object:" + id, name);
            Link(entry, "self", "application/atom+xml;type=entry", Atom + "/id?id=" + Uri.EscapeDataString(id));
            if (folder)
                Link(entry, "down", "application/atom+xml;type=feed", Atom + "/children?id=" + Uri.EscapeDataString(id));
            else
                Link(entry, "edit-media", null, Atom + "/content?id=" + Uri.EscapeDataString(id));
            XmlElement properties = Add(Add(entry, CmisRaNs, "cmisra:object"), CmisNs, "cmis:properties");
            var values = folder ? new Dictionary<string, List<string>> { { "cmis:objectTypeId", new List<string> { "cmis:folder" } }, { "cmis:path", new List<string> { RepositoryPath(local) } } } : ReadProperties(local);
            values["cmis:objectId"] = new List<string> { id };
            values["cmis:baseTypeId"] = new List<string> { folder ? "cmis:folder" : "cmis:document" };
            values["cmis:name"] = new List<string> { name };
            foreach (KeyValuePair<string, List<string>> value in values)
            {
                Model.Property definition = m_Model.Types.SelectMany(t => m_Model.PropertiesOf(t)).FirstOrDefault(p => p.Id == value.Key);
                XmlElement property = Add(properties, CmisNs, "cmis:property" + Kind(definition?.PropertyType ?? "string"));
                property.SetAttribute("propertyDefinitionId", value.Key);
                foreach (string text in value.Value)
                    Add(property, CmisNs, "cmis:value", text);
            }
            return entry;
        }

        /// <summary>Creates the folder or document of a POSTed entry; returns its local path.</summary>
        private string Create(string folder, HttpListenerRequest request, string userName)
        {
            var entry = new XmlDocument { XmlResolver = null };
            try
            {
                entry.Load(request.InputStream);
            }
            catch (XmlException ex)
            {
                throw new Reply(400, "Invalid entry: " + ex.Message);
            }
            var namespaces = new XmlNamespaceManager(entry.NameTable);
            namespaces.AddNamespace("atom", AtomNs);
            namespaces.AddNamespace("cmis", CmisNs);
            namespaces.AddNamespace("cmisra", CmisRaNs);
            var values = new Dictionary<string, List<string>>();
            foreach (XmlElement property in entry.SelectNodes("/atom:entry/cmisra:object/cmis:properties/*", namespaces))
                values[property.GetAttribute("propertyDefinitionId")] = property.SelectNodes("cmis:value", namespaces).Cast<XmlNode>().Select(value => value.InnerText).ToList();

            string name = values.TryGetValue("cmis:name", out var names) && 1 == names.Count ? names[0] : null;
            if (string.IsNullOrEmpty(name) || name.Contains("/") || name.Contains("\\") || "." == name || ".." == name || name.EndsWith(PropertiesExtension))
                throw new Reply(400, "Invalid cmis:name.");
            Model.Type type = values.TryGetValue("cmis:objectTypeId", out var typeIds) && 1 == typeIds.Count ? m_Model.Types.FirstOrDefault(t => t.Id == typeIds[0]) : null;
            if (null == type || !type.Creatable)
                throw new Reply(400, "Invalid cmis:objectTypeId.");
            string local = Path.Combine(folder, name);
            if (Directory.Exists(local) || File.Exists(local + PropertiesExtension))
                throw new Reply(409, "The name is already used: " + name);

            string baseId = m_Model.BaseOf(type).Id;
            // A folder is made with no properties stored, so any other values sent are dropped
            // without a check, unlike Alfresco, which validates and keeps them.
            if ("cmis:folder" == baseId)
            {
                Directory.CreateDirectory(local);
                return local;
            }
            if ("cmis:document" != baseId)
                throw new Reply(400, "Not a document or folder type: " + type.Id);

            var types = new List<Model.Type> { type };
            foreach (string aspectId in values.TryGetValue("cmis:secondaryObjectTypeIds", out var aspectIds) ? aspectIds : new List<string>())
            {
                Model.Type aspect = m_Model.Types.FirstOrDefault(t => t.Id == aspectId);
                if (null == aspect || "cmis:secondary" != m_Model.BaseOf(aspect).Id)
                    throw new Reply(400, "Unknown aspect: " + aspectId);
                types.Add(aspect);
            }
            List<Model.Property> definitions = types.SelectMany(t => m_Model.PropertiesOf(t)).ToList();
            foreach (KeyValuePair<string, List<string>> value in values)
            {
                Model.Property definition = definitions.FirstOrDefault(p => p.Id == value.Key);
                if (null == definition || ("readonly" == definition.Updatability))
                    throw new Reply(400, "Property not allowed: " + value.Key);
                foreach (string text in value.Value)
                    if (!Valid(definition.PropertyType, text))
                        throw new Reply(400, string.Format("Invalid {0} value for {1}: {2}", definition.PropertyType, value.Key, text));
            }
            // A checked-out document is marked only by its label and flag, with no separate
            // private working copy as Alfresco makes.
            bool checkedOut = "checkedout" == request.QueryString["versioningState"];
            values.Remove("cmis:name");
            values["cmis:versionLabel"] = new List<string> { checkedOut ? "pwc" : "1.0" };
            values["cmis:isVersionSeriesCheckedOut"] = new List<string> { checkedOut ? "true" : "false" };
            values["cmis:createdBy"] = new List<string> { userName };
            WriteProperties(local, values);
            return local;
        }

        private static bool Valid(string propertyType, string text)
        {
            switch (propertyType)
            {
                case "integer": return long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _);
                case "decimal": return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out _);
                case "boolean": return "true" == text || "false" == text;
                case "datetime": return DateTime.TryParseExact(text, new[] { "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:ss.fffzzz" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
                default: return true;
            }
        }

        private static Dictionary<string, List<string>> ReadProperties(string document)
        {
            var values = new Dictionary<string, List<string>>();
            foreach (string line in File.ReadAllLines(document + PropertiesExtension))
            {
                int equals = line.IndexOf('=');
                if (0 < equals)
                {
                    string key = line.Substring(0, equals);
                    if (!values.ContainsKey(key))
                        values[key] = new List<string>();
                    values[key].Add(line.Substring(equals + 1));
                }
            }
            return values;
        }

        private static void WriteProperties(string document, Dictionary<string, List<string>> values)
        {
            File.WriteAllLines(document + PropertiesExtension, values.SelectMany(value => value.Value.Select(text => value.Key + "=" + text.Replace("\r", " ").Replace("\n", " "))));
        }

        // ---------------------------------------------------------- XML and HTTP

        private static XmlDocument NewDocument()
        {
            var xml = new XmlDocument();
            xml.AppendChild(xml.CreateXmlDeclaration("1.0", "utf-8", null));
            return xml;
        }

        private static XmlElement Add(XmlNode parent, string ns, string qualifiedName, string text = null)
        {
            XmlDocument owner = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement element = owner.CreateElement(qualifiedName, ns);
            if (null != text)
                element.InnerText = text;
            parent.AppendChild(element);
            return element;
        }

        private static XmlElement Entry(XmlElement parent, string id, string title)
        {
            XmlElement entry = null == parent ? Add(NewDocument(), AtomNs, "atom:entry") : Add(parent, AtomNs, "atom:entry");
            entry.SetAttribute("xmlns:app", AppNs);
            entry.SetAttribute("xmlns:cmis", CmisNs);
            entry.SetAttribute("xmlns:cmisra", CmisRaNs);
            Add(entry, AtomNs, "atom:id", id);
            Add(entry, AtomNs, "atom:title", title);
            // atom:updated is the time of the reply, not the object's last modification as a real
            // CMIS server gives.
            Add(entry, AtomNs, "atom:updated", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture));
            return entry;
        }

        private static void Link(XmlElement parent, string rel, string type, string href)
        {
            XmlElement link = Add(parent, AtomNs, "atom:link");
            link.SetAttribute("rel", rel);
            if (null != type)
                link.SetAttribute("type", type);
            link.SetAttribute("href", href);
        }

        private static int ToInt(string text, int defaultValue)
        {
            return int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        /// <summary>A string value of a flat JSON object, or null.</summary>
        private static string JsonValue(string json, string name)
        {
            Match match = Regex.Match(json, "\"" + name + "\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            return match.Success ? Regex.Unescape(match.Groups[1].Value) : null;
        }

        private static void SendXml(HttpListenerResponse response, int status, string contentType, XmlDocument xml)
        {
            using (var stream = new MemoryStream())
            {
                xml.Save(stream);
                Send(response, status, contentType, stream.ToArray());
            }
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }
    }
}
