namespace GALRANIA.Common
{
    partial class ActivationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnActivate = new System.Windows.Forms.Button();
            this.txtActivationCode = new System.Windows.Forms.TextBox();
            this.lblActivationCode = new System.Windows.Forms.Label();
            this.lblLicenseLevel = new System.Windows.Forms.Label();
            this.lstProducts = new System.Windows.Forms.DataGridView();
            this.txtLicenseLevel = new System.Windows.Forms.Label();
            this.btnPaste = new System.Windows.Forms.Button();
            this.lstProductsBorder = new System.Windows.Forms.ListBox();
            this.timerInit = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnDeactivate = new System.Windows.Forms.Button();
            this.popupMenuRightClick = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyLicenseInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colProduct = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSerialNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLicense = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colActivated = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.lstProducts)).BeginInit();
            this.popupMenuRightClick.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(447, 147);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnActivate
            // 
            this.btnActivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnActivate.Location = new System.Drawing.Point(341, 147);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(100, 23);
            this.btnActivate.TabIndex = 8;
            this.btnActivate.Text = "Acti&vate";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // txtActivationCode
            // 
            this.txtActivationCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtActivationCode.Location = new System.Drawing.Point(122, 99);
            this.txtActivationCode.Name = "txtActivationCode";
            this.txtActivationCode.Size = new System.Drawing.Size(319, 20);
            this.txtActivationCode.TabIndex = 3;
            this.txtActivationCode.TextChanged += new System.EventHandler(this.txtActivationCode_TextChanged);
            // 
            // lblActivationCode
            // 
            this.lblActivationCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblActivationCode.AutoSize = true;
            this.lblActivationCode.Location = new System.Drawing.Point(12, 102);
            this.lblActivationCode.Name = "lblActivationCode";
            this.lblActivationCode.Size = new System.Drawing.Size(84, 13);
            this.lblActivationCode.TabIndex = 2;
            this.lblActivationCode.Text = "&Activation code:";
            // 
            // lblLicenseLevel
            // 
            this.lblLicenseLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLicenseLevel.AutoSize = true;
            this.lblLicenseLevel.Location = new System.Drawing.Point(12, 128);
            this.lblLicenseLevel.Name = "lblLicenseLevel";
            this.lblLicenseLevel.Size = new System.Drawing.Size(72, 13);
            this.lblLicenseLevel.TabIndex = 5;
            this.lblLicenseLevel.Text = "License level:";
            // 
            // lstProducts
            // 
            this.lstProducts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstProducts.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.lstProducts.BackgroundColor = System.Drawing.Color.White;
            this.lstProducts.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstProducts.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.lstProducts.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.lstProducts.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.lstProducts.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.lstProducts.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colProduct,
            this.colSerialNumber,
            this.colLicense,
            this.colActivated,
            this.colDate});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.lstProducts.DefaultCellStyle = dataGridViewCellStyle2;
            this.lstProducts.Location = new System.Drawing.Point(14, 14);
            this.lstProducts.MultiSelect = false;
            this.lstProducts.Name = "lstProducts";
            this.lstProducts.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.lstProducts.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.lstProducts.RowHeadersVisible = false;
            this.lstProducts.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.lstProducts.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.lstProducts.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.lstProducts.Size = new System.Drawing.Size(506, 71);
            this.lstProducts.TabIndex = 1;
            this.lstProducts.TabStop = false;
            this.lstProducts.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstProducts_MouseClick);
            // 
            // txtLicenseLevel
            // 
            this.txtLicenseLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtLicenseLevel.AutoSize = true;
            this.txtLicenseLevel.Location = new System.Drawing.Point(123, 128);
            this.txtLicenseLevel.Name = "txtLicenseLevel";
            this.txtLicenseLevel.Size = new System.Drawing.Size(0, 13);
            this.txtLicenseLevel.TabIndex = 6;
            // 
            // btnPaste
            // 
            this.btnPaste.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPaste.Location = new System.Drawing.Point(447, 97);
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(75, 23);
            this.btnPaste.TabIndex = 4;
            this.btnPaste.Text = "&Paste";
            this.btnPaste.UseVisualStyleBackColor = true;
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // lstProductsBorder
            // 
            this.lstProductsBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstProductsBorder.Enabled = false;
            this.lstProductsBorder.FormattingEnabled = true;
            this.lstProductsBorder.IntegralHeight = false;
            this.lstProductsBorder.Location = new System.Drawing.Point(12, 12);
            this.lstProductsBorder.Name = "lstProductsBorder";
            this.lstProductsBorder.Size = new System.Drawing.Size(510, 75);
            this.lstProductsBorder.TabIndex = 0;
            this.lstProductsBorder.TabStop = false;
            // 
            // timerInit
            // 
            this.timerInit.Tick += new System.EventHandler(this.timerInit_Tick);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 15000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            // 
            // btnDeactivate
            // 
            this.btnDeactivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDeactivate.Enabled = false;
            this.btnDeactivate.Location = new System.Drawing.Point(235, 147);
            this.btnDeactivate.Name = "btnDeactivate";
            this.btnDeactivate.Size = new System.Drawing.Size(100, 23);
            this.btnDeactivate.TabIndex = 7;
            this.btnDeactivate.Text = "&Deactivate";
            this.btnDeactivate.UseVisualStyleBackColor = true;
            this.btnDeactivate.Visible = false;
            this.btnDeactivate.Click += new System.EventHandler(this.btnDeactivate_Click);
            // 
            // popupMenuRightClick
            // 
            this.popupMenuRightClick.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyLicenseInformationToolStripMenuItem});
            this.popupMenuRightClick.Name = "popupMenuRightClick";
            this.popupMenuRightClick.Size = new System.Drawing.Size(128, 26);
            // 
            // copyLicenseInformationToolStripMenuItem
            // 
            this.copyLicenseInformationToolStripMenuItem.Name = "copyLicenseInformationToolStripMenuItem";
            this.copyLicenseInformationToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.copyLicenseInformationToolStripMenuItem.Text = "&Copy Line";
            this.copyLicenseInformationToolStripMenuItem.Click += new System.EventHandler(this.copyLicenseInformationToolStripMenuItem_Click);
            // 
            // colProduct
            // 
            this.colProduct.FillWeight = 150F;
            this.colProduct.HeaderText = "Product";
            this.colProduct.Name = "colProduct";
            this.colProduct.ReadOnly = true;
            // 
            // colSerialNumber
            // 
            this.colSerialNumber.FillWeight = 260F;
            this.colSerialNumber.HeaderText = "Serial number";
            this.colSerialNumber.Name = "colSerialNumber";
            this.colSerialNumber.ReadOnly = true;
            // 
            // colLicense
            // 
            this.colLicense.FillWeight = 260F;
            this.colLicense.HeaderText = "Required license level";
            this.colLicense.Name = "colLicense";
            this.colLicense.ReadOnly = true;
            // 
            // colActivated
            // 
            this.colActivated.FillWeight = 140F;
            this.colActivated.HeaderText = "Activated";
            this.colActivated.Name = "colActivated";
            this.colActivated.ReadOnly = true;
            // 
            // colDate
            // 
            this.colDate.FillWeight = 200F;
            this.colDate.HeaderText = "Expiration date";
            this.colDate.Name = "colDate";
            this.colDate.ReadOnly = true;
            // 
            // ActivationDialog
            // 
            this.AcceptButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(534, 182);
            this.Controls.Add(this.btnDeactivate);
            this.Controls.Add(this.lstProducts);
            this.Controls.Add(this.btnPaste);
            this.Controls.Add(this.txtLicenseLevel);
            this.Controls.Add(this.lblLicenseLevel);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.txtActivationCode);
            this.Controls.Add(this.lblActivationCode);
            this.Controls.Add(this.lstProductsBorder);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Activate Export Connector";
            this.Load += new System.EventHandler(this.ActivationDialog_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ActivationDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.lstProducts)).EndInit();
            this.popupMenuRightClick.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnActivate;
        private System.Windows.Forms.TextBox txtActivationCode;
        private System.Windows.Forms.Label lblActivationCode;
        private System.Windows.Forms.Label lblLicenseLevel;
        private System.Windows.Forms.DataGridView lstProducts;
        private System.Windows.Forms.Label txtLicenseLevel;
        private System.Windows.Forms.Button btnPaste;
        private System.Windows.Forms.ListBox lstProductsBorder;
        private System.Windows.Forms.Timer timerInit;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button btnDeactivate;
        private System.Windows.Forms.ContextMenuStrip popupMenuRightClick;
        private System.Windows.Forms.ToolStripMenuItem copyLicenseInformationToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProduct;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSerialNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLicense;
        private System.Windows.Forms.DataGridViewTextBoxColumn colActivated;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDate;

    }
}
