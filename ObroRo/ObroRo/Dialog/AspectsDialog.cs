using System;
using System.Linq;
using System.Windows.Forms;
using CB_Alfresco.Alfresco;

namespace ObroRo.Dialog
{
    /// <summary>
    /// Picks the aspects of the exported documents among the aspects of the server.
    /// </summary>
    internal partial class AspectsDialog : Form
    {
        private readonly AlfrescoConnector m_Connector;
        private string[] m_AspectIds;

        /// <summary>
        /// Keeps the passed ids until OK, so Cancel hands them back unchanged.
        /// </summary>
        internal string[] AspectIds { get { return m_AspectIds; } }

        internal AspectsDialog(AlfrescoConnector connector, string[] aspectIds)
        {
            InitializeComponent();
            m_Connector = connector;
            m_AspectIds = aspectIds;
        }

        private void AspectsDialog_Load(object sender, EventArgs e)
        {
            try
            {
                foreach (Aspect aspect in m_Connector.GetAspects())
                {
                    // Ids the server no longer lists are not shown, and OK drops them, since it
                    // keeps only checked items.
                    lstAspects.Items.Add(aspect, m_AspectIds.Contains(aspect.Id));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            m_AspectIds = lstAspects.CheckedItems.Cast<Aspect>().Select(aspect => aspect.Id).ToArray();
        }
    }
}
