/*
 * A short example of the FTP calls that the libraries offer and no program makes: the FTP folder
 * browser dialog (003), and PodcastConfiguration's TestConnection, GetPodcastList and
 * DeletePodcast (004). Each runs against the server named in podium.config, the file the
 * configuration tool and the program share.
 *
 *   FtpExample test                 tries to connect, make, upload to and remove a test folder
 *   FtpExample list                 lists the podcasts under the podcast folder
 *   FtpExample delete NAME [NAME]   deletes those podcasts (their files and folders)
 *   FtpExample browse               browses the server's folders; a new folder can be made there
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Evdador.Podium.Config.Interface;
using FTPFolderBrowser = Evdador.Network.FTPFolderBrowser.FTPFolderBrowser;

namespace Evdador.Examples.FtpExample
{
    public static class Program
    {
        /// <summary>
        /// How long a call may take before the example gives up waiting for its answer.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: FtpExample test | list | delete NAME [NAME ...] | browse");
                return 2;
            }

            PodcastConfiguration config = PodcastConfiguration.GetInstance();
            if (!config.LoadConfigurationFile())
            {
                Console.WriteLine("No settings in " + config.GetLocalConfigurationFileName());
                return 1;
            }
            Console.WriteLine("Server: {0}:{1}, podcast folder {2}", config.FtpAddress, config.Port, config.PodcastFolder);

            bool success;
            switch (args[0])
            {
                case "test":
                    success = TestConnection(config, Console.Out);
                    break;
                case "list":
                    success = ListPodcasts(config, Console.Out) != null;
                    break;
                case "delete":
                    success = DeletePodcasts(config, new List<string>(args).GetRange(1, args.Length - 1), Console.Out);
                    break;
                case "browse":
                    success = Browse(config, Console.Out) != null;
                    break;
                default:
                    Console.WriteLine("Unknown command " + args[0]);
                    return 2;
            }
            return success ? 0 : 1;
        }

        /// <summary>
        /// Connects with the saved settings and makes, fills and removes a test folder under the
        /// podcast folder, as a check that publishing can work.
        /// </summary>
        public static bool TestConnection(PodcastConfiguration config, TextWriter output)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            ConnectionEstablishedEventArgs result = null;
            TestConnectionResultDelegate callback = delegate(object sender, ConnectionEstablishedEventArgs e)
            {
                result = e;
                done.Set();
            };
            if (config.AnonymousUser)
            {
                config.TestConnection(config.FtpAddress, config.Port, config.PodcastFolder, config.WebAddress, true, callback);
            }
            else
            {
                config.TestConnection(config.FtpAddress, config.Port, config.FtpUsername, config.FtpPassword, config.PodcastFolder, config.WebAddress, true, callback);
            }

            if (!done.WaitOne(Timeout))
            {
                output.WriteLine("Connection test: no answer");
                return false;
            }
            output.WriteLine(result.Success ? "Connection test: OK" : "Connection test failed: " + result.FailureMessage);
            return result.Success;
        }

        /// <summary>
        /// Lists the podcasts published under the podcast folder; null when the list can't be had.
        /// </summary>
        public static List<PodcastDetails> ListPodcasts(PodcastConfiguration config, TextWriter output)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            ListPodcastsEventArgs result = null;
            config.GetPodcastList(delegate(object sender, ListPodcastsEventArgs e)
            {
                result = e;
                done.Set();
            });

            if (!done.WaitOne(Timeout))
            {
                output.WriteLine("Podcast list: no answer");
                return null;
            }
            if (!result.Succeeded)
            {
                output.WriteLine("Podcast list failed: " + result.FailureMessage);
                return null;
            }
            List<PodcastDetails> podcasts = new List<PodcastDetails>();
            while (result.PodcastList.MoveNext())
            {
                PodcastDetails podcast = (PodcastDetails)result.PodcastList.Current;
                podcasts.Add(podcast);
                output.WriteLine("{0}\t{1}\t{2}", podcast.PodcastName, podcast.Directory, podcast.LastModified);
            }
            output.WriteLine("{0} podcast(s)", podcasts.Count);
            return podcasts;
        }

        /// <summary>
        /// Deletes the named podcasts: the files their feeds name, the feeds and their folders.
        /// </summary>
        public static bool DeletePodcasts(PodcastConfiguration config, List<string> names, TextWriter output)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            bool success = true;
            DeletePodcastEventHandler status = delegate(object sender, DeletePodcastEventArgs e)
            {
                output.WriteLine("{0}: {1}", e.PodcastPath, e.Succeeded ? "deleted" : e.Message);
                if (!e.Succeeded)
                {
                    success = false;
                }
                if (e.CycleComplete || !e.Succeeded)
                {
                    done.Set();
                }
            };
            config.PodcastDeletionStatus += status;
            try
            {
                config.DeletePodcast(names);
                if (!done.WaitOne(Timeout))
                {
                    output.WriteLine("Delete: no answer");
                    return false;
                }
                return success;
            }
            finally
            {
                config.PodcastDeletionStatus -= status;
            }
        }

        /// <summary>
        /// Shows the server's folders; the user may make a new folder there. Returns the folder
        /// chosen with OK, or null.
        /// </summary>
        public static string Browse(PodcastConfiguration config, TextWriter output)
        {
            using (FTPFolderBrowser browser = new FTPFolderBrowser(config.FtpAddress, config.Port, config.FtpUsername, config.FtpPassword, config.AnonymousUser))
            {
                // The browser answers the server on its own window, so it connects once that exists.
                browser.Load += delegate { browser.Connect(); };
                if (browser.ShowDialog() != DialogResult.OK)
                {
                    output.WriteLine("No folder chosen");
                    return null;
                }
                output.WriteLine("Folder chosen: " + browser.SelectedDirectory);
                return browser.SelectedDirectory;
            }
        }
    }
}
