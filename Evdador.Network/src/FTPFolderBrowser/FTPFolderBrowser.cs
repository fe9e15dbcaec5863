/*
 * A modal Windows Forms dialog that connects to an FTP server, logs in, and lets the user pick a
 * remote folder from a tree that is filled one folder listing at a time, or create a new folder.
 * Control moves through FtpClient events: Connect starts the connection, ConnectionEstablished
 * logs in, and LogInStatus enables the controls and starts listing. Each ListReceived reply is
 * marshalled with Invoke onto the UI thread, where UpdateTreeControl merges directory names into
 * the children of m_selectedNode. Selecting a node rebuilds m_strSelectedDir from its ancestors
 * and requests a new listing, while the shared static lock and the m_processing flag stop
 * selection or expansion from starting another listing while one is pending. Making a folder adds
 * a blank placeholder node with an FtpFolderTextBox over it and suspends listing until the name is
 * committed, after which the server's reply keeps the node, removes it or closes the dialog.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Evdador.Network.FTPFolderBrowser;
using System.Text.RegularExpressions;
using System.Text;

#endregion

namespace Evdador.Network.FTPFolderBrowser
{
    /// <summary>
    /// Connect must be called after construction; the tree and New Folder button stay disabled
    /// until a login succeeds.
    /// </summary>
    public class FTPFolderBrowser : Form
    {

        #region Private Members

        private string m_ftpServerName;                     //server name
        private int m_port;                                 //port number
        private string m_username;                          //username for the login
        private string m_password;                          //password for the login
        private bool m_anonymousUser;                       //anonymous access
        /// <summary>
        /// Created on the first Connect call and set to null in OnClosed, so the finalizer only
        /// disconnects a client that OnClosed never released.
        /// </summary>
        private FtpClient m_ftpClient = null;
        /// <summary>
        /// Node whose children the next listing fills; starts as m_rootNode, follows AfterSelect,
        /// and is the blank placeholder while a new folder is being named.
        /// </summary>
        private TreeNode m_selectedNode = null;
        /// <summary>
        /// Non-null only while a new folder name is being edited; OnBeforeSelect uses this to
        /// commit the name before the selection moves.
        /// </summary>
        private FtpFolderTextBox m_newFolderTextBox = null;
        /// <summary>
        /// True from the moment a listing is requested until UpdateTreeControl, or ExpandCollapse
        /// after an automatic expand, clears it; read and written under Lock.
        /// </summary>
        private bool m_processing = false;
        /// <summary>
        /// True while a placeholder is being named; ListSelectedFolder does nothing then, so no
        /// listing can rebuild the children and drop the placeholder.
        /// </summary>
        private bool m_newFolder = false;
        /// <summary>
        /// Set when OK is pressed with a name pending, so a successful directory reply closes the
        /// dialog instead of only re-enabling the button.
        /// </summary>
        private bool m_okButtonSelected = false;
        /// <summary>
        /// Copied into the FtpClient only when Connect first creates it, so it must be set before
        /// the first Connect.
        /// </summary>
        private StreamWriter m_logStream = null;

        // Used for the root of the tree structure
        private TreeNode m_rootNode = null;

        // use this for all locking
        private static object m_lock = null;

        #endregion

        #region Properties

        /// <summary>
        /// Path of the selected node relative to the working directory, with leading and trailing
        /// slashes, e.g. "/a/b/"; "/" for the root.
        /// </summary>
        public string SelectedDirectory
        {
            get { return m_strSelectedDir; }
        }

        public StreamWriter Log
        {
            set { m_logStream = value; }
        }

        // Lock object
        protected static object Lock
        {
            get
            {
                // CompareExchange installs obj only if m_lock is still null, so threads that race
                // here all return the one object that won and the others are discarded.
                if (m_lock == null)
                {
                    object obj = new object();
                    System.Threading.Interlocked.CompareExchange(ref m_lock, obj, null);
                }
                return m_lock;
            }
        }

        #endregion

        #region GUI Declarations

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView m_ftpHierarchy;
        private System.Windows.Forms.Button m_makeNewFolderButton;
        private System.Windows.Forms.Button m_okBButton;
        private System.Windows.Forms.Button m_cancelButton;
        private System.Windows.Forms.ImageList m_hierarchyImages;
        #endregion

        #region Private Variables
        /// <summary>
        /// Base path on the server; ListSelectedFolder and NewFolder put it in front of the
        /// selected directory.
        /// </summary>
        private string m_strWorkingDir = "/";
        private string m_strSelectedDir = "/";
        #endregion

        #region Construction

        /// <summary>
        /// The tree starts with the root node alone and selected, so the first listing after login
        /// fills the root's children.
        /// </summary>
        public FTPFolderBrowser( string ftpServerName, int port, string username, string password, bool anonymousUser )
        {
            InitializeComponent();

            //store member variables
            m_ftpServerName = ftpServerName;
            m_port = port;
            m_username = username;
            m_password = password;
            m_anonymousUser = anonymousUser;

            // at the opening  of the browse dialog set  up the root node

            m_rootNode = new TreeNode(FtpBrowseResource.Root);
            m_rootNode.Text = FtpBrowseResource.Root;
            m_ftpHierarchy.Nodes.Insert(0, m_rootNode);

            m_selectedNode = m_rootNode;

        }

      

        /// <summary>
        /// Sets the base directory after the chained constructor has built the tree.
        /// </summary>
        public FTPFolderBrowser(string strWorkingDir, string ftpServerName, int port, string username, string password, bool anonymousUser)
            : this(ftpServerName, port, username, password, anonymousUser)
        {
            m_strWorkingDir = strWorkingDir;
        }

        public FTPFolderBrowser(string strWorkingDir, string selectedDir, string ftpServerName, int port, string username, string password, bool anonymousUser)
            : this(strWorkingDir, ftpServerName, port, username, password, anonymousUser)
        {

        }


        #endregion

        #region Destructor

        ~FTPFolderBrowser()
        {
            if (m_ftpClient != null)
                m_ftpClient.Disconnect();
        }

        #endregion

        private void PopulateTree()
        {
            // Subscribed only after a successful login; makeNewFolderButton_Click detaches and
            // NewFolder reattaches this handler around folder naming.
            m_ftpClient.ListReceived += new FtpClientListReceivedEventHandler(ListReceived);
            //We're ready
            ListSelectedFolder();
        }

        /// <summary>
        /// Requests a listing whose reply arrives later through ListReceived; m_processing and the
        /// wait cursor stay set until that reply is merged.
        /// </summary>
        private void ListSelectedFolder()
        {
            lock (Lock)
            {
                if (!m_newFolder)
                {
                    m_processing = true;
                    // update the node with the appropriate folder list
                    UseWaitCursor = true;
                    // Working directory followed by the selected directory, e.g. "/pub" and "/a/"
                    // for node a under the root.
                    m_ftpClient.ChangeWorkingDirectory(m_strWorkingDir + m_strSelectedDir);
                    m_ftpClient.List();
                }
            }
        }

        /// <summary>
        /// Merges the listing's directories, in order, into the existing children so unchanged
        /// nodes and their subtrees are kept. Example: children [a, c] and listing [b, c]: b
        /// matches neither a nor the next node c, so b is inserted giving [b, a, c]; then c differs
        /// from a but the next node matches, so a is removed giving [b, c].
        /// </summary>
        private void UpdateTreeControl(FtpClientListReceivedEventArgs e)
        {
            TreeNodeCollection nodes = m_selectedNode != null ? m_selectedNode.Nodes : m_ftpHierarchy.Nodes;

            // Remembered so the first listing of a folder that had no children can expand it.
            bool bempty = nodes.Count == 0;

            // the list of nodes should mirror  the directories then files in  the FileList
            int nodeIndex = 0;
            // Only directories become nodes; files in the listing are skipped.
            foreach(FtpListParser.FtpFileInfo fileInfo in e.FileList)
            {
            	if (fileInfo.IsDirectory)
                {
                    // check  the next node name with the file  name
                    // is this a new file ? then insert it else increment the
                    // node index
                    if (nodeIndex < nodes.Count && nodes[nodeIndex].Text.CompareTo(fileInfo.Name) != 0)
                    {
                        // check the next node name (if any )and
                        // if the same remove the one we're looking at otherwise
                        // insert a new node
                        if ((nodeIndex + 1) < nodes.Count && nodes[nodeIndex + 1].Text.CompareTo(fileInfo.Name) == 0)
                            nodes[nodeIndex].Remove();
                        else
                            InsertNode(fileInfo, m_selectedNode, nodeIndex);
                    }
                    else if (nodeIndex >= nodes.Count)
                    {
                        //append the node to the end
                        AddNode(fileInfo, m_selectedNode);
                    }
                    // Moves past the node that now matches this entry, whether it already matched,
                    // was just inserted, or slid into place after a removal.
                    nodeIndex++;
                }
            }

            // Drops nodes left after the last listed directory; e.g. children [a, b] with listing
            // [a] removes b.
            for (; nodeIndex < nodes.Count; nodeIndex++)
                nodes[nodeIndex].Remove();

            // Expand raises AfterExpand, and ExpandCollapse then finds m_processing still true and
            // clears it together with the wait cursor, which is why this branch leaves the flag
            // alone.
            if (bempty && m_selectedNode != null && m_selectedNode.Nodes.Count > 0)
            {
                m_selectedNode.Expand();
            }
            else
            {
                if (bempty && m_selectedNode != null)
                {
                    // A folder that was and stays empty gets image 0, the open folder icon.
                    m_selectedNode.ImageIndex = 0;
                    m_selectedNode.SelectedImageIndex = 0;
                }
                 
                lock(Lock)
                {
                    m_processing = false;
                    UseWaitCursor = false;
                } 
                
            }
        }

        /// <summary>
        /// Inserts at index so the children keep the listing's order; a null parent means the top
        /// level of the tree.
        /// </summary>
        private TreeNode InsertNode(FtpListParser.FtpFileInfo fileInfo, TreeNode parentNode, int index)
        {
            TreeNode node = new TreeNode(fileInfo.Name);
            // the  index is dependent on the order of the list processed.
            if (parentNode == null)
                m_ftpHierarchy.Nodes.Insert(index, node);
            else
                parentNode.Nodes.Insert(index, node);

            return node;
        }

        /// <summary>
        /// These overloads append at the end of the parent's children, or at the top level for a
        /// null parent; the string form builds the blank new-folder placeholder.
        /// </summary>
        private TreeNode AddNode(FtpListParser.FtpFileInfo fileInfo, TreeNode parentNode)
        {
            TreeNode node = new TreeNode(fileInfo.Name);
            AddNode(parentNode, node);
            return node;
        }

        private TreeNode AddNode(TreeNode parentNode, TreeNode treeNode)
        {
            if (parentNode == null)
                m_ftpHierarchy.Nodes.Add(treeNode);
            else
                parentNode.Nodes.Add(treeNode);

            return treeNode;
        }

        private TreeNode AddNode(string filename, TreeNode parentNode)
        {
            TreeNode node = new TreeNode(filename);
            AddNode(parentNode, node);
            return node;
        }


        //should be called  on a background thread in ftp client
        //updates the TreeControl with file info received
        private void ListReceived(object sender, FtpClientListReceivedEventArgs e)
        {
            //invoke a delegate to update the m_ftpHierarchy 
            this.Invoke(new UpdateTreeControlDelegate(UpdateTreeControl), new object[] {e});
        }

		//Connects to FTP server
        public bool Connect()
        {
            // The client and its handlers are made only once; later calls reuse them and only
            // reconnect.
            if (m_ftpClient == null)
            {
                m_ftpClient = new FtpClient();

                m_ftpClient.Log = m_logStream;

                // Success and failure both go to ConnectionEstablished, which tells them apart by
                // e.Connected.
                m_ftpClient.ControlConnectSuccess += new FtpClientConnectEventHandler(ConnectionEstablished);

                m_ftpClient.ControlConnectFailure += new FtpClientConnectEventHandler(ConnectionEstablished);

                m_ftpClient.LoginStatus += new FtpClientLoginEventHandler(LogInStatus);

                m_ftpClient.ControlDisconnect += new FtpClientDisconnectEventHandler(Disconnect);
        
            }

            try
            {
                // True only means no FtpConnectionException was thrown here; the controls stay
                // disabled until LogInStatus reports a successful login.
                m_ftpClient.Connect(m_ftpServerName, m_port);
            }
            catch (FtpConnectionException)
            {
                MessageBox.Show(FtpBrowseResource.FtpConnectionFailed, FtpBrowseResource.FtpConnectionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        //Establishes connection with FTP server.
        private void ConnectionEstablished(object sender, FtpClientConnectEventArgs e)
        {
            // Logs in anonymously or with the stored credentials; the outcome arrives through
            // LoginStatus.
            if (e.Connected)
            {
                if (m_anonymousUser)
                {
                    m_ftpClient.Login();
                }
                else
                {
                    m_ftpClient.Login(m_username, m_password);
                }
            }
            else 
            {   
                MessageBox.Show(FtpBrowseResource.FtpConnectionFailed, FtpBrowseResource.FtpConnectionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //Showing Login Connection status
        private void LogInStatus(object sender, FtpClientLoginEventArgs e)
        {
            // Reply 331 is the FTP server asking for a password, an intermediate step, so it is
            // treated as neither success nor failure.
            if (e.OpCode != 331 )
            {
                if (e.LoginSuccess)
                {
                    // Invoke runs EnableHierarchy on the UI thread that owns the controls.
                    EnabledControlDelegate disDelegate = new EnabledControlDelegate(EnableHierarchy);
                    this.Invoke(disDelegate, new object[] { true });

                    PopulateTree();

                    // Swaps handlers so a later login only re-enables the controls and does not
                    // subscribe ListReceived again; -= works with a new delegate because delegates
                    // to the same method and target compare equal.
                    m_ftpClient.LoginStatus -= new FtpClientLoginEventHandler(LogInStatus);
                    m_ftpClient.LoginStatus += new FtpClientLoginEventHandler(ReLoggedInStatus);
                }
                else
                {
                    MessageBox.Show(FtpBrowseResource.FtpLogInFailed, FtpBrowseResource.FtpConnectionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        //Showing Relogin Connection status
        private void ReLoggedInStatus(object sender, FtpClientLoginEventArgs e)
        {
            // Used for every login after the first; it re-enables the tree without looking at the
            // outcome.
            EnabledControlDelegate disDelegate = new EnabledControlDelegate(EnableHierarchy);
            this.Invoke(disDelegate, new object[] { true });
        }

        /// <summary>
        /// Toggles the tree and the button together for login and disconnect, while EnableNewFolder
        /// only re-enables the button after naming ends.
        /// </summary>
        private void EnableHierarchy(bool enabled)
        {
            m_ftpHierarchy.Enabled = enabled;
            m_makeNewFolderButton.Enabled = enabled;
        }

        private void EnableNewFolder(bool enabled)
        {
            m_makeNewFolderButton.Enabled = enabled;
        }

        private void makeNewFolderButton_Click( object sender, EventArgs e )
        {
            lock (Lock)
            {
                // Refused while a listing is in progress, because the placeholder could not be
                // selected then.
                if (m_processing)
                    return;
                // Set before the placeholder is selected, so the AfterSelect that selection raises
                // skips listing.
                m_newFolder = true;
            }
            m_makeNewFolderButton.Enabled = false;
            //Stop the list from beeing recived and updated the tree
            m_ftpClient.DirectoryStatus += new FtpClientDirectoryEventHandler(FtpClientDirectoryStatus);
            // Detached so a pending reply cannot rebuild the children and remove the placeholder.
            m_ftpClient.ListReceived -= new FtpClientListReceivedEventHandler(ListReceived);
            //Create a placholder for a node
            m_ftpHierarchy.SelectedNode = AddNode("", m_selectedNode);
           
            m_newFolderTextBox = new FtpFolderTextBox();
            m_ftpHierarchy.Controls.Add(m_newFolderTextBox);

            //Position the textbox as a neat overlay on top of the placeholder
            m_newFolderTextBox.Bounds = new Rectangle(m_ftpHierarchy.SelectedNode.Bounds.X, m_ftpHierarchy.SelectedNode.Bounds.Y,
                                    m_ftpHierarchy.Right - m_ftpHierarchy.SelectedNode.Bounds.X - 30, m_ftpHierarchy.SelectedNode.Bounds.Height);
            m_newFolderTextBox.KeyDown += new KeyEventHandler(NewFolderTextBox_KeyDown);
            m_newFolderTextBox.Focus();
            // After AfterSelect, m_selectedNode is the placeholder, so its Parent is the folder
            // that will hold the new one; the text is set before TextChanged is hooked up.
            m_newFolderTextBox.Text = FindUniqueName(m_selectedNode != null ? m_selectedNode.Parent : null);
            m_newFolderTextBox.TextChanged += new EventHandler(NewFolderTextBox_TextChanged);
            m_newFolderTextBox.Show();
            m_newFolderTextBox.SelectAll();

            // A mouse-up on the form or the tree commits the name; NewFolder detaches both
            // handlers again.
            this.MouseUp += new MouseEventHandler(CreateNewfolder);
            m_ftpHierarchy.MouseUp += new MouseEventHandler(CreateNewfolder);
          
        }

        /// <summary>
        /// Commits the typed name only while naming is still pending.
        /// </summary>
        private void CreateNewfolder(object sender, MouseEventArgs e)
        {          
            if (m_newFolder)
            {
                NewFolder(m_newFolderTextBox.Text, SelectedDirectory);
            }
            
        }

        /// <summary>
        /// With a name pending, the dialog closes only once FtpClientDirectoryStatus reports that
        /// the folder was made; otherwise it closes at once with OK.
        /// </summary>
        private void okBButton_Click( object sender, EventArgs e )
        {
            if (m_newFolder)
            {
                m_okButtonSelected = true;
                NewFolder(m_newFolderTextBox.Text, SelectedDirectory);
            }
            else
                OnOKResult();
        }

        private void OnOKResult()
        {
            m_okButtonSelected = false;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click( object sender, EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Controls are disabled on any disconnect; an unplanned one also closes the dialog with
        /// DialogResult.Abort.
        /// </summary>
        private void Disconnect(object sender, FtpClientDisconnectEventArgs e)
        {
            EnabledControlDelegate disenableDelegate = new EnabledControlDelegate(EnableHierarchy);
            this.Invoke(disenableDelegate, new object[] { false });

            if (!e.Planned)
            {
                EventHandler abortDelegate = delegate
                {
                    DialogResult = DialogResult.Abort;
                    Close();
                };


                // The arguments match the EventHandler signature and the anonymous method ignores
                // them.
                this.Invoke(abortDelegate, new object[] { this, EventArgs.Empty });
            }
        }

        /// <summary>
        /// Each selection rebuilds the path and lists the new folder; OnBeforeSelect has already
        /// refused it if a listing was pending.
        /// </summary>
        private void OnAfterSelect( object sender, TreeViewEventArgs e )
        {          
            m_selectedNode = e.Node;
            SetSelectedDir(e.Node);
            ListSelectedFolder();
        }

        private void SetSelectedDir(TreeNode node)
        {

            // The root and a null node both map to "/".
            if (node != null && node != m_rootNode)
            {
                string pathToNode = string.Empty;
                // The blank placeholder contributes only "/", so under a it becomes "/a/" once
                // parents are added.
                if (!string.IsNullOrEmpty(node.Text))
                {
                    pathToNode = "/" + node.Text + "/";
                }
                else
                {
                    pathToNode =  "/";
                }
                TreeNode parent = node.Parent; //this is used for recursive check until parent becomes m_rootNode
                // Walks upward, prefixing each ancestor's text, and stops at m_rootNode without
                // adding its text; e.g. b under a under the root gives "/b/", then "/a/b/".
                if (parent != m_rootNode)
                {
                    while (parent != null)
                    {
                        pathToNode = "/" + parent.Text + pathToNode;
                        parent = parent.Parent;
                        if (parent == m_rootNode)
                        {
                            parent = null;
                        }
                    }
                }
                m_strSelectedDir = pathToNode;
            }
            else
            {
                m_strSelectedDir = "/";
            }

            
        }

        private void OnBeforeSelect( object sender, TreeViewCancelEventArgs e )
        {
            lock (Lock)
            {
                // Cancelling keeps m_selectedNode on the folder whose reply is still pending,
                // since that reply is merged into m_selectedNode's children.
                if (m_processing == true)
                {
                    e.Cancel = true;
                    return;
                }                   
            }

            // Moving the selection while a name is open commits that name first.
            if (m_newFolderTextBox != null)
            {
                NewFolder(m_newFolderTextBox.Text, SelectedDirectory);
            }
        }

        private void ExpandCollapse(object sender, TreeViewEventArgs e)
        {
            //set the m_processing  to false to ensure that no  nodes are.
            //being expanded  during the ChangeDirectoryCall
            lock (Lock)
            {
                // A user expand or collapse lists the selected folder again; when
                // UpdateTreeControl's own Expand raised this event, the listing is already merged
                // and only the flag and cursor are cleared.
                if (!m_processing)
                {
                    ListSelectedFolder();
                }
                else
                {
                    m_processing = false;
                    UseWaitCursor = false;
                }
            }


            // Images 0 and 1 are the open and closed folder icons named in InitializeComponent.
            if (e.Action == TreeViewAction.Collapse)
            {
                e.Node.ImageIndex = 1;
                e.Node.SelectedImageIndex = 1;
            }
            else if(e.Action == TreeViewAction.Expand )
            {
                e.Node.ImageIndex = 0;
                e.Node.SelectedImageIndex = 0;
            }
        }

        private void NewFolderTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch( e.KeyCode )
            {
                case Keys.Return:
                    NewFolder(m_newFolderTextBox.Text, SelectedDirectory);
                    break;
                case Keys.Space:
                    e.SuppressKeyPress = true; // stops the insert of the space  character in the textbox.
                    break;
            }
        }

        /// <summary>
        /// Assigning Text runs it through the overridden setter, which replaces disallowed
        /// characters with '_'; the caret and selection are saved and restored around that
        /// assignment.
        /// </summary>
        private void NewFolderTextBox_TextChanged( object sender, EventArgs e )
        {
            int pos = m_newFolderTextBox.SelectionStart;
            int selection = m_newFolderTextBox.SelectionLength;
            m_newFolderTextBox.Text = m_newFolderTextBox.Text;
            m_newFolderTextBox.SelectionStart = pos;
            m_newFolderTextBox.SelectionLength = selection;
        }

        /// <summary>
        /// If the default name exists among parentNode's children, tries the name with 1, 2 and so
        /// on appended until a free one is found.
        /// </summary>
        private string FindUniqueName( TreeNode parentNode )
        {
            int index = 1;
            string filename = FtpBrowseResource.NewFolderDefaultName;
            if (!IsUnique(parentNode, filename))
            {
                while (!IsUnique(parentNode, filename + index.ToString()))
                    index++;

                filename += index.ToString();
            }
            return filename;
        }

        /// <summary>
        /// Case-insensitive match against the children of parentNode, or the top-level nodes when
        /// it is null; the blank placeholder never matches a non-empty name.
        /// </summary>
        private bool IsUnique(TreeNode parentNode, string folderName)
        {
            TreeNodeCollection collection;

            if (parentNode == null)
                collection = m_ftpHierarchy.Nodes;
            else
                collection = parentNode.Nodes;

            foreach (TreeNode tn in collection)
            {
                if (tn.Text.ToLower().CompareTo(folderName.ToLower()) == 0)
                    return false;
            }
            return true;
        }

        private void NewFolder( string foldername, string path )
        {
            m_ftpHierarchy.Controls.Remove( m_newFolderTextBox );
            // The text box is removed first in every case; an empty name cancels, a duplicate is
            // refused, and any other name is sent to the server.
            if (!string.IsNullOrEmpty(foldername))
            {
                if (IsUnique(m_selectedNode.Parent, foldername))
                {
                    // With the placeholder under a, SelectedDirectory is "/a/" and the request is
                    // the working directory followed by "/a/NewName". The node is renamed before
                    // the server replies, and DeleteNode removes it on failure.
                    m_ftpClient.MakeDirectory(m_strWorkingDir.TrimEnd('/') + SelectedDirectory + foldername);
                    m_selectedNode.Text = foldername;

                    // Recomputes m_strSelectedDir now that the placeholder has a name, e.g. "/a/"
                    // becomes "/a/NewName/".
                    SetSelectedDir(m_selectedNode);
                }
                else
                {
                    m_newFolderTextBox = null;
                    m_selectedNode.Remove();
                    //Inform of duplicate folder
                    string message = string.Format(FtpBrowseResource.DuplicateFolderText, foldername);
                    string title = FtpBrowseResource.DuplicateFolderTitle;
                    MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    EnabledControlDelegate enableDelegate = new EnabledControlDelegate(EnableNewFolder);
                    this.Invoke(enableDelegate, new object[] { true });
                    // No request was sent, so the DirectoryStatus handler is detached here instead
                    // of in FtpClientDirectoryStatus.
                    m_ftpClient.DirectoryStatus -= new FtpClientDirectoryEventHandler(FtpClientDirectoryStatus);
                }

            }
            else
            {
                // Empty name: the placeholder is dropped and the button re-enabled without
                // contacting the server.
                m_newFolderTextBox = null;
                m_selectedNode.Remove();
                EnabledControlDelegate enableDelegate = new EnabledControlDelegate(EnableNewFolder);
                this.Invoke(enableDelegate, new object[] { true });
                m_ftpClient.DirectoryStatus -= new FtpClientDirectoryEventHandler(FtpClientDirectoryStatus);
            }

            // Listing resumes for every outcome; after a request, the DirectoryStatus handler
            // stays attached until the server replies.
            m_ftpClient.ListReceived += new FtpClientListReceivedEventHandler(ListReceived);

            lock (Lock)
                m_newFolder = false;
            m_newFolderTextBox = null;
            this.MouseUp -= new MouseEventHandler(CreateNewfolder);
            m_ftpHierarchy.MouseUp -= new MouseEventHandler(CreateNewfolder);
        }

        private delegate void DeleteNodeDelegate(string folderName);

        /// <summary>
        /// Finds the node named by a server path and removes it; e.g. "/pub/a/NewName" with working
        /// directory "/pub/" becomes "a/NewName/" and removes NewName under a.
        /// </summary>
        private void DeleteNode(string directoryName)
        {
            if (!string.IsNullOrEmpty(directoryName))
            {
                string newDirectoryName = directoryName;
                if (!string.IsNullOrEmpty(m_strWorkingDir))
                {
                    // Removes all of the working directory except its last character, e.g. "/pub"
                    // from "/pub/a/NewName", leaving "/a/NewName".
                    newDirectoryName = directoryName.Remove(0, m_strWorkingDir.Length - 1);
                }

                if (newDirectoryName.Length > 0 && newDirectoryName[0] == '/')
                {
                    newDirectoryName = newDirectoryName.Remove(0,1);
                }

                // A trailing slash lets the loop below treat the last name as a segment too.
                if (newDirectoryName.Length > 0 && newDirectoryName[newDirectoryName.Length - 1] != '/')
                {
                    newDirectoryName = newDirectoryName + "/";
                }

                int indexOfFirstDelim = newDirectoryName.IndexOf('/');

                TreeNodeCollection nodes = m_ftpHierarchy.Nodes;
                // Names are matched below m_rootNode, since these paths do not include the root's
                // text.
                if (nodes.Contains(this.m_rootNode))
                {
                    nodes = m_rootNode.Nodes;
                }
                TreeNode foundNode = null;
                // One segment per pass; a missing segment leaves nodes unchanged and the walk goes
                // on, and only a match for the final segment is removed.
                while (indexOfFirstDelim != -1)
                {
                    foundNode = null;
                    string nodeName = newDirectoryName.Substring(0, indexOfFirstDelim);
                    foreach (TreeNode node in nodes)
                    {
                        if (node.Text != null && node.Text.CompareTo(nodeName) == 0)
                        {
                            

                            foundNode = node;
                            break;
                        }
                    }
                    
                    if (foundNode != null)
                    {
                        nodes = foundNode.Nodes;
                    }
                    newDirectoryName = newDirectoryName.Remove(0, indexOfFirstDelim + 1);
                    indexOfFirstDelim = newDirectoryName.IndexOf('/');
                }

                if (foundNode != null)
                {
                    foundNode.Remove();
                }
            }
        }

        /// <summary>
        /// Reply to the MakeDirectory request sent by NewFolder; Invoke moves the tree and button
        /// changes onto the UI thread.
        /// </summary>
        private void FtpClientDirectoryStatus( object sender, FtpClientDirectoryEventArgs e )
        {
            if (e.Failed)
            {
                //delete the tree node that never got created
                //invoke a delegate to update the hierarchy_tree
                this.Invoke(new DeleteNodeDelegate(DeleteNode), new object[] { e.DirectoryName });
                MessageBox.Show( string.Format(FtpBrowseResource.FolderCreationFailureText, e.DirectoryName), FtpBrowseResource.FolderCreationFailureTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);                
                EnabledControlDelegate enableDelegate = new EnabledControlDelegate(EnableNewFolder);
                this.Invoke(enableDelegate, new object[] { true });
                m_ftpClient.DirectoryStatus -= new FtpClientDirectoryEventHandler(FtpClientDirectoryStatus);
            }
            else
            {
                // OK was pressed while naming, so the dialog now closes through OnOKResult.
                if (m_okButtonSelected)
                {
                    this.Invoke(new MethodInvoker(OnOKResult));
                }
                else
                {
                    EnabledControlDelegate enableDelegate = new EnabledControlDelegate(EnableNewFolder);
                    this.Invoke(enableDelegate, new object[] { true });
                    m_ftpClient.DirectoryStatus -= new FtpClientDirectoryEventHandler(FtpClientDirectoryStatus);
                }
            }
        }

        /// <summary>
        /// Unhooks the connection handlers, calls DisconnectAll and clears the client, so the
        /// finalizer finds nothing to disconnect.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (m_ftpClient != null)
            {
                m_ftpClient.ControlDisconnect -= new FtpClientDisconnectEventHandler(Disconnect);
                m_ftpClient.ControlConnectSuccess -= new FtpClientConnectEventHandler(ConnectionEstablished);
                m_ftpClient.ControlConnectFailure -= new FtpClientConnectEventHandler(ConnectionEstablished);
                m_ftpClient.DisconnectAll(true, "Browser closing", null);
                m_ftpClient = null;
            }
            base.OnClosed( e );
        }

		//Disposes the class
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
                components.Dispose();
            
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The tree and New Folder button start disabled until EnableHierarchy runs after login;
        /// AfterExpand and AfterCollapse both go to ExpandCollapse.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTPFolderBrowser));
            this.m_ftpHierarchy = new System.Windows.Forms.TreeView();
            this.m_hierarchyImages = new System.Windows.Forms.ImageList(this.components);
            this.m_makeNewFolderButton = new System.Windows.Forms.Button();
            this.m_okBButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_ftpHierarchy
            // 
            this.m_ftpHierarchy.Enabled = false;
            this.m_ftpHierarchy.ImageIndex = 1;
            this.m_ftpHierarchy.ImageList = this.m_hierarchyImages;
            this.m_ftpHierarchy.Location = new System.Drawing.Point(13, 24);
            this.m_ftpHierarchy.Name = "m_ftpHierarchy";
            this.m_ftpHierarchy.SelectedImageIndex = 0;
            this.m_ftpHierarchy.Size = new System.Drawing.Size(290, 222);
            this.m_ftpHierarchy.TabIndex = 0;
            this.m_ftpHierarchy.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.ExpandCollapse);
            this.m_ftpHierarchy.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterSelect);
            this.m_ftpHierarchy.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnBeforeSelect);
            this.m_ftpHierarchy.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.ExpandCollapse);
            // 
            // m_hierarchyImages
            // 
            this.m_hierarchyImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_hierarchyImages.ImageStream")));
            this.m_hierarchyImages.TransparentColor = System.Drawing.Color.Transparent;
            this.m_hierarchyImages.Images.SetKeyName(0, "open.png");
            this.m_hierarchyImages.Images.SetKeyName(1, "closed.png");
            // 
            // m_makeNewFolderButton
            // 
            this.m_makeNewFolderButton.Enabled = false;
            this.m_makeNewFolderButton.Location = new System.Drawing.Point(13, 265);
            this.m_makeNewFolderButton.Name = "m_makeNewFolderButton";
            this.m_makeNewFolderButton.Size = new System.Drawing.Size(113, 23);
            this.m_makeNewFolderButton.TabIndex = 1;
            this.m_makeNewFolderButton.Text = "Make New Folder";
            this.m_makeNewFolderButton.UseVisualStyleBackColor = true;
            this.m_makeNewFolderButton.Click += new System.EventHandler(this.makeNewFolderButton_Click);
            // 
            // m_okBButton
            // 
            this.m_okBButton.Location = new System.Drawing.Point(141, 265);
            this.m_okBButton.Name = "m_okBButton";
            this.m_okBButton.Size = new System.Drawing.Size(75, 23);
            this.m_okBButton.TabIndex = 2;
            this.m_okBButton.Text = "OK";
            this.m_okBButton.UseVisualStyleBackColor = true;
            this.m_okBButton.Click += new System.EventHandler(this.okBButton_Click);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Location = new System.Drawing.Point(228, 265);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(75, 23);
            this.m_cancelButton.TabIndex = 3;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            this.m_cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // FTPFolderBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(315, 303);
            this.ControlBox = false;
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okBButton);
            this.Controls.Add(this.m_makeNewFolderButton);
            this.Controls.Add(this.m_ftpHierarchy);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FTPFolderBrowser";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Folder Browser";
            this.ResumeLayout(false);

        }
        #endregion
        #region private Enums/Delegats
     
        /// <summary>
        /// Delegate types for the Control.Invoke calls that move work from FtpClient event threads
        /// onto the UI thread.
        /// </summary>
        private delegate void UpdateTreeControlDelegate(FtpClientListReceivedEventArgs e) ;
        private delegate void ConnectDelegate() ;
        private delegate void EnabledControlDelegate( bool enabled );

        #endregion

        #region Textbox subclass to show the restricted character set used when naming folders
        /// <summary>
        /// TextBox that admits only characters matched by m_validationExpression, filtering both
        /// typed keys and assigned text.
        /// </summary>
        protected class FtpFolderTextBox : TextBox
        {

            /// <summary>
            /// Allows letters, digits, space, hyphen, dot, underscore and the marks &amp; % ( ) ! +
            /// ' and comma; tested on one character at a time, so it acts as a set-membership test.
            /// </summary>
            static readonly Regex m_validationExpression = new Regex("(?:[a-zA-Z0-9 \\-\\._\\&\\%\\(\\)\\!\\+\\',]{1,})");

            //Filter keypresses depending on whether the keypress is a valid character
            protected override void WndProc( ref Message m )
            {
                //Don't filter backspace characters since it prevents the user moving back.
                if (m.Msg == 0x0102 /*WM_CHAR*/)
                {
                    char ch = (char)m.WParam;
                    // Character 8 is backspace; any other character that fails the test is dropped
                    // before the base TextBox receives it.
                    if (ch != 8 && !ValidateCharacter((char)m.WParam))
                        return;
                }

                base.WndProc(ref m);
            }

            //Filtering the text property prevents paste operations from causing problems
            public override string Text
            {
                get { return base.Text; }
                // Every assignment is normalised, e.g. "a/b" becomes "a_b".
                set { base.Text = NormaliseString(value); }
            }

            #region Private Methods

            private string NormaliseString(string value)
            {
                StringBuilder sb = new StringBuilder(value);

                for (int pos = 0; pos < sb.Length; pos++)
                {
                    if (!ValidateCharacter(sb[pos]))
                        sb[pos] = '_';
                }

                return sb.ToString();
            }

            /// <summary>
            /// The input is a single character, so a successful Match means that character is in
            /// the allowed set.
            /// </summary>
            private bool ValidateCharacter(char character)
            {
                Match matchResult = m_validationExpression.Match(character.ToString());

                return matchResult.Success;

            }

            #endregion
        }




        #endregion



    }
}
