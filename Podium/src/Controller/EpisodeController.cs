/*
 * Keeps a cursor over the shared podcast's episode list in ApplicationData. Reads and writes of
 * episode fields, chapter creation, playback and export all go through the episode that cursor
 * points at. Every move goes through the Position setter, which raises PositionChanged and sends
 * the chapter controller to its first chapter, so selection changes should use the Move methods
 * rather than edits to the list. The list is owned by the shared Podcast, so inserts and deletes
 * here are seen by every other holder of it. UI refresh, sync, enable and disable requests are
 * passed on to the chapter controller, and the cursor is saved to and restored from one XML
 * element between sessions.
 */
using Evdador.Xml.Podcasting;

namespace Evdador.Podium.Controller
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.Xml;
    using Evdador.Drawing;
    using Podium.Controls;
    using Forms;
    using Evdador.Xml.Podcasting;
    using System.IO;
    using Evdador.Media;
    using Evdador.DirectShow;
    using Podium.Data;
    using Evdador.Maths;
    using Evdador.Network;
    using Evdador.Diagnostics;
    using Evdador;
    using Trace = Evdador.Diagnostics.Trace;
    
    /// <summary>
    /// Controls the Episode and provides logic to back up various controls 
    /// on podium.
    /// </summary>
    class EpisodeController : BaseController, IEnumerable<Episode>
    {
        /// <summary>
        /// Attribute name that Save writes the selected index under and that Load looks for.
        /// </summary>
        const string EpisodeIndex = "episodeIndex";


        /// <summary>
        /// Backing field for Position, an index into the podcast's Episodes list; the setter does
        /// not compare it with the list's bounds.
        /// </summary>
        private int m_position;
        public event EventHandler PositionChanged;

        /// <summary>
        /// Every assignment, even of the same value, calls OnPositionChanged, so each move notifies
        /// listeners and resets the chapter selection.
        /// </summary>
        private int Position
        {
            [DebuggerStepThrough]
            get { return m_position; }
            [DebuggerStepThrough]
            set
            {
                m_position = value;
                this.OnPositionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handlers run before the chapter controller is moved to its first chapter.
        /// </summary>
        protected virtual void OnPositionChanged(EventArgs e)
        {
            // Invoke any event handlers
            if (PositionChanged != null)
            {
                PositionChanged(this, e);
            }

            // Move the chapter position controller to the first chapter
            ApplicationController.Instance.ChapterController.MoveFirst();
        }

        /// <summary>
        /// Null when the position is at or past the end of the list, as with an empty podcast.
        /// GetTitle, GetPublish and GetPublished turn that null into an empty string or false, but
        /// the other members here dereference it directly, so they need a selected episode.
        /// </summary>
        private Episode Current
        {
            [DebuggerStepThrough]
            get { return this.GetEpisode(this.CurrentIndex); }
            [DebuggerStepThrough]
            set { this.SetEpisode(this.CurrentIndex, value); }
        }

        /// <summary>
        /// Read through Current, so a selected episode is required; the result itself may be null
        /// when the episode has no backing chapter.
        /// </summary>
        public Chapter BackingChapter
        {
            get
            {
                return Current.BackingChapter;
            }
        }

        /// <summary>
        /// Null both when there is no backing chapter and when it has no media, so callers test one
        /// value instead of two.
        /// </summary>
        public CompositionData CurrentBackingChapterData
        {
            get
            {
                if (BackingChapter != null && BackingChapter.Media != null)
                {
                    return BackingChapter.Media.CompositionData;
                }
                return null;
            }
        }

        public int CurrentIndex
        {
            [DebuggerStepThrough]
            get { return this.Position; }
        }

        /// <summary>
        /// Any index at or past the episode count gives null instead of an exception; a negative
        /// index is passed straight to the collection.
        /// </summary>
        [DebuggerStepThrough]
        public Episode GetEpisode(int index)
        {
            Podcast podcast = this.GetPodcast();

            if (index < podcast.Episodes.Count)
            {
                return podcast.Episodes[index];
            }

            return null;
        }

        /// <summary>
        /// Replaces the Episode object in the shared list rather than copying its fields, so code
        /// still holding the old object no longer sees the list's entry.
        /// </summary>
        [DebuggerStepThrough]
        void SetEpisode(int index, Episode value)
        {
            Podcast podcast = this.GetPodcast();
            podcast.Episodes[index] = value;
        }

        /// <summary>
        /// ApplicationData.Instance is read again on every lookup, so a podcast swapped in there is
        /// picked up without resetting this controller, though Position keeps its old value.
        /// </summary>
        [DebuggerStepThrough]
        Podcast GetPodcast()
        {
            return ApplicationData.Instance.Podcast;
        }

        /// <summary>
        /// Play the currently selected chapter.
        /// </summary>
        public void playSelected()
        {
            // One button both starts and toggles playback: playing pauses, paused resumes, and
            // stopped starts PlaySpecifiedChapters with 0. Afterwards the rest of the UI is
            // disabled, leaving the episode play and stop buttons usable; stopSelected re-enables
            // everything.
            try
            {
                Trace.WriteLine(" -- Episode Play -- ", TraceLevel.Info);
                // Play the currently selected chapter.
                if (ApplicationController.Instance.SoundController.Playing == true)
                {
                    ApplicationController.Instance.SoundController.Pause();
                }
                else if (ApplicationController.Instance.SoundController.Paused == true)
                {
                    ApplicationController.Instance.SoundController.Play();
                }
                else if (ApplicationController.Instance.SoundController.Stopped == true)
                {
                    ApplicationController.Instance.ChapterController.PlaySpecifiedChapters(0);
                }
                // Disable the user interface bits for the episode control group box.
                List<string> ignoreList = new List<string>();
                // Controls listed here stay enabled while DisableUI turns off the rest, and the
                // reason shown comes from the localised resources.
                ignoreList.Add("EpisodeGroupBox.playButton");
                ignoreList.Add("EpisodeGroupBox.stopButton");
                ApplicationController.Instance.DisableUI(Sr.GetString("EpisodeGroupBox_playButton_DisableUI"), ignoreList);
                Trace.WriteLine(" -- Done: episode playback started -- ", TraceLevel.Info);
                ApplicationController.Instance.RefreshUI();
            }
            catch (NullReferenceException nre)
            {
                // Only traced; the user sees no message, and if the exception came before
                // DisableUI the UI is left as it was.
                Trace.WriteLine(nre);
            }
            catch (FileNotFoundException fnf)
            {
                Trace.WriteLine(fnf);
                // The localised text is used as a format string with the missing file's name as
                // its argument.
                string text = string.Format(Sr.GetString("PlayFileNotFound"), fnf.FileName);
                string caption = Sr.GetString("PlayError");
                MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stop the Podcast - stops all chapters.
        /// </summary>
        public void stopSelected()
        {
            // Stops the sound controller outright, then undoes the DisableUI from playSelected by
            // enabling every control.
            Trace.WriteLine(" -- Episode Stop -- ", TraceLevel.Info);
            ApplicationController.Instance.SoundController.Stop();
            Trace.WriteLine(" -- Done: episode stopped -- ", TraceLevel.Info);
            ApplicationController.Instance.EnableUI();
            ApplicationController.Instance.RefreshUI();
        }

        #region Data Members

        /// <summary>
        /// Reading with no selected episode gives an empty string; writing still needs one.
        /// </summary>
        public string Title
        {
            [DebuggerStepThrough]
            get { return this.GetTitle(); }
            [DebuggerStepThrough]
            set { this.SetTitle(value); }
        }

        [DebuggerStepThrough]
        public string GetTitle()
        {
            Episode episode = this.Current;
            if (episode != null)
            {
                return episode.Title;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same empty-string fallback, here for an index past the end.
        /// </summary>
        [DebuggerStepThrough]
        public string GetTitle(int index)
        {
            Episode episode = this.GetEpisode(index);
            if (episode != null)
            {
                return episode.Title;
            }

            return string.Empty; ;
        }

        [DebuggerStepThrough]
        public void SetTitle(string value)
        {
            this.Current.Title = value;
        }

        /// <summary>
        /// Writes through GetEpisode, so an index past the end reaches the null it returns.
        /// </summary>
        [DebuggerStepThrough]
        public void SetTitle(int index, string value)
        {
            this.GetEpisode(index).Title = value;
        }

        /// <summary>
        /// Author, Description and Image below follow one pattern: reads and writes go straight to
        /// the episode with no null check, so the current or indexed episode must exist.
        /// </summary>
        public string Author
        {
            [DebuggerStepThrough]
            get { return this.GetAuthor(); }
            [DebuggerStepThrough]
            set { this.SetAuthor(value); }
        }

        [DebuggerStepThrough]
        public string GetAuthor()
        {
            return this.Current.Author;
        }

        [DebuggerStepThrough]
        public string GetAuthor(int index)
        {
            return this.GetEpisode(index).Author;
        }

        [DebuggerStepThrough]
        public void SetAuthor(string value)
        {
            this.Current.Author = value;
        }

        [DebuggerStepThrough]
        public void SetAuthor(int index, string value)
        {
            this.GetEpisode(index).Author = value;
        }

        public string Description
        {
            [DebuggerStepThrough]
            get { return this.GetDescription(); }
            [DebuggerStepThrough]
            set { this.SetDescription(value); }
        }

        [DebuggerStepThrough]
        public string GetDescription()
        {
            return this.Current.Description;
        }

        [DebuggerStepThrough]
        public string GetDescription(int index)
        {
            return this.GetEpisode(index).Description;
        }

        [DebuggerStepThrough]
        public void SetDescription(string value)
        {
            this.Current.Description = value;
        }

        [DebuggerStepThrough]
        public void SetDescription(int index, string value)
        {
            this.GetEpisode(index).Description = value;
        }

        public Image Image
        {
            [DebuggerStepThrough]
            get { return this.GetImage(); }
            [DebuggerStepThrough]
            set { this.SetImage(value); }
        }

        [DebuggerStepThrough]
        public Image GetImage()
        {
            return this.Current.Image;
        }

        [DebuggerStepThrough]
        public Image GetImage(int index)
        {
            return this.GetEpisode(index).Image;
        }

        [DebuggerStepThrough]
        public void SetImage(Image value)
        {
            this.Current.Image = value;
        }

        [DebuggerStepThrough]
        public void SetImage(int index, Image value)
        {
            this.GetEpisode(index).Image = value;
        }

        /// <summary>
        /// Tags every episode in the podcast, not only the selected one, and skips episodes with an
        /// empty Mp3SavePath. The episode's own author wins over the podcast author as artist,
        /// while composer is always the podcast author. For example, podcast author X with an empty
        /// episode author gives artist X and composer X; episode author Y gives artist Y and
        /// composer X.
        /// </summary>
        public void AddID3TagsToMp3()
        {
            Podcast podcast = this.GetPodcast();

            foreach (Episode episode in podcast.Episodes)
            {
                if (!string.IsNullOrEmpty(episode.Mp3SavePath))
                {
                    MP3Information mp3info = new MP3Information(episode.Mp3SavePath);
                    if (mp3info != null)
                    {
                        if (episode.Image != null)
                        {
                            Image tempImage = episode.Image;
                            // Only the image handed to the tag becomes the scaled one;
                            // episode.Image is not reassigned.
                            if (ApplicationController.Instance.ImageNeedsScaling(episode.Image))
                            {
                                tempImage = ApplicationController.Instance.ScaleImage(episode.Image);
                            }
                            mp3info.Image = tempImage;
                        }

                        // Set the ID3 artist to be the podcast author.
                        string artist = podcast.Author;

                        // If the epsiode has a more granular author then set 
                        // the artist to the episode author.
                        if (!string.IsNullOrEmpty(episode.Author))
                        {
                            artist = episode.Author;
                        }

                        // Does the artist have a valid string value?
                        if (!string.IsNullOrEmpty(artist))
                        {
                            // When neither author is set, the artist tag is left as it was in the
                            // file rather than set to empty.
                            mp3info.Artist = artist;
                        }

                        if (!string.IsNullOrEmpty(podcast.Author))
                        {
                            // Same for composer: no podcast author leaves the file's composer tag
                            // untouched.
                            mp3info.Composer = podcast.Author;
                        }
                        // Called even when none of the fields above were set.
                        mp3info.Write();
                    }
                }
            }
        }

        /// <summary>
        /// The getter gives false when nothing is selected; the setter and the indexed forms need
        /// an episode.
        /// </summary>
        public bool Publish
        {
            [DebuggerStepThrough]
            get { return this.GetPublish(); }
            [DebuggerStepThrough]
            set { this.SetPublish(value); }
        }

        [DebuggerStepThrough]
        public bool GetPublish()
        {
            return this.Current == null ? false : this.Current.Publish;
        }

        [DebuggerStepThrough]
        public bool GetPublish(int index)
        {
            return this.GetEpisode(index).Publish;
        }

        [DebuggerStepThrough]
        public void SetPublish(bool value)
        {
            this.Current.Publish = value;
        }

        [DebuggerStepThrough]
        public void SetPublish(int index, bool value)
        {
            this.GetEpisode(index).Publish = value;
        }

        /// <summary>
        /// Read-only and taken from the episode's IsPublished, separate from the settable Publish
        /// flag; false when nothing is selected.
        /// </summary>
        public bool Published { [DebuggerStepThrough] get { return this.GetPublished(); } }

        [DebuggerStepThrough]
        public bool GetPublished()
        {
            Episode episode = this.Current;
            return episode == null ? false : episode.IsPublished;
        }

        [DebuggerStepThrough]
        public bool GetPublished(int index)
        {
            return this.GetEpisode(index).IsPublished;
        }

        /// <summary>
        /// Stored on each Episode as lastChapterSelected, so every episode keeps its own value;
        /// there is no null check, so a selected episode is required.
        /// </summary>
        public int LastSelectedChapter
        {
            [DebuggerStepThrough]
            get { return this.GetLastSelectedChapter(); }
            [DebuggerStepThrough]
            set { this.SetLastSelectedChapter(value); }
        }

        [DebuggerStepThrough]
        public int GetLastSelectedChapter()
        {
            return this.Current.lastChapterSelected;
        }

        [DebuggerStepThrough]
        public int GetLastSelectedChapter(int index)
        {
            return this.GetEpisode(index).lastChapterSelected;
        }

        [DebuggerStepThrough]
        public void SetLastSelectedChapter(int value)
        {
            this.Current.lastChapterSelected = value;
        }

        [DebuggerStepThrough]
        public void SetLastSelectedChapter(int index, int value)
        {
            this.GetEpisode(index).lastChapterSelected = value;
        }

        /// <summary>
        /// The Move methods read this: audio is loaded only when the episode that is current after
        /// the move is Ready.
        /// </summary>
        public EpisodeStatus EpisodeStatus
        {
            [DebuggerStepThrough]
            get { return this.Current.EpisodeStatus; }
            [DebuggerStepThrough]
            set { this.Current.EpisodeStatus = value; }
        }
        #endregion

        /// <summary>
        /// A new episode starts with one chapter from the chapter controller. It is not in the
        /// podcast until InsertEpisode adds it.
        /// </summary>
        public Episode CreateEpisode()
        {
            Episode episode = new Episode();
            Chapter chapter = ApplicationController.Instance.ChapterController.CreateChapter();
            episode.AddChapter(chapter);
            return episode;
        }


        /// <summary>
        /// Changes the list without touching Position or raising PositionChanged. For example, with
        /// position 2, inserting at 0 makes Current return the episode that was at 1.
        /// </summary>
        public void InsertEpisode(int index, Episode episode)
        {
            Podcast podcast = this.GetPodcast();
            podcast.Episodes.Insert(index, episode);
        }

        /// <summary>
        /// Like InsertEpisode, Position is kept, so removing an episode before the current index
        /// shifts which episode Current returns.
        /// </summary>
        public void RemoveEpisode(Episode episode)
        {
            Podcast podcast = this.GetPodcast();
            podcast.Episodes.Remove(episode);
        }

        /// <summary>
        /// Appends to the selected episode; InsertNewChapter places the new chapter at a given
        /// index instead.
        /// </summary>
        public void AddNewChapter()
        {
            Chapter newChapter = ApplicationController.Instance.ChapterController.CreateChapter();
            this.Current.AddChapter(newChapter);
        }

        public void InsertNewChapter(int index)
        {
            Chapter newChapter = ApplicationController.Instance.ChapterController.CreateChapter();
            this.Current.InsertChapter(index, newChapter);
        }

        /// <summary>
        /// Assigns rather than adds, so any backing chapter the episode already has is replaced.
        /// </summary>
        public void InsertBackingChapter()
        {
            Chapter backingChapter = ApplicationController.Instance.ChapterController.CreateChapter();
            backingChapter.Name = Sr.GetString("DefaultBackingChapterName");
            this.Current.BackingChapter = backingChapter;
        }


        /// <summary>
        /// Removes by index without adjusting Position. For example, with 3 episodes at position 2,
        /// Delete(2) leaves Count 2, so Current is null until the position moves.
        /// </summary>
        public void Delete(int index)
        {
            Podcast podcast = this.GetPodcast();
            podcast.Episodes.RemoveAt(index);
        }

        /// <summary>
        /// Make the selected episode current.
        /// </summary>
        /// <param name="item"></param>
        private void MakeCurrent(Episode item)
        {
            // An item not in the list (IndexOf gives -1) leaves the position unchanged and raises
            // no event.
            Podcast podcast = this.GetPodcast();
            int index = podcast.Episodes.IndexOf(item);
            if (index != -1)
            {
                this.Position = index;
            }
        }

        public int Count
        {
            get
            {
                Podcast podcast = this.GetPodcast();
                return podcast.Episodes.Count;
            }
        }

        public bool CanMoveNext()
        {
            Podcast podcast = this.GetPodcast();
            // With 3 episodes the last index is 2, so position 2 gives 2 < 2, false. With no
            // episodes Count - 1 is -1, so any position gives false.
            return this.Position < podcast.Episodes.Count - 1 ? true : false;
        }

        public bool CanMovePrevious()
        {
            return this.Position > 0 ? true : false;
        }

        public bool MoveFirst()
        {
            // Position is set, and PositionChanged raised, even when the list is empty; the return
            // value then reports whether an episode is there.
            this.Position = 0;
            Podcast podcast = this.GetPodcast();
            if (podcast.Episodes.Count > 0)
            {
                return true;
            }

            return false;
        }

        public bool MoveLast()
        {
            // On an empty list nothing changes and no event fires.
            Podcast podcast = this.GetPodcast();
            if (podcast.Episodes.Count > 0)
            {
                this.Position = podcast.Episodes.Count - 1;
                return true;
            }

            return false;
        }

        public bool MoveNext(bool loadAudio)
        {
            // The shorter overloads default to a threaded load with progress shown.
            return this.MoveNext(loadAudio, true, true);
        }

        public bool MoveNext(bool loadAudio, bool threadedLoad)
        {
            return this.MoveNext(loadAudio, threadedLoad, true);
        }

        public bool MoveNext(bool loadAudio, bool threadedLoad, 
            bool showLoadProgress)
        {
            // The audio load depends on whichever episode is current after the call. A failed
            // move, such as one already at the end, still reloads the current episode's audio when
            // it is Ready.
            bool moved = this.MoveNext();
            if (loadAudio == true && this.Current != null &&
                this.Current.EpisodeStatus == EpisodeStatus.Ready)
            {
                if (threadedLoad == true)
                {
                    ApplicationController.Instance.
                        SoundController.ThreadedLoadAllChapterAudio(showLoadProgress);
                }
                else
                {
                    ApplicationController.Instance.
                        SoundController.LoadAllChapterAudio(showLoadProgress);
                }
            }
            return moved;
        }

        public bool MoveNext()
        {
            // Changes only Position; audio is left as it is.
            bool canMove = this.CanMoveNext();
            if (canMove == true)
            {
                this.Position += 1;
            }

            return canMove;
        }

        public bool MovePrevious(bool loadAudio)
        {
            return this.MovePrevious(loadAudio, true, true);
        }

        public bool MovePrevious(bool loadAudio, bool threadedLoad)
        {
            return this.MovePrevious(loadAudio, threadedLoad, true);
        }

        public bool MovePrevious(bool loadAudio, bool threadedLoad, 
            bool showLoadProgress)
        {
            // Same audio rule as the MoveNext overload: a failed move still reloads a Ready
            // current episode.
            bool moved = this.MovePrevious();
            if (loadAudio == true && this.Current != null &&
                this.Current.EpisodeStatus == EpisodeStatus.Ready)
            {
                if (threadedLoad == true)
                {
                    ApplicationController.Instance.
                        SoundController.ThreadedLoadAllChapterAudio(showLoadProgress);
                }
                else
                {
                    ApplicationController.Instance.
                        SoundController.LoadAllChapterAudio(showLoadProgress);
                }
            }
            return moved;
        }

        public bool MovePrevious()
        {
            bool canMove = this.CanMovePrevious();
            if (canMove == true)
            {
                this.Position -= 1;
            }
            return canMove;
        }

        public bool MovePosition(int index)
        {
            // The shorter overloads default to loading audio in a thread with progress shown.
            return MovePosition(index, true, true, true);
        }

        public bool MovePosition(int index, bool loadAudio)
        {
            return MovePosition(index, loadAudio, true, true);
        }

        public bool MovePosition(int index, bool loadAudio, bool threadedLoad)
        {
            return MovePosition(index, loadAudio, threadedLoad, true);
        }

        public bool MovePosition(int index, bool loadAudio, bool threadedLoad,
            bool showLoadProgress)
        {
            Podcast podcast = this.GetPodcast();
            // An index out of range, negative or at least Count, returns false and changes
            // nothing. For example, with Count 4, index 4 is refused. An index in range sets
            // Position even if unchanged, so PositionChanged still fires.
            if (index >= 0 && index < podcast.Episodes.Count)
            {
                Position = index;
                if (loadAudio == true &&
                    this.Current.EpisodeStatus == EpisodeStatus.Ready)
                {
                    if (threadedLoad == true)
                    {
                        ApplicationController.Instance.
                            SoundController.ThreadedLoadAllChapterAudio(showLoadProgress);
                    }
                    else
                    {
                        ApplicationController.Instance.
                            SoundController.LoadAllChapterAudio(showLoadProgress);
                    }
                }
                return true;
            }
            return false;
        }

        public EpisodeCollectionEnumerator GetEnumerator()
        {
            Podcast podcast = this.GetPodcast();
            // Walks the shared podcast list itself. The public method returns the concrete
            // enumerator type, and the two interface forms below forward to it.
            return podcast.Episodes.GetEnumerator();
        }

        IEnumerator<Episode> IEnumerable<Episode>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void OnRefreshUserInterface(EventArgs e)
        {
            // Base first, then the chapter controller, so chapter controls refresh after the
            // episode controls.
            base.OnRefreshUserInterface(e);
            ApplicationController.Instance.ChapterController.RefreshUI();
        }

        /// <summary>
        /// Synchronise data.
        /// </summary>
        protected override void OnSynchroniseData(EventArgs e)
        {
            base.OnSynchroniseData(e);
            // The episode data syncs first, then the chapters of the selected episode.
            ApplicationController.Instance.ChapterController.SyncData();
        }

        /// <summary>
        /// Synchronise the user interface.
        /// </summary>
        protected override void OnSynchroniseUserInterface(EventArgs e)
        {
            base.OnSynchroniseUserInterface(e);
            // Same order as data sync: episode UI, then chapter UI.
            ApplicationController.Instance.ChapterController.SyncUserInterface();
        }

        /// <summary>
        /// Writes a single empty element holding only the selected index. Episode contents are not
        /// part of it.
        /// </summary>
        public void Save(XmlTextWriter xmlTextWriter)
        {
            if (xmlTextWriter == null)
            {
                throw new NullReferenceException("xmlTextWriter");
            }

            xmlTextWriter.WriteStartElement("episodeController");
            xmlTextWriter.WriteAttributeString(EpisodeIndex, this.CurrentIndex.ToString());
            xmlTextWriter.WriteEndElement(); // EpisodeController
        }

        public void Load(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader == null)
            {
                throw new NullReferenceException("xmlTextReader");
            }

            // Expects the reader to be on the episodeController element and walks its attributes;
            // unknown attributes are skipped.
            while (xmlTextReader.MoveToNextAttribute())
            {
                switch (xmlTextReader.Name)
                {
                    case EpisodeIndex:
                    // XML names are case-sensitive, so the lowercase spelling needs its own case.
                    case "episodeindex": // Maintain backwards compatability
                        // Converts the attribute text to an int, which throws for non-numeric
                        // text. The assignment raises PositionChanged and resets the chapter
                        // controller, as any move does.
                        this.Position = xmlTextReader.ReadContentAsInt();
                        break;
                }
            }
        }

        protected override void OnDisableUserInterface(DisableUserInterfaceEventArgs e)
        {
            base.OnDisableUserInterface(e);
            ApplicationController.Instance.ChapterController.
                DisableUI(e.Reason, e.Ignore);
        }

        protected override void OnEnableUserInterface(EnableUserInterfaceEventArgs e)
        {
            base.OnEnableUserInterface(e);
            ApplicationController.Instance.ChapterController.EnableUI();
        }

        /// <summary>
        /// Merges the selected episode's chapters, in collection order, with its backing chapter
        /// into one composition through Composition.CombineCompositions, then passes it to the
        /// sound controller to write to filepath. Every chapter must have Media, because its
        /// CompositionData is read without a check. The backing chapter is optional and is passed
        /// as null when it is absent or has no media.
        /// </summary>
        public void Export(string filepath)
        {
            if (filepath == null)
            {
                throw new ArgumentNullException("filepath");
            }
            // Paths of only whitespace are rejected as well as empty ones.
            if (filepath.Trim() == string.Empty)
            {
                throw new ArgumentException();
            }

            // Holds at most one entry here, the combined track, and is empty when
            // CombineCompositions returns null.
            List<CompositionData> compositions = new List<CompositionData>();

            // Build a list of the compostion data structures program data structures.
            // This is what a track consist of and is built from the properties of 
            // first and last chapters applied via the trackt group box.
            List<CompositionData> chapterCompositions =
                new List<CompositionData>(Current.ChapterCount);

            ChapterCollectionEnumerator e = this.Current.ChapterCollectionEnumerator;
            while (e.MoveNext())
            {
                Chapter chapter = e.Current;
                chapterCompositions.Add(chapter.Media.CompositionData);
            }

            CompositionData backingChapter = null;

            if (Current.BackingChapter != null && Current.BackingChapter.Media != null)
            {
                backingChapter = 
                    Current.BackingChapter.Media.CompositionData;
            }

            // Starts at 0 and is passed by ref, so CombineCompositions can report a timeline
            // length back.
            long trackTimelineDuration = 0;
            CompositionData tempTrackComposition =
                Composition.CombineCompositions(
                chapterCompositions, ref trackTimelineDuration,
                backingChapter, 0);

            if (tempTrackComposition != null)
            {
                compositions.Add(tempTrackComposition);
            }

            // Reached only when CombineCompositions returned null.
            if (compositions.Count == 0)
            {
                throw new ApplicationException("There are no tracks to export!");
            }


            SoundController.ExportOptions exportOptions = 
                new SoundController.ExportOptions(compositions, filepath);
            
            ApplicationController.Instance.SoundController.Export(exportOptions);
        }
    }
}
