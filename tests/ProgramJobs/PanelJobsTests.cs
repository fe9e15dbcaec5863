using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Evdador.Podium.Controller;
using Evdador.Podium.Controls;
using Evdador.Podium.Data;
using Evdador.Podium.Forms.ApplicationForm;
using Evdador.Xml.Podcasting;
using Podium.Tests.Audio;
using Podium.Tests.Program;
using Xunit;

namespace Podium.Tests.ProgramJobs
{
    /// <summary>
    /// The show, episode, chapter and script panels' jobs, done with the panels' own controls in
    /// the main window (see <see cref="MainWindowRunner"/>).
    /// </summary>
    [Collection("Program")]
    public class PanelJobsTests
    {
        [Fact]
        public void WhatIsTypedInTheShowPanelIsSavedAndOpenedAgain()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.ShowError);
            Assert.Equal(new[] { "Morning Show", "Ann Example", "News and talk" }, outcome.ShowAfterOpen);
        }

        [Fact]
        public void TheEpisodePanelAddsMovesPicturesTicksDeletesAndUndoes()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.EpisodeError);
            Assert.Equal(new[] { "", "First", "Second" }, outcome.EpisodeTitlesShown);
            Assert.Equal(new Size(16, 8), outcome.EpisodePictureSize);
            Assert.Equal(new[] { false, true }, outcome.EpisodePublish);
            Assert.Equal(1, outcome.EpisodesAfterDelete);
            Assert.Equal(new[] { "First", "Second" }, outcome.EpisodesAfterUndo);
        }

        [Fact]
        public void TheChapterPanelAddsRenamesMovesAndPastesIntoAnotherEpisode()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.ChapterError);
            Assert.Equal(new[] { "Interview: Welcome to the show", outcome.FirstChapterName + ": " }, outcome.ChaptersAfterMove);
            Assert.Equal(new[] { outcome.FirstChapterName + ": ", "Interview: Welcome to the show" }, outcome.PastedChapters);
            Assert.True(outcome.CopiedSoundLength > AudioTestSounds.OneSecond);
            Assert.Equal(outcome.CopiedSoundLength, outcome.PastedSoundLength);
        }

        [Fact]
        public void OneClickOnAChapterTileInAnotherEpisodeLeavesItsTitleBoxShut()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.ChapterError);
            Assert.False(outcome.TitleBoxOpenAfterOneClick);
        }

        [Fact]
        public void TheScriptPanelsActorsAreSavedAndTheTextResizes()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.ScriptError);
            Assert.Equal(new[] { "Ann: Hello, I'm Ann.", "Bob: And I'm Bob." }, outcome.ScriptAfterOpen);
            Assert.Equal(new[] { "Ann", "Bob" }, outcome.ActorsAfterOpen);
            Assert.True(outcome.ScriptSmallerSize < outcome.ScriptSize);
            Assert.Equal(outcome.ScriptSize, outcome.ScriptBiggerSize);
        }
    }

    public partial class MainWindowOutcome
    {
        public string ShowError;
        public string[] ShowAfterOpen;

        public string EpisodeError;
        public string[] EpisodeTitlesShown;
        public Size EpisodePictureSize;
        public bool[] EpisodePublish;
        public int EpisodesAfterDelete;
        public string[] EpisodesAfterUndo;

        public string ChapterError;
        public string FirstChapterName;
        public string[] ChaptersAfterMove;
        public string[] PastedChapters;
        public bool TitleBoxOpenAfterOneClick;
        public long CopiedSoundLength;
        public long PastedSoundLength;

        public string ScriptError;
        public string[] ScriptAfterOpen;
        public string[] ActorsAfterOpen;
        public float ScriptSize;
        public float ScriptSmallerSize;
        public float ScriptBiggerSize;
    }

    public partial class MainWindowRunner
    {
        partial void RunPanelJobs(ApplicationForm form, MainWindowOutcome outcome)
        {
            string folder = Path.Combine(Path.GetTempPath(), "PodiumPanelJobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            WorkSpace workSpace = (WorkSpace)typeof(ApplicationForm).GetField("workSpace", Private).GetValue(form);
            try
            {
                outcome.ShowError = Record(() => ShowJob((PodcastGroupBox)workSpace.PodcastGroupBox, folder, outcome));
                outcome.EpisodeError = Record(() => EpisodeJob(form, (EpisodeGroupBox)workSpace.EpisodeGroupBox, folder, outcome));
                outcome.ChapterError = Record(() => ChapterJob(workSpace, outcome));
                outcome.ScriptError = Record(() => ScriptJob((ScriptGroupBox)workSpace.ScriptGroupBox, folder, outcome));
            }
            finally
            {
                ApplicationController.Instance.New();
                Pump();
                AudioTestSounds.DeleteTempFiles();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Types the show's title, author and description into the show panel, saves and opens the
        /// project again and reads the panel.
        /// </summary>
        private static void ShowJob(PodcastGroupBox show, string folder, MainWindowOutcome outcome)
        {
            ApplicationController.Instance.New();
            Control[] boxes = new[] { "titleTextBox", "authorTextBox", "descriptionTextBox" }
                .Select(name => (Control)typeof(PodcastGroupBox).GetField(name, Private).GetValue(show)).ToArray();
            boxes[0].Text = "Morning Show";
            boxes[1].Text = "Ann Example";
            boxes[2].Text = "News and talk";
            Pump();

            SaveAndOpen(Path.Combine(folder, "show.pcpjx"));
            outcome.ShowAfterOpen = boxes.Select(box => box.Text).ToArray();
        }

        /// <summary>
        /// Adds an episode with the episode panel and titles both, moves between them, gives the
        /// second a picture from a file, takes the first one's publish tick off in the panel's
        /// menu, then deletes the second and undoes that with the window's Undo.
        /// </summary>
        private static void EpisodeJob(ApplicationForm form, EpisodeGroupBox episodes, string folder, MainWindowOutcome outcome)
        {
            ApplicationController.Instance.New();
            Control title = (Control)typeof(EpisodeGroupBox).GetField("titleTextBox", Private).GetValue(episodes);
            List<string> shown = new List<string>();
            title.Text = "First";
            Click(episodes, "addButton_Click");
            shown.Add(title.Text);
            title.Text = "Second";
            Click(episodes, "prevButton_Click");
            shown.Add(title.Text);
            Click(episodes, "nextButton_Click");
            shown.Add(title.Text);
            outcome.EpisodeTitlesShown = shown.ToArray();

            // In the temp folder itself: Mono's file dialog starts next time in the folder it last
            // showed, and stops with an error where that folder is gone.
            string picture = AudioTestSounds.TempPath(".png");
            using (Bitmap bitmap = new Bitmap(16, 8))
            {
                bitmap.Save(picture, ImageFormat.Png);
            }
            object pictureBox = typeof(EpisodeGroupBox).GetField("pictureBox", Private).GetValue(episodes);
            using (new FileDialogAnswer(picture))
            {
                Click(pictureBox, "imageButton_Click");
            }
            ApplicationController.Instance.SyncData();
            outcome.EpisodePictureSize = ApplicationData.Instance.Podcast.Episodes[1].Image.Size;

            Click(episodes, "titleToolStrip_TitleClick");
            PopupMenu menu = System.Windows.Forms.Application.OpenForms.OfType<EpisodePopupMenu>().Single();
            List<PopupMenuItem> items = (List<PopupMenuItem>)typeof(PopupMenu).GetProperty("Items", Private).GetValue(menu);
            ImageCheckBox tick = (ImageCheckBox)items[0].Control.Controls["checkBox"];
            Click(tick.ImageButton, "OnClick");
            menu.Close();
            Pump();
            outcome.EpisodePublish = ApplicationData.Instance.Podcast.Episodes.Select(episode => episode.Publish).ToArray();

            Click(episodes, "deleteButton_Click");
            outcome.EpisodesAfterDelete = ApplicationData.Instance.Podcast.Episodes.Count;
            Click(form, "undoButton_Click");
            outcome.EpisodesAfterUndo = ApplicationData.Instance.Podcast.Episodes.Select(episode => episode.Title).ToArray();
        }

        /// <summary>
        /// Adds a chapter with the chapter panel, names it in its title box and gives it a script
        /// line and a sound, drags the first chapter after it, then copies the new chapter and
        /// pastes it into a new episode; then clicks the first tile once in each episode.
        /// </summary>
        private static void ChapterJob(WorkSpace workSpace, MainWindowOutcome outcome)
        {
            ApplicationController.Instance.New();
            ChaptersGroupBox chapters = (ChaptersGroupBox)workSpace.ChaptersGroupBox;
            ChapterContainer container = (ChapterContainer)typeof(ChaptersGroupBox).GetField("chaptersPanel", Private).GetValue(chapters);
            outcome.FirstChapterName = ApplicationController.Instance.ChapterController.Name;

            Click(chapters, "addButton_Click");
            Control tile = container.Controls.Cast<Control>().Single(control => control.GetType().Name == "ChapterControl" &&
                (bool)control.GetType().GetProperty("TitleTextBoxVisible").GetValue(control));
            TextBox titleBox = (TextBox)tile.GetType().GetField("chapterTitleTextBox", Private).GetValue(tile);
            titleBox.Text = "Interview";
            tile.GetType().GetMethod("chapterTitleTextBox_KeyDown", Private).Invoke(tile, new object[] { titleBox, new KeyEventArgs(Keys.Return) });
            Pump();

            ScriptGroupBox script = (ScriptGroupBox)workSpace.ScriptGroupBox;
            ScriptBox scriptBox = (ScriptBox)typeof(ScriptGroupBox).GetField("scriptBox", Private).GetValue(script);
            scriptBox.Lines[0].TextBox.Text = "Welcome to the show";
            ApplicationController.Instance.SoundController.MixingDesk.AddTrackToCurrent(AudioTestSounds.Sine(440, 44100, 1, 2.0, 0.5));
            Pump();

            // A drag selects the tile as the mouse goes down and moves it where it is let go.
            container.SelectedChapter = 0;
            container.MoveChapter(0, 1);
            Pump();
            ApplicationController.Instance.SyncData();
            outcome.ChaptersAfterMove = Chapters(0);

            container.SelectedChapter = 0;
            Pump();
            outcome.CopiedSoundLength = ApplicationController.Instance.SoundController.CompositionData.duration;
            chapters.Copy();
            Click(workSpace.EpisodeGroupBox, "addButton_Click");
            chapters.Paste();
            Pump();
            ApplicationController.Instance.SyncData();
            outcome.PastedChapters = Chapters(1);
            outcome.PastedSoundLength = ApplicationController.Instance.SoundController.CompositionData.duration;

            // A click on the first tile, then one click on the first tile of the other episode.
            MethodInfo mouseUp = typeof(ChapterContainer).GetMethod("Chapter_MouseUp", Private);
            Func<Control> firstTile = () => container.Controls.Cast<Control>().Where(control => control.GetType().Name == "ChapterControl" && control.Visible).OrderBy(control => control.Left).First();
            mouseUp.Invoke(container, new object[] { firstTile(), new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Click(workSpace.EpisodeGroupBox, "prevButton_Click");
            Control otherTile = firstTile();
            mouseUp.Invoke(container, new object[] { otherTile, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Pump();
            outcome.TitleBoxOpenAfterOneClick = (bool)otherTile.GetType().GetProperty("TitleTextBoxVisible").GetValue(otherTile);
        }

        /// <summary>
        /// Gives two lines to two actors with the script panel's actor buttons and names the
        /// actors in their boxes; saves and opens the project again and reads the panel, then makes
        /// the text smaller and bigger.
        /// </summary>
        private static void ScriptJob(ScriptGroupBox script, string folder, MainWindowOutcome outcome)
        {
            ApplicationController.Instance.New();
            ScriptBox scriptBox = (ScriptBox)typeof(ScriptGroupBox).GetField("scriptBox", Private).GetValue(script);
            ScriptLineTextBox line = scriptBox.Lines[0].TextBox;
            scriptBox.CurrentTextBox = line;
            line.Text = "Hello, I'm Ann.\r\nAnd I'm Bob.";
            line.Select(0, "Hello, I'm Ann.".Length);
            Click(script, "personButton_Click", typeof(ScriptGroupBox).GetField("person1Button", Private).GetValue(script));
            ScriptLineTextBox rest = scriptBox.Lines[scriptBox.Lines.Count - 1].TextBox;
            scriptBox.CurrentTextBox = rest;
            rest.SelectAll();
            Click(script, "personButton_Click", typeof(ScriptGroupBox).GetField("person2Button", Private).GetValue(script));
            Control[] names = new[] { "person1TextBox", "person2TextBox" }
                .Select(name => (Control)typeof(ScriptGroupBox).GetField(name, Private).GetValue(script)).ToArray();
            names[0].Text = "Ann";
            names[1].Text = "Bob";
            Pump();

            SaveAndOpen(Path.Combine(folder, "script.pcpjx"));
            outcome.ScriptAfterOpen = ScriptLines(scriptBox);
            outcome.ActorsAfterOpen = names.Select(box => box.Text).ToArray();

            scriptBox.CurrentTextBox = scriptBox.Lines[0].TextBox;
            outcome.ScriptSize = scriptBox.Lines[0].TextBox.Font.Size;
            Click(script, "textSmallerButton_Click");
            outcome.ScriptSmallerSize = scriptBox.Lines[0].TextBox.Font.Size;
            Click(script, "textBiggerButton_Click");
            outcome.ScriptBiggerSize = scriptBox.Lines[0].TextBox.Font.Size;
        }

        private static void SaveAndOpen(string path)
        {
            if (!ApplicationController.Instance.Save(path))
                throw new InvalidOperationException("The project was not saved.");
            ApplicationController.Instance.New();
            Pump();
            ApplicationController.Instance.Open(path);
            Pump();
        }

        /// <summary>
        /// The script panel's lines, each after its actor's name.
        /// </summary>
        private static string[] ScriptLines(ScriptBox scriptBox)
        {
            List<string> lines = new List<string>();
            foreach (ScriptLine line in scriptBox.Lines)
            {
                lines.Add((line.Actor == null ? "" : line.Actor.Name + ": ") + line.TextBox.Text);
            }
            return lines.ToArray();
        }

        /// <summary>
        /// An episode's chapters in the project, each as its name and its script's text.
        /// </summary>
        private static string[] Chapters(int episodeIndex)
        {
            List<string> chapters = new List<string>();
            ChapterCollectionEnumerator chapter = ApplicationData.Instance.Podcast.Episodes[episodeIndex].ChapterCollectionEnumerator;
            while (chapter.MoveNext())
            {
                IEnumerable<string> lines = (chapter.Current.Script == null) ? new string[0] : chapter.Current.Script.Lines.Select(line => line.Text);
                chapters.Add(chapter.Current.Name + ": " + String.Join(" ", lines));
            }
            return chapters.ToArray();
        }

        /// <summary>
        /// Calls a control's click handler (or another handler taking a sender and EventArgs) as
        /// a click on it does, and lets the window paint.
        /// </summary>
        private static void Click(object control, string handler, object sender = null)
        {
            MethodInfo method = control.GetType().GetMethod(handler, Private, null, new[] { typeof(object), typeof(EventArgs) }, null)
                                ?? control.GetType().GetMethod(handler, Private, null, new[] { typeof(EventArgs) }, null);
            object[] arguments = method.GetParameters().Length == 2 ? new[] { sender, EventArgs.Empty } : new object[] { EventArgs.Empty };
            method.Invoke(control, arguments);
            Pump();
        }

        /// <summary>
        /// Runs a job and returns its error, or null when it went through.
        /// </summary>
        private static string Record(Action job)
        {
            try
            {
                job();
                return null;
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }
    }

    /// <summary>
    /// Picks a file in the next file dialog the program shows on this thread, as a user types its
    /// name and presses Open. Under Mono the dialog is a form of the toolkit's own.
    /// </summary>
    internal sealed class FileDialogAnswer : FormAnswer
    {
        private readonly string m_path;

        public FileDialogAnswer(string path) : base("DialogForm")
        {
            m_path = path;
        }

        protected override void Answer(Form box)
        {
            const BindingFlags instance = BindingFlags.Instance | BindingFlags.NonPublic;
            object dialog = typeof(CommonDialog).GetNestedType("DialogForm", instance).GetField("owner", instance).GetValue(box);
            ComboBox name = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", instance).GetValue(dialog);
            name.Text = m_path;
            typeof(FileDialog).GetMethod("OnClickOpenSaveButton", instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
        }
    }
}
