using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALRANIA.Common;
using GALRANIA.Common.Kofax;
using CB_Alfresco.Alfresco;

namespace ObroRo.Dialog
{
    internal partial class SetupDialog : Form
    {
        private string m_CaptionFormat;
        private readonly KfxApplication m_Caller;

        internal string Url { get { return txtUrl.Text.Trim(); } set { txtUrl.Text = value.Trim(); } }

        private bool m_Production;

        private readonly string m_LogDirectory;
        private bool m_Connected;
        internal bool Connected { get { return m_Connected; } }
        private string m_Connected_Url, m_Connected_UserName, m_Connected_Password;

        internal string UserName { get { return txtUserName.Text.Trim(); } set { txtUserName.Text = value.Trim(); } }
        internal string Password { get { return txtPassword.Text; } set { txtPassword.Text = value; } }
        /// <summary>
        /// The cast relies on the item order of lstAuthentication matching the AuthorizationMode
        /// values: "Ticket" is at index 0 and "Basic Authentication" at index 1.
        /// </summary>
        internal AuthorizationMode Authorization { get { return (AuthorizationMode)lstAuthentication.SelectedIndex; } set { lstAuthentication.SelectedIndex = (int)value; } }
        internal bool NoChunk { get { return !chkChunks.Checked; } set { chkChunks.Checked = !value; } }
        internal int ChunkSize
        {
            get
            {
                // Each index must match the item order of lstChunkSize ("64 KB" to "4 MB"). Index
                // 4 gives 1024 * 1024 = 1,048,576 bytes, shown as "1 MB". The getter requires a
                // selection, because an index of -1 throws.
                List<int> chunkSizes = new List<int> { 64 * 1024, 128 * 1024, 256 * 1024, 512 * 1024, 1024 * 1024, 2048 * 1024, 4096 * 1024 };
                return chunkSizes[lstChunkSize.SelectedIndex];
            }

            set
            {
                // A value that is not in the list gives IndexOf -1, which leaves lstChunkSize with
                // no selection.
                List<int> chunkSizes = new List<int> { 64 * 1024, 128 * 1024, 256 * 1024, 512 * 1024, 1024 * 1024, 2048 * 1024, 4096 * 1024 };
                lstChunkSize.SelectedIndex = chunkSizes.IndexOf(value);
            }
        }
        /// <summary>
        /// Empty or non-numeric text throws FormatException. During connect it is caught and shown.
        /// </summary>
        internal int Timeout { get { return Convert.ToInt32(txtTimeout.Text); } set { txtTimeout.Text = value.ToString(); } }
        internal bool Log { get { return chkLog.Checked; } set { chkLog.Checked = value; } }

        internal bool CheckOut { get { return chkCheckOut.Checked; } set { chkCheckOut.Checked = value; } }
        /// <summary>
        /// lstFileType is sorted, so "PDF" sorts before "TIFF" and sits at index 0. Any other
        /// index, including -1, reads as Tif.
        /// </summary>
        internal ExporterSettings.ImageFileType FileType { get { return 0 == lstFileType.SelectedIndex ? ExporterSettings.ImageFileType.Pdf : ExporterSettings.ImageFileType.Tif; } set { lstFileType.SelectedIndex = (ExporterSettings.ImageFileType.Pdf == value) ? 0 : 1; } }
        internal int TifFormat
        {
            // -1 means no TIFF format is selected.
            get { return 0 <= lstTifFormat.SelectedIndex ? ((KfxImageFileFormat)lstTifFormat.SelectedItem).ImageFormat : -1; }
            set
            {
                // A stored value of -1 means none was chosen. Format 5 is tried first, then 0. If
                // neither is listed, the selection is left as it was.
                if (-1 != value)
                {
                    SelectTifFormat(value);
                }
                else
                {
                    if (!SelectTifFormat(5))
                    {
                        SelectTifFormat(0);
                    }
                }
            }
        }

        private bool SelectTifFormat(int format)
        {
            foreach (KfxImageFileFormat imageFileFormat in lstTifFormat.Items)
            {
                if (imageFileFormat.ImageFormat == format)
                {
                    lstTifFormat.SelectedItem = imageFileFormat;
                    return true;
                }
            }

            return false;
        }

        internal string Repository { get { return txtRepository.Text; } set { txtRepository.Text = value; } }
        internal string DocumentName { get { return EvaluateDocumentName.Instance.Normalize(txtDocumentName.Text); } set { txtDocumentName.Text = EvaluateDocumentName.Instance.Localize(value); } }
        internal string Description { get { return lstDescription.Text; } set { lstDescription.Text = value; } }

        private string m_ContentType;

        /// <summary>
        /// The setter only stores the name. It is applied when a connection fills the list, and
        /// until then the getter returns the combo's text.
        /// </summary>
        internal string ContentType { get { return lstContentType.Text; } set { m_ContentType = value; } }
        internal string[] AspectIds { get { return m_AspectIds; } set { m_AspectIds = value; } }
        internal IndexFieldMapping[] FieldMapping { get { return lstMapping.Items.Cast<IndexFieldMapping>().ToArray(); } set { lstMapping.Items.Clear(); lstMapping.Items.AddRange(value); } }
        internal string DateFormat { get { return txtDateFormat.Text; } set { txtDateFormat.Text = value; } }

        private readonly KfxIndexField[] m_IndexFieldNames = new KfxIndexField[0];
        private readonly KfxIndexValue[] m_IndexFieldValues = new KfxIndexValue[0];
        private readonly AlfrescoConnector m_Connector = new AlfrescoConnector();
        private string[] m_IndexFields = new string[0];
        private string[] m_AspectIds = new string[0];
        private readonly DateTime m_SetupStart;

        internal SetupDialog(KfxReleaseSettings releaseSettings)
        {
            InitializeComponent();
            m_Caller = releaseSettings.Caller;
            m_LogDirectory = Utilities.GetSpecialName(Utilities.SpecialName.ExportLogDirectory, ExporterSettings.Exporter.Id);
            lstTifFormat.Items.AddRange(releaseSettings.ImageMultiPageFileFormats);
            m_IndexFieldNames = releaseSettings.DocumentIndexFields;
            // Each index field gets a placeholder value "@Name", used by the name and date-format
            // menus and the sample preview.
            m_IndexFieldValues = m_IndexFieldNames.Select(fieldName => new KfxIndexValue(fieldName.Name, "@" + fieldName.Name)).ToArray();
            EvaluateDocumentName.Instance.UpdateMenu(popupMenuDocumentName, popupMenuDocumentName_ItemClick, m_IndexFieldValues);
            EvaluateDateFormat.Instance.UpdateMenu(popupMenuDateFormat, popupMenuDateFormat_ItemClick, m_IndexFieldValues);
            m_SetupStart = DateTime.Now;
            // The leading empty entry allows no description field.
            List<string> description = new List<string> { string.Empty };
            description.AddRange(releaseSettings.DocumentIndexFields.Select(field => field.Name));
            lstDescription.Items.AddRange(description.ToArray());
        }

        public DialogResult ShowDialog(bool connected)
        {
            // A true value triggers an automatic connect once the form has loaded.
            m_Connected = connected;
            return ShowDialog();
        }

        private void SetupDialog_Load(object sender, EventArgs e)
        {
            Caption(string.Empty);
            MaximumSize = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            MinimumSize = new Size(Size.Width, Size.Height);

            Activation.Activated += OnRefreshActivated;
            Activation.Deactivated += OnRefreshActivated;
            // The timer runs the license check and auto-connect after Load returns, once the form
            // is on screen.
            timerInit.Start();
        }

        private void timerInit_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes this run only once.
            timerInit.Stop();

            InitExportConnectorSettings();

            if (m_Connected)
            {
                // Recording the current values first makes the connect handler treat them as
                // unchanged, so the stored content type stays selected.
                m_Connected_Url = Url;
                m_Connected_UserName = UserName;
                m_Connected_Password = Password;
                btnConnect.PerformClick();
            }
        }

        private void SetupDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This captures the connector state before Disconnect closes it, so Connected reports
            // how the dialog was left.
            m_Connected = m_Connector.Connected;
            // Activation's events are static. Unsubscribing keeps them from holding this closed
            // form and refreshing it.
            Activation.Deactivated -= OnRefreshActivated;
            Activation.Activated -= OnRefreshActivated;
            Disconnect();
        }

        private void OnRefreshActivated(object sender, EventArgs e)
        {
            InitExportConnectorSettings();
        }

        private void InitExportConnectorSettings()
        {
            Cursor save = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                m_Production = false;
                Activation activation = new Activation(ExporterSettings.Exporter);

                string activated;
                CbLicenseLevel licenseLevel = Utilities.GetLicenseLevel(activation.LicenseLevel, m_Caller);
                switch (activation.GetStatus(licenseLevel))
                {
                    case Activation.Status.Production:
                        activated = string.Empty;
                        m_Production = true;
                        break;
                    case Activation.Status.Expired:
                        activated = " - Trial mode (Expired)";
                        break;
                    case Activation.Status.Expiring:
                        // Expiring trial licenses still get production features until they expire.
                        activated = " - Trial mode (" + activation.ExpirationDate.ToShortDateString() + ")";
                        m_Production = true;
                        break;
                    default:
                        activated = " - Demonstration mode";
                        break;
                }
                Caption(activated);
            }
            finally
            {
                Cursor.Current = save;
            }
        }

        private void Caption(string activated)
        {
            // The designer text "{0} - {1} - Setup{2}" is kept the first time this runs. Later
            // calls must format that text, not the already formatted caption.
            if (string.IsNullOrEmpty(m_CaptionFormat))
            {
                m_CaptionFormat = Text;
            }
            // Example: exporter label, assembly version and " - Demonstration mode" fill the three
            // slots.
            Text = string.Format(m_CaptionFormat, ExporterSettings.Exporter.Label, Utilities.GetAssemblyVersion(GetType()), activated);
        }

        private void txtUrl_TextChanged(object sender, EventArgs e)
        {
            // Any change to the connection settings drops the current connection.
            btnConnect.Enabled = 0 < Url.Length;
            Disconnect();
        }

        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void lstAuthentication_SelectedIndexChanged(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void chkChunks_CheckedChanged(object sender, EventArgs e)
        {
            // The chunk size applies only while chunked upload is checked.
            lblChunkSize.Enabled = lstChunkSize.Enabled = chkChunks.Checked;
        }

        private void btnAspects_Click(object sender, EventArgs e)
        {
            using (AspectsDialog aspectsDialog = new AspectsDialog(m_Connector, m_AspectIds))
            {
                if (DialogResult.OK == aspectsDialog.ShowDialog())
                {
                    m_AspectIds = aspectsDialog.AspectIds;
                    // The chosen aspects change the available fields, so the field list is
                    // rebuilt.
                    UpdateIndexFieldMapping();
                }
            }
        }

        private void txtTimeout_TextChanged(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            using (WaitCursor wc = new WaitCursor(this))
            {
                try
                {
                    // Disconnecting first means any failure below leaves the document settings
                    // disabled.
                    Disconnect();
                    CheckConnectionSettings();
                    
                    Cursor.Current = Cursors.WaitCursor;

                    string log = string.Empty;
                    if (Log)
                    {
                        if (DialogResult.Yes != MessageBox.Show(
                                string.Format("Logging is enabled.\r\n\r\nThe communication information will be saved in:\r\n{0}\r\n\r\nThis option should only be used temporarily during testing.\r\n\r\nDo you want to continue?", m_LogDirectory),
                                Text,
                                MessageBoxButtons.YesNo, 
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2))
                        {
                            // Throwing here reuses the catch below, which shows the message.
                            throw new Exception("Connect cancelled by user.");
                        }
                        // log stays empty unless the user confirmed logging.
                        log = m_LogDirectory;
                    }

                    m_Connector.Open(log, new Uri(Url), UserName, Password, Authorization, Timeout);
                }
                catch (Exception ex)
                {
                    // Closing the wait cursor before the message box keeps the box from showing a
                    // busy cursor.
                    wc.Close();
                    MessageBox.Show(ex.Message, Text);
                }

                // URL/User/Password changed
                if (!m_Connector.Connected ||
                    0 != string.Compare(m_Connected_Url, Url, StringComparison.CurrentCulture) ||
                    0 != string.Compare(m_Connected_UserName, UserName, StringComparison.CurrentCulture) ||
                    0 != string.Compare(m_Connected_Password, Password, StringComparison.CurrentCulture))
                {
                    // The list is emptied when there is no connection or the server or credentials
                    // changed, so no content type from another server remains.
                    lstContentType.Items.Clear();
                    lstContentType.Text = "";
                }

                m_Connected_Url = Url;
                m_Connected_UserName = UserName;
                m_Connected_Password = Password;

                if (m_Connector.Connected)
                {
                    lstContentType.Items.Clear();
                    lstContentType.Items.AddRange(m_Connector.GetContentTypes());
                    // This restores the content type that was stored or last chosen.
                    lstContentType.Text = m_ContentType;
                    UpdateIndexFieldMapping();
                    AcceptButton = btnOK;
                    grpDocuments.Enabled = true;
                    btnOK.Enabled = true;
                    txtAlfrescoVersion.Text = string.Format("{0} {1}", m_Connector.ServerName, m_Connector.ServerVersion);

                    // The caret is moved to the end without selecting anything.
                    txtDocumentName.SelectionStart = txtDocumentName.Text.Length;
                    txtDocumentName.SelectionLength = 0;
                }
                else
                {
                    AcceptButton = btnCancel;
                    grpDocuments.Enabled = false;
                    btnOK.Enabled = false;
                    txtAlfrescoVersion.Text = string.Empty;
                }
            }
        }

        private void lstFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstTifFormat.Enabled = ExporterSettings.ImageFileType.Tif == FileType;
        }

        private void btnRepository_Click(object sender, EventArgs e)
        {
            using (BrowseRepositoryDialog browse = new BrowseRepositoryDialog(m_Connector) { Folder = txtRepository.Text })
                if (DialogResult.OK == browse.ShowDialog())
                {
                    txtRepository.Text = browse.Folder;
                }
        }

        private void txtDocumentName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // The preview uses fixed sample values: batch "Batch001", the setup start time,
                // 12345 and 456, and "@Field" placeholders for index values. A pattern that fails
                // to evaluate clears the preview and turns the text red.
                txtSampleDocumentName.Text = EvaluateDocumentName.Instance.Evaluate(
  EvaluateDocumentName.Instance.Normalize(txtDocumentName.Text),
                    "Batch001",
                    m_SetupStart,
                    12345,
                    456,
                    DateTime.Now,
                    m_IndexFieldValues);
                txtDocumentName.ForeColor = txtUrl.ForeColor;
            }
            catch (Exception)
            {
                txtSampleDocumentName.Text = string.Empty;
                txtDocumentName.ForeColor = Color.Red;
            }
        }

        private void btnDocumentName_Click(object sender, EventArgs e)
        {
            // The button's location is relative to grpDocuments, so the group offset is added
            // before converting to screen coordinates. The menu opens just below the button.
            Point pt = btnDocumentName.Location;
            pt.Offset(0, btnDocumentName.Height);
            pt.Offset(grpDocuments.Location);
            popupMenuDocumentName.Show(PointToScreen(pt));
        }

        private void popupMenuDocumentName_ItemClick(object sender, EventArgs e)
        {
            EvaluateText.UpdateText(txtDocumentName, (ToolStripMenuItem)sender);
        }

        private void lstContentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                m_ContentType = lstContentType.Text;
                UpdateIndexFieldMapping();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }

        private void lstMapping_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Modify and Delete need a selected mapping.
            bool selected = -1 != lstMapping.SelectedIndex;
            foreach (Button button in new[] { btnMappingModify, btnMappingDelete })
            {
                button.Enabled = selected;
            }
        }

        private void lstMapping_DoubleClick(object sender, EventArgs e)
        {
            btnMappingModify.PerformClick();
        }

        private void btnMappingAdd_Click(object sender, EventArgs e)
        {
            // -1 tells the mapping dialog this is a new entry.
            using (IndexFieldMappingDialog dlg = new IndexFieldMappingDialog(m_IndexFields, m_IndexFieldNames, FieldMapping, -1))
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    IndexFieldMapping mapping = dlg.IndexFieldMapping;
                    lstMapping.Items.Add(mapping);
                    lstMapping.SelectedItem = mapping;
                }
        }

        private void btnMappingModify_Click(object sender, EventArgs e)
        {
            if (lstMapping.SelectedItem != null)
            {
                using (IndexFieldMappingDialog dlg = new IndexFieldMappingDialog(m_IndexFields, m_IndexFieldNames, FieldMapping, lstMapping.SelectedIndex))
                    if (DialogResult.OK == dlg.ShowDialog())
                    {
                        // The edited mapping replaces the old one at the same position.
                        lstMapping.Items[lstMapping.SelectedIndex] = dlg.IndexFieldMapping;
                    }
            }
        }

        private void btnMappingDelete_Click(object sender, EventArgs e)
        {
            if (lstMapping.SelectedItem != null)
            {
                lstMapping.Items.Remove(lstMapping.SelectedItem);
            }
        }

        private void btnDateFormat_Click(object sender, EventArgs e)
        {
            Point pt = btnDateFormat.Location;
            pt.Offset(0, btnDateFormat.Height);
            pt.Offset(grpDocuments.Location);
            popupMenuDateFormat.Show(PointToScreen(pt));
        }

        private void popupMenuDateFormat_ItemClick(object sender, EventArgs e)
        {
            EvaluateText.UpdateText(txtDateFormat, (ToolStripMenuItem)sender);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (Keys.F1 == keyData)
            {
                Help();
                // Returning true stops F1 from being processed further.
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void SetupDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            Help();
        }

        private static void Help()
        {
            Process.Start("http://vendor.example/alfresco/alfresco-help");
        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            using (var dialog = new ActivationDialog())
                dialog.ShowDialog();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // None keeps the dialog open if validation throws. OK closes it.
                DialogResult = DialogResult.None;

                ValidateExportSettings();

                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }

        private void ValidateExportSettings()
        {
            CheckConnectionSettings();

            // txtRepository is read-only, so it can only be filled through Browse.
            if (String.IsNullOrEmpty(Repository))
            {
                txtRepository.Focus();
                throw new Exception("Please Browse to select a repository.");
            }

            // This is the same evaluation as the preview, so OK accepts exactly the names the
            // preview shows without error.
            try
            {
                EvaluateDocumentName.Instance.Evaluate(
  EvaluateDocumentName.Instance.Normalize(txtDocumentName.Text),
                    "Batch001",
                    m_SetupStart,
                    12345,
                    456,
                    DateTime.Now,
                    m_IndexFieldValues);
            }
            catch (Exception)
            {
                txtDocumentName.Focus();
                throw new Exception("Invalid Document name.");
            }

            if (ExporterSettings.ImageFileType.Tif == FileType && -1 == TifFormat)
            {
                lstTifFormat.Focus();
                throw new Exception("The tiff format is not defined.");
            }

            // Without production status, only TIFF with format 2 passes validation.
            if (!m_Production)
            {
                if (ExporterSettings.ImageFileType.Tif != FileType)
                {
                    lstFileType.Focus();
                    throw new Exception("The connector has not been activated.\r\n\r\nThe PDF image file type is not available.");
                }
                if (2 != TifFormat)
                {
                    lstTifFormat.Focus();
                    throw new Exception("The connector has not been activated.\r\n\r\nThe only TIFF image file type available is Multipage TIFF - Uncompressed.");
                }
            }
        }

        private void UpdateIndexFieldMapping()
        {
            try
            {
                // This resets first, so no content type or a failure leaves an empty field list.
                m_IndexFields = new string[0];
                ContentType contentType = null;
                if (-1 != lstContentType.SelectedIndex)
                {
                    contentType = (ContentType)lstContentType.SelectedItem;
                }
                else if (string.Empty != lstContentType.Text)
                {
                    foreach (ContentType item in lstContentType.Items)
                    {
                        if (lstContentType.Text == item.ToString())
                        {
                            contentType = item;
                            break;
                        }
                    }
                }

                if (contentType != null)
                {
                    List<string> fields = new List<string>();
                    foreach (IndexField field in m_Connector.GetIndexFields(contentType.Xml, true))
                    {
                        fields.Add(field.Name);
                    }

                    // Fields from the selected aspects are added after the content type's own
                    // fields, skipping names already present.
                    if (m_AspectIds.Length != 0)
                    {
                        foreach (Aspect aspect in m_Connector.GetAspects())
                        {
                            foreach (string id in m_AspectIds)
                            {
                                if (aspect.Id == id)
                                {
                                    foreach (IndexField field in m_Connector.GetIndexFields(aspect.Xml, true))
                                    {
                                        if (!fields.Contains(field.Name))
                                        {
                                            fields.Add(field.Name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Names are sorted for display. For example, {"title", "author", "title"}
                    // becomes {"author", "title"}.
                    m_IndexFields = fields.OrderBy(field => field).ToArray();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }

        private void Disconnect()
        {
            m_Connector.Close();
            // Enter triggers Connect when it is available, otherwise Cancel.
            AcceptButton = btnConnect.Enabled ? btnConnect : btnCancel;
            grpDocuments.Enabled = false;
            btnOK.Enabled = false;
            txtAlfrescoVersion.Text = string.Empty;
        }

        private void CheckConnectionSettings()
        {
            // Test if well formed
            Url = Url;
            UserName = UserName;
            Password = Password;
            // new Uri throws UriFormatException for malformed or relative text. The exception
            // reaches the caller's message box.
            new Uri(Url);
            if (String.IsNullOrEmpty(UserName))
            {
                txtUserName.Focus();
                throw new Exception("Please enter a valid User name.");
            }
        }
    }
}
