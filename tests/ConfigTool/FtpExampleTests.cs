/*
 * Runs the FTP example's Main and Browse against the server held by FtpServerFixture. The
 * constructor rewrites podium.config to name that server, and Dispose restores the file. Files are
 * laid out on the server through its local folder mapping. Run redirects the console for each
 * command and then waits until that command's control connection has closed. Browse is driven by a
 * timer that acts as the user in its folder window.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Evdador.Network;
using Evdador.Network.FTPFolderBrowser;
using Evdador.Podium.Config.Interface;
using Podium.Tests.Network;
using Xunit;
using Example = Evdador.Examples.FtpExample.Program;

namespace Podium.Tests.ConfigTool
{
    /// <summary>
    /// The FTP example (examples/FtpExample) run against the local FTP server, with podium.config
    /// naming that server as a user would have it.
    /// </summary>
    [Collection("FTP server")]
    public class FtpExampleTests : IDisposable
    {
        /// <summary>
        /// Passed in by xUnit. It gives the server's port and its mapping from remote paths to
        /// local files.
        /// </summary>
        private readonly FtpServerFixture m_server;
        private readonly string m_configFile;
        private readonly byte[] m_savedConfig;

        public FtpExampleTests(FtpServerFixture server)
        {
            m_server = server;
            m_configFile = PodcastConfiguration.GetInstance().GetLocalConfigurationFileName();
            m_savedConfig = File.Exists(m_configFile) ? File.ReadAllBytes(m_configFile) : null;

            // A plain podium.config keeps each password character moved on by its position plus one.
            string password = new string(FtpServerFixture.Password.Select((c, i) => (char)(c + i + 1)).ToArray());
            // The file names the local server at the fixture's port, its user and password, and
            // /example/ as the podcast folder.
            File.WriteAllText(m_configFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n  <section name=\"Application\">\r\n"
                + "    <setting name=\"ftpaddress\">127.0.0.1</setting>\r\n"
                + "    <setting name=\"port\">" + m_server.Port + "</setting>\r\n"
                + "    <setting name=\"ftpusername\">" + FtpServerFixture.User + "</setting>\r\n"
                + "    <setting name=\"ftppassword\">" + password + "</setting>\r\n"
                + "    <setting name=\"podcastfolder\">/example/</setting>\r\n"
                + "    <setting name=\"webaddress\">http://127.0.0.1/example/</setting>\r\n"
                + "  </section>\r\n</configuration>\r\n");
        }

        public void Dispose()
        {
            if (m_savedConfig != null)
                File.WriteAllBytes(m_configFile, m_savedConfig);
            else if (File.Exists(m_configFile))
                File.Delete(m_configFile);
        }

        private void ServerFile(string remotePath, string content)
        {
            // The file is created where the server serves that remote path, with its parent
            // folders made first.
            string path = m_server.Local(remotePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        private static int Run(StringWriter output, params string[] args)
        {
            // The console is restored in finally even if Main throws.
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                return Example.Main(args);
            }
            finally
            {
                Console.SetOut(console);
                WaitUntilTheConnectionCloses();
            }
        }

        /// <summary>
        /// A user runs each command as a process of its own. Here the runs share one configuration,
        /// whose list answers before its QUIT is done, so each run waits until its connection has
        /// closed: a run that starts at once takes the closing connection for an open one.
        /// </summary>
        private static void WaitUntilTheConnectionCloses()
        {
            // Reaches through the configuration's private connection to the client's control
            // socket. It polls every 20 ms up to 250 times, at most about five seconds, and then
            // goes on even if the socket is still open.
            object connection = typeof(PodcastConfiguration).GetField("m_ftpConnection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PodcastConfiguration.GetInstance());
            object client = connection.GetType().GetProperty("Client").GetValue(connection);
            FieldInfo socket = typeof(FtpClientCore).GetField("m_controlSocket", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < 250 && socket.GetValue(client) != null; i++)
                System.Threading.Thread.Sleep(20);
        }

        [Fact]
        public void TestsListsAndDeletesOnTheServerInPodiumConfig()
        {
            // A one-item feed for the old show; the new show's feed is the same text with every
            // "old" replaced by "new".
            string feed = "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>Old show</title>"
                + "<link>http://127.0.0.1/</link><description>d</description><item><title>One</title>"
                + "<enclosure url=\"http://127.0.0.1/example/old/one.mp3\" length=\"3\" type=\"audio/mpeg\" /></item></channel></rss>";
            ServerFile("example/old/rss.xml", feed);
            ServerFile("example/old/one.mp3", "mp3");
            ServerFile("example/new/rss.xml", feed.Replace("old", "new"));

            StringWriter output = new StringWriter();
            // The output is the failure message, so a failing run shows what the program printed.
            Assert.True(Run(output, "test") == 0, output.ToString());
            Assert.Contains("Connection test: OK", output.ToString());

            output = new StringWriter();
            Assert.True(Run(output, "list") == 0, output.ToString());
            // The list prints each show's name, a tab and its folder path.
            Assert.Contains("old\t/example/old/", output.ToString());
            Assert.Contains("new\t/example/new/", output.ToString());

            output = new StringWriter();
            Assert.True(Run(output, "delete", "old") == 0, output.ToString());
            // Deleting a show removes its whole folder and leaves the other show in place.
            Assert.False(Directory.Exists(m_server.Local("example/old")));
            Assert.True(File.Exists(m_server.Local("example/new/rss.xml")));
        }

        [Fact]
        public void BrowseMakesANewFolderAndChoosesIt()
        {
            // The example folder gives the tree's root a child node, which the timer waits for.
            Directory.CreateDirectory(m_server.Local("example"));
            PodcastConfiguration config = PodcastConfiguration.GetInstance();
            Assert.True(config.LoadConfigurationFile());

            // As a user: once the server's folders show, make a new folder, name it and press OK.
            bool started = false;
            string chosen;
            using (Timer user = new Timer { Interval = 100 })
            {
                user.Tick += delegate
                {
                    FTPFolderBrowser browser = Application.OpenForms.OfType<FTPFolderBrowser>().FirstOrDefault();
                    if (browser == null)
                        return;
                    TreeView folders = browser.Controls.OfType<TreeView>().Single();
                    // The tree counts as loaded once it is enabled and its root has children; only
                    // then is a new folder made.
                    if (!started && folders.Enabled && folders.Nodes[0].Nodes.Count > 0)
                    {
                        started = true;
                        ((Button)browser.Controls.Find("m_makeNewFolderButton", false).Single()).PerformClick();
                    }
                    else if (started && folders.Controls.OfType<TextBox>().Any())
                    {
                        // The timer stops before OK is pressed so no later tick acts on the
                        // closing window.
                        user.Stop();
                        folders.Controls.OfType<TextBox>().Single().Text = "Season2";
                        ((Button)browser.Controls.Find("m_okBButton", false).Single()).PerformClick();
                    }
                };
                user.Start();
                // Browse returns the chosen folder; its own output is discarded.
                chosen = Example.Browse(config, new StringWriter());
            }

            // The new folder is made at the server's root, so the chosen path is "/Season2/".
            Assert.Equal("/Season2/", chosen);
            Assert.True(Directory.Exists(m_server.Local("Season2")));
        }
    }
}
