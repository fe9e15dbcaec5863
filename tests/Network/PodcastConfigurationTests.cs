/*
 * Exercises PodcastConfiguration against the shared FTP server. It covers loading a hand-written
 * plain configuration and saving it encrypted, password checks, the check for usable web
 * distribution settings, connection tests, and listing and deleting podcasts whose files are put
 * straight into the server's home. The constructor saves the configuration file's bytes and the
 * folder list's registry values before any test changes them; Dispose restores both, or removes
 * them if they did not exist. Results of the asynchronous calls arrive through callbacks or events
 * that set a ManualResetEventSlim, and the test waits on it with the client tests' Timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Evdador.Podium.Config.Interface;
using Microsoft.Win32;
using Xunit;

namespace Podium.Tests.Network
{
    /// <summary>
    /// The configuration lives in podium.config under the program's common configuration folder, and
    /// saving it records the folder in the registry's list of settings folders; each test keeps
    /// whatever was there and puts it back afterwards.
    /// </summary>
    [Collection("FTP server")]
    public class PodcastConfigurationTests : IDisposable
    {
        private readonly FtpServerFixture m_server;
        private readonly PodcastConfiguration m_config;
        private readonly string m_configFile;
        private readonly byte[] m_savedConfig;
        private readonly Dictionary<string, object> m_savedFolderList;

        private const string FolderList = @"SOFTWARE\Evdador\Podium\Configuration\MRU";

        public PodcastConfigurationTests(FtpServerFixture server)
        {
            m_server = server;
            // The file name is asked of the instance itself, so the snapshot covers the same file
            // the tests overwrite.
            m_config = PodcastConfiguration.GetInstance();
            m_configFile = m_config.GetLocalConfigurationFileName();
            // Null records that no file existed, which Dispose turns into deleting whatever the
            // tests wrote.
            m_savedConfig = File.Exists(m_configFile) ? File.ReadAllBytes(m_configFile) : null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FolderList))
            {
                // OpenSubKey returns null when the key is absent; the saved list then stays null
                // and Dispose only removes the key.
                if (key != null)
                    m_savedFolderList = key.GetValueNames().ToDictionary(name => name, name => key.GetValue(name));
            }
        }

        public void Dispose()
        {
            // false stops DeleteSubKeyTree from throwing when the key is already missing; the key
            // is then rebuilt from the saved values alone, dropping any the test added.
            Registry.LocalMachine.DeleteSubKeyTree(FolderList, false);
            if (m_savedFolderList != null)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FolderList))
                {
                    foreach (KeyValuePair<string, object> value in m_savedFolderList)
                        key.SetValue(value.Key, value.Value);
                }
            }
            if (m_savedConfig != null)
                File.WriteAllBytes(m_configFile, m_savedConfig);
            else if (File.Exists(m_configFile))
                File.Delete(m_configFile);
        }

        /// <summary>
        /// How a plain (unencrypted) podium.config stores a password: each character moved on by
        /// its position plus one.
        /// </summary>
        private static string Obscure(string password)
        {
            StringBuilder builder = new StringBuilder();
            // For example "ab" becomes "bd": a moves on by 1 and b by 2.
            for (int i = 0; i < password.Length; i++)
                builder.Append((char)(password[i] + i + 1));
            return builder.ToString();
        }

        private void WritePlainConfig(string password)
        {
            // podcastfolder is written without a trailing slash, and the load test expects one to
            // be added.
            string[,] settings =
            {
                { "passwordchecking", "True" },
                { "publishpasswordchecking", "True" },
                { "password", Obscure(password) },
                { "ftpaddress", "127.0.0.1" },
                { "port", m_server.Port.ToString() },
                { "anonymoususer", "False" },
                { "ftpusername", FtpServerFixture.User },
                { "ftppassword", Obscure(FtpServerFixture.Password) },
                { "rootwebfolder", "/" },
                { "podcastfolder", "/podcasts" },
                { "webaddress", "http://127.0.0.1/podcasts/" },
                { "copyright", "(c) Tests" },
                { "link", "http://127.0.0.1/" },
            };
            // The settings go into a single Application section as setting elements named by key,
            // each value written as the element's text.
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n  <section name=\"Application\">\r\n");
            for (int i = 0; i < settings.GetLength(0); i++)
                xml.AppendFormat("    <setting name=\"{0}\">{1}</setting>\r\n", settings[i, 0], settings[i, 1]);
            xml.Append("  </section>\r\n</configuration>\r\n");
            File.WriteAllText(m_configFile, xml.ToString());
        }

        private void UseServer(string podcastFolder)
        {
            // Sets the connection values on the instance only; nothing is written to the file.
            m_config.FtpAddress = "127.0.0.1";
            m_config.Port = m_server.Port;
            m_config.AnonymousUser = false;
            m_config.FtpUsername = FtpServerFixture.User;
            m_config.FtpPassword = FtpServerFixture.Password;
            m_config.PodcastFolder = podcastFolder;
        }

        private string ServerFile(string remotePath, string content)
        {
            string path = m_server.Local(remotePath);
            // Parent folders are made first, so nested remote paths can be written straight into
            // the server's home.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        private static string Feed(string title, params string[] enclosures)
        {
            StringBuilder items = new StringBuilder();
            // One item per enclosure URL, each with the feed's title; with none, the channel holds
            // only its title, link, description and image.
            foreach (string url in enclosures)
                items.AppendFormat("<item><title>{0}</title><enclosure url=\"{1}\" length=\"3\" type=\"audio/mpeg\" /></item>", title, url);
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>" + title
                + "</title><link>http://127.0.0.1/</link><description>A test podcast</description>"
                + "<image><url>http://127.0.0.1/cover.png</url><title>" + title + "</title><link>http://127.0.0.1/</link></image>"
                + items + "</channel></rss>";
        }

        [Fact]
        public void LoadsAPlainConfigurationSavesItEncryptedAndLoadsItBack()
        {
            WritePlainConfig("letmein");

            Assert.True(m_config.LoadConfigurationFile());
            Assert.Equal("127.0.0.1", m_config.FtpAddress);
            Assert.Equal(m_server.Port, m_config.Port);
            Assert.Equal(FtpServerFixture.User, m_config.FtpUsername);
            Assert.Equal(FtpServerFixture.Password, m_config.FtpPassword);
            Assert.Equal("/podcasts/", m_config.PodcastFolder);
            Assert.Equal("http://127.0.0.1/podcasts/", m_config.WebAddress);
            Assert.Equal("(c) Tests", m_config.Copyright);
            // A load alone marks nothing as modified.
            Assert.False(m_config.SettingModified);

            m_config.SaveConfigurationFile();
            // Read as ASCII only to search the bytes: neither a setting name nor the user name may
            // appear in plain text.
            string saved = Encoding.ASCII.GetString(File.ReadAllBytes(m_configFile));
            Assert.DoesNotContain("ftpaddress", saved);
            Assert.DoesNotContain(FtpServerFixture.User, saved);

            // Changed in memory, so the reload below must take the values from the saved file.
            m_config.FtpAddress = "ftp.elsewhere.example";
            m_config.FtpPassword = "changed";
            Assert.True(m_config.LoadConfigurationFile());
            Assert.Equal("127.0.0.1", m_config.FtpAddress);
            Assert.Equal(m_server.Port, m_config.Port);
            Assert.Equal(FtpServerFixture.Password, m_config.FtpPassword);
            Assert.Equal("/podcasts/", m_config.PodcastFolder);
            // The password read from the plain file still checks after its encrypted round trip.
            Assert.True(m_config.CheckPassword("letmein"));
        }

        [Fact]
        public void CheckPasswordAcceptsOnlyTheConfiguredPassword()
        {
            WritePlainConfig("letmein");
            Assert.True(m_config.LoadConfigurationFile());

            Assert.True(m_config.CheckPassword("letmein"));
            Assert.False(m_config.CheckPassword("letmeout"));
            // Null is refused rather than thrown on.
            Assert.False(m_config.CheckPassword(null));
        }

        [Fact]
        public void WebDistributionSettingsSpecifiedRefusesTheDefaultAddress()
        {
            UseServer("/podcasts/");
            Assert.True(m_config.WebDistributionSettingsSpecified());

            // Only the address is changed, so the exception must name FtpAddress as the missing
            // setting.
            m_config.FtpAddress = PodcastConfiguration.DefaultFtpAddress;
            MissingSettingException e = Assert.Throws<MissingSettingException>(() => m_config.WebDistributionSettingsSpecified());
            Assert.Equal(MissingSetting.FtpAddress, e.MissingSetting);
        }

        [Fact]
        public void TestConnectionSucceedsAgainstTheServer()
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            ConnectionEstablishedEventArgs result = null;
            // The callback may run on another thread, so its result is handed over through done.
            m_config.TestConnection("127.0.0.1", m_server.Port, FtpServerFixture.User, FtpServerFixture.Password,
                "/", "http://127.0.0.1/", false, (s, e) => { result = e; done.Set(); });

            Assert.True(done.Wait(FtpClientTests.Timeout), "no test result");
            Assert.True(result.Success, result.FailureMessage);
            // The test folder and file it made are gone again.
            Assert.Empty(Directory.GetDirectories(m_server.Home, "Test*"));
        }

        [Fact]
        public void TestConnectionReportsAWrongPassword()
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            ConnectionEstablishedEventArgs result = null;
            m_config.TestConnection("127.0.0.1", m_server.Port, FtpServerFixture.User, "wrong",
                "/", "http://127.0.0.1/", false, (s, e) => { result = e; done.Set(); });

            Assert.True(done.Wait(FtpClientTests.Timeout), "no test result");
            // A refused login ends the check with Success false rather than with no callback.
            Assert.False(result.Success);
        }

        [Fact]
        public void GetPodcastListFindsThePodcastFolders()
        {
            // Only show1 holds an rss.xml; notes holds another file and must not be listed.
            ServerFile("listed/show1/rss.xml", Feed("Show one"));
            ServerFile("listed/notes/readme.txt", "not a podcast");
            UseServer("/listed/");

            ManualResetEventSlim done = new ManualResetEventSlim();
            ListPodcastsEventArgs result = null;
            m_config.GetPodcastList((s, e) => { result = e; done.Set(); });

            Assert.True(done.Wait(FtpClientTests.Timeout), "no podcast list");
            Assert.True(result.Succeeded, result.FailureMessage);
            List<PodcastDetails> podcasts = new List<PodcastDetails>();
            // PodcastList is an enumerator, walked by hand with MoveNext and Current.
            while (result.PodcastList.MoveNext())
                podcasts.Add((PodcastDetails)result.PodcastList.Current);
            PodcastDetails podcast = Assert.Single(podcasts);
            Assert.Equal("show1", podcast.PodcastName);
            // Directory is the full server path with a trailing slash.
            Assert.Equal("/listed/show1/", podcast.Directory);
        }

        [Fact]
        public void DeletePodcastRemovesTheFolderAndItsFiles()
        {
            ServerFile("deleting/gone/rss.xml", Feed("Gone", "http://127.0.0.1/deleting/gone/ep1.mp3"));
            ServerFile("deleting/gone/ep1.mp3", "mp3");
            ServerFile("deleting/gone/cover.png", "png");
            ServerFile("deleting/kept/rss.xml", Feed("Kept"));
            // A folder name with a space and braces is deleted too.
            ServerFile("deleting/old {1}/rss.xml", Feed("Old"));
            ServerFile("deleting/old {1}/cover.png", "png");

            // a first try against a mistyped host fails, and its login callback must not answer
            // the next connection
            UseServer("/deleting/");
            m_config.FtpAddress = "no-such-host.invalid";
            ListPodcastsEventArgs listed = null;
            m_config.GetPodcastList((s, e) => listed = e);
            // listed is read right after the call without waiting, so the failure is reported
            // before GetPodcastList returns.
            Assert.False(listed.Succeeded);
            UseServer("/deleting/");

            ManualResetEventSlim done = new ManualResetEventSlim();
            List<DeletePodcastEventArgs> events = new List<DeletePodcastEventArgs>();
            DeletePodcastEventHandler handler = (s, e) =>
            {
                // Locked because handler calls can come from a thread other than the test's.
                lock (events) events.Add(e);
                // A failure ends the wait early, so a broken deletion fails on the asserts below,
                // not on Timeout.
                if (e.CycleComplete || !e.Succeeded) done.Set();
            };
            m_config.PodcastDeletionStatus += handler;
            try
            {
                m_config.DeletePodcast(new List<string> { "gone", "old {1}" });
                Assert.True(done.Wait(FtpClientTests.Timeout), "no deletion result");
            }
            finally
            {
                // Removed in finally so this handler does not collect events from later tests.
                m_config.PodcastDeletionStatus -= handler;
            }

            // The last event must be the successful end of the whole cycle, not just one folder's
            // result.
            DeletePodcastEventArgs last = events[events.Count - 1];
            Assert.True(last.Succeeded, last.Message);
            Assert.True(last.CycleComplete);
            // At least one event reports gone's rss.xml deleted.
            Assert.Contains(events, e => e.Succeeded && e.PodcastPath.EndsWith("gone/rss.xml"));
            Assert.False(Directory.Exists(m_server.Local("deleting/gone")));
            Assert.False(Directory.Exists(m_server.Local("deleting/old {1}")));
            // kept, which is not in the list, is left in place.
            Assert.True(File.Exists(m_server.Local("deleting/kept/rss.xml")));
        }
    }
}
