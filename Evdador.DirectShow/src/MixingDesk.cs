/*
 * Hosts audio playback, recording and export inside a Windows Forms control. PlayMedia combines
 * several compositions into one and keeps it in PlaybackComposition, while Composition holds the
 * edited mix that recordings are added to. GetPlayState, WndProc and Stop use the playing
 * composition when one is set and fall back to the edited one otherwise. A thread-pool timer polls
 * the playing composition and raises UpdatePlaybackProgress under a static lock, and stopping that
 * indicator clears PlaybackComposition. Recording runs RecordStart, optionally RecordPause, then
 * RecordStop, with m_PlayState and m_pRecordingFile carrying the state between those calls.
 */
using System;
using System.Windows.Forms;
using System.Runtime;
using System.Collections.Generic;


using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Evdador.DirectShow
{
    // ---------------------------------------------------------------------------
    public partial class MixingDesk : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Private window message in the application range (0x8000 and up); WndProc treats its
        /// arrival as a sign that the active composition has graph events to handle.
        /// </summary>
        private const int WM_GRAPHNOTIFY = 0x8004;

        /// <summary>
        /// Static, so one lock is shared by every MixingDesk; the Lock property creates it on first
        /// use rather than here.
        /// </summary>
        private static Object m_lock = null;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
        /// OnPlaybackTimerEvent runs alongside the control's other code.
        /// </summary>
        private Timer m_pPlaybackTimer = null;
        /// <summary>
        /// Set by PlayMedia and cleared by StopPlaybackIndicator; while set it takes priority over
        /// m_pComposition.
        /// </summary>
        private Composition m_pPlaybackIndicatorComposition = null; // Holds composition reference which is being played.
        private Composition m_pComposition = null;

        /// <summary>
        /// One progress object reused on every tick: the composition overwrites it each time, and
        /// every event receives this same reference.
        /// </summary>
        private PlaybackProgress m_pPlaybackTimeInfo = null;
        private PlaybackProgressUpdatedEventHandler m_pUpdatePlaybackProgress = null;

        private float m_originalSelectionStart = 0.0f;
        private float m_originalSelectionEnd = 0.0f;

        protected static Object Lock
        {
            get
            {
                // If two threads see null together, both build an object, but CompareExchange
                // stores only the first and both then return that stored one.
                if (m_lock == null)
                {
                    Object lockForCreation = new object();
                    Interlocked.CompareExchange(ref m_lock, lockForCreation, null);
                }
                return m_lock;
            }
        }

        
        private AudioCapture m_pAudioCapture = null;
        private String m_pRecordingFile =null;
        /// <summary>
        /// Only Recording versus anything else matters here; GetPlayState asks the compositions for
        /// every other state.
        /// </summary>
        private PlayState m_PlayState = PlayState.Stopped;
        
        public MixingDesk()
        {
            m_pUpdatePlaybackProgress = null;
            m_pAudioCapture = new AudioCapture();
            m_pRecordingFile = null;
            m_PlayState = PlayState.Stopped;

            // The edited mix that RecordStop adds tracks to; it lasts as long as the control,
            // unlike the per-call compositions built by PlayMedia and Export.
            m_pComposition = new Composition(this);

            // Create the timer that drives the playback indicator.
			m_pPlaybackTimer = new Timer( 50/*milliseconds*/ );
			// Stays off until StartPlaybackIndicator runs, which also replaces the 50 ms interval
			// with its own.
			m_pPlaybackTimer.Enabled = false;

            m_pPlaybackIndicatorComposition = null;
            m_pPlaybackTimeInfo = new PlaybackProgress();

            m_pPlaybackTimer.Elapsed += new ElapsedEventHandler(OnPlaybackTimerEvent); 
        }

        // ---------------------------------------------------------------------------
        public void ForceRepaint()
        {
            this.Update();
        }

        // ---------------------------------------------------------------------------	
        public int PlayMedia(List<CompositionData> pCompositionDataList, int masterVolume )
        {
            return PlayMedia( pCompositionDataList, null, 0, masterVolume);
        }

        // ---------------------------------------------------------------------------	
        public int PlayMedia(List<CompositionData> pCompositionDataList, CompositionData pBackgroundTrackData, long backingTrackOffset, int masterVolume )
        {
            long duration = 0;
            // Merges the list and the optional backing track into one data set and writes the
            // combined length into duration, in DirectShow's 100-nanosecond units.
            CompositionData pCombinedData = Composition.CombineCompositions(pCompositionDataList, ref duration, pBackgroundTrackData, backingTrackOffset );

            Composition pPreviousComposition = this.PlaybackComposition;
            if ( pPreviousComposition != null )
                pPreviousComposition.Stop();

            Composition pMediaComposition = new Composition(this);
            pMediaComposition.Play(pCombinedData, backingTrackOffset, -1, masterVolume );

            // Publishing it here makes GetPlayState, WndProc, Stop and the timer follow this
            // composition instead of the edited one.
            this.PlaybackComposition = pMediaComposition;


            // There are 10,000,000 units per second, so a duration of 25,000,000 gives 2.5 s.
            double durationInSeconds = ((double)duration)/10000000d;

            // Math.Round rounds halves to even, so 2.5 s returns 2 and 3.5 s returns 4; anything
            // under 0.5 s rounds to 0 and is raised to the minimum of 1.
            return (int)(Math.Round(durationInSeconds) < 1 ? 1 : Math.Round(durationInSeconds));
        }

        // ---------------------------------------------------------------------------
        public void Stop()
        {
            if (this.PlaybackComposition != null)
                this.PlaybackComposition.Stop();

            if (this.Composition != null)
                this.Composition.Stop();

            // Also drops PlaybackComposition and sends a cleared progress event, but only while
            // the indicator timer is running.
            StopPlaybackIndicator();
        }

        // ---------------------------------------------------------------------------	
        public PlayState GetPlayState()
        {
            // Stays Error when no composition exists or when the capture reports a state not
            // handled below.
            PlayState playState = PlayState.Error;

            switch ( m_PlayState )
            {
                // While recording, the capture device's own state decides, so a capture that has
                // turned off reports Stopped even though m_PlayState is still Recording.
                case PlayState.Recording:
                {
                    AudioCapture pAudioCapture = this.m_pAudioCapture;

                    if ( pAudioCapture != null )
                    {
                        switch ( pAudioCapture.State )
                        {
                            case AudioCaptureState.Off:
                                playState = PlayState.Stopped;
                                break;
                            case AudioCaptureState.Streaming:
                                playState = PlayState.Recording;
                                break;
                            case AudioCaptureState.Paused:
                                playState = PlayState.RecordingPaused;
                                break;
                        }
                    }
                    break;
                }
                default:
                {
                    // Outside recording the playing composition is used, and the edited one is the
                    // fallback.
                    Composition pComposition = this.PlaybackComposition;

                    if ( pComposition == null )
                        pComposition = this.Composition;

                    if ( pComposition != null )
                        playState = pComposition.GetPlayState();

                    break;
                }
            }

            return playState;
        }

        // ---------------------------------------------------------------------------
        protected override void WndProc( ref Message pMsg )
        {
            // The base handler runs first for every message; graph events are then handled by
            // whichever composition is active, the same choice GetPlayState makes.
            base.WndProc(ref pMsg);

            if ( pMsg.Msg == WM_GRAPHNOTIFY )
            {
                Composition pComposition = this.PlaybackComposition;

                if ( pComposition == null )
                    pComposition = this.Composition;

                if ( pComposition != null )
                    pComposition.HandleEvents();
            }
        }

        // ---------------------------------------------------------------------------	
        public void RecordStart( FileType format )
        {
            if ( m_pAudioCapture != null )
            {
                // Get unique temp name
                String tempSoundFilename = ConvertedFileManager.GetUniqueTempSoundFilename( format );

			    // Streaming into the temp file starts at once; the file becomes a track only when
			    // RecordStop runs.
			    m_pAudioCapture.StreamToFile( tempSoundFilename, null, format );
                m_pRecordingFile = tempSoundFilename; // Save recording file to be used by RecordStop
                // From here on GetPlayState asks the capture device instead of the compositions.
                m_PlayState = PlayState.Recording;
                
                // Registered as soon as streaming starts, before RecordStop decides whether the
                // recording becomes a track.
                Waveform.FileManager.AddRecordedFile( tempSoundFilename );
            }
        }

        // ---------------------------------------------------------------------------	
        public bool RecordStop( List<Highlight> pHighlights, int selectedTrack, long selectionStart, long selectionEnd)
        {
            // Uses the derived state, so if the capture has already switched off, this returns
            // false and the file is not added.
            PlayState playState = GetPlayState();

            if ( playState == PlayState.Recording || playState == PlayState.RecordingPaused )
            {
                AudioCapture pAudioCapture = this.m_pAudioCapture;

                if ( pAudioCapture != null && m_pRecordingFile != null )
                {
                    if ( playState == PlayState.RecordingPaused )
                    {
                        // The graph must be running to disconnect the recording filter
                        pAudioCapture.Pause(); 
                    }

                    // m_PlayState is reset before StopStream, so from this point GetPlayState
                    // reports through the compositions again.
                    m_PlayState = PlayState.Stopped;
                    m_pAudioCapture.StopStream();


                    // The finished file goes onto selectedTrack of the edited composition, between
                    // selectionStart and selectionEnd, along with the highlight list.
                    this.Composition.AddTrack(m_pRecordingFile, selectedTrack, selectionStart, selectionEnd, pHighlights );

                    // Clearing the path makes RecordPause and a repeated RecordStop do nothing
                    // until the next RecordStart.
                    m_pRecordingFile = null;

                    return true;
                }
            }

            return false;
        }

        // ----------------------------------------------------------------------------	
        public void RecordPause()
        {
            AudioCapture pAudioCapture = this.m_pAudioCapture;

            // Acts only between RecordStart and RecordStop, which is when m_pRecordingFile is set.
            if ( pAudioCapture != null && m_pRecordingFile != null )
                pAudioCapture.Pause();
        }

        // ---------------------------------------------------------------------------	
        public void MarkForRebuild()
        {
            if ( this.Composition != null )
                this.Composition.MarkForRebuild();
        }

        // ---------------------------------------------------------------------------	
        public void Export(String pFilePath, CompositionData pData, bool bApplyVolumeEnvelope, FileType format )
        {
            if ( pData != null )
            {
                List<CompositionData> pList = new List<CompositionData>();
                pList.Add(pData);

                // A null pData exports nothing; otherwise it is wrapped as a one-item list with no
                // backing chapter.
                this.Export( pFilePath, pList, bApplyVolumeEnvelope, format, null);
            }
        }

        // ---------------------------------------------------------------------------
        public void Export( String pFilePath, CompositionData pData, FileType format )
        {
            Export( pFilePath, pData, true, format );
        }

       // ---------------------------------------------------------------------------	
        public String Export( String pFilePath, List<CompositionData> pCompositionDataList, bool bApplyVolumeEnvelope, FileType format, CompositionData pBackingChapterData )
        {
            String retVal = null;

            // Nothing is written when the list is null, the format is Unknown or
            // Timeline.FileInUse reports the target busy; the caller sees this as a null return.
            if ( pCompositionDataList != null && 
                format != FileType.Unknown && 
                !Timeline.FileInUse(pFilePath) )
            {
                // A separate composition built with null instead of this control, so the export
                // does not go through either composition this control holds.
                Composition pComposition = new Composition(null);

                long duration = 0;

                // Offset 0 places the backing chapter at the start, unlike PlayMedia, which takes
                // the offset from its caller.
                pComposition.Data = Composition.CombineCompositions(pCompositionDataList, ref duration, pBackingChapterData, 0 );
                pComposition.Export(pFilePath, format, bApplyVolumeEnvelope, false );

                retVal = pFilePath;
            }

            return retVal;
        }

        // ---------------------------------------------------------------------------	
        public String Export( String pFilePath, List<CompositionData> pCompositionDataList, FileType format )
        {
            return Export( pFilePath, pCompositionDataList, true, format, null );
        }

        // ---------------------------------------------------------------------------	
        public void Export(String pFilePath, bool bApplyVolumeEnvelope, FileType format )
        {
            // Same guards as the list export plus a null path check, but with no return value to
            // show whether anything was written.
            if (  pFilePath != null && 
                  format != FileType.Unknown && 
                  !Timeline.FileInUse(pFilePath) )
            {
                Composition pComposition = this.Composition;
                if ( pComposition != null )
                    pComposition.Export(pFilePath, format, bApplyVolumeEnvelope, false);
            }
        }

        // ---------------------------------------------------------------------------
        public void Export( String pFilePath, FileType format )
        {
            Export( pFilePath, true, format );
        }

        // ---------------------------------------------------------------------------
        public static CompositionData CopyCompositionData(CompositionData pCompositionData)
        {
            return Composition.CopyCompositionData(pCompositionData);
        }

        // ---------------------------------------------------------------------------
        protected void DeleteTempFiles()
        {
            // Clears the edited mix first, then the playing composition if one is set.
            if ( this.Composition != null )
                this.Composition.Clear();


            if ( this.PlaybackComposition != null )
                this.PlaybackComposition.Clear();
        }


        // ---------------------------------------------------------------------------
        // Composition reference holder for uninterrupted playback
        protected Composition PlaybackComposition
        {
            get { return m_pPlaybackIndicatorComposition; }
            set { m_pPlaybackIndicatorComposition = value; }
        }

        // ---------------------------------------------------------------------------
        protected void StartPlaybackIndicator( long nDuration, double nInterval )
        {
            // A running timer is left as it is, so a second start neither resets progress nor
            // changes the interval.
            if ( m_pPlaybackTimer != null && m_pPlaybackTimer.Enabled == false )
            {
                // Reset the playback time variables
                m_pPlaybackTimeInfo.Reset();
                // nDuration becomes the total that progress is measured against; nInterval is in
                // milliseconds, as System.Timers.Timer expects.
                m_pPlaybackTimeInfo.TotalDuration = nDuration;

                m_pPlaybackTimer.Interval = nInterval;
                m_pPlaybackTimer.Start();
            }
        }

        // ---------------------------------------------------------------------------
        protected void StopPlaybackIndicator()
        {
            if ( m_pPlaybackTimer != null && m_pPlaybackTimer.Enabled == true )
            {
                m_pPlaybackTimer.Stop();
                // Dropping the playing composition makes GetPlayState and WndProc fall back to the
                // edited one.
                this.PlaybackComposition = null;

                if ( UpdatePlaybackProgress != null )
                {
                    // A null TimeInfo with a last position of 0 tells handlers the indicator has
                    // been cleared.
                    PlaybackProgressUpdatedEventArgs args = new PlaybackProgressUpdatedEventArgs(null, 0);

                    if ( args != null )
                        UpdatePlaybackProgress( this, args );
                }
                this.Invalidate();
            }
        }

        // ---------------------------------------------------------------------------
        protected override void Dispose( bool disposing )
        {
            // A running indicator timer would go on firing at the disposed control.
            if ( disposing && m_pPlaybackTimer != null )
            {
                m_pPlaybackTimer.Stop();
                m_pPlaybackTimer.Elapsed -= new ElapsedEventHandler(OnPlaybackTimerEvent);
                m_pPlaybackTimer.Dispose();
            }
            base.Dispose( disposing );
        }

        // ---------------------------------------------------------------------------
        protected PlaybackProgressUpdatedEventHandler UpdatePlaybackProgress
        {
            get { return m_pUpdatePlaybackProgress; }
            set { m_pUpdatePlaybackProgress = value; }
        }

        // ---------------------------------------------------------------------------	
        /// <summary>
        /// Holds reference to the mixerdesk
        /// </summary>
        protected Composition Composition
        {
            get { return m_pComposition; }
            set { m_pComposition = value; }
        }

        // ---------------------------------------------------------------------------
        // Holds the timer reference
		protected Timer PlaybackTimer
        {
            get { return m_pPlaybackTimer; }
        }
		

        // ---------------------------------------------------------------------------
        private void InitializeComponent()
        {
            // MixingDesk
        }

		// ---------------------------------------------------------------------------	
		private void OnPlaybackTimerEvent( object source, ElapsedEventArgs e )
		{
			// Serialises ticks across all MixingDesk instances through the shared static lock.
			Monitor.Enter( Lock );
			try
			{

            if ( UpdatePlaybackProgress != null )
            {
                Composition pComposition = this.m_pPlaybackIndicatorComposition;

                if ( pComposition != null )
                {
                    PlayState playState = pComposition.GetPlayState();

                    switch( playState )
                    {
                      case PlayState.Paused: // Don't update timer indicator
                        break;
                      case PlayState.Playing: // Update timer indicator
                      {
                        // Captured before the composition overwrites the shared progress object,
                        // so handlers get both positions; a last position of 5,000,000 and a new
                        // CurrentTime of 5,500,000 means 0.05 s of playback.
                        long lastPosition = m_pPlaybackTimeInfo.CurrentTime;

                        pComposition.GetPlaybackTimeInfo( this.m_pPlaybackTimeInfo );
                        
                        PlaybackProgressUpdatedEventArgs args = new PlaybackProgressUpdatedEventArgs( this.m_pPlaybackTimeInfo, lastPosition );
                        
                        if ( args != null )
                            UpdatePlaybackProgress( this, args );

                        break;
                      }
                      default: // Clear the timer indicator
                        // Any state other than Paused or Playing, such as Stopped or Error, stops
                        // the timer and releases the playing composition.
                        StopPlaybackIndicator();
                        break;
                    }
                }
            }

			}
			finally
			{
				Monitor.Exit( Lock );
			}
        }

       
    }
}
