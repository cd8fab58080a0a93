/*
 * Shows the connector's activation state in a dialog: a grid lists each installed license with its
 * required level, whether the saved code covers it and its expiration, and a text box takes a new
 * code. The grid is first filled by a one-shot timer after the form appears, and again whenever
 * the static Activation.Activated or Deactivated events fire; those handlers are attached on load
 * and removed on closing. Activating validates the typed code on a fresh Activation and checks
 * that it unlocks at least one product before saving. Every activation attempt ends with a message
 * box. A right-click menu copies one grid row to the clipboard.
 */
using GALRANIA.Common.Kofax;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GALRANIA.Common
{
    public partial class ActivationDialog : Form
    {
        /// <summary>
        /// Keeps the designer caption, which the Load handler combines with the exporter's label.
        /// </summary>
        private readonly string m_CaptionFormat;
        /// <summary>
        /// Row under the last right-click, or -1; read by the copy menu item.
        /// </summary>
        private int m_ProductIndex = -1;

        internal ActivationDialog()
        {
            InitializeComponent();
            m_CaptionFormat = this.Text;
        }

        private void ActivationDialog_Load(object sender, EventArgs e)
        {
            // Reads the static Activation.Exporter, so it must be set before the dialog is shown.
            this.Text = string.Format("{0} - {1}", m_CaptionFormat, Activation.Exporter.Label);
            // The borderless grid is placed one pixel inside the disabled list box, which then
            // draws the visible frame around it.
            lstProducts.Location = new System.Drawing.Point(lstProductsBorder.Left + 1, lstProductsBorder.Top + 1);
            lstProducts.Size = new System.Drawing.Size(lstProductsBorder.Width - 2, lstProductsBorder.Height - 2);
            // Mono stacks the border's window over the grid: the grid comes to the front again.
            lstProducts.BringToFront();
            // The height is fixed by making the minimum and maximum heights equal; only the width
            // can grow, up to the primary screen's width.
            this.MaximumSize = new System.Drawing.Size(Screen.PrimaryScreen.Bounds.Width, Height);
            this.MinimumSize = new System.Drawing.Size(Size.Width, Size.Height);
            Activation.Activated += new EventHandler(this.OnRefreshActivated);
            Activation.Deactivated += new EventHandler(this.OnRefreshActivated);
            // Loading the licenses is deferred to the timer so the form can show first.
            timerInit.Start();
        }

        private void timerInit_Tick(object sender, EventArgs e)
        {
            // Stopped at once so the initialization runs a single time.
            timerInit.Stop();
            InitExportConnectorSettings();
        }

        private void ActivationDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The events are static, so without this removal a closed dialog would stay referenced
            // and keep refreshing. A new delegate for the same method and target removes the one
            // added on load.
            Activation.Deactivated -= new EventHandler(this.OnRefreshActivated);
            Activation.Activated -= new EventHandler(this.OnRefreshActivated);
        }

        private void OnRefreshActivated(object sender, EventArgs e)
        {
            InitExportConnectorSettings();
        }

        private void InitExportConnectorSettings()
        {
            // The previous cursor is restored in finally, even if reading the licenses throws.
            System.Windows.Forms.Cursor cursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                // If it is activated, allow it to be deactivated
                btnDeactivate.Enabled = btnDeactivate.Visible = Activation.IsActivated();

                // A new instance reloads the saved file, so the grid reflects what is on disk
                // after activation or deactivation.
                Activation activation = new Activation();

                // Display the current activation code
                txtActivationCode.Text = activation.ActivationCode;

                // Display the current license level
                if (2 <= (int)activation.LicenseLevel)
                {
                    txtLicenseLevel.Text = ProductCode(activation.LicenseLevel);
                }

                // Display the list of installed products
                lstProducts.Rows.Clear();
                foreach (KfxLicenseInfo licenseInfo in Utilities.GetAvailableLicenses())
                {
                    string isActivated = "No";
                    string expiration = string.Empty;

                    // Per row: Production gives Yes and (None), Expiring gives Yes and the date,
                    // Expired gives No and the date, and Demo gives No and an empty cell. The
                    // second test overwrites the expiration set by the first. Eval licenses count
                    // as Production here.
                    if (Activation.Status.Production == activation.GetStatus(licenseInfo.LicenseLevel) || Activation.Status.Expiring == activation.GetStatus(licenseInfo.LicenseLevel))
                    {
                        isActivated = "Yes";
                        expiration = "(None)";
                    }
                    if (Activation.Status.Expiring == activation.GetStatus(licenseInfo.LicenseLevel) || Activation.Status.Expired == activation.GetStatus(licenseInfo.LicenseLevel))
                    {
                        expiration = activation.ExpirationDate.ToShortDateString();
                    }
                    // Both Capture application values show as Capture; Eval licenses show (None)
                    // as their required level.
                    lstProducts.Rows.Add(new object[] {KfxApplication.OldCapture == licenseInfo.Application ? "Capture" : KfxApplication.Capture == licenseInfo.Application ? "Capture" : licenseInfo.Application.ToString(),
                                                       licenseInfo.SerialNumber,
                                                       CbLicenseLevel.Eval == licenseInfo.LicenseLevel ? "(None)" : ProductCode(licenseInfo.LicenseLevel),
                                                       isActivated,
                                                       expiration});
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = cursor;
            }
        }

        private void txtActivationCode_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Mirrors only the length and first-character checks of Activation.Validate, to
                // preview the level while typing; the serial-number match is left to activation.
                string txtCode = txtActivationCode.Text.Trim();
                if (37 != txtCode.Length)
                {
                    throw new Exception();
                }
                CbLicenseLevel licenseLevel = (CbLicenseLevel)Enum.Parse(typeof(CbLicenseLevel), txtCode.Substring(0, 1));
                txtLicenseLevel.Text = ProductCode(licenseLevel);
            }
            catch (Exception)
            {
                // Any rejected code blanks the level label.
                txtLicenseLevel.Text = string.Empty;
            }
        }

        private void btnPaste_Click(object sender, EventArgs e)
        {
            txtActivationCode.Text = Clipboard.GetText().Trim();
        }

        private void btnDeactivate_Click(object sender, EventArgs e)
        {
            try
            {
                // No is the default button, so pressing Enter does not deactivate.
                if (DialogResult.Yes == MessageBox.Show("Are you sure you want to deactivate your license?", "Deactivate Export Connector", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    // Deactivate raises Deactivated, which refreshes the grid and hides the
                    // Deactivate button through OnRefreshActivated.
                    Activation.Deactivate();
                    btnCancel.Focus();
                    MessageBox.Show("The connector has been successfully deactivated.", "Activate Export Connector");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("The following error occurred when deactivating the connector.\r\n" + ex.Message, "Activate Export Connector");
            }
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor cursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(2500));  // Prevent brute-force key code guessing
            btnCancel.Focus();

            string message = "The connector has been successfully activated.";
            try
            {
                // A fresh instance is used; Validate below replaces whatever it loaded from the
                // file with the typed code.
                Activation activation = new Activation();

                string text = txtActivationCode.Text.Trim();
                // An invalid code throws here, and its message becomes the one shown.
                activation.Validate(text);
                if (activation.IsExpired)
                {
                    throw new Exception(string.Format("This activation code has expired: {0}", text));
                }

                bool requireActivation = false;
                bool allActivated = true;
                // Expiring and Production are the two highest statuses. The first test therefore
                // catches products the new code unlocks, with Eval rows forced to Demo. The second
                // test clears allActivated when any product, with Eval counted as Production,
                // stays Demo or Expired. For example, a code below one product's level still
                // activates if it covers another non-Eval product, and the success message gets
                // the extra note.
                foreach (KfxLicenseInfo licenseInfo in Utilities.GetAvailableLicenses())
                {
                    // Indicate that the user must activate the connector if any required license is not already activated -- except Eval licenses
                    if (Activation.Status.Expiring <= activation.GetStatus(licenseInfo.LicenseLevel, false))
                    {
                        requireActivation = true;
                    }
                    if (Activation.Status.Expiring > activation.GetStatus(licenseInfo.LicenseLevel))
                    {
                        allActivated = false;
                    }
                }
                // If no non-Eval product is unlocked, nothing is saved, and the reason shown
                // depends on whether every product already runs.
                if (!requireActivation)
                {
                    throw new Exception(allActivated ? "No activation required." : "An activation code with a higher license level is required.");
                }

                // Activate re-validates and saves, and its Activated event refreshes this dialog's
                // grid.
                activation.Activate();
                if (!allActivated)
                {
                    message += "\r\n\r\nAn activation code with a higher license level is required in order to activate all your products.";
                }
                // Returning from try still runs finally, which shows the success message.
                return;
            }
            catch (Exception ex)
            {
                txtActivationCode.Focus();
                message = ex.Message;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = cursor;
                // Every path ends with exactly one message box here, whether success or error.
                MessageBox.Show(message, "Activate Export Connector");
            }
        }

        private static string ProductCode(CbLicenseLevel licenseLevel)
        {
            return licenseLevel.ToString();
        }

        private void lstProducts_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // HitTest gives -1 when the click is not on a row, so the menu opens only over a
                // real row.
                m_ProductIndex = lstProducts.HitTest(e.X, e.Y).RowIndex;
                if (0 <= m_ProductIndex && m_ProductIndex < lstProducts.RowCount)
                {
                    popupMenuRightClick.Show(lstProducts, new System.Drawing.Point(e.X, e.Y));
                }
            }
        }

        private void copyLicenseInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (0 <= m_ProductIndex && m_ProductIndex < lstProducts.RowCount)
            {
                // Copies the row as tab-separated cell values, ending with CRLF.
                ToClipBoard(string.Join("\t", lstProducts.Rows[m_ProductIndex].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value.ToString()).ToArray()) + "\r\n");
            }
        }

        private static void ToClipBoard(string text)
        {
            try
            {
                // Empty text is skipped, and clipboard failures are reported in a message box
                // instead of propagating.
                if (0 < text.Length)
                {
                    Clipboard.SetText(text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
