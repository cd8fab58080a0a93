namespace ObroRo.Dialog
{
    internal partial class SetupDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupDialog));
            this.grpServer = new System.Windows.Forms.GroupBox();
            this.lstChunkSize = new System.Windows.Forms.ComboBox();
            this.lblChunkSize = new System.Windows.Forms.Label();
            this.chkChunks = new System.Windows.Forms.CheckBox();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.chkLog = new System.Windows.Forms.CheckBox();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.lstAuthentication = new System.Windows.Forms.ComboBox();
            this.lblAuthentication = new System.Windows.Forms.Label();
            this.lblUrl = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.grpDocuments = new System.Windows.Forms.GroupBox();
            this.btnAspects = new System.Windows.Forms.Button();
            this.btnDateFormat = new System.Windows.Forms.Button();
            this.lblDateFormat = new System.Windows.Forms.Label();
            this.txtDateFormat = new System.Windows.Forms.TextBox();
            this.lstContentType = new System.Windows.Forms.ComboBox();
            this.lblContentType = new System.Windows.Forms.Label();
            this.lstDescription = new System.Windows.Forms.ComboBox();
            this.txtSampleDocumentName = new System.Windows.Forms.Label();
            this.btnDocumentName = new System.Windows.Forms.Button();
            this.btnRepository = new System.Windows.Forms.Button();
            this.lblRepository = new System.Windows.Forms.Label();
            this.txtRepository = new System.Windows.Forms.TextBox();
            this.lblDocumentName = new System.Windows.Forms.Label();
            this.txtDocumentName = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lstFileType = new System.Windows.Forms.ComboBox();
            this.lblFileType = new System.Windows.Forms.Label();
            this.btnMappingDelete = new System.Windows.Forms.Button();
            this.lstTifFormat = new System.Windows.Forms.ComboBox();
            this.btnMappingModify = new System.Windows.Forms.Button();
            this.btnMappingAdd = new System.Windows.Forms.Button();
            this.lstMapping = new System.Windows.Forms.ListBox();
            this.lblMapping = new System.Windows.Forms.Label();
            this.btnLicense = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.popupMenuDocumentName = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.popupMenuDateFormat = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.timerInit = new System.Windows.Forms.Timer(this.components);
            this.txtAlfrescoVersion = new System.Windows.Forms.Label();
            this.chkCheckOut = new System.Windows.Forms.CheckBox();
            this.grpServer.SuspendLayout();
            this.grpDocuments.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpServer
            // 
            this.grpServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpServer.Controls.Add(this.chkCheckOut);
            this.grpServer.Controls.Add(this.lstChunkSize);
            this.grpServer.Controls.Add(this.lblChunkSize);
            this.grpServer.Controls.Add(this.chkChunks);
            this.grpServer.Controls.Add(this.txtTimeout);
            this.grpServer.Controls.Add(this.btnConnect);
            this.grpServer.Controls.Add(this.chkLog);
            this.grpServer.Controls.Add(this.lblSeconds);
            this.grpServer.Controls.Add(this.lblTimeout);
            this.grpServer.Controls.Add(this.lstAuthentication);
            this.grpServer.Controls.Add(this.lblAuthentication);
            this.grpServer.Controls.Add(this.lblUrl);
            this.grpServer.Controls.Add(this.txtUserName);
            this.grpServer.Controls.Add(this.txtPassword);
            this.grpServer.Controls.Add(this.lblUserName);
            this.grpServer.Controls.Add(this.lblPassword);
            this.grpServer.Controls.Add(this.txtUrl);
            this.grpServer.Location = new System.Drawing.Point(12, 7);
            this.grpServer.Name = "grpServer";
            this.grpServer.Size = new System.Drawing.Size(590, 160);
            this.grpServer.TabIndex = 0;
            this.grpServer.TabStop = false;
            this.grpServer.Text = "Server";
            // 
            // lstChunkSize
            // 
            this.lstChunkSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstChunkSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstChunkSize.Items.AddRange(new object[] {
            "64 KB",
            "128 KB",
            "256 KB",
            "512 KB",
            "1 MB",
            "2 MB",
            "4 MB"});
            this.lstChunkSize.Location = new System.Drawing.Point(370, 110);
            this.lstChunkSize.Name = "lstChunkSize";
            this.lstChunkSize.Size = new System.Drawing.Size(134, 21);
            this.lstChunkSize.TabIndex = 10;
            // 
            // lblChunkSize
            // 
            this.lblChunkSize.AutoSize = true;
            this.lblChunkSize.Location = new System.Drawing.Point(277, 113);
            this.lblChunkSize.Name = "lblChunkSize";
            this.lblChunkSize.Size = new System.Drawing.Size(62, 13);
            this.lblChunkSize.TabIndex = 9;
            this.lblChunkSize.Text = "Chunk size:";
            // 
            // chkChunks
            // 
            this.chkChunks.AutoSize = true;
            this.chkChunks.Location = new System.Drawing.Point(123, 112);
            this.chkChunks.Name = "chkChunks";
            this.chkChunks.Size = new System.Drawing.Size(125, 17);
            this.chkChunks.TabIndex = 8;
            this.chkChunks.Text = "Upload file in chunks";
            this.chkChunks.UseVisualStyleBackColor = true;
            this.chkChunks.CheckedChanged += new System.EventHandler(this.chkChunks_CheckedChanged);
            // 
            // txtTimeout
            // 
            this.txtTimeout.Location = new System.Drawing.Point(123, 134);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new System.Drawing.Size(67, 20);
            this.txtTimeout.TabIndex = 12;
            this.txtTimeout.TextChanged += new System.EventHandler(this.txtTimeout_TextChanged);
            // 
            // btnConnect
            // 
            this.btnConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConnect.Location = new System.Drawing.Point(510, 132);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 23);
            this.btnConnect.TabIndex = 16;
            this.btnConnect.Text = "&Connect...";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // chkLog
            // 
            this.chkLog.AutoSize = true;
            this.chkLog.Location = new System.Drawing.Point(370, 136);
            this.chkLog.Name = "chkLog";
            this.chkLog.Size = new System.Drawing.Size(118, 17);
            this.chkLog.TabIndex = 15;
            this.chkLog.Text = "&Log communication";
            this.chkLog.UseVisualStyleBackColor = true;
            // 
            // lblSeconds
            // 
            this.lblSeconds.AutoSize = true;
            this.lblSeconds.Location = new System.Drawing.Point(196, 137);
            this.lblSeconds.Name = "lblSeconds";
            this.lblSeconds.Size = new System.Drawing.Size(50, 13);
            this.lblSeconds.TabIndex = 13;
            this.lblSeconds.Text = "seconds:";
            // 
            // lblTimeout
            // 
            this.lblTimeout.AutoSize = true;
            this.lblTimeout.Location = new System.Drawing.Point(6, 137);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Size = new System.Drawing.Size(48, 13);
            this.lblTimeout.TabIndex = 11;
            this.lblTimeout.Text = "Tim&eout:";
            // 
            // lstAuthentication
            // 
            this.lstAuthentication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstAuthentication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstAuthentication.Items.AddRange(new object[] {
            "Ticket",
            "Basic Authentication"});
            this.lstAuthentication.Location = new System.Drawing.Point(123, 86);
            this.lstAuthentication.Name = "lstAuthentication";
            this.lstAuthentication.Size = new System.Drawing.Size(381, 21);
            this.lstAuthentication.TabIndex = 7;
            this.lstAuthentication.SelectedIndexChanged += new System.EventHandler(this.lstAuthentication_SelectedIndexChanged);
            // 
            // lblAuthentication
            // 
            this.lblAuthentication.AutoSize = true;
            this.lblAuthentication.Location = new System.Drawing.Point(6, 89);
            this.lblAuthentication.Name = "lblAuthentication";
            this.lblAuthentication.Size = new System.Drawing.Size(78, 13);
            this.lblAuthentication.TabIndex = 6;
            this.lblAuthentication.Text = "Authentication:";
            // 
            // lblUrl
            // 
            this.lblUrl.AutoSize = true;
            this.lblUrl.Location = new System.Drawing.Point(6, 17);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(32, 13);
            this.lblUrl.TabIndex = 0;
            this.lblUrl.Text = "&URL:";
            // 
            // txtUserName
            // 
            this.txtUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUserName.Location = new System.Drawing.Point(123, 38);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(381, 20);
            this.txtUserName.TabIndex = 3;
            this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.Location = new System.Drawing.Point(123, 62);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(381, 20);
            this.txtPassword.TabIndex = 5;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(6, 41);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(61, 13);
            this.lblUserName.TabIndex = 2;
            this.lblUserName.Text = "User &name:";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(6, 65);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 4;
            this.lblPassword.Text = "&Password:";
            // 
            // txtUrl
            // 
            this.txtUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUrl.Location = new System.Drawing.Point(123, 14);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(381, 20);
            this.txtUrl.TabIndex = 1;
            this.txtUrl.TextChanged += new System.EventHandler(this.txtUrl_TextChanged);
            // 
            // grpDocuments
            // 
            this.grpDocuments.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDocuments.Controls.Add(this.btnAspects);
            this.grpDocuments.Controls.Add(this.btnDateFormat);
            this.grpDocuments.Controls.Add(this.lblDateFormat);
            this.grpDocuments.Controls.Add(this.txtDateFormat);
            this.grpDocuments.Controls.Add(this.lstContentType);
            this.grpDocuments.Controls.Add(this.lblContentType);
            this.grpDocuments.Controls.Add(this.lstDescription);
            this.grpDocuments.Controls.Add(this.txtSampleDocumentName);
            this.grpDocuments.Controls.Add(this.btnDocumentName);
            this.grpDocuments.Controls.Add(this.btnRepository);
            this.grpDocuments.Controls.Add(this.lblRepository);
            this.grpDocuments.Controls.Add(this.txtRepository);
            this.grpDocuments.Controls.Add(this.lblDocumentName);
            this.grpDocuments.Controls.Add(this.txtDocumentName);
            this.grpDocuments.Controls.Add(this.lblDescription);
            this.grpDocuments.Controls.Add(this.lstFileType);
            this.grpDocuments.Controls.Add(this.lblFileType);
            this.grpDocuments.Controls.Add(this.btnMappingDelete);
            this.grpDocuments.Controls.Add(this.lstTifFormat);
            this.grpDocuments.Controls.Add(this.btnMappingModify);
            this.grpDocuments.Controls.Add(this.btnMappingAdd);
            this.grpDocuments.Controls.Add(this.lstMapping);
            this.grpDocuments.Controls.Add(this.lblMapping);
            this.grpDocuments.Location = new System.Drawing.Point(12, 173);
            this.grpDocuments.Name = "grpDocuments";
            this.grpDocuments.Size = new System.Drawing.Size(590, 340);
            this.grpDocuments.TabIndex = 1;
            this.grpDocuments.TabStop = false;
            this.grpDocuments.Text = "Documents";
            // 
            // btnAspects
            // 
            this.btnAspects.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAspects.Location = new System.Drawing.Point(510, 132);
            this.btnAspects.Name = "btnAspects";
            this.btnAspects.Size = new System.Drawing.Size(75, 23);
            this.btnAspects.TabIndex = 14;
            this.btnAspects.Text = "Aspects...";
            this.btnAspects.UseVisualStyleBackColor = true;
            this.btnAspects.Click += new System.EventHandler(this.btnAspects_Click);
            // 
            // btnDateFormat
            // 
            this.btnDateFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDateFormat.Location = new System.Drawing.Point(510, 312);
            this.btnDateFormat.Name = "btnDateFormat";
            this.btnDateFormat.Size = new System.Drawing.Size(75, 23);
            this.btnDateFormat.TabIndex = 22;
            this.btnDateFormat.Text = "Setup...";
            this.btnDateFormat.UseVisualStyleBackColor = true;
            this.btnDateFormat.Click += new System.EventHandler(this.btnDateFormat_Click);
            // 
            // lblDateFormat
            // 
            this.lblDateFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDateFormat.AutoSize = true;
            this.lblDateFormat.Location = new System.Drawing.Point(6, 317);
            this.lblDateFormat.Name = "lblDateFormat";
            this.lblDateFormat.Size = new System.Drawing.Size(65, 13);
            this.lblDateFormat.TabIndex = 20;
            this.lblDateFormat.Text = "Date format:";
            // 
            // txtDateFormat
            // 
            this.txtDateFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDateFormat.Location = new System.Drawing.Point(123, 314);
            this.txtDateFormat.Name = "txtDateFormat";
            this.txtDateFormat.Size = new System.Drawing.Size(381, 20);
            this.txtDateFormat.TabIndex = 21;
            // 
            // lstContentType
            // 
            this.lstContentType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstContentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstContentType.Location = new System.Drawing.Point(123, 134);
            this.lstContentType.Name = "lstContentType";
            this.lstContentType.Size = new System.Drawing.Size(381, 21);
            this.lstContentType.TabIndex = 13;
            this.lstContentType.SelectedIndexChanged += new System.EventHandler(this.lstContentType_SelectedIndexChanged);
            // 
            // lblContentType
            // 
            this.lblContentType.AutoSize = true;
            this.lblContentType.Location = new System.Drawing.Point(6, 137);
            this.lblContentType.Name = "lblContentType";
            this.lblContentType.Size = new System.Drawing.Size(70, 13);
            this.lblContentType.TabIndex = 12;
            this.lblContentType.Text = "Content &type:";
            // 
            // lstDescription
            // 
            this.lstDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstDescription.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstDescription.Location = new System.Drawing.Point(123, 110);
            this.lstDescription.Name = "lstDescription";
            this.lstDescription.Size = new System.Drawing.Size(381, 21);
            this.lstDescription.TabIndex = 11;
            // 
            // txtSampleDocumentName
            // 
            this.txtSampleDocumentName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSampleDocumentName.Location = new System.Drawing.Point(123, 85);
            this.txtSampleDocumentName.Name = "txtSampleDocumentName";
            this.txtSampleDocumentName.Size = new System.Drawing.Size(462, 13);
            this.txtSampleDocumentName.TabIndex = 9;
            this.txtSampleDocumentName.UseMnemonic = false;
            // 
            // btnDocumentName
            // 
            this.btnDocumentName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDocumentName.Location = new System.Drawing.Point(510, 60);
            this.btnDocumentName.Name = "btnDocumentName";
            this.btnDocumentName.Size = new System.Drawing.Size(75, 23);
            this.btnDocumentName.TabIndex = 8;
            this.btnDocumentName.Text = "&Setup...";
            this.btnDocumentName.UseVisualStyleBackColor = true;
            this.btnDocumentName.Click += new System.EventHandler(this.btnDocumentName_Click);
            // 
            // btnRepository
            // 
            this.btnRepository.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRepository.Location = new System.Drawing.Point(510, 36);
            this.btnRepository.Name = "btnRepository";
            this.btnRepository.Size = new System.Drawing.Size(75, 23);
            this.btnRepository.TabIndex = 5;
            this.btnRepository.Text = "&Browse...";
            this.btnRepository.UseVisualStyleBackColor = true;
            this.btnRepository.Click += new System.EventHandler(this.btnRepository_Click);
            // 
            // lblRepository
            // 
            this.lblRepository.AutoSize = true;
            this.lblRepository.Location = new System.Drawing.Point(6, 41);
            this.lblRepository.Name = "lblRepository";
            this.lblRepository.Size = new System.Drawing.Size(60, 13);
            this.lblRepository.TabIndex = 3;
            this.lblRepository.Text = "&Repository:";
            // 
            // txtRepository
            // 
            this.txtRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRepository.Location = new System.Drawing.Point(123, 38);
            this.txtRepository.Name = "txtRepository";
            this.txtRepository.ReadOnly = true;
            this.txtRepository.Size = new System.Drawing.Size(381, 20);
            this.txtRepository.TabIndex = 4;
            // 
            // lblDocumentName
            // 
            this.lblDocumentName.AutoSize = true;
            this.lblDocumentName.Location = new System.Drawing.Point(6, 65);
            this.lblDocumentName.Name = "lblDocumentName";
            this.lblDocumentName.Size = new System.Drawing.Size(88, 13);
            this.lblDocumentName.TabIndex = 6;
            this.lblDocumentName.Text = "D&ocument name:";
            // 
            // txtDocumentName
            // 
            this.txtDocumentName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDocumentName.Location = new System.Drawing.Point(123, 62);
            this.txtDocumentName.Name = "txtDocumentName";
            this.txtDocumentName.Size = new System.Drawing.Size(381, 20);
            this.txtDocumentName.TabIndex = 7;
            this.txtDocumentName.TextChanged += new System.EventHandler(this.txtDocumentName_TextChanged);
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(6, 113);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(63, 13);
            this.lblDescription.TabIndex = 10;
            this.lblDescription.Text = "D&escription:";
            // 
            // lstFileType
            // 
            this.lstFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstFileType.FormattingEnabled = true;
            this.lstFileType.Items.AddRange(new object[] {
            "PDF",
            "TIFF"});
            this.lstFileType.Location = new System.Drawing.Point(123, 14);
            this.lstFileType.Name = "lstFileType";
            this.lstFileType.Size = new System.Drawing.Size(67, 21);
            this.lstFileType.Sorted = true;
            this.lstFileType.TabIndex = 1;
            this.lstFileType.SelectedIndexChanged += new System.EventHandler(this.lstFileType_SelectedIndexChanged);
            // 
            // lblFileType
            // 
            this.lblFileType.AutoSize = true;
            this.lblFileType.Location = new System.Drawing.Point(6, 17);
            this.lblFileType.Name = "lblFileType";
            this.lblFileType.Size = new System.Drawing.Size(49, 13);
            this.lblFileType.TabIndex = 0;
            this.lblFileType.Text = "&File type:";
            // 
            // btnMappingDelete
            // 
            this.btnMappingDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMappingDelete.Enabled = false;
            this.btnMappingDelete.Location = new System.Drawing.Point(510, 204);
            this.btnMappingDelete.Name = "btnMappingDelete";
            this.btnMappingDelete.Size = new System.Drawing.Size(75, 23);
            this.btnMappingDelete.TabIndex = 19;
            this.btnMappingDelete.Text = "&Delete";
            this.btnMappingDelete.UseVisualStyleBackColor = true;
            this.btnMappingDelete.Click += new System.EventHandler(this.btnMappingDelete_Click);
            // 
            // lstTifFormat
            // 
            this.lstTifFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstTifFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstTifFormat.FormattingEnabled = true;
            this.lstTifFormat.Location = new System.Drawing.Point(196, 14);
            this.lstTifFormat.Name = "lstTifFormat";
            this.lstTifFormat.Size = new System.Drawing.Size(308, 21);
            this.lstTifFormat.Sorted = true;
            this.lstTifFormat.TabIndex = 2;
            // 
            // btnMappingModify
            // 
            this.btnMappingModify.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMappingModify.Enabled = false;
            this.btnMappingModify.Location = new System.Drawing.Point(510, 180);
            this.btnMappingModify.Name = "btnMappingModify";
            this.btnMappingModify.Size = new System.Drawing.Size(75, 23);
            this.btnMappingModify.TabIndex = 18;
            this.btnMappingModify.Text = "&Modify...";
            this.btnMappingModify.UseVisualStyleBackColor = true;
            this.btnMappingModify.Click += new System.EventHandler(this.btnMappingModify_Click);
            // 
            // btnMappingAdd
            // 
            this.btnMappingAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMappingAdd.Location = new System.Drawing.Point(510, 156);
            this.btnMappingAdd.Name = "btnMappingAdd";
            this.btnMappingAdd.Size = new System.Drawing.Size(75, 23);
            this.btnMappingAdd.TabIndex = 17;
            this.btnMappingAdd.Text = "&Add...";
            this.btnMappingAdd.UseVisualStyleBackColor = true;
            this.btnMappingAdd.Click += new System.EventHandler(this.btnMappingAdd_Click);
            // 
            // lstMapping
            // 
            this.lstMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstMapping.FormattingEnabled = true;
            this.lstMapping.IntegralHeight = false;
            this.lstMapping.Location = new System.Drawing.Point(123, 158);
            this.lstMapping.Name = "lstMapping";
            this.lstMapping.Size = new System.Drawing.Size(381, 152);
            this.lstMapping.TabIndex = 16;
            this.lstMapping.SelectedIndexChanged += new System.EventHandler(this.lstMapping_SelectedIndexChanged);
            this.lstMapping.DoubleClick += new System.EventHandler(this.lstMapping_DoubleClick);
            // 
            // lblMapping
            // 
            this.lblMapping.AutoSize = true;
            this.lblMapping.Location = new System.Drawing.Point(6, 161);
            this.lblMapping.Name = "lblMapping";
            this.lblMapping.Size = new System.Drawing.Size(63, 13);
            this.lblMapping.TabIndex = 15;
            this.lblMapping.Text = "&Index fields:";
            // 
            // btnLicense
            // 
            this.btnLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLicense.Location = new System.Drawing.Point(264, 525);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new System.Drawing.Size(90, 23);
            this.btnLicense.TabIndex = 3;
            this.btnLicense.Text = "License...";
            this.btnLicense.UseVisualStyleBackColor = true;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(441, 525);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(522, 525);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(360, 525);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(75, 23);
            this.btnHelp.TabIndex = 4;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // popupMenuDocumentName
            // 
            this.popupMenuDocumentName.Name = "popupMenuSubject";
            this.popupMenuDocumentName.Size = new System.Drawing.Size(61, 4);
            // 
            // popupMenuDateFormat
            // 
            this.popupMenuDateFormat.Name = "popupMenuSubject";
            this.popupMenuDateFormat.Size = new System.Drawing.Size(61, 4);
            // 
            // timerInit
            // 
            this.timerInit.Tick += new System.EventHandler(this.timerInit_Tick);
            // 
            // txtAlfrescoVersion
            // 
            this.txtAlfrescoVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtAlfrescoVersion.AutoSize = true;
            this.txtAlfrescoVersion.Location = new System.Drawing.Point(12, 530);
            this.txtAlfrescoVersion.Name = "txtAlfrescoVersion";
            this.txtAlfrescoVersion.Size = new System.Drawing.Size(0, 13);
            this.txtAlfrescoVersion.TabIndex = 2;
            // 
            // chkCheckOut
            // 
            this.chkCheckOut.AutoSize = true;
            this.chkCheckOut.Location = new System.Drawing.Point(280, 136);
            this.chkCheckOut.Name = "chkCheckOut";
            this.chkCheckOut.Size = new System.Drawing.Size(75, 17);
            this.chkCheckOut.TabIndex = 14;
            this.chkCheckOut.Text = "Check out";
            this.chkCheckOut.UseVisualStyleBackColor = true;
            // 
            // SetupDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(614, 560);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.grpServer);
            this.Controls.Add(this.grpDocuments);
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtAlfrescoVersion);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "{0} - {1} - Setup{2}";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.SetupDialog_HelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SetupDialog_FormClosing);
            this.Load += new System.EventHandler(this.SetupDialog_Load);
            this.grpServer.ResumeLayout(false);
            this.grpServer.PerformLayout();
            this.grpDocuments.ResumeLayout(false);
            this.grpDocuments.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox grpServer;
        private System.Windows.Forms.GroupBox grpDocuments;
        private System.Windows.Forms.Label lblFileType;
        private System.Windows.Forms.Button btnMappingDelete;
        private System.Windows.Forms.ComboBox lstTifFormat;
        private System.Windows.Forms.Button btnMappingModify;
        private System.Windows.Forms.Button btnMappingAdd;
        private System.Windows.Forms.ListBox lstMapping;
        private System.Windows.Forms.Label lblMapping;
        private System.Windows.Forms.Button btnLicense;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Label lblUrl;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtUrl;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.CheckBox chkLog;
        private System.Windows.Forms.Label lblSeconds;
        private System.Windows.Forms.Label lblTimeout;
        private System.Windows.Forms.ComboBox lstAuthentication;
        private System.Windows.Forms.Label lblAuthentication;
        private System.Windows.Forms.ComboBox lstContentType;
        private System.Windows.Forms.Label lblContentType;
        private System.Windows.Forms.ComboBox lstDescription;
        private System.Windows.Forms.Label txtSampleDocumentName;
        private System.Windows.Forms.Button btnDocumentName;
        private System.Windows.Forms.Button btnRepository;
        private System.Windows.Forms.Label lblRepository;
        private System.Windows.Forms.TextBox txtRepository;
        private System.Windows.Forms.Label lblDocumentName;
        private System.Windows.Forms.TextBox txtDocumentName;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.ComboBox lstFileType;
        private System.Windows.Forms.Button btnDateFormat;
        private System.Windows.Forms.Label lblDateFormat;
        private System.Windows.Forms.TextBox txtDateFormat;
        private System.Windows.Forms.ContextMenuStrip popupMenuDocumentName;
        private System.Windows.Forms.ContextMenuStrip popupMenuDateFormat;
        private System.Windows.Forms.Timer timerInit;
        private System.Windows.Forms.TextBox txtTimeout;
        private System.Windows.Forms.Label txtAlfrescoVersion;
        private System.Windows.Forms.Button btnAspects;
        private System.Windows.Forms.ComboBox lstChunkSize;
        private System.Windows.Forms.Label lblChunkSize;
        private System.Windows.Forms.CheckBox chkChunks;
        private System.Windows.Forms.CheckBox chkCheckOut;
    }
}
