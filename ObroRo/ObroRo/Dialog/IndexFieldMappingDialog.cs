using System;
using System.Linq;
using System.Windows.Forms;
using GALRANIA.Common.Kofax;

namespace ObroRo.Dialog
{
    /// <summary>
    /// Maps one host index field to one repository field. A repository field can be the
    /// destination of one mapping only.
    /// </summary>
    internal partial class IndexFieldMappingDialog : Form
    {
        private readonly IndexFieldMapping[] m_Mappings;
        private readonly int m_Index;

        internal IndexFieldMapping IndexFieldMapping { get; private set; }

        /// <summary>
        /// index is the position of the mapping to modify in mappings, or -1 for a new one.
        /// </summary>
        internal IndexFieldMappingDialog(string[] repositoryFields, KfxIndexField[] hostFields, IndexFieldMapping[] mappings, int index)
        {
            InitializeComponent();
            m_Mappings = mappings;
            m_Index = index;
            lstKofaxField.Items.AddRange(hostFields);
            lstRepositoryField.Items.AddRange(repositoryFields);
            if (0 <= index && index < mappings.Length)
            {
                lstKofaxField.SelectedItem = hostFields.FirstOrDefault(field => field.Name == mappings[index].KofaxFieldName);
                lstRepositoryField.SelectedItem = mappings[index].DestinationFieldName;
                Text = "Modify index field mapping";
            }
        }

        /// <summary>
        /// The mapping of the chosen fields; throws with the reason when they can't be mapped.
        /// </summary>
        internal IndexFieldMapping CreateMapping(KfxIndexField hostField, string repositoryField)
        {
            if (null == hostField)
                throw new Exception("Please select an index field.");
            if (string.IsNullOrEmpty(repositoryField))
                throw new Exception("Please select a repository field.");
            for (int i = 0; i < m_Mappings.Length; i++)
            {
                if (i != m_Index && repositoryField == m_Mappings[i].DestinationFieldName)
                    throw new Exception(string.Format("The repository field '{0}' is already mapped.", repositoryField));
            }
            return new IndexFieldMapping(hostField.Name, hostField.Id, repositoryField);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // None keeps the dialog open when the mapping is refused.
                DialogResult = DialogResult.None;
                IndexFieldMapping = CreateMapping((KfxIndexField)lstKofaxField.SelectedItem, (string)lstRepositoryField.SelectedItem);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }
    }
}
