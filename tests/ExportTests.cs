using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Kofax.ReleaseLib;
using ObroRo;
using Xunit;

namespace Tests
{
    /// <summary>A batch exported through the stand-in capture host to the stand-in server.</summary>
    public class ExportTests : IDisposable
    {
        private readonly Repository m_Repository = new Repository();
        /// <summary>
        /// The batch name, space included, becomes a folder under Sites/Invoices on the server.
        /// </summary>
        private readonly string m_Batch = Path.Combine(Support.NewFolder(), "Batch 7");

        public ExportTests()
        {
            Directory.CreateDirectory(m_Batch);
            // Each document is a .tif with a .txt of Name=Value index lines beside it.
            Document("doc1", Support.Tiff(1500, 1), "InvoiceNumber=INV-1001", "InvoiceDate=01.05.2024", "Amount=1200", "Summary=Office chairs");
            Document("doc2", Support.Tiff(3, 2), "InvoiceNumber=INV-1002", "InvoiceDate=15.06.2024", "Amount=80", "Summary=Paper");
        }

        /// <summary>The export's temp folder, which CloseScript removes.</summary>
        private static string TempFolder => Path.Combine(Path.Combine(Path.Combine(Path.GetTempPath(), @"DorreNia\Kofax\ExportConnectors"), "AlfrescoKC"), GALRANIA.Common.Extensions.ToAlphaNum(System.Windows.Forms.Application.ProductName));

        public void Dispose()
        {
            m_Repository.Dispose();
        }

        private void Document(string name, byte[] tiff, params string[] values)
        {
            File.WriteAllBytes(Path.Combine(m_Batch, name + ".tif"), tiff);
            File.WriteAllLines(Path.Combine(m_Batch, name + ".txt"), values);
        }

        /// <summary>Exports the batch; returns the host's exit code and what it printed, without the lines that the server prints from its own thread.</summary>
        private int Export(ReleaseSetupData setup, out string output)
        {
            // Console is restored in finally, so a throwing export does not leave later output
            // captured.
            TextWriter console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return CaptureHost.Program.Export(setup, m_Batch);
            }
            finally
            {
                Console.SetOut(console);
                // The server writes to the same redirected Console from its own thread. Its
                // request lines ("GET /alfresco/...") would interleave with the host's, so they
                // are dropped.
                output = string.Join(Environment.NewLine, writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(line => !Regex.IsMatch(line, "^[A-Z]+ /alfresco/")));
            }
        }

        [Fact]
        public void ExportsEachDocumentToTheRepository()
        {
            // The captured output is the failure message, so a failing export shows what the host
            // printed.
            Assert.True(0 == Export(SetupTests.Configured(m_Repository.Url), out string output), output);
            foreach (string[] document in new[] { new[] { "doc1", "INV-1001", "2024-05-01T00:00:00.000Z", "Office chairs", "1200" }, new[] { "doc2", "INV-1002", "2024-06-15T00:00:00.000Z", "Paper", "80" } })
            {
                // The remote name is the batch folder plus the InvoiceNumber value, with no
                // extension.
                string remote = "Sites/Invoices/Batch 7/" + document[1];
                Assert.Equal(File.ReadAllBytes(Path.Combine(m_Batch, document[0] + ".tif")), File.ReadAllBytes(m_Repository.Local(remote)));
                string[] properties = m_Repository.Properties(remote);
                Assert.Contains("cmis:objectTypeId=D:acme:invoice", properties);
                Assert.Contains("cmis:secondaryObjectTypeIds=P:acme:dated", properties);
                // For example, 01.05.2024 from the .txt arrives as 2024-05-01T00:00:00.000Z.
                Assert.Contains("acme:invoiceDate=" + document[2], properties);
                Assert.Contains("cmis:description=" + document[3], properties);
                Assert.Contains("acme:amount=" + document[4], properties);
                Assert.Contains("cmis:isVersionSeriesCheckedOut=true", properties);
                Assert.Contains("cmis:contentStreamMimeType=image/tiff", properties);
            }
            // CloseScript must remove its temp folder after a successful batch.
            Assert.False(Directory.Exists(TempFolder));
        }

        [Theory]
        [InlineData("pdf", "Invalid setup. The connector has not been activated. The only TIFF image file type available is Multipage TIFF - Uncompressed.")]
        [InlineData("tiff", "Invalid setup. The connector has not been activated. The only TIFF image file type available is Multipage TIFF - Uncompressed.")]
        [InlineData("content type", "Content type 'Memo (D:acme:memo)', as defined in the export setup dialog box, does not exist.")]
        [InlineData("aspect", "Aspect 'P:acme:gone', as defined in the setup dialog box, does not exist.")]
        [InlineData("mapping", "Invalid 'Index fields' mapping. See in the export setup dialog box.")]
        public void ASetupFaultFailsTheBatch(string fault, string message)
        {
            // Each case breaks one setting of an otherwise valid setup.
            ReleaseSetupData setup = SetupTests.Configured(m_Repository.Url, settings =>
            {
                switch (fault)
                {
                    case "pdf": settings.FileType = ExporterSettings.ImageFileType.Pdf; break;
                    case "tiff": settings.TifFormat = 5; break;
                    case "content type": settings.ContentType = "Memo (D:acme:memo)"; break;
                    case "aspect": settings.AspectIds = new[] { "P:acme:gone" }; break;
                    default: settings.FieldMapping = new[] { new IndexFieldMapping("Amount", 3, "acme:level") }; break;
                }
            });
            Assert.Equal(1, Export(setup, out string output));
            // The setup message is sent with the first document only. The second document fails
            // too, but without a message, right before CloseScript.
            Assert.Contains("ReleaseDoc doc1.tif: KFX_REL_ERROR" + Environment.NewLine + "SendMessage (Error): " + message, output);
            Assert.Contains("ReleaseDoc doc2.tif: KFX_REL_ERROR" + Environment.NewLine + "CloseScript", output);
            // A setup fault stops the export before anything reaches the server.
            Assert.False(Directory.Exists(m_Repository.Local("Sites")));
        }

        [Fact]
        public void EachBatchOfOneScriptChecksItsOwnContentType()
        {
            // One script object serves two batches. The second batch's content type must be
            // checked again, not carried over from the first.
            var script = (ExporterExport)(object)CaptureHost.Program.Create("ObroRo.Export");
            var results = new List<int>();
            ReleaseData data = null;
            foreach (var batch in new[] { Tuple.Create("Invoice (D:acme:invoice)", "doc1", "INV-1001"), Tuple.Create("Memo (D:acme:memo)", "doc2", "INV-1002") })
            {
                script.OpenScript();
                data = new ReleaseData(SetupTests.Configured(m_Repository.Url, settings => settings.ContentType = batch.Item1), "Batch 7", 1, Path.Combine(m_Batch, batch.Item2 + ".tif"), null, new Dictionary<string, string> { { "InvoiceNumber", batch.Item3 } });
                script.DocumentData = data;
                results.Add((int)script.ReleaseDoc());
                script.CloseScript();
            }
            // The first batch exports and the second fails.
            Assert.Equal(new[] { 0, 1 }, results);
            // data belongs to the last batch, which is the failed one.
            Assert.Contains("SendMessage (Error): Content type 'Memo (D:acme:memo)', as defined in the export setup dialog box, does not exist.", data.Messages);
            Assert.False(File.Exists(m_Repository.Local("Sites/Invoices/Batch 7/INV-1002")));
        }

        [Fact]
        public void AServerErrorFailsTheRestOfTheBatch()
        {
            // A document already stored as INV-1001 makes doc1's upload conflict with 409.
            Directory.CreateDirectory(m_Repository.Local("Sites/Invoices/Batch 7"));
            File.WriteAllText(m_Repository.Local("Sites/Invoices/Batch 7/INV-1001.properties"), "cmis:objectTypeId=D:acme:invoice\ncmis:versionLabel=1.0\n");
            Assert.Equal(1, Export(SetupTests.Configured(m_Repository.Url), out string output));
            Assert.Contains("(409) Conflict", output);
            Assert.Contains("ReleaseDoc doc2.tif: KFX_REL_ERROR", output);
            // After the server error, doc2 fails without being uploaded.
            Assert.False(File.Exists(m_Repository.Local("Sites/Invoices/Batch 7/INV-1002.properties")));
            // The temp folder is removed after a failed batch too.
            Assert.False(Directory.Exists(TempFolder));
        }
    }
}
