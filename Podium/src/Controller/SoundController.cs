/*
 * Drives playback, loading, saving and export of chapter audio through a mixing desk control,
 * always working on the chapter picked by the application's episode and chapter cursors. Play
 * builds a composition list and starts the desk, then starts a 20 ms UI timer that pushes the
 * position to the application's progress display until Pause or Stop. Loading and export run on
 * background threads. Those threads raise events and marshal progress-bar work back through
 * Invoke, so handlers of those events may run off the UI thread. SaveXMLSounds creates temporary
 * save folders and records each one, and the finalizer deletes them all.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Evdador.Xml;
using Evdador.Xml.Podcasting;
using Evdador.DirectShow;
using Evdador.Drawing;
using Evdador.Diagnostics;
using Evdador.Network;
using Evdador.Maths;

using Evdador.Podium.Data;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms;
using Evdador.Podium.Options;
using Evdador.Podium.Forms.LockedPublishForm;
using Evdador.Podium.Forms.ProgressBar;

using TraceLevel = System.Diagnostics.TraceLevel;
using ProgressBar = Evdador.Podium.Forms.ProgressBar.ProgressBar;

namespace Evdador.Podium.Controller
{
    using Media = Evdador.Xml.Podcasting.Media;

    /// <summary>
    /// Holds no chapter of its own: every member that touches Current reads the cursors again, so
    /// moving the chapter or episode cursor changes which media later calls act on.
    /// </summary>
    internal class SoundController : BaseController
    {
        #region Variables
        /// <summary>
        /// Backing delegate for SoundCreated, raised on the caller's thread by CreateMedia; it is
        /// null while no handler is attached.
        /// </summary>
        private SoundCreatedEventHandler SoundCreatedEvent;
        /// <summary>
        /// Backing delegate for SoundCreatedThread. CreateThreadMedia and LoadAllChapterAudio call
        /// it directly, so at least one subscriber must be attached before either runs.
        /// </summary>
        private SoundCreatedEventHandler SoundCreatedThreadEvent;
        /// <summary>
        /// Receives the per-chapter loading message from LoadAllChapterAudio; it is skipped when
        /// null or when progress is not being shown.
        /// </summary>
        private ProgressMessageEventHandler ProgressMessageEventDelegate;

        /// <summary>
        /// Raised from the export worker thread, so subscribers that touch controls must marshal to
        /// the UI thread themselves.
        /// </summary>
        public event ExportErrorEventHandler ExportError;

        /// <summary>
        /// Every folder created by SaveXMLSounds, kept so CleanUp can delete all of them and not
        /// only the most recent one.
        /// </summary>
        private List<string> m_SaveTempFoldersList = new List<string>();
        /// <summary>
        /// Only the most recent save folder; every SaveXMLSounds call overwrites it.
        /// </summary>
        private string m_soundTempFolder; // string to hold music file

        /// <summary>
        /// Copied into each composition made by CreateMedia; media from CreateThreadMedia do not
        /// receive it.
        /// </summary>
        private int m_NumberDefaultVolumePoints = 8;
        private MixingDeskControl m_MixingDesk;

        /// <summary>
        /// Created by Play, kept across Pause so a resumed Play can restart it, and disposed by
        /// Stop.
        /// </summary>
        private System.Windows.Forms.Timer m_playbackTimer;

        #endregion

        #region Properties

        public int NumberDefaultVolumePoints
        {
            get { return m_NumberDefaultVolumePoints; }
            set { m_NumberDefaultVolumePoints = value; }
        }

        /// <summary>
        /// Offset added to every desk position in UpdatePlayProgress. Play sets it to the part of
        /// the progress range that lies before the played media.
        /// </summary>
        private int m_startValue;
        public int StartValue
        {
            get { return m_startValue; }
            set { m_startValue = value; }
        }

        public MixingDeskControl MixingDesk
        {
            get { return m_MixingDesk; }
            set { m_MixingDesk = value; }
        }

        /// <summary>
        /// Reads and writes the composition of the chapter under the cursors, so it follows any
        /// cursor move.
        /// </summary>
        public CompositionData CompositionData
        {
            get { return this.Current.CompositionData; }
            set { this.Current.CompositionData = value; }
        }

        /// <summary>
        /// Returns the chapter controller's data only when the cursor sits on the episode's backing
        /// chapter; for any normal chapter it returns null.
        /// </summary>
        public List<ChapterData> GetChapterData()
        {
            if( IsBackingChapter() )
            {
                List<ChapterData> chaptersList = ApplicationController.Instance.ChapterController.GetChapterData();
                return chaptersList;
            }

            return null;
        }
        #endregion

        #region Mixing Desk
        /// <summary>
        /// Returns if the playback is paused
        /// </summary>
        public bool Paused
        {
            // Requires MixingDesk to be set. A RecordingPaused state reads as false here, unlike
            // IsPaused.
            get
            {
                return MixingDesk.GetPlayState() == PlayState.Paused;
            }
        }

        /// <summary>
        /// Returns is the sound is being played back
        /// </summary>
        public bool Playing
        {
            get
            {
                return MixingDesk != null ? (MixingDesk.GetPlayState() == PlayState.Playing) : false;
            }
        }

        /// <summary>
        /// Returns if the sound is being recorded
        /// </summary>
        public bool Recording
        {
            get
            {
                return MixingDesk != null ? (MixingDesk.GetPlayState() == PlayState.Recording) : false;
            }
        }

        /// <summary>
        /// A missing desk reports false rather than stopped, so all four state properties read
        /// false before a desk is assigned.
        /// </summary>
        public bool Stopped
        {
            get
            {
                return MixingDesk != null ? (MixingDesk.GetPlayState() == PlayState.Stopped) : false;
            }
        }

        private bool m_showHighlights;
        public bool ShowHighlights
        {
            get
            {
                return m_showHighlights;
            }
            // Pushes the flag into the composition data of every chapter and backing chapter in
            // every episode, not just the current one. Chapters without media are skipped. The
            // desk is updated last, so it must be set.
            set
            {
                m_showHighlights = value;
                Podcast podcast = ApplicationData.Instance.Podcast;

                foreach (Episode episode in podcast.Episodes)
                {
                    ChapterCollectionEnumerator chaptersEnum = episode.ChapterCollectionEnumerator;
                    while (chaptersEnum.MoveNext())
                    {
                        Chapter chapter = chaptersEnum.Current;
                        Media media = chapter.Media;
                        if (media != null)
                            media.CompositionData.ShowHighlights = value;
                    }

                    Chapter backingChapter = episode.BackingChapter;
                    if (backingChapter != null)
                    {
                        Media media = backingChapter.Media;
                        if (media != null)
                            media.CompositionData.ShowHighlights = value;
                    }
                }
                MixingDesk.ShowHighlights(value);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// MethodImplOptions.Synchronized locks on this instance for each add and remove, so
        /// concurrent subscriptions from the UI and worker threads do not lose handlers; raising
        /// the event takes no lock.
        /// </summary>
        public event SoundCreatedEventHandler SoundCreated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.SoundCreatedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.SoundCreatedEvent -= value;
            }
        }

        /// <summary>
        /// Raised from worker threads by CreateThreadMedia and by LoadAllChapterAudio, once for
        /// each chapter or backing chapter whose sound files are imported.
        /// </summary>
        public event SoundCreatedEventHandler SoundCreatedThread
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.SoundCreatedThreadEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.SoundCreatedThreadEvent -= value;
            }
        }

        /// <summary>
        /// Carries per-chapter loading messages from LoadAllChapterAudio, which may run on a
        /// background thread.
        /// </summary>
        public event ProgressMessageEventHandler ProgressMessageEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ProgressMessageEventDelegate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ProgressMessageEventDelegate -= value;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public SoundController()
        {
        }
        #endregion

        #region Finalizer
        /// <summary>
        /// Destructor
        /// </summary>
        ~SoundController()
        {
            // Deletes the temporary save folders when the object is collected; any failure is only
            // traced.
            CleanUp();
        }
        #endregion

        #region Sound Actions

        /// <summary>
        /// Pauses playback
        /// </summary>
        public void Pause()
        {
            if (MixingDesk == null)
                throw new NullReferenceException();

            // The timer is stopped but kept, so a later Play can restart it without resetting the
            // progress range or start offset.
            if (m_playbackTimer != null)
            {
                m_playbackTimer.Stop();
            }
            
            MixingDesk.Pause();

            // Pushes the paused position once, so the display matches where the desk stopped.
            UpdatePlayProgress();
        }

        /// <summary>
        /// Starts playback
        /// </summary>
        public void Play()
        {
            // With no media list, the desk resumes or replays whatever it already holds.
            Play(null, 0);
        }

        /// <summary>
        /// Starts playback
        /// </summary>
        public void Play(List<Media> mediaList, long backingTrackOffset)
        {
            Play(mediaList, false, backingTrackOffset);            
        }

        public void Play(List<Media> mediaList, bool combinedEpisodes, long backingTrackOffset)
        {            
            if (MixingDesk == null)
                throw new NullReferenceException();

            // A second Play while already playing is ignored, so the timer and progress range are
            // not reset.
            if (Playing)
                return;

            // Sampled before the desk is touched. A resume keeps the existing progress range,
            // start offset and timer, and every later branch tests this value.
            bool paused = Paused;

            if (mediaList != null)
            {
                // The chapter cursor moves below to sum durations, and Current follows it during
                // the loop, so its position is saved and restored afterwards.
                int index = ApplicationController.Instance.ChapterController.CurrentIndex;

                long totalDurationUsec = 0;
                int duration = 0;
                if (combinedEpisodes == false)
                {
                    // Visits every chapter with a do-while, so at least one chapter is assumed.
                    // Durations are in 100-nanosecond units; for example, chapters of 3 s and 4.5 s
                    // sum to 75,000,000.
                    ApplicationController.Instance.ChapterController.MoveFirst();
                    do
                    {
                        totalDurationUsec += Current.CompositionData.duration; // duration is in 100-nanosecond units
                    } while (ApplicationController.Instance.ChapterController.MoveNext());

                    ApplicationController.Instance.ChapterController.MovePosition(index);

                    // A backing track longer than the chapters extends the range. For example, a
                    // backing track of 100,000,000 with offset 10,000,000 leaves 90,000,000, which
                    // beats 75,000,000, so the total becomes 90,000,000.
                    CompositionData backingCompositionData = ApplicationController.Instance.EpisodeController.CurrentBackingChapterData;
                    if (backingCompositionData != null
                        && (backingCompositionData.duration - backingTrackOffset) > totalDurationUsec)
                    {
                        totalDurationUsec = backingCompositionData.duration - backingTrackOffset;
                    }

                    // Integer division truncates; for example, 90,500,000 units of 100 ns become 90
                    // tenths of a second, the unit of the desk's position.
                    duration = (int)(totalDurationUsec / 1000000); // convert to tenths of a second
                }

                List<CompositionData> compositionList = new List<CompositionData>();
                foreach (Media media in mediaList)
                {
                    compositionList.Add(media.CompositionData);
                }
                // The desk plays the listed compositions over the current backing track from the
                // given offset at the master volume. The returned length in seconds feeds the
                // start offset below.
                int totalDurationSecs = MixingDesk.PlayMedia(compositionList,
                                                             ApplicationController.Instance.EpisodeController.CurrentBackingChapterData,
                                                             backingTrackOffset,
                                                             ApplicationVolumes.Instance.MasterVolume);

                if (paused == false)
                {
                    if (combinedEpisodes == false)
                    {
                        // Places the played media at the end of the range. With a duration of 90
                        // tenths and a returned 4 seconds, progress starts at 50; a result of 10
                        // seconds would give -10, which is clamped to 0.
                        m_startValue = duration - totalDurationSecs * 10;
                        if (m_startValue <= 0)
                            m_startValue = 0;
                    }
                    else
                    {
                        // Combined playback has no chapter sum, so the range is simply the desk's
                        // returned total, starting at 0.
                        m_startValue = 0;
                        duration = totalDurationSecs * 10;
                    }

                    ApplicationController.Instance.InitialisePlayProgress(0, duration, m_startValue);
                }
            }
            else
            {
                MixingDesk.Play();

                if (paused == false)
                {
                    // Only a fresh start resets the range, from 0 to the desk's reported duration,
                    // with no start offset.
                    int durationSecs = MixingDesk.GetPlaybackDurationInTenths();

                    m_startValue = 0;
                    ApplicationController.Instance.InitialisePlayProgress(0, durationSecs);
                }
            }

            if (paused == false)
            {
                // Any earlier timer is unhooked and disposed before a new one is made, so only one
                // Tick handler updates progress.
                if (m_playbackTimer != null)
                {
                    m_playbackTimer.Enabled = false;
                    m_playbackTimer.Tick -= new EventHandler(PlaybackTimer_Tick);

                    m_playbackTimer.Dispose();
                    m_playbackTimer = null;
                }

                // A Windows Forms timer ticks on the UI thread, so progress updates need no
                // Invoke; 20 ms gives about 50 updates a second.
                m_playbackTimer = new System.Windows.Forms.Timer();
                m_playbackTimer.Interval = 20;
                m_playbackTimer.Tick += new EventHandler(PlaybackTimer_Tick);
            }
            // Runs for both fresh and resumed playback; on resume it restarts the timer that Pause
            // stopped.
            m_playbackTimer.Start();
        }

        /// <summary>
        /// Polls the desk rather than waiting for an end event; playback that reached its end is
        /// ended as the Stop buttons end it.
        /// </summary>
        void PlaybackTimer_Tick(object sender, EventArgs e)
        {
            if (MixingDesk == null)
                throw new NullReferenceException();

            UpdatePlayProgress();
            if (Stopped)
            {
                Stop();
                ApplicationController.Instance.EnableUI();
                ApplicationController.Instance.RefreshUI();
            }
        }

        /// <summary>
        /// Stops playback and disposes the timer before the desk is cleared; the zoom is reset to
        /// 100 as well.
        /// </summary>
        public void ClearMixingDesk()
        {
            if (MixingDesk != null)
            {
                Stop();
                MixingDesk.ZoomScale = 100;
                MixingDesk.Clear();
            }
        }

        public void UpdatePlayProgress()
        {
            // The desk position is shifted by m_startValue so it lands inside the range Play set.
            // For example, a start of 50 and a desk position of 12 report 62.
            int currentValue = MixingDesk.GetPlaybackPositionInTenths();

            currentValue += m_startValue;

            ApplicationController.Instance.UpdatePlayProgress(currentValue);
        }

        /// <summary>
        /// Stops playback
        /// </summary>
        public void Stop()
        {
            if (MixingDesk == null)
                throw new NullReferenceException();

            // Disposed, not just stopped, so a later Play sees no paused state and builds a fresh
            // timer and progress range.
            if (m_playbackTimer != null)
            {
                m_playbackTimer.Stop();
                m_playbackTimer.Dispose();
                m_playbackTimer = null;
            }

            // Progress is stopped even when the desk is already idle.
            ApplicationController.Instance.StopPlayProgress();

            PlayState state = MixingDesk.GetPlayState();

            // Only a playing, paused or recording desk is stopped and the UI re-enabled; any other
            // state skips both steps.
            if ((state == PlayState.Playing) || (state == PlayState.Paused)
                || (state == PlayState.Recording) || (state == PlayState.RecordingPaused))
            {
                MixingDesk.Stop();
                ApplicationController.Instance.EnableUI();
            }

            // Refreshes whatever the previous state was.
            ApplicationController.Instance.RefreshUI();
        }
        #endregion

        #region Chapter Interface
        /// <summary>
        /// Compares the current episode's backing chapter with the chapter under both cursors using
        /// ==.
        /// </summary>
        public bool IsBackingChapter()
        {
            int episodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;

            Podcast podcast = ApplicationData.Instance.Podcast;
            Episode episode = podcast.Episodes[episodeIndex];
            if (episode.BackingChapter == this.GetChapter())
                return true;

            return false;
        }

        /// <summary>
        /// Marks the sound file controlled as being exported to the given filepath
        /// </summary>
        /// <param name="filePath"></param>
        public void MarkSoundAsExported(string filePath)
        {
            // Acts on whichever chapter the cursors select at the moment of the call, including
            // when called from the export thread.
            Current.MarkMediaAsExported(filePath);
        }
        #endregion

        /// <summary>
        /// Records the desk's current size in every chapter's composition data across all episodes.
        /// Backing chapters are not included, and a missing desk records 0 by 0.
        /// </summary>
        public void SizeChanged()
        {
            Podcast podcast = ApplicationData.Instance.Podcast;

            foreach (Episode episode in podcast.Episodes)
            {
                ChapterCollectionEnumerator chaptersEnum = episode.ChapterCollectionEnumerator;
                while (chaptersEnum.MoveNext())
                {
                    Chapter chapter = chaptersEnum.Current;
                    Media media = chapter.Media;
                    if (media != null)
                    {
                        int height = 0;
                        int width = 0;
                        if (MixingDesk != null)
                        {
                            height = MixingDesk.Height;
                            width = MixingDesk.Width;
                        }
                        media.CompositionData.SetPreviousSize(width, height);
                    }
                }
            }
        }

        /// <summary>
        /// Resolved again on every access from both cursors; assigning replaces the media of that
        /// chapter.
        /// </summary>
        private Media Current
        {
            get { return this.GetMedia(); }
            set { this.SetMedia(value); }
        }

        /// <summary>
        /// Returns null when the current episode has no backing chapter.
        /// </summary>
        private Media GetBackingChapterMedia()
        {
            Chapter backingChapter = this.GetBackingChapter();
            if (backingChapter != null)
                return backingChapter.Media;
            return null;
        }

        private Media GetMedia()
        {
            Chapter chapter = this.GetChapter();
            return chapter.Media;
        }

        private void SetMedia(Media value)
        {
            Chapter chapter = this.GetChapter();
            chapter.Media = value;
        }

        /// <summary>
        /// Indexes the podcast's episodes with the episode cursor, then asks that episode for the
        /// chapter at the chapter cursor.
        /// </summary>
        private Chapter GetChapter()
        {
            int episodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
            int chapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;

            Podcast podcast = ApplicationData.Instance.Podcast;
            Episode episode = podcast.Episodes[episodeIndex];

            return episode.GetChapter(chapterIndex);
        }

        private Chapter GetBackingChapter()
        {
            int episodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
            Podcast podcast = ApplicationData.Instance.Podcast;
            Episode episode = podcast.Episodes[episodeIndex];

            return episode.BackingChapter;
        }

        /// <summary>
        /// Marks the sound file controlled as being edited
        /// </summary>
        public void MarkSoundAsEdited()
        {
            // Both flags are set together, so the media counts as changed for export and for
            // publishing alike.
            Current.EditedSinceLastExport = true;
            Current.EditedSinceLastPublished = true;
        }

        /// <summary>
        /// Marks the sound file controlled as having not been edited
        /// </summary>
        public void ResetSoundAsNotEdited()
        {
            Current.EditedSinceLastExport = false;
            Current.EditedSinceLastPublished = false;
        }

        /// <summary>
        /// Marks the volume points of the mixing desk as edited or not edited
        /// </summary>
        public void MarkVolumeControlAsEdited( bool bEdited )
        {
            MixingDesk.VolumePointsEdited(bEdited);
        }

        /// <summary>
        /// Creates an instance of a media file
        /// </summary>
        /// <returns></returns>
        public Media CreateMedia()
        {
            // Created with the true argument and the configured number of default volume points.
            // SoundCreated handlers run before the size is recorded.
            Media media = new Media(true);
            media.CompositionData.NumberDefaultVolumePoints = m_NumberDefaultVolumePoints;

            SoundCreatedEventArgs e = new SoundCreatedEventArgs();

            OnSoundCreated(e);

            int height = 0;
            int width = 0;
            if (MixingDesk != null)
            {
                height = MixingDesk.Height;
                width = MixingDesk.Width;
            }
            // Records the desk size, or 0 by 0 when no desk is attached, as SizeChanged does for
            // existing chapters.
            media.CompositionData.SetPreviousSize(width, height);

            return media;
        }

        /// <summary>
        /// Creates an instance of a media file from a worker thread
        /// </summary>
        /// <returns></returns>
        public Media CreateThreadMedia()
        {
            // Uses the parameterless constructor and records neither default volume points nor
            // size, unlike CreateMedia. At least one SoundCreatedThread handler must be attached.
            Media media = new Media();

            SoundCreatedEventArgs e = new SoundCreatedEventArgs();

            SoundCreatedThreadEvent(this, e);

            return media;
        }

        /// <summary>
        /// Skips raising the event when nothing is subscribed; derived classes can override this to
        /// change how it is raised.
        /// </summary>
        protected virtual void OnSoundCreated(SoundCreatedEventArgs e)
        {
            if (SoundCreatedEvent != null)
            {
                SoundCreatedEvent(this, e);
            }
        }
        #region Saving Methods

        /// <summary>
        /// Saves the sounds of all episodes to a new temporary folder
        /// </summary>
        public void SaveXMLSounds()
        {
            // Each call takes a new unique folder, and every folder is remembered so CleanUp can
            // delete it.
            m_soundTempFolder = ApplicationController.Instance.GetUniqueTempPodcastFolderName();
            m_SaveTempFoldersList.Add(m_soundTempFolder);

            Podcast podcast = ApplicationData.Instance.Podcast;

            // Both counters start at 1. currentEpisode rises per episode, while currentChapter
            // keeps counting across episodes instead of restarting.
            int currentEpisode = 1;
            int currentChapter = 1;
            foreach (Episode episode in podcast.Episodes)
            {
                ChapterCollectionEnumerator chaptersEnum = episode.ChapterCollectionEnumerator;
                while (chaptersEnum.MoveNext())
                {
                    // A complete episode exports every chapter with the publish flag set; any
                    // other episode writes only chapters that already have sounds. Chapter media
                    // must not be null here.
                    bool publish = episode.EpisodeStatus == EpisodeStatus.Complete;
                    Chapter chapter = chaptersEnum.Current;
                    if (publish || chapter.Media.HasSounds())
                    {
                        chapter.Media.ExportSounds(m_soundTempFolder, String.Format("Episode{0}-Chapter{1}", currentEpisode, currentChapter), ApplicationOptions.Instance.SaveFileType, publish, ApplicationOptions.Instance.OptimiseSave);
                    }
                    currentChapter++;
                }

                Chapter backingChapter = episode.BackingChapter;
                if (backingChapter != null && backingChapter.Media.HasSounds())
                {
                    // The backing chapter takes the number after the episode's last chapter
                    // without advancing the counter. For example, an episode with chapters 1 and 2
                    // writes its backing chapter as Episode1-Chapter3.
                    backingChapter.Media.ExportSounds(m_soundTempFolder, String.Format("Episode{0}-Chapter{1}", currentEpisode, currentChapter), ApplicationOptions.Instance.SaveFileType, episode.EpisodeStatus == EpisodeStatus.Complete, ApplicationOptions.Instance.OptimiseSave);
                }

                currentEpisode++;
            }
        }

        /// <summary>
        /// True as soon as one media's composition has a track with a source; a null or empty list
        /// returns false.
        /// </summary>
        public bool CanPlay(List<Media> mediaList)
        {
            if (mediaList != null)
            {
                foreach (Media media in mediaList)
                {
                    if (media.CompositionData != null && media.CompositionData.HasTrackWithSource())
                        return true;
                }
            }

            return false;
        }

        public bool IsPlaying()
        {
            return MixingDesk != null ? MixingDesk.GetPlayState() == PlayState.Playing : false;
        }

        public bool IsPlayPaused()
        {
            return MixingDesk != null ? MixingDesk.GetPlayState() == PlayState.Paused : false;
        }

        /// <summary>
        /// Counts both paused playback and paused recording, unlike Paused and IsPlayPaused.
        /// </summary>
        public bool IsPaused()
        {
            if (MixingDesk != null)
            {
                PlayState state = MixingDesk.GetPlayState();
                if (state == PlayState.Paused
                    || state == PlayState.RecordingPaused)
                    return true;
            }

            return false;
        }

        public bool IsRecording()
        {
            return MixingDesk != null ? MixingDesk.GetPlayState() == PlayState.Recording : false;
        }

        public bool IsRecordingPaused()
        {
            return MixingDesk != null ? MixingDesk.GetPlayState() == PlayState.RecordingPaused : false;
        }

        #endregion

        /// <summary>
        /// Save the current state of the loaded audio files to a temporay folder
        /// </summary>
        /// <param name="saveToFolder"></param>
        /// <param name="webAddress"></param>
        /// <returns>Strings are the file names </returns>
        public List<string>.Enumerator SaveEpisodeSoundfile(string saveToFolder, string webAddress)
        {
            // Both arguments are required, and empty strings are rejected like null.
            if (String.IsNullOrEmpty(saveToFolder))
                throw new ArgumentNullException("saveToFolder");

            if (String.IsNullOrEmpty(webAddress))
                throw new ArgumentNullException("podcastFolder");

            List<CompositionData> compositions = new List<CompositionData>();
            List<string> filesToAdd = new List<string>();

            Podcast podcast = ApplicationData.Instance.Podcast;

            // Counts every episode, skipped ones included, so the number in a rendered name
            // matches the episode's position. For example, the third episode renders as Episode3
            // followed by the publish extension.
            int episodeCount = 1;
            foreach (Episode episode in podcast.Episodes)
            {
                // An episode is reused rather than rendered when it is not marked to publish, or
                // when it is published and no chapter sound changed since. Its enclosure address
                // is rebuilt from the web address and its existing file name. Its saved file is
                // returned only if a save path exists.
                if (((episode.ChaptersSoundEditedSincePublish() == false) && episode.IsPublished) || !episode.Publish)
                {
                    episode.SoundEnclosureURL = webAddress + episode.PodcastFilename;
                    episode.PodcastFilename = episode.PodcastFilename;

                    if (!string.IsNullOrEmpty(episode.Mp3SavePathIfValid))
                    {
                        filesToAdd.Add(episode.Mp3SavePathIfValid);
                    }

                    episodeCount++;
                    continue;
                }

                string fileName;

                // An existing save path is returned as it is, without rendering again and without
                // updating the enclosure fields.
                if (episode.Mp3SavePathIfValid != null)
                {
                    fileName = episode.Mp3SavePathIfValid;
                }
                else
                {
                    // The list is shared between episodes, so it is cleared before each render.
                    compositions.Clear();
                    string podcastFileName = String.Format("Episode{0}{1}", episodeCount, AudioService.GetExtensionForFileType(ApplicationOptions.Instance.PublishFileType));

                    // Asks for a unique temporary name in saveToFolder, based on the episode name
                    // and the publish file type.
                    fileName = Sound.GetUniqueTempSoundFilename(saveToFolder, podcastFileName, ApplicationOptions.Instance.PublishFileType);
                    ChapterCollectionEnumerator chaptersEnum = episode.ChapterCollectionEnumerator;
                    while (chaptersEnum.MoveNext())
                    {
                        Chapter chapter = chaptersEnum.Current;
                        // Chapter media must exist, because its composition is read directly;
                        // chapters are mixed in collection order.
                        compositions.Add(chapter.Media.CompositionData);
                    }

                    CompositionData backingComposition = null;
                    if (episode.BackingChapter != null && episode.BackingChapter.Media != null)
                    {
                        backingComposition = episode.BackingChapter.Media.CompositionData;
                    }

                    // Renders the chapter mix over the backing composition, if any. The returned
                    // name replaces the requested one, and the enclosure fields are only updated
                    // when it is not null.
                    fileName = MixingDesk.Export(fileName, compositions, true, ApplicationOptions.Instance.PublishFileType, backingComposition);

                    if (fileName != null)
                    {
                        // The unique name may differ from podcastFileName; the enclosure names the written file.
                        string writtenFileName = Path.GetFileName(fileName);
                        episode.SoundEnclosureURL = webAddress + writtenFileName;
                        episode.PodcastFilename = writtenFileName;
                        episode.Mp3SavePath = fileName;
                        // Tagged before its length is taken, so the enclosure length is the uploaded file's.
                        ApplicationController.Instance.EpisodeController.AddID3TagsToMp3();
                        // The enclosure length is recorded only when the file is present on disk.
                        FileInfo fileInfo = new FileInfo(fileName);

                        if (fileInfo.Exists)
                        {
                            episode.SoundEnclosureLength = fileInfo.Length;
                        }
                    }
                }

                // Collected in episode order; the caller receives an enumerator over these paths.
                filesToAdd.Add(fileName);
                episodeCount++;
            }

            return filesToAdd.GetEnumerator();
        }

        public bool HasSounds()
        {
            return Current.HasSounds();
        }

        /// <summary>
        /// Deletes each folder recursively. A failure is traced and the loop carries on with the
        /// remaining folders, and deleted folders stay in the list.
        /// </summary>
        private void CleanUp()
        {
            if (m_SaveTempFoldersList != null)
            {
                foreach (string folderName in m_SaveTempFoldersList)
                {
                    try
                    {
                        Directory.Delete(folderName, true);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(" -- CleanUp -- "
                            + "\nFilename:-" + folderName
                            + "\n" + ex.ToString(), TraceLevel.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the current episode on a background thread, which does not keep the process alive,
        /// and passes the flag boxed as the thread argument. The progress bar is shown on the
        /// calling thread, and the worker hides it when loading ends.
        /// </summary>
        public void ThreadedLoadAllChapterAudio(bool showLoadProgress)
        {
            Thread t = new Thread(new ParameterizedThreadStart(this.LoadCurrentEpisodeSounds));
            t.IsBackground = true;
            t.Start(showLoadProgress);

            if (showLoadProgress)
            {
                ProgressBar pb = ProgressBar.GetInstance();
                ProgressBar.ShowProgress();
            }
        }

        /// <summary>
        /// Load all episodes sounds
        /// </summary>
        /// <param name="parameter"></param>
        public void LoadAllEpisodeSounds(object parameter)
        {
            // Walks every episode with the episode cursor, which GetChapter reads, so each
            // LoadAllChapterAudio call loads the episode under the cursor; the starting position
            // is restored afterwards.
            int currentIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;

            ApplicationController.Instance.EpisodeController.MoveFirst();

            do
            {
                // Loads only episodes that are marked to publish, not yet published and complete;
                // progress messages are always on here.
                if (ApplicationController.Instance.EpisodeController.Publish
                    && !ApplicationController.Instance.EpisodeController.Published
                    && ApplicationController.Instance.EpisodeController.EpisodeStatus == EpisodeStatus.Complete)
                {
                    LoadAllChapterAudio();
                }

            } while (ApplicationController.Instance.EpisodeController.MoveNext());

            ApplicationController.Instance.EpisodeController.MovePosition(currentIndex);
            // When given, the parameter must be a LockedPublishForm.LoadParameter. Its
            // LoadingFinished callback runs on the form's thread through Invoke, with the
            // parameter passed back to it.
            if (parameter != null)
            {
                LockedPublishForm.LoadParameter finishedParameter = (LockedPublishForm.LoadParameter)parameter;

                finishedParameter.LockedPublishForm.Invoke(finishedParameter.LoadingFinished, finishedParameter);
            }
        }

        /// <summary>
        /// Load Current Episode Sounds
        /// </summary>
        /// <param name="showLoadProgress"></param>
        public void LoadCurrentEpisodeSounds(object showLoadProgress)
        {
            // Thread entry point: it unboxes the flag, so any argument other than a bool throws.
            LoadCurrentEpisodeSounds((bool)showLoadProgress);
        }

        /// <summary>
        /// Load Current Episode Sounds
        /// </summary>
        public void LoadCurrentEpisodeSounds()
        {
            LoadCurrentEpisodeSounds(true);
        }


        public delegate void LoadEpisodeSoundsDelegate(object sender, EventArgs e);

        /// <summary>
        /// Load Current Episode Sounds
        /// </summary>
        /// <param name="showLoadProgress"></param>
        public void LoadCurrentEpisodeSounds(bool showLoadProgress)
        {
            // Loads first and then hides the bar through Invoke, which runs HideProgress on the
            // thread that owns the bar, because this may run on the worker thread.
            LoadAllChapterAudio(showLoadProgress);

            if (showLoadProgress)
            {
                ProgressBar pb = ProgressBar.GetInstance();
                HideProgressBarDelegate hp = new HideProgressBarDelegate(pb.HideProgress);
                pb.Invoke(hp);
            }
        }

        public void SetProgressHandle()
        {
            // Ensure we have an instance to use
            ProgressBar bar = ProgressBar.GetInstance();
            // Reading Handle creates the bar's window if it does not exist yet, so the desk
            // receives a real handle.
            MixingDesk.SetProgressBarHandle(bar.Handle);
        }

        /// <summary>
        /// Load All Chapter Audio files 
        /// </summary>
        public void LoadAllChapterAudio()
        {
            LoadAllChapterAudio(true);
        }

        /// <summary>
        /// Load All Chapter Audio files 
        /// </summary>
        /// <param name="showLoadProgress"></param>
        public void LoadAllChapterAudio(bool showLoadProgress)
        {
            // Walks the chapters of the episode under the episode cursor by moving the chapter
            // cursor, which Current reads; the starting index is restored after the loop.
            ChapterController chapterController = ApplicationController.Instance.ChapterController;

            int currentChapterIndex = chapterController.CurrentIndex;
            chapterController.MoveFirst();

            bool bLoaded = false;

            do
            {
                Media currentMedia = this.Current;
                // Only media whose ContainsLoadedSoundFiles is true are imported; chapters with
                // null media are skipped.
                if (currentMedia != null && currentMedia.ContainsLoadedSoundFiles())
                {
                    if (showLoadProgress && ProgressMessageEventDelegate != null)
                    {
                        // The message shows the chapter controller's Name for the chapter under
                        // the cursor.
                        string message = String.Format(Sr.GetString("LoadingSoundFile"), chapterController.Name);
                        ProgressMessageEventDelegate(this, new ProgressMessageEventArgs(message));
                    }

                    SoundCreatedEventArgs scea = new SoundCreatedEventArgs();
                    // Raised before each import, so a handler must be attached.
                    SoundCreatedThreadEvent(this, scea);

                    // Imports using the internal file type from the application options.
                    currentMedia.ImportAllSoundData(ApplicationOptions.Instance.InternalFileType);

                    bLoaded = true;
                }

            } while (chapterController.MoveNext());

            chapterController.MovePosition(currentChapterIndex);

            #region Add Backing Media

            // The backing chapter is handled after the loop, with a fixed label in the message
            // instead of a chapter name.
            Media backingMedia = this.GetBackingChapterMedia();
            if (backingMedia != null && backingMedia.ContainsLoadedSoundFiles())
            {
                if (showLoadProgress && ProgressMessageEventDelegate != null)
                {
                    string message = String.Format(Sr.GetString("LoadingSoundFile"), "Backing Chapter");
                    ProgressMessageEventDelegate(this, new ProgressMessageEventArgs(message));
                }

                SoundCreatedEventArgs scea = new SoundCreatedEventArgs();
                SoundCreatedThreadEvent(this, scea);

                backingMedia.ImportAllSoundData(ApplicationOptions.Instance.InternalFileType);

                bLoaded = true;
            }
            #endregion

            EpisodeController episodeController = ApplicationController.Instance.EpisodeController;
            // Status becomes Audio if anything was imported and Pictures otherwise. An episode
            // already at Audio is left as it is, any other status, Complete included, is
            // overwritten, and a null controller skips the update.
            if (episodeController != null && episodeController.EpisodeStatus != EpisodeStatus.Audio)
            {
                if (bLoaded)
                {
                    episodeController.EpisodeStatus = EpisodeStatus.Audio;
                }
                else
                {
                    episodeController.EpisodeStatus = EpisodeStatus.Pictures;
                }
            }
        }


        /// <summary>
        /// Exports the currently edited audio to the given file path.
        /// </summary>
        /// <param name="filepath">The filepath to export the audio to.</param>
        public void Export(string filepath) { ExportOptions options = new ExportOptions(filepath); Export(options); }

        /// <summary>
        /// Options used when exporting audio.
        /// </summary>
        public class ExportOptions
        {
            /// <summary>
            /// Null means the desk exports its whole held composition; otherwise only these
            /// compositions are exported.
            /// </summary>
            private List<CompositionData> m_compositions;
            private bool m_markAsExported;
            /// <summary>
            /// The final destination; its extension also chooses the export file type.
            /// </summary>
            private string m_filePath;

            /// <summary>
            /// Gets or sets the list of compositions to export.
            /// </summary>
            /// <value>
            /// A list of the compositions to export.
            /// </value>
            public List<CompositionData> Compositions
            {
                get
                {
                    return m_compositions;
                }
                set
                {
                    m_compositions = value;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether the exported file is marked as exported.
            /// </summary>
            /// <value>
            /// If <see langword="true"/> this file will be marked as exported; 
            /// otherwise, if <see langword="false"/> it will not be marked as exported.
            /// </value>
            public bool MarkAsExported
            {
                get
                {
                    return m_markAsExported;
                }
                set
                {
                    m_markAsExported = value;
                }
            }

            /// <summary>
            /// Gets or sets the file path.
            /// </summary>
            /// <value>
            /// The file path.
            /// </value>
            public string FilePath
            {
                get
                {
                    return m_filePath;
                }
                set
                {
                    m_filePath = value;
                }
            }

            /// <summary>
            /// Determines if this instance contains a valid set of options or not.
            /// </summary>
            /// <value>
            /// If <see langword="true"/> this instance is valid; otherwise, if <see langword="false"/> it is not.
            /// </value>
            public bool Valid
            {
                get
                {
                    // Only the file path is checked; null compositions are allowed and select the
                    // whole-composition export.
                    return !string.IsNullOrEmpty(this.FilePath);
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ExportOptions"/> class.
            /// </summary>
            public ExportOptions() : this(null, null, false) { }
            /// <summary>
            /// Initializes a new instance of the <see cref="ExportOptions"/> class.
            /// </summary>
            /// <param name="filePath">The file path.</param>
            public ExportOptions(string filePath) : this(null, filePath, false) { }
            /// <summary>
            /// Initializes a new instance of the <see cref="ExportOptions"/> class.
            /// </summary>
            /// <param name="compositions">A list of compositions to be exported.</param>
            public ExportOptions(List<CompositionData> compositions) : this(compositions, null, false) { }
            /// <summary>
            /// Initializes a new instance of the <see cref="ExportOptions"/> class.
            /// </summary>
            /// <param name="compositions">A list of compositions to be exported.</param>
            /// <param name="filePath">The file path.</param>
            public ExportOptions(List<CompositionData> compositions, string filePath) : this(compositions, filePath, false) { }
            /// <summary>
            /// Initializes a new instance of the <see cref="ExportOptions"/> class.
            /// </summary>
            /// <param name="compositions">A list of compositions to be exported.</param>
            /// <param name="filePath">The file path.</param>
            /// <param name="markAsExported">if set to <see langword="true"/> the file exported will be marked as being exported.</param>
            public ExportOptions(List<CompositionData> compositions, string filePath, bool markAsExported)
            {
                this.Compositions = compositions;
                this.FilePath = filePath;
                this.MarkAsExported = markAsExported;
            }
        }

        /// <summary>
        /// Pairs the caller's options with the hidden temporary path that the worker actually
        /// writes to.
        /// </summary>
        private class ExportThreadOptions
        {
            private string m_temporaryPath;
            private ExportOptions m_options;

            public ExportOptions Options { get { return m_options; } set { m_options = value; } }
            public string TemporaryPath { get { return m_temporaryPath; } set { m_temporaryPath = value; } }

            /// <summary>
            /// Using the final path as the temporary path makes ExportThread skip its rename step.
            /// </summary>
            public ExportThreadOptions(ExportOptions options) : this(options, options.FilePath) { }
            public ExportThreadOptions(ExportOptions options, string temporaryPath)
            {
                this.Options = options;
                this.TemporaryPath = temporaryPath;
            }
        }

        public delegate void ExportErrorEventHandler(object sender, ExportErrorEventArgs e);
        public class ExportErrorEventArgs
        {
            string m_message;
            public string Message { get { return m_message; } }

            public ExportErrorEventArgs(string message)
            {
                m_message = message;
            }
        }

        /// <summary>
        /// Exports the currently edited audio to the given file path.
        /// </summary>
        /// <param name="options">The export options to use.</param>
        public void Export(ExportOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");

            if (!options.Valid)
                throw new ArgumentException("The export options are not valid!");

            // The temporary file is created and deleted at once as a probe. A security or IO
            // failure there means the destination cannot be written, and a message box is shown
            // instead of starting the export.
            bool cannotCreateTemporaryFile = false;
            // The temporary path sits beside the target, so the final move stays in the same
            // folder.
            string temporaryPath = this.GetTemporaryExportPath(options.FilePath);
            try
            {
                this.CreateTemporaryExportFile(temporaryPath);
            }
            catch (System.Security.SecurityException exception)
            {
                cannotCreateTemporaryFile = true;
                Trace.WriteLine(exception, TraceLevel.Error);
            }
            catch (System.IO.IOException exception)
            {
                cannotCreateTemporaryFile = true;
                Trace.WriteLine(exception, TraceLevel.Error);
            }
            catch (UnauthorizedAccessException exception)
            {
                cannotCreateTemporaryFile = true;
                Trace.WriteLine(exception, TraceLevel.Error);
            }
            finally
            {
                // The choice is made in finally, after either catch has set the flag: it shows the
                // error message or starts the export.
                if (cannotCreateTemporaryFile)
                {
                    string text = string.Format(Sr.GetString("Export_WriteFile_Failed_Text"), temporaryPath);
                    string caption = Sr.GetString("Export_WriteFile_Failed_Title");
                    MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Runs the export on a background thread so the UI can show the progress bar;
                    // the worker hides the bar itself on every outcome.
                    Thread t = new Thread(this.ExportThread);
                    t.IsBackground = true;
                    t.Start(new ExportThreadOptions(options, temporaryPath));

                    string message = Sr.GetString("Export");
                    ProgressBar.ShowProgress(message, true);
                }
            }
        }

        /// <summary>
        /// Creates the temporary export file.
        /// </summary>
        /// <param name="temporaryExportPath">The temporary export path.</param>
        private void CreateTemporaryExportFile(string temporaryExportPath)
        {
            // CreateNew throws an IOException if the name already exists. The file is marked
            // hidden, closed and then deleted, so nothing is left behind.
            FileInfo fileInfo = new FileInfo(temporaryExportPath);
            using (FileStream fileStream = fileInfo.Open(FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite))
            {
                fileInfo.Attributes |= FileAttributes.Hidden;
                fileStream.Close();
            }
            fileInfo.Delete();
        }

        /// <summary>
        /// Gets the temporary path for the given export file name.
        /// </summary>
        /// <param name="exportPath">The export path to use.</param>
        /// <returns></returns>
        private string GetTemporaryExportPath(string exportPath)
        {
            string temporaryExportPath;
            int temporaryExportPathCounter = 0;

            // Names are built from the target's folder and bare file name. For example, a target
            // show.mp3 first tries ~show.tmp.000 in the same folder, then ~show.tmp.001 if that
            // exists, and so on.
            string directoryName = Path.GetDirectoryName(exportPath);
            string fileName = Path.GetFileNameWithoutExtension(exportPath);
            do
            {
                // D3 pads the counter to three digits; past 999 it simply grows to four.
                string temporaryFileName = string.Format("~{0}.tmp.{1:D3}", fileName, temporaryExportPathCounter);
                temporaryExportPath = Path.Combine(directoryName, temporaryFileName);
                temporaryExportPathCounter++;
            } while (File.Exists(temporaryExportPath));

            return temporaryExportPath;
        }

        /// <summary>
        /// Does the actualy exporting. To be run on a seperate thread.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExportThread(object parameter)
        {
            // A parameter of the wrong type yields null options and takes the invalid path below.
            ExportThreadOptions exportOptions = parameter as ExportThreadOptions;
            ExportOptions options = exportOptions != null ? exportOptions.Options : null;

            // give teh options dialog time to close
            Thread.Sleep(250);

            // Invalid options only hide the bar and log; no ExportError is raised.
            if ((options == null) || !options.Valid)
            {
                ProgressBar bar = ProgressBar.GetInstance();
                HideProgressBarDelegate hp = new HideProgressBarDelegate(bar.HideProgress);
                bar.Invoke(hp);

                Trace.WriteLine("An invalid argument was passed to ExportThread! Export cannot continue!", TraceLevel.Error);
                return;
            }

            Trace.WriteLine(" -- Sound Export -- ", TraceLevel.Info);
            Trace.WriteLine("Exporting to file \"" + options.FilePath + "\".", TraceLevel.Info);
            // Writes to the temporary path but takes the file type from the final path, since the
            // temporary name ends in .tmp plus a counter.
            try
            {
                // Save media
                if (options.Compositions == null)
                    MixingDesk.ExportComposition(exportOptions.TemporaryPath, true, ConvertedFileManager.FileTypeFromFileName(options.FilePath));
                else
                    MixingDesk.Export(exportOptions.TemporaryPath, options.Compositions, ConvertedFileManager.FileTypeFromFileName(options.FilePath));

                // An existing target is moved to another temporary name and deleted before the new
                // file is moved in, because File.Move fails when the destination exists.
                if (options.FilePath != exportOptions.TemporaryPath)
                {
                    if (File.Exists(options.FilePath))
                    {
                        string backupFilePath = GetTemporaryExportPath(options.FilePath);
                        File.Move(options.FilePath, backupFilePath);
                        File.Delete(backupFilePath);
                    }
                    File.Move(exportOptions.TemporaryPath, options.FilePath);
                }

                // Marking happens once the file is in place.
                if (options.MarkAsExported)
                {
                    ApplicationController.Instance.SoundController.MarkSoundAsExported(options.FilePath);
                }

                // Success hides the bar. Every catch below also hides it and raises ExportError
                // with a localized message.
                ProgressBar bar = ProgressBar.GetInstance();
                HideProgressBarDelegate hp = new HideProgressBarDelegate(bar.HideProgress);
                bar.Invoke(hp);
            }
            catch (System.IO.FileNotFoundException fnfe)
            {
                Trace.WriteLine(fnfe, TraceLevel.Error);

                HideProgressBar();
                // The message reports the name of the missing file.
                string errorText = string.Format(Sr.GetString("ExportError"), fnfe.FileName);

                OnExportError(new ExportErrorEventArgs(errorText));
            }
            catch (WavDestException wde)
            {
                Trace.WriteLine(wde, TraceLevel.Error);

                HideProgressBar();
                string errorText = Sr.GetString("UnknownError");
                // An inner FileNotFoundException selects the not-found text; any other cause
                // selects the general writer error.
                if (wde.InnerException != null && wde.InnerException is FileNotFoundException)
                    errorText = Sr.GetString("WaveformWavdestNotFound");
                else
                    errorText = Sr.GetString("WaveformWavdestError");

                OnExportError(new ExportErrorEventArgs(errorText));
            }
            catch (Mp4WriterException mp4We)
            {
                Trace.WriteLine(mp4We, TraceLevel.Error);

                HideProgressBar();
                string errorText = Sr.GetString("UnknownError");
                if (mp4We.InnerException != null && mp4We.InnerException is FileNotFoundException)
                    errorText = Sr.GetString("MP4WriterNotFound");
                else
                    errorText = Sr.GetString("WaveformWavdestError");

                OnExportError(new ExportErrorEventArgs(errorText));
            }
            catch (CodecException ce)
            {

                Trace.WriteLine(ce, TraceLevel.Error);

                HideProgressBar();
                // The codec exception's message is passed as a format argument to the localized
                // text.
                string errorText = Sr.GetString("CodecMissingError", ce.Message);

                OnExportError(new ExportErrorEventArgs(errorText));
            }
            catch (Exception e)
            {
                // Any other exception is logged and reported as an unknown error, so nothing
                // escapes the worker thread.
                Trace.WriteLine(e, TraceLevel.Error);

                HideProgressBar();
                string errorText = Sr.GetString("UnknownError");

                OnExportError(new ExportErrorEventArgs(errorText));
            }


            // Logged whether the export succeeded or failed.
            Trace.WriteLine(" -- Sound Export Done -- ", TraceLevel.Info);
        }
        /// <summary>
        /// Invoke blocks until HideProgress has run on the thread that owns the bar.
        /// </summary>
        private void HideProgressBar()
        {
            ProgressBar bar = ProgressBar.GetInstance();
            HideProgressBarDelegate hp = new HideProgressBarDelegate(bar.HideProgress);
            bar.Invoke(hp);
        }

        /// <summary>
        /// Runs on the calling thread, which here is the export worker; nothing is raised when
        /// there are no subscribers.
        /// </summary>
        protected virtual void OnExportError(ExportErrorEventArgs e)
        {
            if (ExportError != null)
            {
                ExportError(this, e);
            }
        }
    }
}
