/*
 * Publishes, checks a wrong publish code, promotes and prints in the live main window, and stores
 * each result in a MainWindowOutcome field that PublishJobTests then asserts. RunPublishJobs keeps
 * the local config file's bytes and writes a config that points at a local FTP server fixture. It
 * then runs the publish, refusal and promote jobs in that order, and restores or deletes the file
 * afterwards. Publish builds a two-episode show through ApplicationController.Instance and waits
 * for the threaded publish to finish, then reads the feed and the uploaded files from the server's
 * own folder. Printing runs last, after the server is gone.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Evdador.Podium.Config.Interface;
using Evdador.Podium.Controller;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms.ApplicationForm;
using Evdador.Podium.Forms.LockedPublishForm;
using Evdador.Podium.Forms.PromoteForm;
using PublishCompleteEventHandler = Evdador.Podium.PublishCompleteEventHandler;
using Podium.Tests.Audio;
using Podium.Tests.Network;
using Podium.Tests.Program;
using Xunit;

namespace Podium.Tests.ProgramJobs
{
    /// <summary>
    /// Publishing, promoting and printing in the main window, with pyftpdlib on 127.0.0.1 named in
    /// podium.config and the default printer the setup gives.
    /// </summary>
    [Collection("Program")]
    public class PublishJobTests
    {
        [Fact]
        public void PublishingUploadsTheFeedAndTheTaggedEpisodesAndMarksThemPublished()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.PublishError);
            // One enclosure per ticked episode; the sizes of the uploaded files must equal the
            // lengths the feed declares, in feed order.
            Assert.Equal(2, outcome.EnclosureLengths.Length);
            Assert.Equal(outcome.UploadedLengths, outcome.EnclosureLengths);
            Assert.Equal(new[] { "Ann Example", "Ann Example" }, outcome.UploadedArtists);
            Assert.Equal(new[] { true, true }, outcome.UploadedPictures);
            Assert.Equal(new[] { true, true }, outcome.EpisodesPublished);
        }

        [Fact]
        public void AWrongPublishPasswordIsRefused()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.PasswordError);
            // The caption that the message box answer caught must be the same localised title that
            // RefuseWrongPassword reads from the resources.
            Assert.Equal(outcome.RefusalTitle, outcome.RefusalCaption);
            Assert.False(outcome.PublishedWithWrongPassword);
        }

        [Fact]
        public void PromoteLinksToTheFeed()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.PromoteError);
            Assert.NotNull(outcome.FeedAddress);
            Assert.Equal(outcome.FeedAddress, outcome.PromoteLink);
        }

        [Fact]
        public void TheScriptPrintsToThePreview()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.PrintError);
            Assert.True(outcome.PrintButtonEnabled);
            // The 80 rows of script must spill onto a second page; the page count is the failure
            // message.
            Assert.True(outcome.PreviewPages >= 2, outcome.PreviewPages + " pages");
            Assert.True(outcome.PagesInked);
        }
    }

    public partial class MainWindowOutcome
    {
        /// <summary>
        /// Each ...Error field is null when its job went through, or holds the exception text from
        /// Record.
        /// </summary>
        public string PublishError;
        public long[] EnclosureLengths;
        public long[] UploadedLengths;
        public string[] UploadedArtists;
        public bool[] UploadedPictures;
        public bool[] EpisodesPublished;
        public string PasswordError;
        public string RefusalTitle;
        public string RefusalCaption;
        public bool PublishedWithWrongPassword;
        public string PromoteError;
        public string FeedAddress;
        public string PromoteLink;
        public string PrintError;
        public bool PrintButtonEnabled;
        public int PreviewPages;
        public bool PagesInked;
    }

    public partial class MainWindowRunner
    {
        partial void RunPublishJobs(ApplicationForm form, MainWindowOutcome outcome)
        {
            PodcastConfiguration config = PodcastConfiguration.GetInstance();
            string configFile = config.GetLocalConfigurationFileName();
            // Null when there was no local config file, so the finally block deletes the written
            // file instead of restoring one.
            byte[] savedConfig = File.Exists(configFile) ? File.ReadAllBytes(configFile) : null;
            try
            {
                using (FtpServerFixture server = new FtpServerFixture())
                {
                    // The server's local copy of the /pods/ folder named by podcastfolder; Publish
                    // later searches it for the feed.
                    Directory.CreateDirectory(server.Local("pods"));
                    // Passwords are stored with each character moved on by its position plus one.
                    string password = new string(FtpServerFixture.Password.Select((c, i) => (char)(c + i + 1)).ToArray());
                    File.WriteAllText(configFile, "<configuration><section name=\"Application\">"
                        + "<setting name=\"ftpaddress\">127.0.0.1</setting><setting name=\"port\">" + server.Port + "</setting>"
                        + "<setting name=\"ftpusername\">" + FtpServerFixture.User + "</setting><setting name=\"ftppassword\">" + password + "</setting>"
                        + "<setting name=\"podcastfolder\">/pods/</setting><setting name=\"webaddress\">http://127.0.0.1/pods/</setting>"
                        + "<setting name=\"passwordchecking\">False</setting><setting name=\"publishpasswordchecking\">False</setting>"
                        + "</section></configuration>");
                    // Reloads the settings singleton so that it sees the file just written before
                    // anything publishes.
                    config.LoadConfigurationFile();

                    // Promote relies on the project that Publish leaves behind, and
                    // RefuseWrongPassword reloads the config in its own finally block, so this
                    // order matters.
                    outcome.PublishError = Record(() => Publish(form, server, config, outcome));
                    outcome.PasswordError = Record(() => RefuseWrongPassword(form, config, outcome));
                    outcome.PromoteError = Record(() => Promote(form, outcome));
                }
            }
            catch (Exception ex)
            {
                // Catches failures in starting the server or writing the config, which happen
                // outside Record, and files them as a publish error.
                outcome.PublishError = ex.ToString();
            }
            finally
            {
                if (savedConfig != null)
                    File.WriteAllBytes(configFile, savedConfig);
                else
                    File.Delete(configFile);
            }
            // Runs after the config is restored and the server is disposed, because printing needs
            // neither of them.
            outcome.PrintError = Record(() => PrintScript(form, outcome));
        }

        /// <summary>
        /// A show with two ticked episodes, each with a chapter holding an imported sound, published
        /// as the publish button does without passwords; then what the server holds.
        /// </summary>
        private static void Publish(ApplicationForm form, FtpServerFixture server, PodcastConfiguration config, MainWindowOutcome outcome)
        {
            ApplicationController controller = ApplicationController.Instance;
            WorkSpace workSpace = (WorkSpace)typeof(ApplicationForm).GetField("workSpace", Private).GetValue(form);
            SoundGroupBox sound = (SoundGroupBox)workSpace.SoundGroupBox;
            // A one-second sine file, imported into both episodes and deleted once the publish is
            // over.
            string wav = AudioTestSounds.Sine(440, 44100, 1, 1.0, 0.5);

            controller.New();
            controller.PodcastController.Title = "Publish Show";
            controller.PodcastController.Author = "Ann Example";
            // After New and this call, the loop below works on episode indices 0 and 1.
            controller.PodcastController.AddNewEpisode();
            controller.SyncUserInterface();
            for (int i = 0; i < 2; i++)
            {
                controller.SyncData();
                controller.EpisodeController.MovePosition(i, false);
                controller.EpisodeController.Title = "Episode " + (i + 1);
                Bitmap picture = new Bitmap(8, 8);
                using (Graphics g = Graphics.FromImage(picture))
                    g.Clear(Color.SteelBlue);
                controller.EpisodeController.Image = picture;
                controller.EpisodeController.Publish = true;
                // Pushes the controller's values to the panels, so the sound panel's import goes
                // to the episode just set.
                controller.SyncUserInterface();
                Pump();
                // The sound panel's import, after its file dialog.
                typeof(SoundGroupBox).GetMethod("AddTrack", Private, null, new[] { typeof(string) }, null).Invoke(sound, new object[] { wav });
                Pump();
            }

            // Set by PublishComplete. The loop polls it with DoEvents so this thread keeps
            // handling messages for up to 120 seconds. A timeout throws nothing here; the Single
            // lookup on the feed below fails instead.
            ManualResetEvent done = new ManualResetEvent(false);
            PublishCompleteEventHandler complete = (sender, e) => done.Set();
            controller.PublishComplete += complete;
            // A failed publish ends in a message, which is answered and reported.
            using (MessageBoxAnswer answer = new MessageBoxAnswer(DialogResult.OK))
            {
                controller.ThreadedPublish();
                DateTime giveUp = DateTime.Now.AddSeconds(120);
                while (!done.WaitOne(0) && DateTime.Now < giveUp)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(50);
                }
                Pump();
                // A caption means a message box appeared during the publish, which is taken as a
                // failure.
                if (answer.Caption != null)
                    throw new InvalidOperationException("The publish failed: " + answer.Caption);
            }
            // Unhooked so that later jobs' publishes don't touch this event.
            controller.PublishComplete -= complete;
            File.Delete(wav);

            string feed = Directory.GetFiles(server.Local("pods"), PodcastConfiguration.RssFeedFileName, SearchOption.AllDirectories).Single();
            string folder = Path.GetDirectoryName(feed);
            outcome.FeedAddress = config.WebAddress + Path.GetFileName(folder) + "/" + PodcastConfiguration.RssFeedFileName;
            XElement[] enclosures = XDocument.Load(feed).Descendants("enclosure").ToArray();
            outcome.EnclosureLengths = enclosures.Select(e => (long)e.Attribute("length")).ToArray();
            // Only the file name is taken from each enclosure url and joined to the feed's local
            // folder.
            string[] files = enclosures.Select(e => Path.Combine(folder, Path.GetFileName((string)e.Attribute("url")))).ToArray();
            outcome.UploadedLengths = files.Select(f => new FileInfo(f).Length).ToArray();
            outcome.UploadedArtists = new string[files.Length];
            outcome.UploadedPictures = new bool[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                // The "taglib/mp3" type makes TagLib read the file as MP3 whatever its extension;
                // ReadStyle.None skips reading the audio properties.
                using (TagLib.File file = TagLib.File.Create(files[i], "taglib/mp3", TagLib.ReadStyle.None))
                {
                    // False means no tag is created, so a missing ID3v2 tag gives a null artist
                    // and no picture.
                    TagLib.Tag tag = file.GetTag(TagLib.TagTypes.Id3v2, false);
                    outcome.UploadedArtists[i] = tag == null ? null : tag.FirstPerformer;
                    outcome.UploadedPictures[i] = tag != null && tag.Pictures.Length > 0;
                }
            }
            outcome.EpisodesPublished = new[] { controller.EpisodeController.GetPublished(0), controller.EpisodeController.GetPublished(1) };
        }

        /// <summary>
        /// The locked publish window, given a wrong code, refuses with its message and publishes nothing.
        /// </summary>
        private static void RefuseWrongPassword(ApplicationForm form, PodcastConfiguration config, MainWindowOutcome outcome)
        {
            ApplicationController controller = ApplicationController.Instance;
            // Read from the program's own resources, so the comparison holds whatever the
            // interface language.
            outcome.RefusalTitle = new ResourceManager("Evdador.Podium.LocalisedResources", typeof(ApplicationForm).Assembly)
                .GetString("LockedPublishForm_IncorrectPassword_Title");
            // Turns publish-code checking on with a known code; the finally block reloads the file
            // to undo this.
            config.PublishPasswordChecking = true;
            config.Password = "right-code";
            // Any publish that starts during the refusal marks the job as failed.
            EventHandler started = (sender, e) => outcome.PublishedWithWrongPassword = true;
            controller.PublishStarted += started;
            try
            {
                using (LockedPublishForm locked = new LockedPublishForm())
                {
                    locked.Show(form);
                    Pump();
                    ((Control)typeof(LockedPublishForm).GetField("publishCodeTextBox", Private).GetValue(locked)).Text = "wrong-code";
                    using (MessageBoxAnswer answer = new MessageBoxAnswer(DialogResult.OK))
                    {
                        // Runs the window's Publish directly. The OK answer dismisses the refusal
                        // message and captures its caption.
                        typeof(LockedPublishForm).GetMethod("Publish", Private).Invoke(locked, null);
                        outcome.RefusalCaption = answer.Caption;
                    }
                    Pump();
                    locked.Close();
                }
            }
            finally
            {
                controller.PublishStarted -= started;
                config.LoadConfigurationFile();
            }
        }

        /// <summary>
        /// The Promote button's window, and the address it shows.
        /// </summary>
        private static void Promote(ApplicationForm form, MainWindowOutcome outcome)
        {
            // The timer ticks on this thread while a message loop runs. Once the Promote window is
            // visible, a tick stops the timer, reads the window's address box and closes the
            // window.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    PromoteForm promote = System.Windows.Forms.Application.OpenForms.OfType<PromoteForm>().FirstOrDefault();
                    if (promote != null && promote.Visible)
                    {
                        timer.Stop();
                        outcome.PromoteLink = ((Control)typeof(PromoteForm).GetField("urlTextBox", Private).GetValue(promote)).Text;
                        promote.Close();
                    }
                };
                timer.Start();
                typeof(ApplicationForm).GetMethod("promoteButton_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
            }
        }

        /// <summary>
        /// A script whose 80 rows run over more than a page, printed through the document's PrintPage as the
        /// print button's preview runs it.
        /// </summary>
        private static void PrintScript(ApplicationForm form, MainWindowOutcome outcome)
        {
            WorkSpace workSpace = (WorkSpace)typeof(ApplicationForm).GetField("workSpace", Private).GetValue(form);
            ScriptGroupBox script = (ScriptGroupBox)workSpace.ScriptGroupBox;
            ScriptBox scriptBox = (ScriptBox)typeof(ScriptGroupBox).GetField("scriptBox", Private).GetValue(script);
            // Refreshes and pumps messages so that the print button's Enabled state matches the
            // current project.
            ApplicationController.Instance.RefreshUI();
            Pump();
            outcome.PrintButtonEnabled = ((ToolStripPrintButton)typeof(ScriptGroupBox).GetField("printButton", Private).GetValue(script)).Enabled;

            // Eighty lines joined with CRLF in the first script line's box, enough to run over one
            // page.
            scriptBox.Lines[0].TextBox.Text = string.Join("\r\n", Enumerable.Range(1, 80).Select(i => "Line " + i + " of the script."));
            Pump();

            // The ScriptBox's own document, so its PrintPage handler draws the pages.
            // PreviewPrintController keeps the page images instead of sending them to the printer.
            PrintDocument document = (PrintDocument)typeof(ScriptBox).GetField("m_printDocument", Private).GetValue(scriptBox);
            PreviewPrintController preview = new PreviewPrintController();
            document.PrintController = preview;
            // As Print(true) readies the preview: from the first line, without the printer dialog.
            typeof(ScriptBox).GetField("scriptLineToPrint", Private).SetValue(scriptBox, 0);
            typeof(ScriptBox).GetField("m_skipPrintDialog", Private).SetValue(scriptBox, true);
            document.Print();

            PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
            outcome.PreviewPages = pages.Length;
            // Empty is checked first because All returns true when there are no pages.
            outcome.PagesInked = pages.Length > 0 && pages.All(page => Inked(page.Image));
        }

        private static bool Inked(Image page)
        {
            // Copies the page so GetPixel can read it, and checks every second pixel each way, a
            // quarter of the page. The first opaque pixel darker than half brightness counts as
            // ink; black has brightness 0 and white has 1.
            using (Bitmap bitmap = new Bitmap(page))
            {
                for (int y = 0; y < bitmap.Height; y += 2)
                    for (int x = 0; x < bitmap.Width; x += 2)
                        if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f && bitmap.GetPixel(x, y).A > 0)
                            return true;
            }
            // No dark, opaque pixel was sampled, so the page is treated as blank.
            return false;
        }
    }
}
