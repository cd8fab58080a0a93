using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRANIA.Common;
using GALRANIA.Common.Kofax;
using Kofax.ReleaseLib;
using ObroRo;
using ObroRo.Dialog;
using Xunit;

namespace Tests
{
    /// <summary>The export setup: its dialog, document name, mapping and stored settings.</summary>
    public class SetupTests : IDisposable
    {
        private readonly Repository m_Repository = new Repository();

        public void Dispose()
        {
            m_Repository.Dispose();
        }

        internal static ReleaseSetupData SampleBatchClass()
        {
            return CaptureHost.BatchClass.Load(Path.Combine(Support.OutDirectory, "sample", "batchclass.txt"));
        }

        /// <summary>A batch class whose export setup is saved, pointing at the stand-in server.</summary>
        internal static ReleaseSetupData Configured(Uri url, Action<ExporterSettings> change = null)
        {
            ReleaseSetupData setup = SampleBatchClass();
            var settings = new ExporterSettings(setup)
            {
                Url = url.ToString(), Connected = true, UserName = "admin", Password = "admin", ChunkSize = 64 * 1024, CheckOut = true,
                FileType = ExporterSettings.ImageFileType.Tif, TifFormat = 2, Repository = "Sites/Invoices",
                DocumentName = "<BatchName>\"/\"<IndexValue1>", Description = "Summary", ContentType = "Invoice (D:acme:invoice)",
                AspectIds = new[] { "P:acme:dated" }, DateFormat = "DD.MM.YYYY",
                FieldMapping = new[] { new IndexFieldMapping("InvoiceDate", 2, "acme:invoiceDate"), new IndexFieldMapping("Amount", 3, "acme:amount") },
            };
            change?.Invoke(settings);
            settings.Serialize();
            return setup;
        }

        private static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void SetupDialogConnectsShowsTheServerAndSavesOnOk()
        {
            ReleaseSetupData setup = Configured(m_Repository.Url);
            int applied = 0;
            setup.Applied += (sender, e) => applied++;
            string caption = null, server = null;
            var timer = new Timer { Interval = 200 };
            DateTime deadline = DateTime.Now.AddSeconds(30);
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.OfType<SetupDialog>().FirstOrDefault();
                if (null == dialog)
                    return;
                server = Control<Label>(dialog, "txtAlfrescoVersion").Text;
                if (dialog.Text.EndsWith("Demonstration mode") && 0 < server.Length)
                {
                    caption = dialog.Text;
                    timer.Stop();
                    Control<Button>(dialog, "btnOK").PerformClick();
                }
                else if (DateTime.Now > deadline)
                {
                    timer.Stop();
                    dialog.Close();
                }
            };
            timer.Start();
            Assert.Equal(0, CaptureHost.Program.Setup(setup));
            Assert.Equal("Alfresco for Kofax Capture - " + Utilities.GetAssemblyVersion(typeof(ExporterSetup)) + " - Setup - Demonstration mode", caption);
            Assert.Equal("Stand-in CMIS server 1.0", server);
            Assert.Equal(1, applied);
            var saved = new ExporterSettings(setup);
            Assert.Equal(new[] { "Sites/Invoices", "Invoice (D:acme:invoice)", "acme:invoiceDate - InvoiceDate" }, new[] { saved.Repository, saved.ContentType, saved.FieldMapping[0].ToString() });
        }

        [Fact]
        public void DocumentNameRoundTripsAndEvaluates()
        {
            var values = new[] { new KfxIndexValue("InvoiceNumber", "INV-9"), new KfxIndexValue("InvoiceDate", "01.05.2024") };
            EvaluateDocumentName name = EvaluateDocumentName.Instance;
            name.UpdateMenu(null, null, values);
            const string localized = "{Batch name}/{@InvoiceNumber}_{Document number}-{Page count}_{Year}{Month}{Day}T{Batch start hour}{Batch start minute}";
            string normalized = name.Normalize(localized);
            Assert.Equal("<BatchName>\"/\"<IndexValue1>\"_\"<DocumentNumber>\"-\"<PageCount>\"_\"<Year><Month><Day>\"T\"<BatchStartHour><BatchStartMinute>", normalized);
            Assert.Equal(localized, name.Localize(normalized));
            Assert.Equal("Batch 7/INV-9_3-12_20240501T0805", name.Evaluate(normalized, "Batch 7", new DateTime(2024, 4, 30, 8, 5, 0), 3, 12, new DateTime(2024, 5, 1, 13, 4, 5), values));
            // Backslashes are folder separators too in a repository path.
            Assert.Equal("a/b", name.Evaluate(name.Normalize("a\\b"), "", DateTime.Now, 1, 1, DateTime.Now, values));
        }

        [Theory]
        [InlineData("{Unknown}")]
        [InlineData("{Batch name}/")]
        [InlineData("a\"b")]
        [InlineData("{@Missing}")]
        public void InvalidDocumentNamesAreRefused(string localized)
        {
            EvaluateDocumentName name = EvaluateDocumentName.Instance;
            name.UpdateMenu(null, null, new[] { new KfxIndexValue("InvoiceNumber", "INV-9") });
            Assert.ThrowsAny<Exception>(() => name.Evaluate(name.Normalize(localized), "B", DateTime.Now, 1, 1, DateTime.Now, new KfxIndexValue[0]));
        }

        [Fact]
        public void MappingDialogRefusesEmptyChoicesAndATakenRepositoryField()
        {
            var fields = new[] { new KfxIndexField(new IndexField("InvoiceNumber", 1, KfxIndexFieldType.KFX_REL_VARCHAR)), new KfxIndexField(new IndexField("InvoiceDate", 2, KfxIndexFieldType.KFX_REL_DATE)) };
            var mappings = new[] { new IndexFieldMapping("InvoiceNumber", 1, "acme:invoiceNumber") };
            using (var add = new IndexFieldMappingDialog(new[] { "acme:invoiceNumber", "acme:invoiceDate" }, fields, mappings, -1))
            {
                Assert.Equal("Please select an index field.", Assert.ThrowsAny<Exception>(() => add.CreateMapping(null, "acme:invoiceDate")).Message);
                Assert.Equal("Please select a repository field.", Assert.ThrowsAny<Exception>(() => add.CreateMapping(fields[1], null)).Message);
                Assert.Equal("The repository field 'acme:invoiceNumber' is already mapped.", Assert.ThrowsAny<Exception>(() => add.CreateMapping(fields[1], "acme:invoiceNumber")).Message);
                Assert.Equal("acme:invoiceDate - InvoiceDate", add.CreateMapping(fields[1], "acme:invoiceDate").ToString());
            }
            // Modifying a mapping may keep its own repository field.
            using (var modify = new IndexFieldMappingDialog(new[] { "acme:invoiceNumber" }, fields, mappings, 0))
                Assert.Equal(2, modify.CreateMapping(fields[1], "acme:invoiceNumber").KofaxFieldId);
        }

        [Fact]
        public void ImportSavesVersion101WithALinkPerIndexField()
        {
            ReleaseSetupData setup = Configured(m_Repository.Url);
            setup.Links.RemoveAll();
            setup.IndexFields.Add(new IndexField("Vendor", 5, KfxIndexFieldType.KFX_REL_VARCHAR));
            int applied = 0;
            setup.Applied += (sender, e) => applied++;
            Assert.Equal(0, CaptureHost.Program.Action(setup, KfxActionValue.KFX_REL_IMPORT));
            Assert.Equal(1, applied);
            Assert.Equal("101", setup.CustomProperties.TryGetValue("AlfrescoKC.Version").Value);
            Assert.Equal(new[] { "InvoiceNumber", "InvoiceDate", "Amount", "Summary", "Vendor" }, setup.Links.Select(link => link.Source));
            var saved = new ExporterSettings(setup);
            Assert.False(saved.UsingDefaults);
            Assert.Equal(new object[] { "admin", AuthorizationMode.Ticket, false, true, "DD.MM.YYYY", "Vendor", 2 }, new object[] { saved.Password, saved.Authorization, saved.NoChunk, saved.CheckOut, saved.DateFormat, saved.IndexFieldOrder[4], saved.FieldMapping.Length });
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(100)]
        public void SettingsOfOlderVersionsLoad(int version)
        {
            ReleaseSetupData setup = SampleBatchClass();
            Action<string, string> add = (key, value) => setup.CustomProperties.Add("AlfrescoKC." + key, value);
            add("Version", version.ToString());
            foreach (string[] pair in new[] { new[] { "Url", "http://server/alfresco" }, new[] { "Connected", "True" }, new[] { "UserName", "scanner" }, new[] { "Password.Version", "1" }, new[] { "Password.Value", "c2Nhbi1wYXNz" }, new[] { "Timeout", "30" }, new[] { "Log", "False" }, new[] { "FileType", "1" }, new[] { "TifFormat", "2" }, new[] { "Repository", "Sites/a" }, new[] { "DocumentName", "<BatchName>" }, new[] { "Description", "" }, new[] { "ContentType", "Invoice (D:acme:invoice)" }, new[] { "IndexFieldOrder.Count", "1" }, new[] { "IndexFieldOrder.Name.0", "InvoiceNumber" }, new[] { "FieldMappingCount", "1" }, new[] { "FieldMapping.0.Version", "0" }, new[] { "FieldMapping.0.KofaxFieldName", "InvoiceNumber" }, new[] { "FieldMapping.0.KofaxFieldID", "1" }, new[] { "FieldMapping.0.DestinationFieldName", "acme:invoiceNumber" }, new[] { "DateFormat", "YYYY-MM-DD" } })
                add(pair[0], pair[1]);
            if (100 > version)
                add("Protocol", "{CBCD68F3-2586-4DF0-A370-7A9ABCA66485}");
            else
            {
                add("Authorization", "1");
                add("NoChunk", "True");
                add("ChunkSize", "131072");
            }
            if (0 < version)
            {
                add("AspectId.Count", "1");
                add("AspectId.0", "P:acme:dated");
            }
            var settings = new ExporterSettings(setup);
            Assert.False(settings.UsingDefaults);
            Assert.Equal(new object[] { "scan-pass", AuthorizationMode.BasicAuthentication, "Sites/a", "acme:invoiceNumber", "YYYY-MM-DD", false }, new object[] { settings.Password, settings.Authorization, settings.Repository, settings.FieldMapping.Single().DestinationFieldName, settings.DateFormat, settings.CheckOut });
            Assert.Equal(0 == version ? 0 : 1, settings.AspectIds.Length);
            Assert.Equal(100 == version ? 131072 : 64 * 1024, settings.ChunkSize);
        }

        [Fact]
        public void UnknownVersionGivesTheDefaults()
        {
            ReleaseSetupData setup = Configured(m_Repository.Url);
            setup.CustomProperties.Add("AlfrescoKC.Version", "102");
            var settings = new ExporterSettings(setup);
            Assert.True(settings.UsingDefaults);
            Assert.Equal("http://localhost:8080/alfresco", settings.Url);
        }

        [Fact]
        public void PublishCheckFailsForALinkToADeletedField()
        {
            ReleaseSetupData setup = Configured(m_Repository.Url);
            Assert.Equal(0, CaptureHost.Program.Action(setup, KfxActionValue.KFX_REL_PUBLISH_CHECK));
            setup.IndexFields.RemoveAt(3);
            Assert.Equal(0, CaptureHost.Program.Action(setup, KfxActionValue.KFX_REL_INDEXFIELD_DELETE));
            Assert.Equal(1, CaptureHost.Program.Action(setup, KfxActionValue.KFX_REL_PUBLISH_CHECK));
            Assert.Contains("Invalid field mapping. Please open the Export Connector Setup dialog and click OK.", setup.Messages.Single());
            // Events that need no work are accepted.
            Assert.Equal(0, CaptureHost.Program.Action(setup, KfxActionValue.KFX_REL_BATCHCLASS_RENAME));
        }

        [Fact]
        public void OkInDemonstrationModeRefusesPdf()
        {
            using (var dialog = new SetupDialog(new ExporterSettings(Configured(m_Repository.Url))))
            {
                dialog.Url = m_Repository.Url.ToString();
                dialog.UserName = "admin";
                dialog.Repository = "Sites/Invoices";
                dialog.DocumentName = "<BatchName>";
                dialog.FileType = ExporterSettings.ImageFileType.Pdf;
                MethodInfo validate = typeof(SetupDialog).GetMethod("ValidateExportSettings", BindingFlags.Instance | BindingFlags.NonPublic);
                Exception refused = Assert.IsType<TargetInvocationException>(Record.Exception(() => validate.Invoke(dialog, null))).InnerException;
                Assert.Equal("The connector has not been activated.\r\n\r\nThe PDF image file type is not available.", refused.Message);
            }
        }

        /// <summary>Closes each setup dialog that opens, counting them.</summary>
        private static int DialogsOpenedDuring(Action action)
        {
            int opened = 0;
            SetupDialog last = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                SetupDialog dialog = Application.OpenForms.OfType<SetupDialog>().FirstOrDefault();
                if (null != dialog && dialog != last)
                {
                    opened++;
                    last = dialog;
                    dialog.Close();
                }
            };
            timer.Start();
            action();
            timer.Stop();
            return opened;
        }

        [Fact]
        public void DeletedIndexFieldsOpenTheSetupOnceAtTheEnd()
        {
            ReleaseSetupData setup = Configured(m_Repository.Url);
            Assert.Equal(1, DialogsOpenedDuring(() =>
            {
                foreach (KfxActionValue action in new[] { KfxActionValue.KFX_REL_START, KfxActionValue.KFX_REL_INDEXFIELD_DELETE, KfxActionValue.KFX_REL_INDEXFIELD_DELETE, KfxActionValue.KFX_REL_END })
                    Assert.Equal(0, CaptureHost.Program.Action(setup, action));
            }));
            Assert.Equal(0, DialogsOpenedDuring(() => CaptureHost.Program.Action(setup, KfxActionValue.KFX_REL_END)));
            Assert.Equal(1, DialogsOpenedDuring(() => CaptureHost.Program.Action(setup, KfxActionValue.KFX_REL_UPGRADE)));
        }

        [Fact]
        public void LicenseDialogListsTheHostPreviewsALevelAndRefusesAnInvalidCode()
        {
            CaptureHost.Program.Register();
            KfxLicenseInfo capture = Utilities.GetAvailableLicenses().Single();
            Assert.Equal(KfxApplication.OldCapture, capture.Application);
            Assert.Matches("^3[0-9A-F]{4}-[0-9A-F]{5}-[0-9A-F]{5}-[0-9A-F]{2}$", capture.SerialNumber);
            Activation.Exporter = ExporterSettings.Exporter;
            string preview = null, product = null;
            bool refused = false;
            using (var dialog = new ActivationDialog())
            {
                var timer = new Timer { Interval = 200 };
                DateTime deadline = DateTime.Now.AddSeconds(30);
                timer.Tick += (sender, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != dialog && "Activate Export Connector" == form.Text);
                    DataGridView products = Control<DataGridView>(dialog, "lstProducts");
                    if (null == preview && dialog.Visible && 0 < products.RowCount && null != products.Rows[0].Cells[0].Value)
                    {
                        product = string.Join(" ", products.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow).SelectMany(row => row.Cells.Cast<DataGridViewCell>()).Select(cell => cell.Value));
                        Control<TextBox>(dialog, "txtActivationCode").Text = "K" + new string('0', 36);
                        preview = Control<Label>(dialog, "txtLicenseLevel").Text;
                        dialog.BeginInvoke(new Action(() => Control<Button>(dialog, "btnActivate").PerformClick()));
                    }
                    else if (null != box)
                    {
                        refused = true;
                        box.Close();
                    }
                    else if (refused || DateTime.Now > deadline)
                    {
                        timer.Stop();
                        dialog.Close();
                    }
                };
                timer.Start();
                dialog.ShowDialog();
            }
            Assert.Equal("Capture " + capture.SerialNumber + " K No ", product);
            Assert.Equal("K", preview);
            Assert.True(refused);
            Assert.False(Activation.IsActivated());
        }
    }
}
