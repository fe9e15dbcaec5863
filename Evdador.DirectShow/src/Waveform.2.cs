using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Drawing2D;
using System.Timers;
using Evdador.DirectShow;

namespace Evdador.DirectShow
{
	/// <summary>
	/// Display the waveform associated with the timeline and perform various
	/// editing operations.
	/// </summary>
	public partial class Waveform : UserControl
	{
		#region Member variables...
		private const int WM_PROGRESSBAR_SETPOS = 0x8001;
		private const int WM_GRAPHNOTIFY = 0x8004;

		[DllImport("user32.dll", CharSet = CharSet.Ansi)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		private Color m_SelectionColour = Color.FromArgb(150, Color.Black);
		private Color m_CuePointColour = Color.Black;
		private Color m_WaveformColour = Color.Green;
		private Color m_RMSWaveformColour = Color.LightGreen;
		private Color m_DatumLineColour = Color.Black;
		private Color m_PlaybackIndicatorColour = Color.DarkBlue;

		private int m_WaveWidth;									// total width of waveform component
		private Timeline m_pWaveTimeline;							// currently displayed timeline

		private int m_BaseWidth;
		private int m_BaseHeight;

		private float m_originalSelectionStart;						// used by playback incidator
		private float m_originalSelectionEnd;

		private System.ComponentModel.Container components = null;

		// Keep track of converted files (e.g. mp3 to wav) 
		private ArrayList m_pConvertedFileList;						// The returned list contains one ConvertedFiles object for each file

		// Timelines being used...
		private ArrayList m_pTimelineList;
		private int m_CurrentTimelineIndex;
		private Timeline m_pTempTimeline;							// Used for preview selections

		// Mouse events
		private bool m_dragging;
		private int m_dragStartPos;
		private int m_dragMouseDown;

		// file token for single track files added to the timeline
		private bool m_loadedFile;
		private int m_progress;

		private bool m_calculateScale;
		private bool m_bPaintPlaybackIndicator;
		private bool m_bRebuildWaveformPath;						// work around for when RebuildWaveformPath is set prior to the waveform's loading
		private WaveformStyle m_WaveformStyle;
		private bool m_PaintDatumLine;
		private bool m_ShowingHighlights;

		// Record 
		private AudioCapture m_pAudioCapture;
		private string m_pRecordingFile;
		private PlayState m_PlayState;
		
		// Temp file management
		private ArrayList m_pTempFileList;

		// Progress bar for loading Timeline
		private IntPtr m_ProgressbarHandle = (IntPtr)0;

		// Playback indicator during playback...
		private double m_PlaybackTimerInterval = 50;				// Approximately 20 times a second
		private System.Timers.Timer m_pPlaybackTimer;
		private PlaybackTime m_pPlaybackTimeInfo;
		private Timeline m_pPlaybackIndicatorTimeline;

		private static object m_Lock;

		#endregion Member variables

		#region Initialise

		public Waveform()
		{
			InitializeComponent();

			m_pTimelineList = new ArrayList();
			m_pTempTimeline = null;

			// Create a new timeline...
			CreateNewTimeline(true);
			m_dragging = false;
			m_dragStartPos = 0;
			m_dragMouseDown = -1;

			m_bRebuildWaveformPath = true;

			m_WaveformStyle = Evdador.DirectShow.WaveformStyle.Solid;
			m_PaintDatumLine = false;
			m_ShowingHighlights = false;

			m_pAudioCapture = new AudioCapture();
			m_PlayState = PlayState.Stopped;
			m_pRecordingFile = null;
			m_pTempFileList = null;

			m_bPaintPlaybackIndicator = true;
			PlaybackTimerInterval = 50;
			m_pPlaybackTimer = new System.Timers.Timer(PlaybackTimerInterval);
			m_pPlaybackTimeInfo = new PlaybackTime();

			m_pPlaybackTimer.Elapsed += new ElapsedEventHandler(OnPlaybackTimerEvent);
			m_pPlaybackIndicatorTimeline = null;

			// Must use double buffering so the playback indicator works without flickering
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);

			// Set the highlight colour to default black so it can be detected later...
			Timeline pHighlightTimeline = GetCurrentTimeline();
			if (pHighlightTimeline != null)
			{
				pHighlightTimeline.HightlightDefaultColour = Color.Black;
			}

			m_pConvertedFileList = new ArrayList();

			//
			// Init base size - alway takes zero monitor
			//
			Screen[] screen = Screen.AllScreens;
			if (screen != null)
			{
				m_BaseWidth = screen[0].Bounds.Width;
				m_BaseHeight = screen[0].Bounds.Height;
			}
			else
			{
				m_BaseWidth = 1280;
				m_BaseHeight = 1024;
			}
		}

		#endregion Initialise

		/// <summary>
		/// Forces the invalidated areas of the component to be repainted now
		/// </summary>
		public void ForceRepaint()
		{
			Update();
		}

		#region Playback...

		public void Play()
		{
			if (m_pTempTimeline != null)
			{
				m_pTempTimeline.Play();
				StartPlaybackIndicator(m_pTempTimeline);
			}
			else
			{
				Timeline pTimeline = GetCurrentTimeline();
				if (pTimeline != null)
				{
					pTimeline.Play();
					StartPlaybackIndicator(pTimeline);
				}
			}
		}

		public void PlayTimelines(ArrayList pTimelineDataList)
		{
			if (pTimelineDataList != null)
			{
				// The preview stops and replaces any earlier temp timeline.
				if (m_pTempTimeline != null)
				{
					m_pTempTimeline.Stop();
				}
				m_pTempTimeline = new Timeline(this, false);
				if (m_pTempTimeline != null)
				{
					// Combine the timelines...
					m_pTempTimeline.CombineTimelines(pTimelineDataList);

					// Play it...
					m_pTempTimeline.Play();
					StartPlaybackIndicator(m_pTempTimeline);
				}
			}
		}

		public void Pause()
		{
			if (m_pTempTimeline != null)
			{
				m_pTempTimeline.Pause();
			}

			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.Pause();
			}
		}

		public void Stop()
		{
			// Stopping clears the preview timeline, so later Play calls use the current timeline
			// again.
			if (m_pTempTimeline != null)
			{
				m_pTempTimeline.Stop();
				m_pTempTimeline = null;
			}

			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.Stop();
			}

			// Turn off the playback indiator
			StopPlaybackIndicator();

			// Ensure we stop any recording too
			RecordStop();
		}

		/// <summary>
		/// Interrogates the Timeline for its current play state
		/// </summary>
		public PlayState GetPlayState()
		{
			if (m_pTempTimeline != null)
			{// Must have a temp timeline for preview purposes
				return m_pTempTimeline.GetPlayState();
			}

			// No temp timeline so retur the state of the current timeline...
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				PlayState timelineState = pTimeline.GetPlayState();

				// While recording, the capture state takes priority over the playback state of the
				// timeline.
				if (m_pAudioCapture != null && m_PlayState == PlayState.Recording)
				{
					//
					// Check more accurately if recording...
					//
					AudioCaptureState state = m_pAudioCapture.State;
					switch (state)
					{
						case AudioCaptureState.Ready:
							return PlayState.Stopped;
						case AudioCaptureState.Streaming:
							return PlayState.Recording;
						case AudioCaptureState.Paused:
							return PlayState.RecordingPaused;
					}
				}

				return timelineState;
			}

			return PlayState.Error;
		}

		public PlayState GetPlayStateTempTimeline()
		{
			if (m_pTempTimeline != null)
			{// Must have a temp timeline for preview purposes
				return m_pTempTimeline.GetPlayState();
			}

			return PlayState.Error;
		}
		#endregion Playback...

		#region Selection and cursor move...
		/// <summary>
		/// Determines if the user has selected part of the waveform
		/// </summary>
		public bool IsSelection()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				float finish = 0.0f;
				float start = 0.0f;

				// Get the selection represented by two numbers between zero and 100.
				// When they are the same there is a vertical cursor line, where they differ it is a selection
				pTimeline.GetSelection(ref start, ref finish);

				// A finish above zero is the sign of a selection; a cue point has finish 0
				// whatever its start.
				if (start >= 0 && finish > 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets the current location of the cursor or selection and redraws that part of the UI.
		/// </summary>
		/// <param name="mouseStartX">the pixel for the left mouse-click</param>
		/// <param name="mouseSndX">and a right one, when a selection is being made</param>
		public void SetSelection(int mouseStartX, int mouseSndX)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				int pixelFinish;
				int pixelStart;
				float percentSelectionFinish = 0;
				// Get existing selection...
				float percentSelectionStart = 0;
				float percentMouseStart = 0;
				float percentMouseFinish = 0;															// The percentage of the ctrl width that has been hit with the mouse

				//
				// Swap as required so the lowest value is the left-hand mouse-hit and the greater is the right
				//
				if (mouseSndX != -1 && mouseSndX < mouseStartX )
				{
					int k = mouseSndX;
					mouseSndX = mouseStartX;
					mouseStartX = k;
				}

				if (mouseStartX < 0)
				{
					mouseStartX = 0;
				}

				if (mouseSndX > this.Width)
				{
					mouseSndX = this.Width;
				}
				//
				// Lets do the calculation for the starting pixel placement
				//
				// First of all get the ctrl size in number of pixels
				if (mouseStartX != 0)
				{
					// The position is turned into a percentage of the control width, 0 to 100,
					// because the timeline stores selections that way. Example: x 200 on a
					// 400-pixel control gives 50.
					percentMouseStart = ((float) mouseStartX / (float) Width) * 100.0F;
				}
				if (mouseSndX != 0)
				{
					percentMouseFinish = ((float) mouseSndX / (float) Width) * 100.0F;
				}
				// if there's an explicit mouse-up position then use it, otherwise use current value
				if (mouseSndX >= this.Width)
				{
					percentMouseFinish = 100;
				}
				//
				// Do we have an existing selection?
				//
				pTimeline.GetSelection(ref percentSelectionStart, ref percentSelectionFinish);

				// The previous selection is turned back into pixels only to work out how much to
				// repaint. A zero finish means it was just a cue point.
				percentSelectionStart = this.Width * (percentSelectionStart * 0.01f);
				if (percentSelectionFinish == 0)
				{
					percentSelectionFinish = percentSelectionStart;
				}
				else
				{
					percentSelectionFinish = this.Width * (percentSelectionFinish * 0.01f);
				}

				Int32 prevStart = (Int32) percentSelectionStart;

				Int32 beginCalc;
				if (prevStart < mouseStartX)
				{
					beginCalc = prevStart;
				}
				else
				{
					beginCalc = mouseStartX;
				}
				// The repaint area spans both the old and the new selection, plus 4 pixels each
				// side for the cue point arrows, so the old highlight is erased too.
				pixelStart = beginCalc - 4;

				if (mouseSndX == -1)
				{
					Int32 prevFinish = (Int32)percentSelectionFinish;
					pixelFinish = prevFinish > mouseStartX ? prevFinish : mouseStartX;
					pixelFinish = pixelFinish + 4;
				}
				else
				{
					Int32 prevFinish = (Int32)percentSelectionFinish;
					pixelFinish = prevFinish > mouseSndX ? prevFinish : mouseSndX;
					pixelFinish = pixelFinish + 4;
				}

				if (percentMouseFinish < 0)
				{
					percentMouseFinish = 0;
				}

				// Set the selection...
				pTimeline.SetSelection(percentMouseStart, percentMouseFinish);

				// Calculate currecnt number of pixels selected (adding on 4 for the indicator arrow width)
				Rectangle rect = new Rectangle(pixelStart - 2, 0, (pixelFinish - pixelStart) + 4, this.Height + 2);

				// repaint the selection
				this.Invalidate(rect);
			}
		}

		/// <summary>
		/// Takes care of dhowing progress on the loading screen
		/// </summary>
		public void Progress(int pixelIndex, int pixel)
		{
			int percentageComplete;
			float divider;

			if (LoadedFile)
			{
				divider = 10;
			}
			else
			{
				divider = 100;
			}
			
			// When LoadedFile is true the progress fills the last 10 percent after 90; otherwise
			// it covers 0 to 100. Example: pixel 50 of 100 gives 95 or 50.
			percentageComplete = (int)(pixelIndex * divider / pixel);

			if (LoadedFile)
			{
				// Take into account the waveform was already loaded and 
				// 90 percent of progress bar has been completed
				percentageComplete += 90;
			}

			// A message is sent only when the whole percentage changes, to keep cross-thread
			// traffic to the progress bar low.
			if (this.m_progress != percentageComplete)
			{
				IntPtr progressbarHandle = GetProgressBarHandle();
				SendMessage(progressbarHandle, WM_PROGRESSBAR_SETPOS, (IntPtr)percentageComplete, IntPtr.Zero); 

				this.m_progress = percentageComplete;
			}
		}
		#endregion Selection and cursor move...
        #region Clear Selection...
		/// <summary>
		/// Determines if the user has made a selection 
		/// </summary>
		/// <returns>A Boolean indicating whether the selection can be cleared</returns>

		public bool CanClearSelection()
		{		
			//
			// Get existing selection...
			//
			Timeline pTimeline = GetCurrentTimeline();
			if(pTimeline != null)
			{
				float finish=0;
				float start=0;

				pTimeline.GetSelection(ref start, ref finish);

				// A start above zero with a zero finish is only a moved cue point, but it still
				// counts as something to clear, unlike in IsSelection.
				if(start > 0 || finish > 0)
				{
					return true;
				}
			}
			return false;			
		}
        #endregion Clear Selection...
        #region MoveWaveform...
		public void MoveCuePoint(int movePixels,CuePoint cuePoint)
		{			
			//
			// Get existing selection...
			//

			Timeline pTimeline = GetCurrentTimeline();
			// pTimeline is used without a null check, unlike in the other members.
			float finish = 0.0f;
			float start = 0.0f;
			bool isEnd;
			
			// cuePoint is a flags value; Start and End can both be set to move the whole
			// selection.
			isEnd=(cuePoint & CuePoint.End)==CuePoint.End;

			pTimeline.GetSelection(ref start,ref finish);

			if((cuePoint & CuePoint.Start) == CuePoint.Start)
			{
			
				//if selection is zero then we start from beginning
				if(finish==0 && !isEnd)
				{
					finish=start;
				}

				// The percentage goes to pixels, is moved, then goes back to a percentage and is
				// clamped to 0..100. Example: width 400, start 50, move +40 gives 60.
				float PrevPixelsStart=this.Width*0.01f*start + movePixels;
				start=PrevPixelsStart/Width*100;

				if(start<=0)
				{
					start=0;	
				}
				else if(start>=100)
				{
					start=100;
				}
			}

			
			if(isEnd)
			{
				if(finish==0)
				{
					finish=start;	
				}

				float PrevPixelsFinish=this.Width*0.01f*finish + movePixels;
				finish=PrevPixelsFinish/Width*100;

				if(finish<=0)
				{
					finish=0;	
				}
				else if(finish>=100)
				{
					finish=100;
				}
			}
			// Set the selection...
			pTimeline.SetSelection(start,finish);

			this.Invalidate();
		}
        #endregion MoveWaveform...
        #region Delete...

		/// <summary>
		/// Deletes a selection from the timeline and repaints the picture.
		/// </summary>
		public virtual void Delete(bool bRepaint)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				float actualWidthPlayedInPixels = pTimeline.Delete();
				// A returned position of 100 is at the very end of the timeline, so the cursor is
				// reset to the beginning instead.
				if (actualWidthPlayedInPixels == 100.0F)
				{
					actualWidthPlayedInPixels = 0.0F;
				}

				// A finish of 0 leaves a cue point at the position returned by Delete.
				pTimeline.SetSelection(actualWidthPlayedInPixels, 0.0F);


				if (bRepaint)
				{
					WaveformInvalidate(true /* Samples*/, true /* Graphics Path*/);
				}
			}
		}

		public virtual void Delete()
		{
			Delete(true);				// Defaulted to TRUE
		}
		#endregion Delete...

		#region Trim...

		public virtual void Trim(bool bRepaint)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.Trim();
				pTimeline.SetSelection((float)0.0, (float)0.0);
				if (bRepaint)
				{
					WaveformInvalidate(true);
				}
			}
		}

		public virtual void Trim()
		{
			Trim(true);				// Default to Repaint
		}
		#endregion Trim...

		#region Track Manipulation (Add, Copy, Paste, Cut, Record)...

		public virtual TimelineData AddTrack(string pFilePath, bool useTempTimeline, bool turnPlayBackOff, bool bRepaint)
		{
			// Tracks are always added as WAV; an MP3 path is changed to the path of the converted
			// file first.
			pFilePath = ConvertMP3ToWAV(pFilePath);

			//
			// Create and existing timeline...
			//
			if (useTempTimeline)
			{
				// A separate timeline is used so the file is read into timeline data without
				// changing what is shown; the caller gets only its data.
				Timeline pTempTimeline = new Timeline(this, false, turnPlayBackOff);

				pTempTimeline.AddTrack(pFilePath, null);

				// Make sure the resources of the additional track gets 
				// rendered and drawn
				pTempTimeline.GetNewSamples = true;
				pTempTimeline.RebuildWaveformPath = true;

				return pTempTimeline.GetTimelineData();
			}
			else
			{
				AddTrack(pFilePath, bRepaint);
			}

			return null;
		}

		public virtual TimelineData AddTrack(string pFilePath, bool useTempTimeline, bool turnPlayBackOff)
		{
			return AddTrack(pFilePath, useTempTimeline, turnPlayBackOff, true);				// Defaulted to TRUE
		}

		public virtual void AddTrack(String pFilePath, ArrayList pHighlights, bool bRepaint)
		{
			// try and convert it to wav if pFilePath is an mp3...
			pFilePath = ConvertMP3ToWAV(pFilePath);

			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null && pFilePath != null)
			{			
				// An empty highlight list is treated the same as no highlights.
				if (pHighlights != null && pHighlights.Count < 1)
				{
					pHighlights = null;
				}

				float fEndTimelinePosition = pTimeline.AddTrack(pFilePath, pHighlights);

				// Set the selection to the last part of the track added
				// ready to display it
				pTimeline.SetSelection(fEndTimelinePosition, 0);

				if (bRepaint)
				{
					WaveformInvalidate( true /* Samples*/, true /* Graphics Path*/);
				}
			}
		}

		public virtual void AddTrack(String pFilePath, ArrayList pHighlights)
		{
			AddTrack(pFilePath, pHighlights, true);				// Defaulted to TRUE
		}

		public virtual void AddTrack(String pFilePath, bool bRepaint)
		{
			ArrayList pHighlights = new ArrayList(0);
			AddTrack(pFilePath, pHighlights, bRepaint);
		}

		public virtual void AddTrack(String pFilePath)
		{
			AddTrack(pFilePath, true);				// Defaulted to true (repaint the waveform)
		}

		public virtual void AddTrackToTimelineData(string pFilePath, TimelineData pTimelineData, bool bRepaint)
		{
			if (pFilePath != null && pTimelineData != null)
			{
				TimelineData pTempTimelineData = AddTrack(pFilePath, true, true, bRepaint);
				// AddTrack with useTempTimeline true always returns data, so only the track list
				// is copied into the caller's object and its other fields stay as they were.
				pTimelineData.TrackList = pTempTimelineData.TrackList;
			}
		}

		public virtual void AddTrackToTimelineData(string pFilePath, TimelineData pTimelineData)
		{
			AddTrackToTimelineData(pFilePath, pTimelineData, true);
		}

		public virtual bool CanCopy()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.CanCopy();
			}
			return false;
		}

		public virtual TimelineData Copy()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.Copy();
			}
			return null;
		}


		public static TimelineData CopyTimelineData(TimelineData original)
		{
			return Timeline.CopyTimelineData(original);
		}

		public virtual TimelineData Cut(bool bRepaint)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				float actualWidthPlayedInPixels = 0.0F;
				TimelineData pTimelineData = pTimeline.Cut(ref actualWidthPlayedInPixels);

				pTimeline.SetSelection(actualWidthPlayedInPixels, 0.0F);

				if (bRepaint)
				{
					WaveformInvalidate(true /* using new timeline so regenerate */);
				}
				return pTimelineData;
			}

			return null;
		}

		public virtual TimelineData Cut()
		{
			return Cut(true);						// Repaint
		}

		public virtual void Paste(TimelineData pTimelineData, bool bRepaint)
		{
			if (pTimelineData != null)
			{
				Timeline pTimeline = GetCurrentTimeline();
				if (pTimeline != null)
				{
					float actualWidthPlayedInPixels = pTimeline.Paste(pTimelineData);

					pTimeline.SetSelection(actualWidthPlayedInPixels, 0.0F);

					if (bRepaint)
					{
						WaveformInvalidate(true /* New timeline created so regenerate*/);
					}
				}
			}
		}

		public virtual void Paste(TimelineData pTimelineData)
		{
			Paste(pTimelineData, true);
		}
	
		/// <summary>
		/// Starts a new recording and passes the details of the codec to use
		/// </summary>
		/// <param name="compressor">A GUID specifying the codec</param>
		public void RecordStart(Guid compressor)
		{
			if (m_pAudioCapture != null)
			{
				//
				// Start streaming to file...
				//

				// Get a temp filepath...
				string pTempFilepath = GetUniqueTempSoundFilename(FileType.Mp3);

				// Recording always goes to a temp file with an MP3 name. The file is added to the
				// temp list and is deleted when the control is disposed.
				m_pAudioCapture.StreamToFile(pTempFilepath, null, ref compressor);

				m_pRecordingFile = pTempFilepath;
				m_PlayState = PlayState.Recording;

				// Add the file to the delete list for restart...
				AddFileToTempList(m_pRecordingFile);
			}		
		}

		/// <summary>
		/// Starts a new recording using the Guid of the codec
		/// </summary>
		/// <param name="compressor">The string representation of the Guid</param>
		public void RecordStart(string compressor)
		{
			if (m_pAudioCapture != null)
			{
				//
				// Start streaming to file...
				//

				// Get a temp filepath...
				string pTempFilepath = GetUniqueTempSoundFilename(FileType.Mp3);

				m_pAudioCapture.StreamToFile(pTempFilepath, null, compressor);

				m_pRecordingFile = pTempFilepath;
				m_PlayState = PlayState.Recording;

				// Add the file to the delete list for restart...
				AddFileToTempList(m_pRecordingFile);
			}		
		}

		/// <summary>
		/// Stops a recording and then plugs it into the timeline automatically
		/// </summary>
		public void RecordStop(ArrayList pHighlights)
		{
			PlayState ps = GetPlayState();
			if (ps == PlayState.Recording || ps == PlayState.RecordingPaused)
			{
				if (m_pAudioCapture != null && m_pRecordingFile != null)
				{
					// A paused capture is resumed first through Pause before StopStream is called.
					if (ps == PlayState.RecordingPaused)
					{
						m_pAudioCapture.Pause();
					}

					// The state is reset before AddTrack, because GetPlayState would otherwise
					// still report recording while the track is added.
					m_PlayState = PlayState.Stopped;
					m_pAudioCapture.StopStream();

					// Add the recording to the timeline...
					AddTrack(m_pRecordingFile, pHighlights);

					m_pRecordingFile = null;
				}
			}
		}

		/// <summary>
		/// Stops a recording and then plugs it into the timeline automatically
		/// </summary>
		public void RecordStop()
		{
			RecordStop(null);
		}

		// Pause a recording
		public void RecordPause()
		{
			if (m_pAudioCapture != null && m_pRecordingFile != null)
			{
				m_pAudioCapture.Pause();
			}
		}
		#endregion

		#region Undo and Redo
		public virtual void Undo()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null && pTimeline.IsUndoRecord())
			{
				// Playback and recording are stopped before the edit history changes under the
				// running graph.
				Stop();
				
				pTimeline.Undo();

				WaveformInvalidate(false);
			}
		}

		public virtual void Redo()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null && pTimeline.IsRedoRecord())
			{
				Stop();

				pTimeline.Redo();	

				WaveformInvalidate(false);
			}
		}

		/// <summary>
		/// Determines if the undo stack has any records on it
		/// </summary>
		/// <returns> bool, true signifies that there is something on the stack to undo</returns>
		public bool IsUndoRecord()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.IsUndoRecord();
			}
			return false;
		}

		/// <summary>
		/// Determines if the redo stack has any records on it
		/// </summary>
		/// <returns> bool, true signifies that there is something on the stack to redo</returns>
		public bool IsRedoRecord()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.IsRedoRecord();
			}
			return false;
		}

		/// <summary>
		/// Clears all the undo records
		/// </summary>
		public virtual void CleanUndoStack()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.CleanUndoStack();
			}
		}

		/// <summary>
		/// Clears all the redo records
		/// </summary>
		public virtual void CleanRedoStack()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.CleanRedoStack();
			}
		}
		#endregion
	
		#region Timeline...

		/// <summary>
		/// Creates a new timeline for for adding tracks to. With a blank timeline
		/// this is the same as Clear()
		/// </summary>
		/// <returns name="NewTimelineID">Int32, the ID of the new timeline created</returns>
		public int CreateNewTimeline(bool bInvalidate, bool bTempTimeline, bool exportTimeline)
		{
			// Stops everything first, so a running preview or a recording never stays tied to the
			// timeline being replaced.
			Stop();

			if (m_pTimelineList != null)
			{
				// Create a new temporary timeline
				if (bTempTimeline)
				{
					m_pTempTimeline = new Timeline(this, false, exportTimeline);
				}
				else
				{
					// The new timeline becomes the current one. Older timelines stay in the list
					// and are not disposed.
					m_pTimelineList.Add(new Timeline(this, false, exportTimeline));
					m_CurrentTimelineIndex = m_pTimelineList.Count - 1;
				}

				if (bInvalidate)
				{
					// Ready for repaint
					WaveformInvalidate(true, true);
				}
			}

			// For a temp timeline the index is left unchanged, so the ID of the current timeline
			// is returned.
			return m_CurrentTimelineIndex;
		}

		public int CreateNewTimeline(bool bInvalidate)
		{
			return CreateNewTimeline(bInvalidate, false, false);			// Temp timeline = false
		}


		public int CreateNewTimeline()
		{
			return CreateNewTimeline(false, false, false);				// Don't invalidate (a lot of the time the waveform will be created later)
		}

		public bool TimelineHasTrack()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null && pTimeline.TrackCount > 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears the timeline and all tracks on it.  Equivalent of erasing all wav source files and starting from scratch.
		/// Undo can't get anything back either.
		/// </summary>
		public void Clear()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.Clear();
			}

			this.m_pConvertedFileList.Clear();
		}

		#region Time line data get/set...
		public void SetTimelineData(TimelineData pTimelineData)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				int originalTimelineId = pTimeline.ID;

				pTimeline.Stop();
				pTimeline.SetTimelineData(pTimelineData);
				pTimeline.ShowHighlights = m_ShowingHighlights;

				// If the same timeline is restored, fresh samples are read. Otherwise only the
				// graphics paths are rebuilt.
				if (originalTimelineId == pTimelineData.ID)
				{
					WaveformInvalidate(true,true);
				}
				else
				{
					WaveformInvalidate(false,true);
				}
			}
		}

		public TimelineData GetTimelineData()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.GetTimelineData();
			}

			return null;
		}
		#endregion Timeline data get/set...

		/// <summary>
		/// Show or hide the high lights if any have been set for the current timeline.
		/// </summary>
		public void ShowHighlight(bool bShow)
		{
			Timeline pTimeline = GetCurrentTimeline();

			m_ShowingHighlights = bShow;

			if (pTimeline != null && bShow != pTimeline.ShowHighlights)
			{
				pTimeline.ShowHighlights = bShow;
				Invalidate();
			}
		}

		/// <summary>
		///  Export time line to mp3...
		/// </summary>
		public void Export(string pFilePath, TimelineData pData, bool bApplyVolumeEnvelope, FileType format)
		{
			// Exporting over a file that the current timeline is reading from is refused and does
			// nothing.
			if (pData != null && FileInUse(pFilePath) == false)
			{
				//------------------------------
				// Create a temp arraylist of one...
				//------------------------------
				ArrayList pArrayTimelineData = new ArrayList(1);
				pArrayTimelineData.Add(pData);

				Export(pFilePath, pArrayTimelineData, bApplyVolumeEnvelope, format);
			}
		}

		/// <summary>
		/// Exports an array list of timeline datas to a file. Can be used to chain together multiple timelines
		/// 
		/// </summary>
		/// <param name="pFilePath"> String, the path to write the file to</param>
		/// <param name="pArrayTimelineData">ArrayList, the list of one or more Timeline Data</param>
		/// <param name="bApplyVolumeEnvelope">Bool, indicates whethe rthe volume settins are emebedded in the export</param>
		/// <param name="format">FileType, the audio format to use</param>

		public string Export(string pFilePath, ArrayList pArrayTimelineData, bool bApplyVolumeEnvelope, FileType format)
		{
			if (pArrayTimelineData != null && format != FileType.Unknown && FileInUse(pFilePath) == false)
			{					
				// The export goes through a new timeline combining the given data, so the
				// displayed timeline and its selection are not changed.
				Timeline pNewTimeline = new Timeline(this, false, true);
				pNewTimeline.CombineTimelines(pArrayTimelineData);
				pNewTimeline.Export(pFilePath, format, bApplyVolumeEnvelope, false);
				return pFilePath;
			}

			return null;
		}

		public void Export(string pFilePath, bool bApplyVolumeEnvelope, FileType format)
		{
			if (pFilePath != null && format != FileType.Unknown && FileInUse(pFilePath) == false)
			{					
				Timeline pTimeline = GetCurrentTimeline();
				if (pTimeline != null)
				{
					pTimeline.Export(pFilePath, format);
				}
			}
		}

		public void Export(string pFilePath, TimelineData pData, FileType format)
		{
			Export(pFilePath, pData, true, format);		// Apply volume envelope default to TRUE
		}

		public string Export(string pFilePath, ArrayList pArrayTimelineData, FileType format)
		{
			return Export(pFilePath, pArrayTimelineData, true, format);   // Apply volume envelope default to TRUE
		}

		public void Export(string pFilePath, FileType format)
		{
			Export(pFilePath, true, format);		// Apply volume envelope default to TRUE
		}

		/// <summary>
		/// Check is the file trying to be overwritten is already in use by the existing timeline
		/// </summary>
		/// <param name="pFilePath">the file to look for</param>
		public bool FileInUse(string pFilePath)
		{
			if (pFilePath != null && System.IO.File.Exists(pFilePath))
			{
				Timeline pTimeline = GetCurrentTimeline();
				if (pTimeline != null)
				{
					return pTimeline.FileInUse(pFilePath);
				}
			}

			return false;
		}

		/// <summary>
		/// Set the progress bar handle for viewing progress on loading
		/// </summary>
		/// <param name="handle">A handle for the progress bar</param>
		public void SetProgressBarHandle(IntPtr handle)
		{
			m_ProgressbarHandle = handle;
		}
		/// <summary>
		/// Get the progress bar handle for viewing progress on loading
		/// </summary>
		public IntPtr GetProgressBarHandle()
		{
			return m_ProgressbarHandle;
		}

		#endregion Timeline...

		#region Volume Control...

		/// <summary>
		/// Get the master volume for all the users tracks
		/// </summary>
		/// <returns>Int32, being between 0 and 100</returns>
		public int GetVolume()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.MasterVolume;
			}

			return 100;
		}

		/// <summary>
		///	Set the master volume for all the users tracks
		/// </summary>
		/// <param name="volume">Int32, value between 0 and 100</param>
		public void SetVolume(int volume)
		{
			Timeline pTimeline = GetCurrentTimeline();
			// Only a real change triggers the costly path rebuild, since the waveform is drawn
			// scaled by the volume.
			if ((pTimeline != null) && (volume != pTimeline.MasterVolume))
			{
				
				pTimeline.MasterVolume = volume;
				pTimeline.RebuildWaveformPath = true;
				WaveformInvalidate(false,true);
			}
		}

		/// <summary>
		/// Set the volume envelope (a set of points that represent volume throught he play-time of the time-line)
		/// </summary>
		public void SetVolumeData(ArrayList pVolumeList)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.VolumeData = pVolumeList;
			}
		}

		/// <summary>
		/// Gets the volume envelope (a set of points that represent volume throught he play-time of the time-line)
		/// </summary>
		public ArrayList GetVolumeData()
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.VolumeData;
			}

			return null;
		
		}

		public void VolumePointsEdited(bool bEdited)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				pTimeline.VolumePointsEdited(bEdited);
			}
		}

		public void VolumeIngornEditedFlag()
		{
			VolumePointsEdited(true);
		}
		#endregion Volume Control...

		#region Properties...

		public Color SelectionColour
		{
			get { return m_SelectionColour; }
			set { m_SelectionColour = value; }
		}

		public Color CuePointColour
		{
			get { return m_CuePointColour; }
			set { m_CuePointColour = value; }
		}

		public Color WaveformColour
		{
			get { return m_WaveformColour; }
			set { m_WaveformColour = value; }
		}

		public Color RMSWaveformColour
		{
			get { return m_RMSWaveformColour; }
			set { m_RMSWaveformColour = value; }
		}

		public Color DatumLineColour
		{
			get { return m_DatumLineColour; }
			set { m_DatumLineColour = value; }
		}

		/// <summary>
		/// The value is returned and set as it is; the field it uses is m_calculateScale.
		/// </summary>
		public bool DontCalculateScale
		{
			get {return m_calculateScale;}
			set{m_calculateScale = value;}
		}

		public WaveformStyle WaveformStyle
		{
			set {m_WaveformStyle = value;}
		}

		public bool PaintDatumLine
		{
			set
			{
				m_PaintDatumLine = value;
			}
		}

		public Color PlaybackIndicatorColour
		{
			get { return m_PlaybackIndicatorColour; }
			set { m_PlaybackIndicatorColour = value; }
		}

		public double PlaybackTimerInterval
		{
			get { return m_PlaybackTimerInterval; }
			set { m_PlaybackTimerInterval = value; }
		}

		public bool LoadedFile
		{
			get{return m_loadedFile;}
			set{m_loadedFile = value;}
		}
		#endregion Properties...

		#region ConversionMp3...

		public string ConversionToMP3Needed(TimelineData pData, bool bIgnorVolumes)
		{
			if (pData != null)
			{
				Timeline pTimeline = new Timeline(this, true /*Do not link to waveform*/, true);

				if (pTimeline != null)
				{
					pTimeline.SetTimelineData(pData);
					return pTimeline.ConversionRequired(FileType.Mp3, bIgnorVolumes);
				}
			}
			return null;

		}

		public string ConversionToMP3Needed(TimelineData pData)
		{
			return ConversionToMP3Needed(pData, false);
		}

		public string ConversionToMP3Needed(bool bIgnorVolumes)
		{
			//
			// Convert time line to mp3...
			//
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				return pTimeline.ConversionRequired(FileType.Mp3, bIgnorVolumes);
			}

			return null;
		}

		public string ConversionToMP3Needed()
		{
			return ConversionToMP3Needed(false);
		}

        #endregion ConversionMp3...

        /// <summary>
		/// Handle the fact that we are dragging the mouse outside the component
		/// </summary>
		/// <param name="e">mouse event arguments</param>
		public void OutsideDragStarted(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{				
				// A drag begins only after the mouse moves more than 2 pixels from where it was
				// pressed, so a shaky click still sets a cue point.
				if (!m_dragging)	// The flag that is set when the mouse is up
				{					
					if(m_dragMouseDown == -1)	// When does this get set back to -1 -> OnMouse up
					{
						m_dragMouseDown = e.X;
					}
					else
					{											
						int i = e.X;
						if ((i - m_dragMouseDown) > 2 || (i - m_dragMouseDown) < -2)
						{
							m_dragging = true;
							// A drag that starts within 5 pixels of the left edge snaps to 0, so
							// the start of the track can be selected.
							if (m_dragMouseDown < 5)
							{
								m_dragStartPos = 0;
							}
							else
							{
								m_dragStartPos = m_dragMouseDown;
							}

							this.SetSelection(m_dragStartPos, -1);
						}
					}
				}
				else if(e.X > this.Right)	// Else we are dragging so set the
				{							// Selection to the end of the component (in case we have dragged outside to the right)
					SetSelection(m_dragStartPos, this.Right);
				}
				else
				{
					SetSelection(m_dragStartPos, e.X);
				}
				Focus();
			}
			else
			{
				this.m_dragging = false;			// else reset the dragging flag to false
				this.m_dragMouseDown = -1;			// and set the start of the drag to -1
			}
		}

		/// <summary>
		/// Handle release if we are outside the component
		/// </summary>
		/// <param name="e">mouse event arguments</param>
		public void OutsideMouseUp(MouseEventArgs e)
		{
			HandleMouseUp(e);
		}

		#region Temp files & Conversion Files...

		/// <summary>
		/// Finds a file within this current area
		/// </summary>
		/// <param name="original">The original file we are looking for</param>
		/// <returns>The converted file path, given the original is known</returns>
		public string FindConvertedFile(string original)
		{
			if (original != null)
			{
				if (m_pConvertedFileList != null && m_pConvertedFileList.Count > 0)
				{
					foreach(ConvertedFiles file in m_pConvertedFileList)
					{
						if (file != null)
						{
							// Only the first matching pair whose file still exists is returned; if
							// the converted file is gone, null is returned.
							if (String.Equals(original, file.OriginalFilePath))
							{
								if (System.IO.File.Exists(file.ConvertedFilePath))
								{
									return file.ConvertedFilePath;
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Finds the original file associated with the converted file
		/// </summary>
		/// <param name="converted">The converted file</param>
		/// <returns>The original file, given we know the converted file</returns>
		public string FindOriginalFile(string converted)
		{
			if (converted != null)
			{
				if (m_pConvertedFileList != null && m_pConvertedFileList.Count > 0)
				{
					foreach(ConvertedFiles file in m_pConvertedFileList)
					{
						if (file != null)
						{
							if (String.Equals(converted, file.ConvertedFilePath))
							{
								if (System.IO.File.Exists(file.OriginalFilePath))
								{
									return file.OriginalFilePath;
								}
							}
						}
					}
				}
			}

			return null;
		}

        #endregion Temp files & Conversion Files...
        #region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (m_pPlaybackTimer != null)
				{
					m_pPlaybackTimer.Stop();
					m_pPlaybackTimer.Dispose();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);

			// Temp files such as recordings are deleted after base disposal, whether or not
			// disposing is true.
			DeleteTempFiles();
		}

		/// <summary>
		/// Processes windows messages sent to the timeline
		/// </summary>
		protected override void WndProc(ref Message pMsg)
		{			
			base.WndProc(ref pMsg);
			// The DirectShow graph posts this message to the control's window; the events go to
			// the preview timeline when there is one, otherwise to the current one.
			if (pMsg.Msg == WM_GRAPHNOTIFY)
			{
				if (m_pTempTimeline != null)
				{
					m_pTempTimeline.HandleEvents();
				}
				else
				{
					Timeline pTimeline = GetCurrentTimeline();
					if (pTimeline != null)
					{
						pTimeline.HandleEvents();
					}
				}
			}
		}
		
		#endregion

		/// <summary>
		/// Responds to the controls paint event which draws the waveform and selection
		/// </summary>
		/// <param name="e">the paint event arguments</param>
		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint(e);
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				if (pTimeline.HasTracks)
				{
					bool bPaintCuePoint = false;

					//
					// Work out how wide the ctrl actually is and how wide the selection is
					//
					float left = 0.0F;
					float fFinish = 0.0F;
					long tickCount;
					long selectionEnd = 0;
					long selectionStart;

								
					int percentageWidth = this.Width;

					//
					// Get the selection that the user may have made. If there is no end, then a Cue Point is desired
					//
					pTimeline.GetSelection(ref left, ref fFinish);

					//
					// Paint a Cue point
					//
					float startPixel = percentageWidth*left*0.01f;

					// Without a waveform path the samples and the path must be rebuilt
					GraphicsPath pHistoPath = pTimeline.WaveformPath;
					// An empty or missing path means no samples have been read yet, for example
					// after loading before the first paint, so both the samples and the path are
					// requested again.
					if (pHistoPath == null || pHistoPath.PointCount == 0)
					{
						pTimeline.RebuildWaveformPath = true;
						pTimeline.GetNewSamples = true;
						m_bRebuildWaveformPath = true;
					}

					// m_bRebuildWaveformPath stays set until a paint with tracks happens, so a
					// rebuild asked for before the waveform was loaded still takes effect.
					if (m_bRebuildWaveformPath)
					{
						RebuildWaveformPath();
						m_bRebuildWaveformPath = false;
					}

					// With highlights on, the highlight paths are drawn in place of the plain
					// waveform and RMS paths.
					if (pTimeline.PaintHighlights)
					{
						// draw the highlights	  
						ArrayList highlightList = pTimeline.HighlightPaths;
						int highlightCount = highlightList.Count;
						for (int iPath = 0; iPath < highlightCount; ++iPath)
						{
							HighlightPath pHighlightPath = (HighlightPath) highlightList[iPath];
							Color c = pHighlightPath.m_Colour;
							Pen pen = new Pen(c, 1.0f);
							e.Graphics.DrawPath(pen, pHighlightPath.m_pPath);
							pen.Dispose();
						}

						// draw the highlights	  
						ArrayList rmsHighlightList = pTimeline.RMSHighlightPaths;
						int rmsHighlightCount = rmsHighlightList.Count;
						for (int iPath = 0; iPath < rmsHighlightCount; ++iPath)
						{
							HighlightPath pHighlightPath = (HighlightPath) rmsHighlightList[iPath];
							Color c = pHighlightPath.m_Colour;
							Pen pen = new Pen(c, 1.0f);
							e.Graphics.DrawPath(pen, pHighlightPath.m_pPath);
							pen.Dispose();
						}
					}
					else
					{
						if (pHistoPath != null && pHistoPath.PointCount > 0)
						{
							Color co = m_WaveformColour;
							Pen pen = new Pen(co, 1.0f);
							e.Graphics.DrawPath(pen, pHistoPath);
							pen.Dispose();

							if (m_PaintDatumLine)
							{
								// Draw the middle part of the control
								int middle = (int) Math.Round((double)(this.Height / 2), 0);
								Color c = m_DatumLineColour;
								Pen datumPen = new Pen(c, 1.0f);
								e.Graphics.DrawLine(datumPen, 0, middle, this.Right, middle);
								datumPen.Dispose();
							}
						}
						
						// Work out the rms path bounds
						GraphicsPath pRMSHistoPath = pTimeline.RMSWaveformPath;
						if (pRMSHistoPath != null && pRMSHistoPath.PointCount > 0)
						{
							Color co = this.RMSWaveformColour;
							Color rmsWaveformColour = co;
							Pen waveformPen = new Pen(rmsWaveformColour, 1.0f);
							e.Graphics.DrawPath(waveformPen, pRMSHistoPath);
							waveformPen.Dispose();
						}
					}
					
					if (pHistoPath != null && pHistoPath.PointCount > 0)
					{
						// A finish of zero means a cursor position rather than a selection, so a
						// cue point is drawn at the start.
						if (fFinish == 0)
						{
							bPaintCuePoint = true;
						}
						else
						{
							//
							// Paint a selection
							//
							float endPixel = fFinish*percentageWidth*0.01f;
							Color c = this.m_SelectionColour;
							SolidBrush brush = new SolidBrush(c);
							// The selection brush defaults to black at alpha 150, so the waveform
							// still shows through the fill.
							e.Graphics.FillRectangle(brush, startPixel, 0, endPixel - startPixel, Height);
							brush.Dispose();
						}
					}
					//
					// Paint the playback indicator
					//
					if (bPaintCuePoint || m_bPaintPlaybackIndicator)
					{
						e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					}

					//
					// Paint start pixel
					//
					if (bPaintCuePoint)
					{
						Color c = this.CuePointColour;
						// No end selection (just a cue point) so draw an indicator
						Pen indicatorPen = new Pen(c, 2.0f);
						// Plus or minus 3 pixels gives the 6-pixel-wide triangles at the top and
						// bottom; SetSelection pads its invalidation rectangle to cover these.
						float upperStart = startPixel-3;		// 1/2 the width of the cue point indicator (strokethickness 2 + 1)
						float upperFinish = startPixel+3;		// 1/2 the width of the cue point indicator (strokethickness 2 + 1)
						
						float lowerBase = this.Height-6;		// 6 from the bottom of the component

						// The lower line
						e.Graphics.DrawLine(indicatorPen, upperStart, this.Height, startPixel, lowerBase);
						e.Graphics.DrawLine(indicatorPen, startPixel, lowerBase, upperFinish, this.Height);
						e.Graphics.DrawLine(indicatorPen, upperStart, lowerBase, upperFinish, lowerBase);

						// The vertical line of the cue point
						e.Graphics.DrawLine(indicatorPen, startPixel, 0, startPixel, this.Height);

						// The upper line
						e.Graphics.DrawLine(indicatorPen, upperStart, 0, startPixel, 6);
						e.Graphics.DrawLine(indicatorPen, startPixel, 6, upperFinish, 0);
						e.Graphics.DrawLine(indicatorPen, upperStart, 6, upperFinish, 6);

						indicatorPen.Dispose();
					}
				
					//
					// Playback...
					//
					if (m_bPaintPlaybackIndicator && m_pPlaybackTimer.Enabled)
					{
						// moving left to right
						selectionStart = (long) Math.Round(m_pPlaybackTimeInfo.GetTotalDuration()*0.01*m_originalSelectionStart);
						
						// was a selection...
						if (m_originalSelectionEnd != 0)
						{
							selectionEnd = (long) Math.Round(m_pPlaybackTimeInfo.GetTotalDuration()*0.01*m_originalSelectionEnd);
						}

						tickCount = m_pPlaybackTimeInfo.GetTickCount();

						//
						// Stay within selction bounds...
						//
						if (tickCount < selectionStart)
						{
							tickCount = selectionStart;
						}
						else if ((m_originalSelectionEnd != 0) && tickCount > selectionEnd)
						{
							tickCount = selectionEnd;
						}

						Int64 totalDuration = m_pPlaybackTimeInfo.GetTotalDuration();
						// A zero duration, before SetTotalDuration or with empty media, would
						// divide by zero, so the line is skipped.
						if (totalDuration > 0)
						{
							// Example: tick 30000 of 60000 on a 400-pixel control gives pixel 200.
							float PaintPixel = (float) ((double) tickCount/totalDuration*percentageWidth);
							Color c = this.m_PlaybackIndicatorColour;
							Pen p = new Pen(c, 2.0f);
							e.Graphics.DrawLine(p, PaintPixel, 0, PaintPixel, Height);
							p.Dispose();
						}
					}
					//
					// Return from anti aliasing...
					//
					if (bPaintCuePoint || m_bPaintPlaybackIndicator)
					{
						e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
					}
				}
			}

		}

		/// <summary>
		/// Called when the component gets a mouse up event.  Update the selection cursoror or selection highlight.
		/// </summary>
		/// <param name="e">System MouseEventArgs</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{			
			HandleMouseUp(e);
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Passes mouse moves on so that a drag selection can be tracked
		/// </summary>
		/// <param name="e">the Mouse Event Args</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			OutsideDragStarted(e);
		}

		/// <summary>
		/// Handle the control moving so the selection can be starting on the correct pixel in the control
		/// </summary>
		/// <param name="e">Is not used</param>
		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null)
			{
				/* Scale the waveform path to the control's current size */
				pTimeline.ScaleWaveformPaths();
				
				Invalidate();
			}
		}
#region Private methods...
		private void HandleMouseUp(MouseEventArgs e)
		{	
			// The mouse-up that ends a drag keeps the selection. A plain click moves the cue point
			// to the click position.
			if (m_dragging)
			{
				// Reset the flags for the next componenet interaction
				m_dragging = false;
				this.m_dragStartPos = 0;
			}
			else
			{
				SetSelection(e.X, -1);
			}
			m_dragMouseDown = -1;

		}

		private Timeline GetCurrentTimeline()
		{
			// The index is range checked so a bad index gives null and not an exception.
			if ((m_pTimelineList != null) && (m_CurrentTimelineIndex >= 0) && (m_CurrentTimelineIndex < m_pTimelineList.Count))
			{
				return (Timeline) m_pTimelineList[m_CurrentTimelineIndex];
			}

			return null;
		}

		private void WaveformInvalidate(bool bGetNewSamples, bool bRebuildGraphicsPaths)
		{
			Timeline pTimeline = GetCurrentTimeline();
			if (pTimeline != null && pTimeline.HasTracks)
			{
				pTimeline.GetNewSamples = bGetNewSamples;
				pTimeline.RebuildWaveformPath = bRebuildGraphicsPaths;
				m_bRebuildWaveformPath = true;

				// When the paths are rebuilt at once, painting does not have to do it.
				if (bRebuildGraphicsPaths)
				{
					RebuildWaveformPath();
				}
			}

			Invalidate();
		}

		private void WaveformInvalidate(bool bGetNewSamples)
		{
			WaveformInvalidate(bGetNewSamples, bGetNewSamples);
		}

		private void WaveformInvalidate()
		{
			Invalidate();
		}

		#region Get Column pixel size...

		private int BaseWidth
		{
			get
			{
				return m_BaseWidth;
			}
		}

		private int BaseHeight
		{
			get
			{
				return m_BaseHeight;
			}
		}

		#endregion Get Column pixel size...

		#region Temp files...

		private void AddFileToTempList(string pFilePath)
		{
			if (m_pTempFileList == null)
			{
				m_pTempFileList = new ArrayList();
			}

			// Add the filepath to the list of items to delete when we exit...
			m_pTempFileList.Add(pFilePath);
		}

		private void DeleteTempFiles()
		{
			if (m_pTempFileList != null)
			{
				//
				// Loop through the list and delete each file...
				//
				foreach(string strFilepath in m_pTempFileList)
				{
					if (strFilepath != null)
					{
						if (System.IO.File.Exists(strFilepath))
						{
							System.IO.File.Delete(strFilepath);
						}
					}
				}

				// Clear down the temp file list
				m_pTempFileList = null;
			}
		}
		#endregion Temp files...
		#region Playback...

		private void StartPlaybackIndicator(Timeline pPlaybackTimeline)
		{
			// A second Play while the timer is running keeps the first timeline, selection and
			// duration; the indicator is not restarted.
			if (m_pPlaybackTimer != null && !m_pPlaybackTimer.Enabled)
			{
			m_pPlaybackIndicatorTimeline = pPlaybackTimeline;
			// The indicator is painted only for the current timeline. Preview playback through the
			// temp timeline runs the timer but draws no line.
			m_bPaintPlaybackIndicator = (this.m_pPlaybackIndicatorTimeline==this.m_pTempTimeline?false:true);

			if (m_pPlaybackIndicatorTimeline != null)
			{
				// Captures the selection at the time playback starts, so later selection changes
				// do not move the clamp bounds of a playback already running.
				m_pPlaybackIndicatorTimeline.GetSelection(ref m_originalSelectionStart, ref m_originalSelectionEnd);

				m_pPlaybackTimeInfo.Reset();
				// The duration must be set before the timer starts, because the tick handler
				// divides by it.
				m_pPlaybackTimeInfo.SetTotalDuration(pPlaybackTimeline.GetMediaSeekingDuration());
				m_pPlaybackTimer.Interval = PlaybackTimerInterval;
				m_pPlaybackTimer.Start();

				}
			}
		}

		private void StopPlaybackIndicator()
		{
			// Only a running timer is stopped and invalidated, so extra calls from Stop and the
			// tick handler do nothing.
			if (m_pPlaybackTimer != null && m_pPlaybackTimer.Enabled)
			{
				m_pPlaybackTimer.Stop();
				m_pPlaybackIndicatorTimeline = null;
				Invalidate();
			}
		}

		private void OnPlaybackTimerEvent(object source, ElapsedEventArgs e)
		{
			// Runs on a thread-pool thread from System.Timers.Timer, so ticks can overlap; the
			// shared lock keeps only one tick at a time working on the indicator state. The
			// lock is released in a finally block, even when an exception occurs.
			Monitor.Enter(this.Lock);
			try
			{
			Timeline pIndicatorTimeline = m_pPlaybackIndicatorTimeline;
			if (pIndicatorTimeline != null)
			{
				PlayState state = this.GetPlayState();
				switch(state)
				{
					case PlayState.Playing:
						if (m_bPaintPlaybackIndicator)
						{
							Rectangle updateRect = new Rectangle();
							Rectangle repaintRect = new Rectangle();

							// The old indicator position is measured before GetPlaybackTimeInfo
							// refreshes the tick count, so updateRect covers where the line was
							// last painted and repaintRect covers where it is now. Both areas must
							// be invalidated or a stale line stays on screen.
							double pixelPosition = ((double) m_pPlaybackTimeInfo.GetTickCount()/(double)m_pPlaybackTimeInfo.GetTotalDuration())*Width;
							// virtual box around current vertical cursor - 10px to the left and 10px to the right of the vertical line
							updateRect = new Rectangle((int)pixelPosition-10, 0, 20, Height);

							// Refreshes m_pPlaybackTimeInfo from the playing timeline; OnPaint
							// reads this same object to place the line.
							pIndicatorTimeline.GetPlaybackTimeInfo(m_pPlaybackTimeInfo);

							// selectionStart/End - use to work out if the vertical cursor needs to stay within the selection
							long selectionStart;
							long selectionEnd=0;

							// Work out the time for the start of the selection ie: 2 mins 10 seconds etc
							// moving left to right
							selectionStart = (long) Math.Round(m_pPlaybackTimeInfo.GetTotalDuration()*0.01*m_originalSelectionStart);
							
							// it wasn't just a click
							if (m_originalSelectionEnd != 0)
							{
								selectionEnd = (long) Math.Round(m_pPlaybackTimeInfo.GetTotalDuration()*0.01*m_originalSelectionEnd);
							}

							long cursorPos = m_pPlaybackTimeInfo.GetTickCount();
							//
							// Stay inside the selection when its playback time...
							//
							if (cursorPos < selectionStart)
							{
								cursorPos = selectionStart;
							}
							else if ((m_originalSelectionEnd != 0) && cursorPos > selectionEnd)
							{
								cursorPos = selectionEnd;
							}

							pixelPosition = ((double) cursorPos/(double)m_pPlaybackTimeInfo.GetTotalDuration())*Width;
							// virtual box around current vertical cursor - 10px to the left and 10px to the right of the vertical line
							repaintRect = new Rectangle((int)pixelPosition-10, 0, 20, Height);

							// The second argument false leaves child controls out of the
							// invalidation.
							Invalidate(updateRect, false);
							Invalidate(repaintRect, false);

							// Force the refresh...
							RepaintWaveform repaintHandler = new RepaintWaveform(this.ForceRepaint);
							// Invoke marshals the repaint onto the UI thread that owns the
							// control, because Update cannot be called from this timer thread.
							// Invoke blocks until the UI thread runs it, and it is still inside
							// the lock.
							pIndicatorTimeline.Waveform.Invoke(repaintHandler);
						}
						break;
					case PlayState.Paused:
						break;
					// Any state other than Playing or Paused, such as Stopped at the end of media,
					// ends the indicator and drops the preview timeline, so the next Play uses the
					// current timeline.
					default:
						// No indicator when coming to an end...
						StopPlaybackIndicator();
						m_pTempTimeline = null;
						break;
				}
			}
			}
			finally
			{
				Monitor.Exit(this.Lock);
			}
		}

		object Lock
		{
			get
			{
				if (m_Lock == null)
				{
				    // Creates the lock lazily; CompareExchange makes sure that when two threads
				    // race, both end up using the same object. m_Lock is static, so every Waveform
				    // instance shares this one lock.
				    Interlocked.CompareExchange(ref m_Lock, new object(), null);
				}
				return m_Lock; 
			}
		}
		#endregion Playback...

		private void InitializeComponent()
		{
			this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

			//
			// Make sure we can implement all that is enabled
			//
			this.UpdateStyles();
		}
		
		#endregion
	}
}
