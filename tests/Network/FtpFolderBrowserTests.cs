/*
 * Opens FTPFolderBrowser on the shared server after creating a folder in its home. It pumps
 * Windows messages until that folder appears under the tree's root node or Timeout passes, then
 * checks the tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evdador.Network.FTPFolderBrowser;
using Xunit;

namespace Podium.Tests.Network
{
    [Collection("FTP server")]
    public class FtpFolderBrowserTests
    {
        private readonly FtpServerFixture m_server;

        public FtpFolderBrowserTests(FtpServerFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void ShowsTheServerFoldersUnderRoot()
        {
            Directory.CreateDirectory(m_server.Local("browsed"));

            using (FTPFolderBrowser browser = new FTPFolderBrowser("127.0.0.1", m_server.Port,
                FtpServerFixture.User, FtpServerFixture.Password, false))
            {
                // Found by control name among the form's direct children only, since false turns
                // off the nested search.
                TreeView tree = (TreeView)browser.Controls.Find("m_ftpHierarchy", false)[0];
                browser.Show();
                Assert.True(browser.Connect());

                DateTime giveUp = DateTime.Now + FtpClientTests.Timeout;
                TreeNode root = tree.Nodes[0];
                // Application.DoEvents lets the browser's UI work run on this thread while the
                // test waits.
                while (!root.Nodes.Cast<TreeNode>().Any(n => n.Text == "browsed") && DateTime.Now < giveUp)
                    Application.DoEvents();

                Assert.Equal("Root", root.Text);
                Assert.Contains(root.Nodes.Cast<TreeNode>(), n => n.Text == "browsed");
                Assert.True(tree.Enabled);
                Assert.Equal(2, tree.ImageList.Images.Count);
                browser.Close();
            }
        }
    }
}
