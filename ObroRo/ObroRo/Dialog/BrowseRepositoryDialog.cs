using System;
using System.Windows.Forms;
using CB_Alfresco.Alfresco;
using AlfrescoFolder = CB_Alfresco.Alfresco.Folder;

namespace ObroRo.Dialog
{
    /// <summary>
    /// Browses the folder tree of the server. Subfolders are read when a folder is expanded; OK
    /// returns the path of the chosen folder, e.g. "Sites/a".
    /// </summary>
    internal partial class BrowseRepositoryDialog : Form
    {
        private readonly AlfrescoConnector m_Connector;

        internal string Folder { get; set; } = string.Empty;

        internal BrowseRepositoryDialog(AlfrescoConnector connector)
        {
            InitializeComponent();
            m_Connector = connector;
        }

        private void BrowseRepositoryDialog_Load(object sender, EventArgs e)
        {
            try
            {
                AddFolders(treeFolders.Nodes, null);
                // Opens the tree at the current folder, one level at a time.
                TreeNodeCollection nodes = treeFolders.Nodes;
                // Null and doubled slashes give no empty names; "Sites/a" selects Sites, then a
                // inside it.
                foreach (string name in (Folder ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    TreeNode found = null;
                    foreach (TreeNode node in nodes)
                    {
                        // When names repeat, the last matching node wins.
                        if (((AlfrescoFolder)node.Tag).Name == name)
                            found = node;
                    }
                    // The walk stops at the first name not found, leaving the deepest match
                    // selected.
                    if (null == found)
                        break;
                    treeFolders.SelectedNode = found;
                    // Expanding fires BeforeExpand, which reads the subfolders that the next step
                    // searches.
                    found.Expand();
                    nodes = found.Nodes;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }

        private void AddFolders(TreeNodeCollection nodes, AlfrescoFolder parent)
        {
            // Clearing first removes the placeholder child.
            nodes.Clear();
            foreach (AlfrescoFolder folder in m_Connector.GetFolders(parent))
            {
                // The empty child makes the folder expandable until its subfolders are read.
                nodes.Add(new TreeNode(folder.Name, new[] { new TreeNode() }) { Tag = folder });
            }
        }

        private void treeFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only a lone untagged child is a placeholder, so each folder is read from the server
            // once.
            if (1 == e.Node.Nodes.Count && null == e.Node.Nodes[0].Tag)
            {
                try
                {
                    AddFolders(e.Node.Nodes, (AlfrescoFolder)e.Node.Tag);
                }
                catch (Exception ex)
                {
                    e.Cancel = true;
                    MessageBox.Show(ex.Message, Text);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (null == treeFolders.SelectedNode)
            {
                // None cancels the button's OK result, so the dialog stays open.
                DialogResult = DialogResult.None;
                MessageBox.Show("Please select a folder.", Text);
                return;
            }
            Folder = ((AlfrescoFolder)treeFolders.SelectedNode.Tag).Path;
        }
    }
}
