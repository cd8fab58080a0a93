namespace ObroRo.Dialog
{
    internal partial class IndexFieldMappingDialog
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
            this.lblKofaxField = new System.Windows.Forms.Label();
            this.lstKofaxField = new System.Windows.Forms.ComboBox();
            this.lblRepositoryField = new System.Windows.Forms.Label();
            this.lstRepositoryField = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblKofaxField
            // 
            this.lblKofaxField.AutoSize = true;
            this.lblKofaxField.Location = new System.Drawing.Point(12, 15);
            this.lblKofaxField.Name = "lblKofaxField";
            this.lblKofaxField.TabIndex = 0;
            this.lblKofaxField.Text = "&Index field:";
            // 
            // lstKofaxField
            // 
            this.lstKofaxField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstKofaxField.Location = new System.Drawing.Point(120, 12);
            this.lstKofaxField.Name = "lstKofaxField";
            this.lstKofaxField.Size = new System.Drawing.Size(250, 21);
            this.lstKofaxField.TabIndex = 1;
            // 
            // lblRepositoryField
            // 
            this.lblRepositoryField.AutoSize = true;
            this.lblRepositoryField.Location = new System.Drawing.Point(12, 45);
            this.lblRepositoryField.Name = "lblRepositoryField";
            this.lblRepositoryField.TabIndex = 2;
            this.lblRepositoryField.Text = "&Repository field:";
            // 
            // lstRepositoryField
            // 
            this.lstRepositoryField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstRepositoryField.Location = new System.Drawing.Point(120, 42);
            this.lstRepositoryField.Name = "lstRepositoryField";
            this.lstRepositoryField.Size = new System.Drawing.Size(250, 21);
            this.lstRepositoryField.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(214, 80);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(295, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // IndexFieldMappingDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 115);
            this.Controls.Add(this.lblKofaxField);
            this.Controls.Add(this.lstKofaxField);
            this.Controls.Add(this.lblRepositoryField);
            this.Controls.Add(this.lstRepositoryField);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IndexFieldMappingDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add index field mapping";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblKofaxField;
        private System.Windows.Forms.ComboBox lstKofaxField;
        private System.Windows.Forms.Label lblRepositoryField;
        private System.Windows.Forms.ComboBox lstRepositoryField;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
