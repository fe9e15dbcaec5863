/*
 * Drives the singleton ApplicationController the way the main window's buttons do: building,
 * saving, opening, prompting, undoing and taking dropped files. Each test then checks
 * ApplicationData, along with the controller's private m_filePath and m_modified fields read by
 * reflection. Every test begins with Controller.New, so state left on the shared controller by
 * another test does not carry over. The per-instance temp folder holds each project and image file
 * until Dispose deletes it, and a MessageBoxAnswer timer answers the save prompt in place of a
 * person.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Evdador.Podium.Controller;
using Evdador.Podium.Data;
using Evdador.Xml.Podcasting;
using Xunit;

namespace Podium.Tests.Program
{
    /// <summary>
    /// Projects as the main window's buttons handle them, through the program's controller.
    /// </summary>
    [Collection("Program")]
    public class ProjectTests : IDisposable
    {
        private readonly string m_folder;

        public ProjectTests()
        {
            // The GUID in the name gives each test instance its own folder.
            m_folder = Path.Combine(Path.GetTempPath(), "PodiumProgramTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private static ApplicationController Controller
        {
            get { return ApplicationController.Instance; }
        }

        /// <summary>
        /// The path of the open project as the controller keeps it; null before it is saved.
        /// </summary>
        private static string FilePath
        {
            get { return (string)ControllerField("m_filePath"); }
        }

        /// <summary>
        /// Whether the controller counts the project as changed since it was made, opened or saved.
        /// </summary>
        private static bool Modified
        {
            get { return (bool)ControllerField("m_modified"); }
        }

        private static object ControllerField(string name)
        {
            // A renamed field makes GetField return null, and this line then throws.
            return typeof(ApplicationController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Controller);
        }

        [Fact]
        public void AProjectSavedAndOpenedAgainIsTheSame()
        {
            Controller.New();
            Controller.PodcastController.Title = "Morning Show";
            Controller.PodcastController.Author = "Ann Example";
            Controller.PodcastController.Description = "News and talk";
            // This title goes to the episode that New creates, which becomes Episodes[0].
            Controller.EpisodeController.Title = "First";
            Controller.PodcastController.AddNewEpisode();
            // This makes the second episode current, so the edits and the chapter below go to it;
            // CurrentIndex 1 is expected after reopening.
            Controller.EpisodeController.MovePosition(1, false);
            Controller.EpisodeController.Title = "Second";
            Controller.EpisodeController.Description = "The second one";
            // After one AddNewChapter the names are set at indices 0 and 1, and two chapters are
            // expected back.
            Controller.EpisodeController.AddNewChapter();
            Controller.ChapterController.SetName(0, "Intro");
            Controller.ChapterController.SetName(1, "Interview");
            string path = Path.Combine(m_folder, "show.pcpjx");

            Assert.True(Controller.Save(path));
            // New between the save and the open makes the checks depend only on what was read from
            // the file.
            Controller.New();
            Controller.Open(path);

            Podcast podcast = ApplicationData.Instance.Podcast;
            Assert.Equal("Morning Show", podcast.Title);
            Assert.Equal("Ann Example", podcast.Author);
            Assert.Equal("News and talk", podcast.Description);
            Assert.Equal(2, podcast.Episodes.Count);
            Assert.Equal("First", podcast.Episodes[0].Title);
            Assert.Equal("Second", podcast.Episodes[1].Title);
            Assert.Equal("The second one", podcast.Episodes[1].Description);
            Assert.Equal(new[] { "Intro", "Interview" }, ChapterNames(podcast.Episodes[1]));
            Assert.Equal(1, Controller.EpisodeController.CurrentIndex);
            // Open records the path it read and clears the changed flag.
            Assert.Equal(path, FilePath);
            Assert.False(Modified);
        }

        [Fact]
        public void AFileThatIsNoProjectLeavesTheOpenProjectAndIsReported()
        {
            Controller.New();
            Controller.PodcastController.Title = "Kept";
            string path = Path.Combine(m_folder, "broken.pcpjx");
            // The podcast reads well; the episode index after it doesn't.
            File.WriteAllText(path, "<podiumProject version=\"1.0\">\n  <podcast>\n    <title>Lost</title>\n  </podcast>\n" +
                                    "  <episodeController episodeIndex=\"first\" />\n</podiumProject>\n");
            // Errors are collected instead of shown, and the earlier handler is put back in
            // finally for later tests.
            List<SaveLoadError> errors = new List<SaveLoadError>();
            LoadSaveErrorHandler previous = Controller.LoadSaveError;
            Controller.LoadSaveError = (sender, error) => errors.Add(error);
            try
            {
                Controller.Open(path);
            }
            finally
            {
                Controller.LoadSaveError = previous;
            }

            // Exactly one error is reported, and the podcast titled Kept still has its one
            // episode, so none of the Lost podcast was applied; FilePath stays null because
            // nothing was saved.
            Assert.Single(errors);
            Assert.Equal("Kept", Controller.PodcastController.Title);
            Assert.Equal(1, Controller.EpisodeController.Count);
            Assert.Null(FilePath);
        }

        [Fact]
        public void CancellingTheSavePromptKeepsTheProject()
        {
            Controller.New();
            // A dropped image adds an episode and marks the project changed, which gives
            // SaveChanges something to ask about.
            DropImage("Sunrise");
            Assert.True(Modified);

            bool carryOn;
            // The answer is set up before the call, so its timer answers the prompt once
            // SaveChanges shows it on this thread; the using block stops the timer afterwards.
            using (MessageBoxAnswer answer = new MessageBoxAnswer(DialogResult.Cancel))
            {
                carryOn = Controller.SaveChanges(null);
                Assert.Equal(Controller.ProductApplicationName, answer.Caption);
            }

            // Cancel returns false so the caller stops, and nothing is saved: the flag stays set
            // and no .pcpjx file appears.
            Assert.False(carryOn);
            Assert.True(Modified);
            Assert.Null(FilePath);
            Assert.Equal(2, Controller.EpisodeController.Count);
            Assert.Equal("Sunrise", Controller.EpisodeController.GetTitle(1));
            Assert.Empty(Directory.GetFiles(m_folder, "*.pcpjx"));
        }

        [Fact]
        public void AnEditIsUndoneAndRedone()
        {
            Controller.New();
            DropImage("Sunrise");
            Assert.Equal(2, Controller.EpisodeController.Count);

            // Undo removes the dropped episode, and Undoing must be false again once the call
            // returns.
            Controller.OnPerformUndo(this, EventArgs.Empty);
            Assert.Equal(1, Controller.EpisodeController.Count);
            Assert.False(Controller.Undoing);

            Controller.OnPerformRedo(this, EventArgs.Empty);
            Assert.Equal(2, Controller.EpisodeController.Count);
            Assert.Equal("Sunrise", Controller.EpisodeController.GetTitle(1));
            // Redo brings back the image as well as the title.
            Assert.NotNull(Controller.EpisodeController.GetImage(1));
        }

        [Fact]
        public void TheRecentFilesListHoldsTheLastOpenedFirst()
        {
            Controller.New();
            string first = Path.Combine(m_folder, "first.pcpjx");
            string second = Path.Combine(m_folder, "second.pcpjx");
            Assert.True(Controller.Save(first));
            Assert.True(Controller.Save(second));
            // The two saves may have added their paths to the recent list, so it is cleared first
            // to leave only what the two Open calls add; a null list counts as empty.
            foreach (string path in Controller.GetMruList(0) ?? new string[0])
            {
                Controller.DeletePathFromMruList(path);
            }

            Controller.Open(first);
            Controller.Open(second);

            // Asking for five entries returns just the two, newest first.
            Assert.Equal(new[] { second, first }, Controller.GetMruList(5));
        }

        /// <summary>
        /// Drops an image file on the main window, as a user drags one from the desktop.
        /// </summary>
        private void DropImage(string name)
        {
            string path = Path.Combine(m_folder, name + ".png");
            // A blank 8-by-8 PNG is enough for the drop to be taken as an image.
            using (Bitmap bitmap = new Bitmap(8, 8))
            {
                bitmap.Save(path, ImageFormat.Png);
            }

            DataObject data = new DataObject(DataFormats.FileDrop, new[] { path });
            // The drag allows Copy with a current effect of None; DoDragEnter must change the
            // effect to Copy before the drop is made.
            DragEventArgs e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
            Controller.DoDragEnter(e);
            Assert.Equal(DragDropEffects.Copy, e.Effect);
            Controller.DoDragDrop(e, null);
        }

        private static string[] ChapterNames(Episode episode)
        {
            List<string> names = new List<string>();
            ChapterCollectionEnumerator chapters = episode.ChapterCollectionEnumerator;
            while (chapters.MoveNext())
            {
                names.Add(chapters.Current.Name);
            }
            return names.ToArray();
        }
    }
}
