/*
 * Keeps a movable cursor over the chapters of whichever episode the episode controller currently
 * has selected, and moves, renames, creates, deletes and reorders those chapters. Every data
 * access goes through GetEpisode, so the results change as soon as the selected episode changes.
 * Playback builds a list of chapter sounds by walking the cursor forward and then restoring it,
 * and hands that list to the sound controller. Two methods copy chapter names between the data and
 * a ChapterContainer in opposite directions. UI refresh, sync, enable and disable events are
 * forwarded to the script and sound controllers after the base class handles them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;

using db = Evdador.Xml.Podcasting;
using Evdador.Diagnostics;

using Evdador.Podium.Data;
using Evdador.Podium.Controls;

namespace Evdador.Podium.Controller
{
    internal class ChapterController : BaseController, IEnumerable<db::Chapter>
    {
        #region Movement

        #region Save & Restore

        /// <summary>
        /// Builds the sound list from the current chapter to the last chapter.
        /// </summary>
        private List<db::Sound> BuildChapterSoundList()
        {
            return BuildChapterSoundList(CurrentIndex);
        }

        /// <summary>
        /// Temporarily drives the shared cursor to collect sounds, so PositionChanged fires for
        /// each step and again when the cursor is restored. If startingChapterIndex is out of
        /// range, MovePosition leaves the cursor where it was and collection starts from the
        /// current chapter instead. For example, with 4 chapters and a start of 1, the sounds of
        /// chapters 1, 2 and 3 are returned.
        /// </summary>
        private List<db::Sound> BuildChapterSoundList(int startingChapterIndex)
        {
            int previousChapterIndex = CurrentIndex;
            List<db::Sound> chapterSoundList = new List<db::Sound>();
            db::Chapter chapter = null;

            // MoveNext stops after the last chapter, so the do/while visits the starting chapter
            // and every chapter after it.
            MovePosition(startingChapterIndex);
            do
            {
                chapter = GetChapter(CurrentIndex);
                if (chapter != null)
                {
                    chapterSoundList.Add(chapter.Sound);
                }
            } while (MoveNext());

            // Restores the caller's selection so that building a list does not change the visible
            // cursor.
            MovePosition(previousChapterIndex);
            return chapterSoundList;
        }
        #endregion

        #region Play, Pause, Stop

        /// <summary>
        /// Acts as a play/pause toggle: playing becomes paused, paused resumes, and stopped starts
        /// playback from the current chapter onward. Afterwards the UI is disabled, except for the
        /// play and stop buttons named in the ignore list, and refreshed.
        /// </summary>
        public void playSelected()
        {
            try
            {
                if (ApplicationController.Instance.SoundController.Playing)
                {
                    ApplicationController.Instance.SoundController.Pause();
                }
                else if (ApplicationController.Instance.SoundController.Paused)
                {
                    ApplicationController.Instance.SoundController.Play();
                }
                else if (ApplicationController.Instance.SoundController.Stopped)
                {
                    ApplicationController.Instance.ChapterController.PlaySpecifiedChapters();
                }

                // These keys name the controls that DisableUI should leave usable, so playback can
                // still be paused or stopped.
                List<String> arrIgnore = new List<string>();
                arrIgnore.Add("ChaptersGroupBox.playButton");
                arrIgnore.Add("ChaptersGroupBox.stopButton");

                ApplicationController.Instance.DisableUI(Sr.GetString("ChaptersGroupBox_playButton_DisableUI"), arrIgnore);

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);

                ApplicationController.Instance.RefreshUI();
            }
            catch (NullReferenceException nreEx)
            {
                // The null reference is only traced. Per the note below, it arises when there is
                // no episode to play.
                Trace.WriteLine(nreEx);
                //  No episode selected, no episode create -- standard stuff
            }
            catch (System.IO.FileNotFoundException fsex)
            {
                Trace.WriteLine(fsex);

                string message;
                string caption;
                // The missing file's name is inserted into the localised message so the user sees
                // which sound could not be found.
                message = string.Format(Sr.GetString("PlayFileNotFound"), fsex.FileName);
                caption = Sr.GetString("PlayError");

                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stops playback and re-enables the UI, undoing the DisableUI call made by playSelected.
        /// </summary>
        public void stopSelected()
        {
            Trace.WriteLine(" -- Chapter Stop -- ", System.Diagnostics.TraceLevel.Info);

            ApplicationController.Instance.SoundController.Stop();

            Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);

            ApplicationController.Instance.EnableUI();
            ApplicationController.Instance.RefreshUI();
        }

        /// <summary>
        /// Asks the sound controller whether the sounds from chapterStartIndex to the end can be
        /// played. Building the list moves and then restores the cursor.
        /// </summary>
        public bool CanPlaySpecifiedChapters(int chapterStartIndex)
        {
            List<db::Sound> chapterSoundList;
            chapterSoundList = ApplicationController.Instance.ChapterController.BuildChapterSoundList(chapterStartIndex);
            return ApplicationController.Instance.SoundController.CanPlay(chapterSoundList);
        }

        public bool CanPlaySpecifiedChapters()
        {
            List<db::Sound> chapterSoundList;
            chapterSoundList = ApplicationController.Instance.ChapterController.BuildChapterSoundList();
            return ApplicationController.Instance.SoundController.CanPlay(chapterSoundList);
        }

        /// <summary>
        /// Starts playback of the current chapter and every chapter after it as one list.
        /// </summary>
        public void PlaySpecifiedChapters()
        {
            ApplicationController.Instance.SoundController.Play(
                BuildChapterSoundList(CurrentIndex));
        }

        public void PlaySpecifiedChapters(int chapterStartIndex)
        {
            ApplicationController.Instance.SoundController.Play(
                BuildChapterSoundList(chapterStartIndex));
        }

        protected virtual void OnStopPlayChapters(EventArgs e)
        {
            ApplicationController.Instance.SoundController.Stop();
        }

        #endregion

        #region Position

        private int m_position;
        /// <summary>
        /// The setter raises PositionChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        private int Position
        {
            get { return m_position; }
            set
            {
                m_position = value;
                OnPositionChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnPositionChanged(EventArgs e)
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, e);
            }
        }

        public event EventHandler PositionChanged;

        #endregion

        #region Current

        /// <summary>
        /// Reads and replaces the chapter at the cursor within the currently selected episode.
        /// </summary>
        private db::Chapter Current
        {
            get { return GetChapter(CurrentIndex); }
            set { SetChapter(CurrentIndex, value); }
        }

        /// <summary>
        /// Read-only outside the class, so the cursor can only be changed through the Move and Swap
        /// methods.
        /// </summary>
        public int CurrentIndex
        {
            get { return Position; }
        }

        private db::Chapter GetChapter(int index)
        {
            db::Episode episode = GetEpisode();
            return episode.Chapters[index];
        }

        private void SetChapter(int index, db::Chapter value)
        {
            db::Episode episode = GetEpisode();
            episode.Chapters[index] = value;
        }

        #endregion

        #endregion

        #region Data access...

        #region Episode

        /// <summary>
        /// Resolves the episode from the episode controller's cursor each time, so cached chapter
        /// references can refer to another episode after the selection changes.
        /// </summary>
        private db::Episode GetEpisode()
        {
            int episodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
            db::Podcast podcast = ApplicationData.Instance.Podcast;
            return podcast.Episodes[episodeIndex];
        }

        #endregion

        #region Name

        public string Name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        /// <summary>
        /// Stores timeline data on the current chapter's sound. The call is silently skipped when
        /// that chapter has no sound.
        /// </summary>
        public void SetSoundTimelineData(Evdador.DirectShow.TimelineData data)
        {
            db::Sound sound = this.Current.Sound;
            if (sound != null)
            {
                sound.TimelineData = data;
            }
        }

        public string GetName()
        {
            return Current.Name;
        }

        public string GetName(int index)
        {
            return GetChapter(index).Name;
        }

        public void SetName(string value)
        {
            Current.Name = value;
        }

        public void SetName(int index, string value)
        {
            GetChapter(index).Name = value;
        }

        #endregion

        #region Create, Delete

        /// <summary>
        /// Builds a detached chapter with the default localised name and new script and sound
        /// objects. The caller must add it to an episode.
        /// </summary>
        public db::Chapter CreateChapter()
        {
            db::Chapter chapter = new db::Chapter();
            db::Sound sound = ApplicationController.Instance.SoundController.CreateSound();

            chapter.Name = Sr.GetString("DefaultChapterName");
            chapter.Script = ApplicationController.Instance.ScriptController.CreateScript();
            chapter.Sound = sound;

            return chapter;
        }

        /// <summary>
        /// Same as CreateChapter, except that the sound comes from the sound controller's
        /// CreateThreadSound.
        /// </summary>
        public db::Chapter CreateThreadChapter()
        {
            db::Chapter chapter = new db::Chapter();
            db::Script script = ApplicationController.Instance.ScriptController.CreateScript();
            db::Sound sound = ApplicationController.Instance.SoundController.CreateThreadSound();

            chapter.Name = Sr.GetString("DefaultChapterName");
            chapter.Script = script;
            chapter.Sound = sound;

            return chapter;
        }

        /// <summary>
        /// Removes the chapter without adjusting Position, so the cursor keeps its number and may
        /// now point past the end.
        /// </summary>
        public void Delete(int index)
        {
            db::Episode episode = GetEpisode();
            episode.Chapters.RemoveAt(index);
        }

        public void DeleteCurrent()
        {
            Delete(CurrentIndex);
        }

        #endregion

        #region Synchronize to/from GUI

        /// <summary>
        /// Copies each chapter title from the container back into the episode data, matching GUI
        /// and data chapters by index. Only names are copied.
        /// </summary>
        public void SaveDataFromUserInterface(ChapterContainer chapterContainer)
        {
            // Inhibit editing on the GUI
            chapterContainer.HideTitleTextBox();

            ChapterContainer.ChapterList chapter = chapterContainer.Chapters;

            db::Episode episode = GetEpisode();
            int count = episode.Chapters.Count;

            // The selected index is stored on the episode before the count check, so it is saved
            // even when the method then throws.
            episode.lastChapterSelected = this.CurrentIndex;

            // A count mismatch means the index pairing below would be wrong, so the method throws
            // instead of copying any names.
            if (chapter.Count != count)
            {
                throw new ArgumentOutOfRangeException("chapterObjects", "The number of chapter GUI objects does not match the number of chapter data objects!");
            }

            ChapterContainer.Chapter uiChapter = null;
            db.Chapter xmlChapter = null;

            for (int i = 0; i < count; i++)
            {
                uiChapter = chapter[i];
                xmlChapter = episode.Chapters[i];

                xmlChapter.Name = uiChapter.Text;
            }

            return;
        }

        /// <summary>
        /// Resizes the container to match the episode's chapter count, then writes every name and
        /// restores the selection. Arranging and undo recording are switched off during the rebuild
        /// and restored afterwards, but only if they were on at the start.
        /// </summary>
        public void LoadUserInterfaceFromData(ChapterContainer chapterContainer)
        {
            // Record the current position, prior to any "re-adds"
            int chapterSelectedIndex = this.Position;

            db::Episode episode = GetEpisode();
            int numberOfChapters = episode.Chapters.Count;

            // Clamps a stale cursor to the last chapter. For example, position 5 with 3 chapters
            // becomes 2. With 0 chapters the result is -1.
            if (chapterSelectedIndex >= numberOfChapters)
            {
                chapterSelectedIndex = numberOfChapters - 1;
                this.Position = chapterSelectedIndex;
            }

            // If arranging was already suspended by a caller, it is left suspended and not resumed
            // here.
            bool arrangeChaptersResume = (chapterContainer.ArrangeSuspended == false);
            if (arrangeChaptersResume)
            {
                chapterContainer.SuspendArrangeChapters();
            }

            // Turning undo off keeps the bulk delete, add and rename steps below from being
            // recorded as user edits.
            bool oldCreateUndo = chapterContainer.CreateUndoRecords;
            if (oldCreateUndo)
            {
                chapterContainer.CreateUndoRecords = false;
            }
            ;

            #region Manage the adding and removal of chapter lists...

            /// Determine if the listbox has too many or not enough items
            int numItemsToSizeTo = chapterContainer.ChaptersCount - numberOfChapters;
            // For example, 5 items shown for 2 chapters gives 3 deletions, and 1 item for 4
            // chapters gives 3 additions.
            int absNumItemsToSizeTo = Math.Abs(numItemsToSizeTo);

            // If there is too many LB items than chapters in the data
            if (numItemsToSizeTo > 0)
            {
                // Remove the excess items...
                for (int i = 0; i < absNumItemsToSizeTo; i++)
                {
                    // Always deletes the front item. The text is rewritten afterwards, so it does
                    // not matter which items are removed.
                    chapterContainer.DeleteChapterAtPosition(0);
                }
            }
            else if (numItemsToSizeTo < 0)
            {
                // Not enough LB items to show the content of the chapters
                for (int i = 0; i < absNumItemsToSizeTo; i++)
                {
                    chapterContainer.AddChapter("");
                }
            }

            #endregion

            for (int i = 0; i < numberOfChapters; i++)
            {
                // All names are written after resizing, so reused items show the right chapter.
                chapterContainer.SetChapterText(i, episode.Chapters[i].Name);
            }

            // Need to know this for coloring how we just gave everything a new text...
            chapterContainer.UpdateChapterColours();

            // Selects the item without raising the container's selection event, so the rebuild
            // does not echo back into the controller.
            chapterContainer.SelectedChapterNoEvent = chapterSelectedIndex;

            if (oldCreateUndo)
            {
                chapterContainer.CreateUndoRecords = true;
            }

            if (arrangeChaptersResume)
            {
                chapterContainer.ResumeArrangeChapters(true);
            }

            chapterContainer.ScrollSelectedChapterToCentre();
        }

        #endregion

        #endregion // Data access...

        #region Navigation...

        /// <summary>
        /// Moves the cursor to the given chapter object. If the object is not in the current
        /// episode, the cursor is left unchanged.
        /// </summary>
        private void MakeCurrent(db::Chapter item)
        {
            db::Episode episode = GetEpisode();
            int index = episode.Chapters.IndexOf(item);
            if (index != -1)
            {
                Position = index;
            }
        }

        public int Count
        {
            get
            {
                db::Episode episode = GetEpisode();
                return episode.Chapters.Count;
            }
        }

        /// <summary>
        /// With an empty episode, Count - 1 is -1, so this returns false.
        /// </summary>
        public bool CanMoveNext()
        {
            db::Episode episode = GetEpisode();
            if (Position < episode.Chapters.Count - 1)
            {
                return true;
            }

            return false;
        }

        public bool CanMovePrevious()
        {
            if (Position > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets Position to 0 even when there are no chapters. The return value reports whether a
        /// chapter is actually there.
        /// </summary>
        public bool MoveFirst()
        {
            Position = 0;

            db::Episode episode = GetEpisode();
            if (episode.Chapters.Count > 0)
            {
                return true;
            }

            return false;
        }

        public bool MoveLast()
        {
            db::Episode episode = GetEpisode();
            if (episode.Chapters.Count > 0)
            {
                Position = episode.Chapters.Count - 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Advances one step only while another chapter exists, so MoveNext returns false on the
        /// last chapter, which ends loops such as the one in BuildChapterSoundList.
        /// </summary>
        public bool MoveNext()
        {
            bool moveNext = CanMoveNext();
            if (moveNext)
            {
                Position += 1;
            }

            return moveNext;
        }

        public bool MovePrevious()
        {
            bool movePrevious = CanMovePrevious();
            if (movePrevious)
            {
                Position -= 1;
            }

            return movePrevious;
        }

        /// <summary>
        /// Ignores out-of-range indices and returns false, leaving the cursor unchanged.
        /// </summary>
        public bool MovePosition(int index)
        {
            db::Episode episode = GetEpisode();
            if (index >= 0 && index < episode.Chapters.Count)
            {
                Position = index;
                return true;
            }

            return false;
        }

        #endregion

        #region Swap...

        public bool SwapPosition(int newIndex)
        {
            int index = CurrentIndex;
            return SwapPosition(index, newIndex);
        }

        /// <summary>
        /// Moves one chapter rather than exchanging two: for example, A B C D with index 0 and
        /// newIndex 2 becomes B C A D. Position follows only the moved chapter. Any other position
        /// keeps its number even if a different chapter now sits there. newIndex must lie within 0
        /// to Count - 1 and differ from index.
        /// </summary>
        public bool SwapPosition(int index, int newIndex)
        {
            if (newIndex >= 0 && newIndex < Count && index != newIndex)
            {
                db::Episode episode = GetEpisode();
                db::Chapter chapter = episode.Chapters[index];

                episode.Chapters.RemoveAt(index);
                episode.Chapters.Insert(newIndex, chapter);

                if (Position == index)
                {
                    Position = newIndex;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the current chapter one place earlier. At index 0 the target is -1, so nothing
        /// changes and false is returned.
        /// </summary>
        public bool SwapPositionLeft()
        {
            int index = CurrentIndex;
            return SwapPosition(index, index - 1);
        }

        public bool SwapPositionLeft(int index)
        {
            return SwapPosition(index, index - 1);
        }

        public bool SwapPositionRight()
        {
            int index = CurrentIndex;
            return SwapPosition(index, index + 1);
        }

        public bool SwapPositionRight(int index)
        {
            return SwapPosition(index, index + 1);
        }

        #endregion

        #region Iteration...

        /// <summary>
        /// Enumerates the chapters of the currently selected episode.
        /// </summary>
        public db.ChapterCollectionEnumerator GetEnumerator()
        {
            db::Episode episode = GetEpisode();
            return episode.Chapters.GetEnumerator();
        }

        /// <summary>
        /// The explicit interface implementations both forward to the public GetEnumerator, so all
        /// three enumerate the same collection.
        /// </summary>
        IEnumerator<db::Chapter> IEnumerable<db::Chapter>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Event handlers...

        /// <summary>
        /// Each handler calls the base first and then passes the same request to the script and
        /// sound controllers, so one call on this controller reaches all three.
        /// </summary>
        protected override void OnRefreshUserInterface(EventArgs e)
        {
            base.OnRefreshUserInterface(e);

            ApplicationController.Instance.ScriptController.RefreshUI();
            ApplicationController.Instance.SoundController.RefreshUI();
        }

        protected override void OnSynchroniseData(EventArgs e)
        {
            base.OnSynchroniseData(e);

            ApplicationController.Instance.ScriptController.SyncData();
            ApplicationController.Instance.SoundController.SyncData();
        }

        protected override void OnSynchroniseUserInterface(EventArgs e)
        {
            base.OnSynchroniseUserInterface(e);

            ApplicationController.Instance.ScriptController.SyncUserInterface();
            ApplicationController.Instance.SoundController.SyncUserInterface();
        }

        protected override void OnDisableUserInterface(DisableUserInterfaceEventArgs e)
        {
            base.OnDisableUserInterface(e);

            ApplicationController.Instance.ScriptController.DisableUI(e.Reason, e.Ignore);
            ApplicationController.Instance.SoundController.DisableUI(e.Reason, e.Ignore);
        }

        protected override void OnEnableUserInterface(EnableUserInterfaceEventArgs e)
        {
            base.OnEnableUserInterface(e);

            ApplicationController.Instance.ScriptController.EnableUI();
            ApplicationController.Instance.SoundController.EnableUI();
        }

        #endregion
    }
}
