using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CB_Alfresco.Alfresco;
using CB_Alfresco.Alfresco.Exceptions;
using GALRANIA.Common;
using ObroRo;
using Xunit;

namespace Tests
{
    /// <summary>The repository connector against the stand-in server.</summary>
    public class ConnectorTests : IDisposable
    {
        private readonly Repository m_Repository = new Repository();
        private readonly AlfrescoConnector m_Connector = new AlfrescoConnector();

        public ConnectorTests()
        {
            // xUnit builds a new instance for each test, so every test opens its own temp
            // directory and closes it in Dispose.
            TempDirectory.Open("ConnectorTests", 1000);
        }

        public void Dispose()
        {
            m_Connector.Close();
            TempDirectory.Close();
            m_Repository.Dispose();
        }

        private void Open(AuthorizationMode mode, string password = "admin")
        {
            m_Connector.Open(string.Empty, m_Repository.Url, "admin", password, mode, 30);
        }

        private void Upload(string name, byte[] content, Dictionary<string, string> indexFields, bool checkOut, int chunkSize)
        {
            // A fresh folder for each upload keeps the local doc.tif from colliding. The remote
            // name comes from the name argument, not from this file.
            string file = Path.Combine(Support.NewFolder(), "doc.tif");
            File.WriteAllBytes(file, content);
            // Single throws if the invoice type is missing or listed twice.
            ContentType invoice = m_Connector.GetContentTypes().Single(type => "D:acme:invoice" == type.Id);
            Aspect[] aspects = m_Connector.GetAspects().Where(aspect => "P:acme:dated" == aspect.Id).ToArray();
            // Index dates are read as DD.MM.YYYY, so "01.05.2024" is stored as
            // 2024-05-01T00:00:00.000Z.
            m_Connector.UploadFile(file, invoice, aspects, name, "image/tiff", "Scanned invoice", indexFields, "DD.MM.YYYY", false, chunkSize, checkOut);
        }

        [Theory]
        [InlineData(AuthorizationMode.Ticket)]
        [InlineData(AuthorizationMode.BasicAuthentication)]
        public void ConnectsAndShowsTheServer(AuthorizationMode mode)
        {
            Open(mode);
            Assert.True(m_Connector.Connected);
            // Name and version are joined by one space.
            Assert.Equal("Stand-in CMIS server 1.0", m_Connector.ServerName + " " + m_Connector.ServerVersion);
            m_Connector.Close();
            Assert.False(m_Connector.Connected);
        }

        [Theory]
        [InlineData(AuthorizationMode.Ticket)]
        [InlineData(AuthorizationMode.BasicAuthentication)]
        public void WrongPasswordIsRefused(AuthorizationMode mode)
        {
            // Both modes must refuse with the same exception and leave the connector closed.
            Assert.Throws<InvalidCredentialsException>(() => Open(mode, "wrong"));
            Assert.False(m_Connector.Connected);
        }

        [Fact]
        public void UrlWithoutTheServiceIsNotTheServer()
        {
            // The server answers under its own URL only, so a longer path is refused as not being
            // the server.
            Assert.Throws<UrlIsNotAlfresco>(() => m_Connector.Open(string.Empty, new Uri(m_Repository.Url + "/elsewhere"), "admin", "admin", AuthorizationMode.BasicAuthentication, 30));
        }

        [Fact]
        public void ListsContentTypesAspectsAndTheirFields()
        {
            Open(AuthorizationMode.Ticket);
            ContentType[] types = m_Connector.GetContentTypes();
            // Types come in name order and print as "Name (Id)", which makes types[1] the invoice.
            Assert.Equal(new[] { "Contract (D:acme:contract)", "Invoice (D:acme:invoice)" }, types.Select(type => type.ToString()));
            Assert.Equal(new[] { "Classified (P:acme:classified)", "Dated (P:acme:dated)" }, m_Connector.GetAspects().Select(aspect => aspect.ToString()));
            // Read-only properties and the cmis:* ones the connector sets itself are left out.
            Assert.Equal(new[] { "acme:invoiceNumber", "acme:amount", "acme:invoiceDate" }, m_Connector.GetIndexFields(types[1].Xml, true).Select(field => field.Name));
            // With false, the cmis:* fields are listed too.
            Assert.Contains(m_Connector.GetIndexFields(types[1].Xml, false), field => "cmis:objectId" == field.Id);
        }

        [Fact]
        public void BrowsesFolders()
        {
            Directory.CreateDirectory(m_Repository.Local("Sites/a"));
            Directory.CreateDirectory(m_Repository.Local("Sites/b"));
            Open(AuthorizationMode.BasicAuthentication);
            // GetFolders(null) gives the top level, which holds only Sites here.
            Folder sites = m_Connector.GetFolders(null).Single();
            // Paths are relative to the root and use slashes.
            Assert.Equal(new[] { "Sites/a", "Sites/b" }, m_Connector.GetFolders(sites).Select(folder => folder.Path));
        }

        [Fact]
        public void UploadsInChunksWithAspectDescriptionAndDate()
        {
            Open(AuthorizationMode.Ticket);
            byte[] content = Support.Tiff(40, 7);
            // An empty value is left out rather than sent, as the last assertion checks.
            Upload("Sites/Invoices/INV-1.tif", content, new Dictionary<string, string> { { "acme:invoiceNumber", "INV-1" }, { "acme:invoiceDate", "01.05.2024" }, { "acme:amount", "1200" }, { "acme:receivedDate", "" } }, false, 256);
            Assert.Equal(content, File.ReadAllBytes(m_Repository.Local("Sites/Invoices/INV-1.tif")));
            string[] properties = m_Repository.Properties("Sites/Invoices/INV-1.tif");
            Assert.Contains("cmis:objectTypeId=D:acme:invoice", properties);
            Assert.Contains("cmis:secondaryObjectTypeIds=P:acme:dated", properties);
            Assert.Contains("cmis:description=Scanned invoice", properties);
            Assert.Contains("acme:invoiceDate=2024-05-01T00:00:00.000Z", properties);
            Assert.Contains("acme:amount=1200", properties);
            // A new document starts at version 1.0.
            Assert.Contains("cmis:versionLabel=1.0", properties);
            Assert.Contains("cmis:contentStreamMimeType=image/tiff", properties);
            Assert.DoesNotContain(properties, line => line.StartsWith("acme:receivedDate"));
        }

        [Fact]
        public void UploadsCheckedOut()
        {
            Open(AuthorizationMode.BasicAuthentication);
            byte[] content = Support.Tiff(3, 1);
            Upload("Checked/INV-2.tif", content, new Dictionary<string, string>(), true, 64);
            Assert.Equal(content, File.ReadAllBytes(m_Repository.Local("Checked/INV-2.tif")));
            Assert.Contains("cmis:isVersionSeriesCheckedOut=true", m_Repository.Properties("Checked/INV-2.tif"));
        }

        [Fact]
        public void UploadFailures()
        {
            Open(AuthorizationMode.Ticket);
            Upload("INV-3.tif", Support.Tiff(1, 1), new Dictionary<string, string>(), false, 64);
            // A second upload to the same name is refused with 409 even though the content
            // differs.
            Exception conflict = Assert.ThrowsAny<Exception>(() => Upload("INV-3.tif", Support.Tiff(1, 2), new Dictionary<string, string>(), false, 64));
            Assert.Contains("409", conflict.Message);
            Exception unknown = Assert.ThrowsAny<Exception>(() => Upload("INV-4.tif", Support.Tiff(1, 2), new Dictionary<string, string> { { "acme:nothing", "x" } }, false, 64));
            Assert.Equal("Index field 'acme:nothing' does not exist.", unknown.Message);
            Exception date = Assert.ThrowsAny<Exception>(() => Upload("INV-5.tif", Support.Tiff(1, 2), new Dictionary<string, string> { { "acme:invoiceDate", "2024-05-01" } }, false, 64));
            // A date that is not DD.MM.YYYY is refused.
            Assert.StartsWith("Invalid date: 2024-05-01", date.Message);
        }

        [Fact]
        public void ArgumentFileNamesStayUniqueAcrossThreads()
        {
            var names = new System.Collections.Concurrent.ConcurrentBag<string>();
            // Any two equal names among 50000 made in parallel make Distinct shorter than the bag.
            System.Threading.Tasks.Parallel.For(0, 50000, i => names.Add(TempDirectory.NewShortFileName(".txt")));
            Assert.Equal(names.Count, names.Distinct().Count());
        }
    }
}
