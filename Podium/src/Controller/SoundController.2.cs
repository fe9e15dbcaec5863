/*
 * Controls the audio of the podcast's chapters. The current chapter's Sound is found from the
 * episode and chapter controllers' indices, and playback runs on a shared Waveform with a Windows
 * Forms timer that feeds the application's play-progress display. Loading and exporting run on
 * background threads. Those threads get new waveforms through SoundCreatedThread, report through
 * ProgressMessageEvent and ExportError, and hide the singleton progress bar through Invoke.
 * Several methods walk every chapter or episode by moving a controller's cursor and then restore
 * the earlier index, because Current depends on that position. Temporary folders made while saving
 * are kept in a list and deleted by the finalizer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Evdador.Diagnostics;
using Evdador.DirectShow;
using Evdador.Forms;
using Evdador.Xml.Podcasting;
using Evdador.Podium.Data;
using Evdador.Podium.Forms.ProgressBar;
using Evdador.Podium.Forms.LockedPublishForm;

using ProgressBar = Evdador.Podium.Forms.ProgressBar.ProgressBar;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Evdador.Podium.Controller
{
    internal class SoundController : BaseController
    {
        /// <summary>
        /// Every temporary folder created by SaveXMLSounds is recorded here, so that CleanUp can
        /// delete all of them and not just the most recent one.
        /// </summary>
        private List<string> m_SaveTempFoldersList = new List<string>();

        /// <summary>
        /// The number of volume points that CreateSound puts on each new sound's timeline, 8 unless
        /// the property is set.
        /// </summary>
        private int m_NumberDefaultVolumePoints = 8;

        /// <summary>
        /// Holds the folder chosen by the latest SaveXMLSounds call, which is the folder its MP3
        /// exports are written to.
        /// </summary>
        private string m_soundTempFolder;

        /// <summary>
        /// Is null until the first fresh Play and again after Stop. Pause only stops it, so a later
        /// resume can restart the same instance.
        /// </summary>
        private System.Windows.Forms.Timer m_playbackTimer;
        
        #region Events
        
        public event SoundCreatedEventHandler SoundCreated;
        /// <summary>
        /// Unlike SoundCreated, this event is invoked without a null check, so a handler must be
        /// attached before CreateThreadSound or LoadAllChapterAudio runs. The handler fills the
        /// event args with the waveform to use.
        /// </summary>
        public event SoundCreatedEventHandler SoundCreatedThread;
        /// <summary>
        /// Raised from LoadAllChapterAudio, which can run on a background thread, so handlers that
        /// touch controls must marshal to the UI thread themselves.
        /// </summary>
        public event ProgressMessageEventHandler ProgressMessageEvent;
        public event ExportErrorEventHandler ExportError;

        public delegate void ExportErrorEventHandler(object sender, ExportErrorEventArgs e);

        public delegate void LoadEpisodeSoundsDelegate(object sender, EventArgs e);

        public class ExportErrorEventArgs
        {
            private string m_message;
            public string Message { get { return m_message; } }
            public ExportErrorEventArgs(string message) { m_message = message; }
        }

        #endregion        
        
        #region Properties
        
        public int NumberDefaultVolumePoints
        {
            set
            {
                m_NumberDefaultVolumePoints = value;
            }
            get
            {
                return m_NumberDefaultVolumePoints;
            }
        }

        /// <summary>
        /// Holds the offset added to every playback position in UpdatePlayProgress, so the progress
        /// display can show the current playback as the tail of a longer range.
        /// </summary>
        private int m_startValue;
        public int StartValue
        {
            get { return m_startValue; }
            set { m_startValue = value; }
        }
        #endregion


        /// <summary>
        /// Runs on the finalizer thread and removes the temporary save folders that were recorded
        /// during the object's life.
        /// </summary>
        ~SoundController()
        {
           CleanUp();
        }

        /// <summary>
        /// The waveform used for playback and export. CreateSound and CreateThreadSound replace it
        /// with the waveform supplied by their event handler.
        /// </summary>
        private Waveform m_Waveform;
        public Waveform Waveform
        {
            get
            {
                return m_Waveform;
            }
            set
            {
                m_Waveform = value;
            }
        }

        public TimelineData TimelineData
        {
            get { return Current.TimelineData; }
            // Besides storing the timeline on the current chapter's sound, gives that sound the
            // shared waveform if it has none yet.
            set
            {
                Current.TimelineData = value;
                if( Current.Waveform == null )
                {
                    Current.Waveform = m_Waveform;
                }
            }
        }

        public string TempLoadFileName
        {
            get { return Current.TempLoadFilename; }
        }

        public string TempSaveFileName 
        {
            get { return Current.TempSaveFilename; }
        }

        #region Waveform methods

        #region Playback

        /// <summary>
        /// This and the three state properties that follow return false when there is no waveform,
        /// rather than throwing.
        /// </summary>
        public Boolean Paused
        {
            get
            {
                return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.Paused));
            }
        }
        public Boolean Playing
        {
            get
            {
                return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.Playing));
            }
        }
        public Boolean Recording
        {
            get
            {
                return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.Recording));
            }
        }

        public Boolean Stopped
        {
            get
            {
                return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.Stopped));
            }
        }

        /// <summary>
        /// Stops the timer without disposing it, then pushes one last position so the display
        /// matches where playback halted.
        /// </summary>
        public void Pause()
        {
            if (Waveform == null)
                throw new NullReferenceException();
                        
            if (m_playbackTimer != null)
            {
                m_playbackTimer.Stop();
            }
            Waveform.Pause();
            UpdatePlayProgress();
        }

        public void Play()
        {
            // A null list makes the three-argument Play use the waveform's own loaded content
            // instead of building timelines.
            Play((List<Sound>)null);
        }

        public void Play(List<Sound> soundList )
        {
            Play( soundList, false);
        }

        
        /// <summary>
        /// When playback is already running this does nothing. When resuming from pause, the
        /// progress range and offset from the first start are kept, and only the existing timer is
        /// restarted at the end.
        /// </summary>
        public void Play(List<Sound> soundList, bool combinedEpisodes )
        {

            if (Waveform == null)
                throw new NullReferenceException();

            if (Playing)
                return;
            bool paused = Paused;
            if( soundList != null )
            {
                // The chapter loop below moves the shared chapter cursor, so its index is saved
                // here and restored afterwards; Current would otherwise point at the last chapter.
                ChapterController chapterController = ApplicationController.Instance.ChapterController;                
                int chapter = chapterController.CurrentIndex;
                long fullDuration = 0;
                int fracDuration = 0;
                if (!combinedEpisodes) 
                {
                    chapterController.MoveFirst();
                    do
                    {
                        // Current follows the cursor, so each pass adds up the track durations of
                        // a different chapter of the current episode.
                        foreach(Track track in Current.TimelineData.Tracks)
                        {
                            fullDuration += track.MediaDuration;
                        }
                    }while(chapterController.MoveNext());
                    chapterController.MovePosition(chapter);
                    // Scales the summed media duration down by 1,000,000 so it can be subtracted
                    // from the playback duration measured in tenths. For example, a total of
                    // 600,000,000 gives 600.
                    fracDuration = (int)( fullDuration / 1000000L );
                }

                ArrayList arrayList = new ArrayList();
                foreach( Sound sound in soundList )
                {
                    arrayList.Add( sound.TimelineData );
                }
                
                Waveform.PlayTimelines(arrayList);
                if (!paused)
                {
                    int playbackCurrentDuration = (int)Waveform.GetPlaybackDurationInTenths();
                    // The offset places the list being played at the end of the whole episode's
                    // range. For example, with 600 in total and 200 of playback, the offset is 400
                    // and the bar starts at 400 of 600. A negative result is clamped to 0.
                    if (!combinedEpisodes)
                        m_startValue = fracDuration - playbackCurrentDuration;
                    else
                    {// for combinedEpisodes, duration = playbackCurrentDuration
                        // For combined episodes the range is just the playback being started, so
                        // no offset is needed.
                        fracDuration = playbackCurrentDuration;
                        m_startValue = 0;
                    }
                    if (m_startValue < 0)
                        m_startValue = 0;
                        
                    ApplicationController.Instance.InitialisePlayProgress( 0 , fracDuration , m_startValue );
                }
            }
            else 
            {
                Waveform.Play();
                if( !paused )
                {
                    int duration = (int)Waveform.GetPlaybackDurationInTenths();
                    m_startValue = 0;
                    ApplicationController.Instance.InitialisePlayProgress( 0 , duration );
                }
            }
            if( !paused )
            {
                // The old timer is unhooked and disposed before a new one is made, so that only
                // one timer feeds progress updates at a time.
                if (m_playbackTimer != null)
                {
                    m_playbackTimer.Enabled = false;  
                    m_playbackTimer.Tick -= new EventHandler(PlaybackTimer_Tick);
                    m_playbackTimer.Dispose();
                }
                m_playbackTimer = new System.Windows.Forms.Timer();
                // A Windows Forms timer ticks on the UI thread, so PlaybackTimer_Tick can update
                // the progress display directly, here roughly every 20 ms.
                m_playbackTimer.Interval = 20;
                m_playbackTimer.Tick += new EventHandler(PlaybackTimer_Tick);
            } 
            m_playbackTimer.Start();
        }

        void PlaybackTimer_Tick(object sender, EventArgs e)
        {
            if (Waveform == null)
                throw new NullReferenceException();
            
            UpdatePlayProgress();
        }
        /// <summary>
        /// Stop runs first so that the timer and progress display are torn down before the waveform
        /// content is cleared. Without a waveform this does nothing.
        /// </summary>
        public void ClearWaveform()
        {
            if( Waveform != null)
            {
                Stop();
                Waveform.Clear();
            }
        }

        /// <summary>
        /// Adds the start offset to the waveform position. With an offset of 400 and a position of
        /// 50, the display gets 450.
        /// </summary>
        public void UpdatePlayProgress()
        {
            int playPos = Waveform.GetPlaybackPositionInTenths() ;
            ApplicationController.Instance.UpdatePlayProgress( playPos+ (int)m_startValue);
        }
        /// <summary>
        /// The timer is disposed and set to null, so the next Play builds a fresh one and resets
        /// the progress range. The waveform is only told to stop, and the UI re-enabled, while it
        /// is in an active or paused state; the UI is refreshed in every case.
        /// </summary>
        public void Stop()
        {
            if (Waveform == null)
                throw new NullReferenceException();
            
            if( m_playbackTimer != null )
            {
                m_playbackTimer.Stop();
                m_playbackTimer.Dispose();
                m_playbackTimer = null;
            }
            ApplicationController.Instance.StopPlayProgress();
            PlayState status;
            status = Waveform.GetPlayState();
            if( status == PlayState.Playing || status == PlayState.Paused || status == PlayState.Recording || status == PlayState.RecordingPaused )
            {
                Waveform.Stop() ;
                ApplicationController.Instance.EnableUI();
            }
            ApplicationController.Instance.RefreshUI();
        }
        #endregion

        #region Export
        public void MarkSoundAsExported(string filePath)
        {
            Current.MarkAsExported( filePath);
        }
        #endregion

        #region Misc Waveform Methods

        /// <summary>
        /// Sets the highlight flag on the timeline of every chapter in every episode, skipping
        /// chapters without a sound, so that any chapter shown later uses the same setting; the
        /// shared waveform is then updated.
        /// </summary>
        public void ShowHighlights( bool show )
        {
            Podcast podcast = ApplicationData.Instance.Podcast;
            Sound sound;
            foreach (Episode episode in podcast.Episodes)
            {
                foreach (Chapter chapter in episode.Chapters)
                {
                    sound = chapter.Sound;
                    if( sound != null )
                    {
                        sound.TimelineData.ShowHighlights = show;
                    }
                }
            }
            Waveform.ShowHighlight(show);
        }

        /// <summary>
        /// Records the waveform's current width and height on every chapter's timeline across all
        /// episodes.
        /// </summary>
        public void SizeChanged()
        {
            Podcast podcast = ApplicationData.Instance.Podcast;
            Sound sound;
            foreach (Episode episode in podcast.Episodes)
            {
                foreach (Chapter chapter in episode.Chapters)
                {
                    sound = chapter.Sound;
                    if( sound != null )
                    {
                        sound.TimelineData.SetPreviousSize(Waveform.Width, Waveform.Height);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Sound methods

        /// <summary>
        /// Looked up again on each access from the episode and chapter controllers' current
        /// indices, so moving either cursor changes which sound this returns or replaces.
        /// </summary>
        private Sound Current
        {
            get
            {
                return GetSound();
            }
            set
            {
                SetSound(value);
            }
        }
        
        private Sound GetSound() 
        {
            Chapter chapter = GetChapter();
            
            return chapter.Sound;
        }

        private void SetSound(Sound value)
        {
            Chapter chapter = GetChapter();
            
            chapter.Sound = value;
        }
        
        /// <summary>
        /// Indexes straight into the podcast's lists. Indices that fall outside the episode or
        /// chapter lists throw from the list rather than returning null.
        /// </summary>
        private Chapter GetChapter() 
        {
            int episodePosition = ApplicationController.Instance.EpisodeController.CurrentIndex;
            int chapterPosition = ApplicationController.Instance.ChapterController.CurrentIndex;
            
            Podcast podcast = ApplicationData.Instance.Podcast;
            Episode episode = podcast.Episodes[episodePosition];
            Chapter chapter = episode.Chapters[chapterPosition];
            
            return chapter;
        }
        
        /// <summary>
        /// Sets both the export flag and the publish flag, so the sound counts as changed for both
        /// purposes; the method after this clears both.
        /// </summary>
        public void MarkSoundAsEdited()
        {
            Current.EditedSinceLastExport = true;
            Current.EditedSinceLastPublished = true;
        }
        
        public void ResetSoundAsNotEdited()
        {
            Current.EditedSinceLastExport = false;
            Current.EditedSinceLastPublished = false;
        }
        
        public void MarkVolumeControlAsEdited(bool bEdited)
        {
            Waveform.VolumePointsEdited(bEdited);
        }
        
        /// <summary>
        /// A SoundCreated handler must put a waveform in the event args, because the new timeline's
        /// previous size is read from that waveform straight after the event. The sound and the
        /// controller then share that waveform.
        /// </summary>
        public Sound CreateSound() 
        {
            Sound sound = new Sound();
            sound.TimelineData.NumberDefaultVolumePoints = m_NumberDefaultVolumePoints;
            sound.TimelineData.CreateDefaultVolumePoints(m_NumberDefaultVolumePoints);
            SoundCreatedEventArgs e = new SoundCreatedEventArgs();
            OnSoundCreated(e);
            sound.Waveform = e.Waveform;
            Waveform = e.Waveform;
            sound.TimelineData.SetPreviousSize(Waveform.Width,Waveform.Height);

            return sound;
        }
        /// <summary>
        /// Unlike CreateSound, this neither creates default volume points nor records a size; it
        /// only takes the waveform supplied by the SoundCreatedThread handler.
        /// </summary>
        public Sound CreateThreadSound()
        {
            Sound sound = new Sound();
            SoundCreatedEventArgs e = new SoundCreatedEventArgs();
            SoundCreatedThread( this, e);
            sound.Waveform = e.Waveform;
            Waveform = e.Waveform;
            return sound;
        }

        protected virtual void OnSoundCreated(SoundCreatedEventArgs e)
        {
            if (SoundCreated != null )
            {
                SoundCreated(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Each call picks a new unique temporary folder and records it for CleanUp. The chapter
        /// number is not reset per episode, so if episode 1 has two chapters, the first chapter of
        /// episode 2 is named Episode2-Chapter3. Chapters with no sounds are skipped but still
        /// advance the number.
        /// </summary>
        public void SaveXMLSounds()
        {
            m_soundTempFolder = ApplicationController.Instance.GetUniqueTempPodcastFolderName();
            m_SaveTempFoldersList.Add(m_soundTempFolder);
            
            Podcast podcast = ApplicationData.Instance.Podcast;
            int episodeNumber = 1;
            int chapterNumber = 1;
            foreach( Episode episode in podcast.Episodes )
            {
                foreach ( Chapter chapter in episode.Chapters )
                {
                    // For new episodes the save name is taken from the load name before any
                    // export.
                    if( episode.EpisodeStatus == EpisodeStatus.New )
                    {
                        chapter.Sound.TempSaveFilename = chapter.Sound.TempLoadFilename;
                    }

                    if( chapter.Sound.HasSounds())
                    {
                          chapter.Sound.ExportMP3( m_soundTempFolder, String.Format("Episode{0}-Chapter{1}",episodeNumber,chapterNumber));
                    }              
                    chapterNumber ++;
                }
                episodeNumber ++;
            }
        }

        
        /// <summary>
        /// Returns true as soon as any sound has a timeline with at least one track; a null or
        /// empty list gives false.
        /// </summary>
        public bool CanPlay(List<Sound> soundList)
        {
            if (soundList != null)
                foreach (Sound sound in soundList)
                {
                    if (sound.TimelineData != null)
                        if (sound.TimelineData.GetTrackCount() > 0)
                            return true;
                }
            return false;

        }
        public bool IsPlaying()
        {
            return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.Playing));
        }

        public bool IsPlayPaused()
        {
            return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.Paused));
        }
        /// <summary>
        /// Unlike IsPlayPaused, this also counts a paused recording as paused.
        /// </summary>
        public bool IsPaused()
        {
            if (Waveform != null)
            {
                PlayState playState = Waveform.GetPlayState();
                return (playState == PlayState.Paused || playState == PlayState.RecordingPaused);
            }

            return false;
        }
        public bool IsRecording()
        {
            return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.Recording));
        }
        
        public bool IsRecordingPaused()
        {
            return ((Waveform != null) && (Waveform.GetPlayState() == PlayState.RecordingPaused));
        }


		/// <summary>
		/// Builds the list of audio files for the feed. Each episode that has been edited since
		/// publishing, or was never published, and is marked for publishing either reuses its valid
		/// saved MP3 or is exported afresh. Every other episode keeps its file name and only has
		/// its enclosure URL rebuilt. webAddress is joined to file names without a separator, so it
		/// must carry its own trailing slash.
		/// </summary>
		public List<string>.Enumerator SaveEpisodeSoundfile(string saveToFolder, string webAddress)
		{
			if (string.IsNullOrEmpty(saveToFolder))
			{
				throw new System.ArgumentNullException("saveToFolder");
			}
			if (string.IsNullOrEmpty(webAddress))
			{
				throw new System.ArgumentNullException("podcastFolder");
			}

			ArrayList arrayList = new ArrayList();

			List<String> audioFilesUsedInRssFeed = new List<string>();

			Podcast podcast = ApplicationData.Instance.Podcast;
			// Counts every episode, whether or not it is exported, so that the third episode is
			// named from Episode3.mp3 before the name is made unique.
			int episodePosition = 1;
			foreach (Episode episode in podcast.Episodes)
			{
				if (episode.ChaptersSoundEditedSincePublish() ||
					!episode.IsPublished)
				{
					if (episode.Publish == true)
					{
						string audioFilePathUsed;
						if (episode.Mp3SavePathIfValid != null)
						{
							audioFilePathUsed = episode.Mp3SavePathIfValid;
						}
						else
						{
							// The list is reused across episodes, so it is emptied before the
							// chapters of this episode are collected.
							arrayList.Clear();
							string soundfileName = string.Format("Episode{0}.mp3", episodePosition);
							audioFilePathUsed = Sound.GetUniqueTempSoundFilename(saveToFolder, soundfileName);
							foreach (Chapter chapter in episode.Chapters) 
							{
								arrayList.Add(chapter.Sound.TimelineData);
							}
							// A null result leaves the episode's enclosure fields unchanged and
							// keeps the path out of the returned list.
							audioFilePathUsed = Waveform.Export(audioFilePathUsed, arrayList, FileType.MP3 );
							if (audioFilePathUsed != null)
							{
								soundfileName = Path.GetFileName(audioFilePathUsed);
								episode.SoundEnclosureURL = string.Concat(webAddress, soundfileName);
								episode.PodcastFilename = soundfileName;
								episode.Mp3SavePath = audioFilePathUsed;
								FileInfo fileInfo = new FileInfo(audioFilePathUsed);
								if (fileInfo.Exists)
								{
									// The enclosure length is the size of the written file in
									// bytes, and is only set if the file exists.
									episode.SoundEnclosureLength = fileInfo.Length;
								}
							}
						}
						if (audioFilePathUsed != null)
						{
							audioFilesUsedInRssFeed.Add(audioFilePathUsed);
						}
						episodePosition++;
						// Skips the block below, which would otherwise overwrite the enclosure URL
						// just set.
						continue;
					}
				}
				episode.SoundEnclosureURL = string.Concat(webAddress, episode.PodcastFilename);
				episode.PodcastFilename = episode.PodcastFilename;
				if (!string.IsNullOrEmpty(episode.Mp3SavePathIfValid))
				{
					audioFilesUsedInRssFeed.Add(episode.Mp3SavePathIfValid);
				}
				episodePosition++;
			}
			return audioFilesUsedInRssFeed.GetEnumerator();
		}

        public bool HasSounds()
        {
            return Current.HasSounds();
        }

        /// <summary>
        /// Deletes every recorded folder recursively. A failure is traced and the loop moves on, so
        /// one locked folder does not stop the others from being removed.
        /// </summary>
        private void CleanUp()
        {
            if (m_SaveTempFoldersList != null)
            {
                foreach (string folderName in m_SaveTempFoldersList)
                {
                    try
                    {
                        System.IO.Directory.Delete(folderName, true);
                    }
                    catch (System.Exception e)
                    {
                        Trace.WriteLine(" -- CleanUp -- \nFilename:-" + folderName + "\n" + e.ToString(), TraceLevel.Error);
                    }
                }
            }
        }
        /// <summary>
        /// The worker is a background thread, so it does not keep the process alive. The progress
        /// bar is shown here on the calling thread, and the worker hides it through Invoke when it
        /// finishes loading.
        /// </summary>
        public void ThreadedLoadAllChapterAudio(bool showLoadProgress)
        {
 	        Thread threadLoading = new Thread(new ParameterizedThreadStart(this.LoadCurrentEpisodeSounds ));
            threadLoading.IsBackground = true ;
            threadLoading.Start(showLoadProgress);
            if (showLoadProgress)
            {
                ProgressBar progressBar;
                progressBar = ProgressBar.GetInstance();
                ProgressBar.ShowProgress();
            }
        }

		/// <summary>
		/// Loads chapter audio for each episode that is marked for publishing, not yet published
		/// and still New, then restores the episode cursor. A non-null parameter must be a
		/// LoadParameter; its LoadingFinished callback is invoked on the form's thread with that
		/// parameter.
		/// </summary>
		public void LoadAllEpisodeSounds(Object parameter)
		{
			int episodeCurrentIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
			ApplicationController.Instance.EpisodeController.MoveFirst();
			do
			{
				if (ApplicationController.Instance.EpisodeController.Publish &&
					!ApplicationController.Instance.EpisodeController.Published &&
					ApplicationController.Instance.EpisodeController.EpisodeStatus == EpisodeStatus.New)
				{
					this.LoadAllChapterAudio();
				}
			}
			while (ApplicationController.Instance.EpisodeController.MoveNext());
			ApplicationController.Instance.EpisodeController.MovePosition(episodeCurrentIndex);
			if (parameter != null)
			{
				LockedPublishForm.LoadParameter loadParameter = (LockedPublishForm.LoadParameter)parameter;
				loadParameter.LockedPublishForm.Invoke(loadParameter.LoadingFinished, new object[] { loadParameter });
			}
		}

        /// <summary>
        /// Entry point for ParameterizedThreadStart, which passes the flag boxed; anything other
        /// than a bool fails at the unboxing.
        /// </summary>
        public void LoadCurrentEpisodeSounds(Object showLoadProgress)
        {
            LoadCurrentEpisodeSounds((bool)showLoadProgress);
        }

        public void LoadCurrentEpisodeSounds()
        {
            LoadCurrentEpisodeSounds(true);
        }

        public void LoadCurrentEpisodeSounds(bool showLoadProgress)
        {
            LoadAllChapterAudio(showLoadProgress);
            if (showLoadProgress)
            {
                ProgressBar progressBar;
                progressBar = ProgressBar.GetInstance();
                HideProgressBarDelegate 
                    hideProgressBarDelegate = new 
                        HideProgressBarDelegate(progressBar.HideProgress);
                // The worker runs on a background thread, so hiding the bar is marshalled onto the
                // bar's own thread through Invoke.
                progressBar.Invoke(hideProgressBarDelegate);
            }
        }


        public void SetProgressHandle()
        {
            ProgressBar progressBar;
            progressBar = ProgressBar.GetInstance();
            Waveform.SetProgressBarHandle(progressBar.Handle);
        }

        public void LoadAllChapterAudio()
        {
            LoadAllChapterAudio(true);
        }
        /// <summary>
        /// Walks every chapter of the current episode. For each one with a temporary load file, it
        /// optionally reports a message with that chapter's name, gets a new waveform from
        /// SoundCreatedThread and imports the MP3, then restores the chapter cursor. The episode
        /// status then becomes ChaptersAudioLoaded if anything loaded, or None if nothing did. An
        /// episode already marked as loaded is left unchanged.
        /// </summary>
        public void LoadAllChapterAudio(bool showLoadProgress) 
        {
            ChapterController chapterController = ApplicationController.Instance.ChapterController;                
            int chapter = chapterController.CurrentIndex;
            chapterController.MoveFirst();
            bool audioLoaded = false;
            do
            {
                Sound sound = Current;
                if( sound != null )
                {
                    if (String.IsNullOrEmpty(sound.TempLoadFilename) == false )
                    {
                        if (showLoadProgress && ProgressMessageEvent != null)
                        {
                            string message = string.Format(Sr.GetString("LoadingSoundFile"), chapterController.Name );
                            ProgressMessageEvent(this, new ProgressMessageEventArgs(message));
                        }
                        SoundCreatedEventArgs e = new SoundCreatedEventArgs();
                        SoundCreatedThread( this , e);
                        sound.Waveform = e.Waveform;
                        sound.ImportMP3();
                        audioLoaded = true;
                    }
                }
            }while(chapterController.MoveNext());
            chapterController.MovePosition(chapter);
            EpisodeController episodeController = ApplicationController.Instance.EpisodeController;
            if (episodeController != null && episodeController.EpisodeStatus != EpisodeStatus.ChaptersAudioLoaded )
            {
                if (audioLoaded)
                {
                    episodeController.EpisodeStatus = EpisodeStatus.ChaptersAudioLoaded;
                }
                else
                {
                    episodeController.EpisodeStatus = EpisodeStatus.None;
                }
            }
        }


        /// <summary>
        /// With no track list, the export writes the waveform's own content and does not mark the
        /// sound as exported.
        /// </summary>
        public void Export(string filepath)
        {
            SoundController.ExportOptions exportOptions = new SoundController.ExportOptions(filepath);
            Export(exportOptions);
        }
        /// <summary>
        /// Probes whether the export location can be written before the export thread starts.
        /// CreateNew fails if the file already exists, and access or IO failures surface as the
        /// exceptions that Export catches. The probe file is deleted again, so the export writes a
        /// fresh one.
        /// </summary>
        private void CreateTemporaryExportFile(string temporaryExportPath)
        {
            FileInfo fileInfo = new FileInfo(temporaryExportPath);
            using (FileStream stream = fileInfo.Open(FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite))
            {
                fileInfo.Attributes |= FileAttributes.Hidden;
                stream.Close();
            }
            fileInfo.Delete();
        }
        
        /// <summary>
        /// Drops the extension and tries ~name.tmp.000, then .001 and so on, until the name is
        /// free. For example, exporting show.mp3 while ~show.tmp.000 exists gives ~show.tmp.001.
        /// Because the audio extension is dropped, the file type is later taken from the real
        /// target path instead.
        /// </summary>
        private string GetTemporaryExportPath(string exportPath)
        {
            string temporaryExportPath;
            string temporaryFileName;
            int iteration = 0;
            
            string exportPathDirectoryName = Path.GetDirectoryName(exportPath);
            string exportPathFilename = Path.GetFileNameWithoutExtension(exportPath);
            
            do
            {
                // don't use a standard temporary extension
                temporaryFileName = String.Format("~{0}.tmp.{1:D3}", exportPathFilename, iteration);
                temporaryExportPath = Path.Combine(exportPathDirectoryName, temporaryFileName );
                iteration++;
            } while (File.Exists(temporaryExportPath));
            
            return temporaryExportPath;
        }
        
        /// <summary>
        /// A null track list means the waveform's own content is exported. Valid requires only a
        /// non-empty file path.
        /// </summary>
        public class ExportOptions
        {
            private List<TimelineData> m_tracks;
            private bool m_markAsExported ;
            private string m_filePath ;

            public List<TimelineData> Tracks
            {
                get { return m_tracks; }
                set { m_tracks = value; }
            }

            public bool MarkAsExported
            {
                get { return m_markAsExported; }
                set { m_markAsExported = value; }
            }

            public string FilePath
            {
                get { return m_filePath; }
                set { m_filePath = value; }
            }

            public bool Valid
            {
                get { return !String.IsNullOrEmpty(FilePath); }
            }

            public ExportOptions() : this(null, null, false) { }
            public ExportOptions(string filePath) : this(null, filePath, false) { }
            public ExportOptions(List<TimelineData> tracks) : this(tracks, null, false) { }
            public ExportOptions(List<TimelineData> tracks, string filePath) : this(tracks, filePath, false) { }
            public ExportOptions(List<TimelineData> tracks, string filePath, bool markAsExported)
            {
                Tracks = tracks;
                FilePath = filePath;
                MarkAsExported = markAsExported;
            }
        }
        
        private class ExportThreadOptions
        {
            ExportOptions m_options;
            string m_temporaryPath;

            public ExportOptions Options
            {
                get { return m_options; }
                set { m_options = value; }
            }

            public string TemporaryPath
            {
                get { return m_temporaryPath; }
                set { m_temporaryPath = value; }
            }
            
            /// <summary>
            /// When the temporary path equals the target path, ExportThread writes to the target
            /// directly and skips the move.
            /// </summary>
            public ExportThreadOptions(ExportOptions options) : this(options, options.FilePath) { }
            public ExportThreadOptions(ExportOptions options, string temporaryPath)
            {
                Options = options;
                TemporaryPath = temporaryPath;
            }
            
        }

        /// <summary>
        /// Checks the options, picks a free temporary name next to the target and probes that it
        /// can be written. A probe failure shows an error box naming the temporary path and starts
        /// nothing. Otherwise the export runs on a background thread while the progress bar is
        /// shown.
        /// </summary>
        public void Export(ExportOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (!options.Valid)
            {
                throw new ArgumentException("The export options are not valid!");
            }
            
            bool error = false;
            string temporaryExportPath = GetTemporaryExportPath(options.FilePath);
            
            try
            {
                try
                {
                    CreateTemporaryExportFile(temporaryExportPath);
                }
                catch (System.Security.SecurityException ex)
                {
                    error = true;
                    Trace.WriteLine(ex, TraceLevel.Error);
                }
                catch (IOException ex)
                {
                    error = true;
                    Trace.WriteLine(ex, TraceLevel.Error);
                }
                catch (UnauthorizedAccessException ex)
                {
                    error = true;
                    Trace.WriteLine(ex, TraceLevel.Error);
                }
            }
            finally
            {
                if (error)
                {
                    string message = string.Format(Sr.GetString("Export_WriteFile_Failed_Text"), temporaryExportPath);
                    string caption = Sr.GetString("Export_WriteFile_Failed_Title");
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    Thread threadExport = new Thread(new ParameterizedThreadStart(this.ExportThread));
                    threadExport.IsBackground = true;
                    threadExport.Start(new ExportThreadOptions(options, temporaryExportPath));
                    string status = Sr.GetString("Export");
                    ProgressBar.ShowProgress(status, true);
                }
            }
        }
        
        /// <summary>
        /// Runs on a background thread. Every outcome hides the progress bar through Invoke, and
        /// failures are reported through ExportError on this thread rather than the UI thread.
        /// </summary>
        void ExportThread(Object parameter)
        {
            ExportThreadOptions exportThreadOptions = parameter as ExportThreadOptions;
            ExportOptions options = (exportThreadOptions != null) ? exportThreadOptions.Options : null;
            
            Thread.Sleep(250);

            if (options == null || !options.Valid)
            {
                ProgressBar progressBar = ProgressBar.GetInstance();
                HideProgressBarDelegate hideProgressBarDelegate = new HideProgressBarDelegate(progressBar.HideProgress);
                progressBar.Invoke(hideProgressBarDelegate);
                Trace.WriteLine(
                    "An invalid argument was passed to ExportThread! Export cannot continue!",
                    TraceLevel.Error
                );
                return;
            }
            
            Trace.WriteLine(" -- Sound Export -- ", TraceLevel.Info);
            Trace.WriteLine("Exporting to file \"" + options.FilePath + "\".", TraceLevel.Info);
            
            try
            {
                if (options.Tracks == null)
                {
                    // The file type comes from the real target name, because the temporary name
                    // has no audio extension.
                    Waveform.Export(exportThreadOptions.TemporaryPath, Waveform.FileTypeFromFileName(options.FilePath));
                }
                else
                {
                    ArrayList arrayList = new ArrayList(options.Tracks.Count);
                    foreach (TimelineData track in options.Tracks)
                    {
                        arrayList.Add(track);
                    }
                    Waveform.Export(exportThreadOptions.TemporaryPath, arrayList, Waveform.FileTypeFromFileName(options.FilePath));
                }
            
                if (options.FilePath != exportThreadOptions.TemporaryPath)
                {
                    // File.Move fails if the destination exists, so an existing target is first
                    // moved to another free temporary name and deleted. The finished export then
                    // takes its place.
                    if (File.Exists(options.FilePath)) {
                        string temporaryExportPath = GetTemporaryExportPath(options.FilePath);
                        File.Move(options.FilePath, temporaryExportPath);
                        File.Delete(temporaryExportPath);
                    }
                    File.Move(exportThreadOptions.TemporaryPath, options.FilePath);
                }

                // Marked only after the temporary file is moved into place, so a failed move
                // leaves the sound unmarked.
                if (options.MarkAsExported)
                {
                    ApplicationController.Instance.SoundController.MarkSoundAsExported(options.FilePath);
                }
                
                ProgressBar progressBar = ProgressBar.GetInstance();
                HideProgressBarDelegate hideProgressBarDelegate = new HideProgressBarDelegate(progressBar.HideProgress);
                progressBar.Invoke(hideProgressBarDelegate);
            }
            catch (FileNotFoundException ex)
            {
                Trace.WriteLine(ex, TraceLevel.Error);
                HideProgressBar();
                string message = string.Format(Sr.GetString("ExportError"), ex.FileName);
                OnExportError(new ExportErrorEventArgs(message));
            }
            catch (WavDestException ex)
            {
                Trace.WriteLine(ex, TraceLevel.Error);
                HideProgressBar();
                string message = Sr.GetString("UnknownError");
                // An inner FileNotFoundException selects a different message from other writer
                // errors; either message replaces the generic one.
                if (ex.InnerException != null && ex.InnerException is FileNotFoundException)
                {
                    message = Sr.GetString("WaveformWavdestNotFound");
                }
                else
                {
                    message = Sr.GetString("WaveformWavdestError");
                }
                OnExportError(new ExportErrorEventArgs(message));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex, TraceLevel.Error);
                HideProgressBar();
                string message = Sr.GetString("UnknownError");
                OnExportError(new ExportErrorEventArgs(message));
            }
            Trace.WriteLine(" -- Sound Export Done -- ", TraceLevel.Info);
        }
        /// <summary>
        /// Invoke blocks this thread until the bar's UI thread has run HideProgress.
        /// </summary>
        private void HideProgressBar()
        {
            ProgressBar progressBar;
            progressBar = ProgressBar.GetInstance();
            HideProgressBarDelegate hideProgressBarDelegate = new 
                HideProgressBarDelegate(progressBar.HideProgress);
            progressBar.Invoke(hideProgressBarDelegate);
        }

        /// <summary>
        /// Raised only when a handler is attached. Because ExportThread calls it, handlers run on
        /// the export thread.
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
