/*
 * Manages the chapters of the current episode through a selection position, and plays, renames,
 * creates, deletes and reorders them. Chapters are always read from the episode chosen by the
 * episode controller in the application data. Position is the selected index. Every change raises
 * PositionChanged, and the move methods change it within the range -1 to count-1. Helpers that
 * walk many chapters move Position one step at a time and then restore it, so listeners see those
 * moves too. The class also copies chapter names between the data and the chapter container
 * control, and passes UI refresh, sync, enable and disable calls on to the script and sound
 * controllers.
 */
using System;
using System.Collections.Generic;
using Evdador.DirectShow;
using Evdador.Diagnostics;
using Evdador.Podium.Controls;
using Evdador.Podium.Data;
using Evdador.Podium.Properties;
using Evdador.Xml.Podcasting;
using Evdador.Drawing;
using Evdador.Xml;

namespace Evdador.Podium.Controller
{
	using Media = Evdador.Xml.Podcasting.Media;

	internal class ChapterController : BaseController, IEnumerable<Chapter>
	{
		#region Member Variables
		
		/// <summary>
		/// Selected chapter index; -1 is allowed by MovePosition and means no chapter is selected.
		/// </summary>
		private int m_position;
		
		#endregion
		
		#region Events
		
		public event EventHandler PositionChanged;
		
		#endregion
		
		#region Public Methods	
		
		private List<Media> BuildChapterMediaList()
		{
			return BuildChapterMediaList(CurrentIndex);
		}
		
		public List<ChapterData> GetChapterData()
		{
			// Walks every chapter from index 0 by moving Position, then restores the selection
			// that was current on entry.
			List<ChapterData> chapterDataList = new List<ChapterData>();
			
			int currentIndex = CurrentIndex;
			Chapter chapter = null;
			MovePosition(0);
			
			do
			{
				chapter = GetChapter(CurrentIndex);
				
				if(chapter != null)
				{
					ChapterData chapterData = new ChapterData(chapter.Name, chapter.Media.CompositionData.duration);
					chapterDataList.Add(chapterData);
				}
			}
			while(MoveNext());
			
			MovePosition(currentIndex);
			
			return chapterDataList;
		}
		
		/// <summary>
		/// Total duration of all chapters before lastChapterIndex.
		/// </summary>
		private long GetCombinedDuration(int lastChapterIndex)
		{
			return GetCombinedDuration(0, lastChapterIndex);
		}
		
		/// <summary>
		/// Sums the chapters from firstChapterIndex up to, but not including, lastChapterIndex. It
		/// returns 0 when first is not below last.
		/// </summary>
		private long GetCombinedDuration(int firstChapterIndex, int lastChapterIndex)
		{
			long durationInTicks = 0;
			
			if (firstChapterIndex < lastChapterIndex)
			{
				int currentIndex = CurrentIndex;
				Chapter chapter = null;
				MovePosition(firstChapterIndex);
				
				do
				{
					chapter = GetChapter(CurrentIndex);
					
					if(chapter != null && chapter.Media != null && chapter.Media.CompositionData != null )
					{
						durationInTicks = durationInTicks + chapter.Media.CompositionData.duration;
					}
				}
				while(MoveNext() && CurrentIndex < lastChapterIndex);
				
				MovePosition(currentIndex);
			}
			
			return durationInTicks;
		}
		
		/// <summary>
		/// Collects the Media of every chapter from startingChapterIndex to the last one, in order,
		/// then restores the selection.
		/// </summary>
		private List<Media> BuildChapterMediaList(int startingChapterIndex)
		{
			int currentIndex = CurrentIndex;
			List<Media> mediaList = new List<Media>();
			Chapter chapter = null;
			MovePosition(startingChapterIndex);
			
			do
			{
				chapter = GetChapter(CurrentIndex);
				
				if(chapter != null)
				{
					mediaList.Add(chapter.Media);
				}
			}
			while(MoveNext());
			
			MovePosition(currentIndex);
			
			return mediaList;
		}
		
		#region Playback
		
		/// <summary>
		/// Plays the selected chapter.
		/// </summary>
		public void playSelected()
		{
			try
			{
				Trace.WriteLine( " -- Chapter Play -- ", System.Diagnostics.TraceLevel.Info );
				
				// The play button toggles: playing pauses, paused resumes, and stopped starts
				// playback from the selected chapter.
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
				
				// Every control is disabled during playback except the play and stop buttons, so
				// playback can still be paused or stopped.
				List<string> ignoreControls = new List<string>();
				ignoreControls.Add("ChaptersGroupBox.playButton");
				ignoreControls.Add("ChaptersGroupBox.stopButton");
				ApplicationController.Instance.DisableUI(Sr.GetString("ChaptersGroupBox_playButton_DisableUI"), ignoreControls );
				
				Trace.WriteLine( " -- Done: chapter playback started -- ", System.Diagnostics.TraceLevel.Info );
				ApplicationController.Instance.RefreshUI();
			}
			catch (NullReferenceException ex)
			{
				Trace.WriteLine(ex);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				Trace.WriteLine(ex);
				// The missing file name from the exception is put into a localised message shown
				// to the user.
				string	movieASXFileNotFoundMsg	= String.Format(Sr.GetString("PlayFileNotFound"), ex.FileName);
				string	errorLabel					= Sr.GetString("PlayError");
				
				System.Windows.Forms.MessageBox.Show(movieASXFileNotFoundMsg, errorLabel, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand );
			}
		}
		
		/// <summary>
		/// Stops the playing of the selected chapter.
		/// </summary>
		public void stopSelected()
		{
			Trace.WriteLine( " -- Chapter Stop -- ", System.Diagnostics.TraceLevel.Info );
			
			// Stopping also re-enables the controls that playSelected disabled.
			ApplicationController.Instance.SoundController.Stop();
			Trace.WriteLine( " -- Done: chapter stopped -- ", System.Diagnostics.TraceLevel.Info );
			
			ApplicationController.Instance.EnableUI();
			ApplicationController.Instance.RefreshUI();
		}
		
		/// <summary>
		/// Checks whether the sound controller can play the media of all chapters from the given
		/// index to the end.
		/// </summary>
		public bool  CanPlaySpecifiedChapters(int chapterStartIndex)
		{
			List<Media> mediaList = ApplicationController.Instance.ChapterController.BuildChapterMediaList(chapterStartIndex);
			
			return ApplicationController.Instance.SoundController.CanPlay(mediaList);
		}
		
		public bool CanPlaySpecifiedChapters()
		{
			List<Media> mediaList = ApplicationController.Instance.ChapterController.BuildChapterMediaList();
			
			return ApplicationController.Instance.SoundController.CanPlay(mediaList);
		}
		
		public void PlaySpecifiedChapters()
		{
			// A selection of -1 starts from the first chapter.
			int chapterStartIndex = Math.Max(CurrentIndex, 0);
			
			// The second argument is the combined duration of all chapters before the start
			// chapter. Example: durations 10, 20 and 30 with a start at 2 pass 30.
			ApplicationController.Instance.SoundController.Play(BuildChapterMediaList(chapterStartIndex), GetCombinedDuration(chapterStartIndex));
		}
		
		public void PlaySpecifiedChapters(int chapterStartIndex)
		{
			if (chapterStartIndex < 0)
			{
				chapterStartIndex = 0;
			}
			
			ApplicationController.Instance.SoundController.Play(BuildChapterMediaList(chapterStartIndex), GetCombinedDuration(chapterStartIndex));
		}
		
		#endregion Playback
		
		#region Notification
		
		protected virtual void OnStopPlayChapters(EventArgs e)
		{
			ApplicationController.Instance.SoundController.Stop();
		}
		
		#endregion Notification
		
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Every assignment raises PositionChanged, even when the value does not change.
		/// </summary>
		private int Position
		{
			get
			{
				return m_position;
			}
			set
			{
				m_position = value;
				OnPositionChanged(EventArgs.Empty);
			}
		}
		
		#endregion
		
		#region Event Invoke Methods
		
		protected virtual void OnPositionChanged(EventArgs e)
		{
			if (PositionChanged != null)
			{
				PositionChanged(this, e);
			}
		}
		
		#endregion
		
		#region IChapterManager Members
		
		private Chapter Current
		{
			get
			{
				return GetChapter(CurrentIndex);
			}
			
			set
			{
				SetChapter(CurrentIndex, value);
			}
		}
		
		public int CurrentIndex
		{
			get
			{
				return Position;
			}
		}
		
		private Chapter GetChapter(int index)
		{
			Episode episode = GetEpisode();
			
			if (episode != null)
			{
				return episode.GetChapter(index);
			}
			
			return null;
		}
		
		private void SetChapter(int index, Chapter value)
		{
			Episode episode = GetEpisode();
			
			episode.SetChapter(index, value);
		}
		
		/// <summary>
		/// The episode is picked by the episode controller's index; null when the podcast has no
		/// episodes.
		/// </summary>
		private Episode GetEpisode()
		{
			Podcast podcast = ApplicationData.Instance.Podcast;

			if ((podcast.Episodes != null) && ( podcast.Episodes.Count > 0) )
			{
				int current = ApplicationController.Instance.EpisodeController.CurrentIndex;
				return podcast.Episodes[current];
			}
			
			return null;
		}
		
		#region Name
		
		public string Name
		{
			get
			{
				return GetName();
			}
			set
			{
				SetName(value);
			}
		}
		
		/// <summary>
		/// Stores the data only when the selected chapter has media.
		/// </summary>
		public void SetMediaCompositionData(CompositionData data)
		{
			Chapter chapter = Current;
			Media media = chapter != null ? chapter.Media : null;
			if( media != null )
				media.CompositionData = data;
		}
		
		/// <summary>
		/// Returns an empty string rather than null when no chapter exists at the position.
		/// </summary>
		public string GetName()
		{
			Chapter chapter = Current;
			
			if (chapter != null)
			{
				return chapter.Name;
			}
			
			return string.Empty;
		}
		
		public string GetName(int index)
		{
			Chapter chapter = GetChapter(index);
			
			if (chapter != null)
			{
				return chapter.Name;
			}
			
			return string.Empty;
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
		
		#endregion
		
		#region IChapterManager Members
		
		#region Add
		
		/// <summary>
		/// A new chapter gets the localised default name, a new script and media from the sound
		/// controller. It is not added to the episode here.
		/// </summary>
		public Chapter CreateChapter()
		{
			Chapter chapter = new Chapter();
			Media media = ApplicationController.Instance.SoundController.CreateMedia();
			
			chapter.Name = Sr.GetString("DefaultChapterName");
			chapter.Script = ApplicationController.Instance.ScriptController.CreateScript();
			chapter.Media = media;
			
			return chapter;
		}
		
		/// <summary>
		/// Same as CreateChapter, except the media comes from CreateThreadMedia.
		/// </summary>
		public Chapter CreateThreadChapter()
		{
			Chapter chapter = new Chapter();
			Script script = ApplicationController.Instance.ScriptController.CreateScript();
			Media media = ApplicationController.Instance.SoundController.CreateThreadMedia();
			
			chapter.Name = Sr.GetString("DefaultChapterName");
			chapter.Script = script;
			chapter.Media = media;
			
			return chapter;
		}
		
		#endregion
		
		#region Delete
		
		/// <summary>
		/// Removes the chapter from the episode only; Position is not changed here.
		/// </summary>
		public void Delete(int index)
		{
			Episode episode = GetEpisode();
			
			episode.RemoveChapterAt(index);
		}
		
		public void DeleteBackingChapter()
		{
			Episode episode = GetEpisode();
			
			episode.RemoveBackingChapter();
		}
		
		public void DeleteCurrent()
		{
			Delete(CurrentIndex);
		}
		
		#endregion
		
		#region SaveDataFromUserInterface
		
		/// <summary>
		/// Copies each chapter name from the container's title text into the data, by matching
		/// index. The open title editor is hidden first. The selected index is also saved on the
		/// episode as its last selected chapter.
		/// </summary>
		public void SaveDataFromUserInterface(ChapterContainer chapterContainer)
		{
			chapterContainer.HideTitleTextBox();
			ChapterContainer.ChapterList guiChapterList = chapterContainer.Chapters;
			
			Episode episode = GetEpisode();
			int chapterCount = episode.ChapterCount;
			
			episode.lastChapterSelected = CurrentIndex;
			
			// The GUI and data lists are matched by index, so their counts must be equal or the
			// method throws.
			if (guiChapterList.Count != chapterCount)
			{
				throw new ArgumentOutOfRangeException("chapterObjects", "The number of chapter GUI objects does not match the number of chapter data objects!");
			}
			
			ChapterContainer.Chapter guiChapter = null;
			Chapter dataChapter = null;
			for (int i = 0; i < chapterCount; i++)
			{
				guiChapter = guiChapterList[i];
				dataChapter = episode.GetChapter(i);
				
				dataChapter.Name = guiChapter.Text;
			}
		}
		
		#endregion
		
		#region LoadUserInterfaceFromData
		
		/// <summary>
		/// Makes the chapter container match the episode's chapters. It adds or removes entries and
		/// the backing chapter, copies names and restores the selection. Rearranging and undo
		/// recording are turned off during the changes and turned back on only if they were on when
		/// the method started.
		/// </summary>
		public void LoadUserInterfaceFromData(ChapterContainer chapterContainer)
		{
			int previous = Position;
			
			Episode episode = GetEpisode();
			int chapterCount = episode.ChapterCount;
			// Keeps the selection in range after chapters were removed. Example: position 4 with 3
			// chapters becomes 2, and with 0 chapters it becomes -1.
			if (previous >= chapterCount)
			{
				previous = chapterCount - 1;
				Position = previous;
			}
			
			bool suspendArrangedState = chapterContainer.ArrangeSuspended;
			if (!suspendArrangedState)
			{
				chapterContainer.SuspendArrangeChapters();
			}
			
			bool createUndoRecordsActive = chapterContainer.CreateUndoRecords;
			
			if (createUndoRecordsActive)
			{
				chapterContainer.CreateUndoRecords = false;
			}
			
			if (episode.BackingChapter == null && chapterContainer.ContainsBackingChapter)
			{
				chapterContainer.DeleteBackingChapter();
			}
			else if (episode.BackingChapter != null && !chapterContainer.ContainsBackingChapter)
			{
				chapterContainer.AddBackingChapter(episode.BackingChapter.Name);
			}
			
			// Example: a container with 5 entries and an episode with 3 gives 2, so two entries
			// are deleted from the front. All names are rewritten below, so which entries go does
			// not matter.
			int difference = chapterContainer.ChaptersCount - chapterCount;
			int differenceAbsolute = Math.Abs(difference);
			
			//*** Remove additional chapters from the chapter container.
			if (difference > 0)
			{
				for (int i = 0; i < differenceAbsolute; i++)
				{
					chapterContainer.DeleteChapterAtPosition(0);
				}
			}
			//*** Insert missing chapters.
			else if (difference < 0)
			{
				for (int i = 0; i < differenceAbsolute; i++)
				{
					chapterContainer.AddChapter("");
				}
			}
			
			for (int i = 0; i < chapterCount; i++)
			{
				chapterContainer.SetChapterText(i, episode.GetChapter(i).Name);
			}
			
			chapterContainer.UpdateChapterColours();
			
			// Sets the selection without raising the container's selection event.
			chapterContainer.SelectedChapterNoEvent = previous;
			
			if (createUndoRecordsActive)
			{
				chapterContainer.CreateUndoRecords = true;
			}
			
			if (!suspendArrangedState)
			{
				chapterContainer.ResumeArrangeChapters(true);
			}
			
			// Runs after arranging has resumed, so the scroll uses the final layout.
			chapterContainer.ScrollSelectedChapterToCentre();
		}
		
		#endregion

		#region Selection
		
		/// <summary>
		/// Selects the chapter by reference; a chapter not in the episode leaves Position
		/// unchanged.
		/// </summary>
		private void MakeCurrent(Chapter item)
		{
			Episode episode = GetEpisode();
			
			int index = episode.IndexOf(item);
			
			if (index != -1)
			{
				Position = index;
			}
		}
		#endregion
		
		#region MoveCount
		
		public int Count
		{
			get
			{
				Episode episode = GetEpisode();
				
				if (episode != null)
				{
					return episode.ChapterCount;
				}
				
				return 0;
			}
		}
		
		public bool CanMoveNext()
		{
			Episode episode = GetEpisode();
			
			if (episode != null && Position < (episode.ChapterCount-1))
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
		
		public bool MoveFirst()
		{
			Position = 0;
			
			Episode episode = GetEpisode();

			if (episode.ChapterCount > 0)
			{
				return true;
			}
			
			return false;
		}
		
		public bool MoveLast()
		{
			Episode episode = GetEpisode();
			
			if (episode.ChapterCount > 0)
			{
				Position = episode.ChapterCount - 1;
				return true;
			}
			
			return false;
		}
		
		public bool MoveNext()
		{
			bool canMoveNext = CanMoveNext();
			
			if (canMoveNext)
			{
				Position = Position + 1;
			}
			
			return canMoveNext;
		}
		
		public bool MovePrevious()
		{
			bool canMovePrevious = CanMovePrevious();
			
			// When no move is possible and Position is negative with no chapter at -1, the
			// selection is reset to 0. The method still returns false.
			if (canMovePrevious)
			{
				Position = Position - 1;
			}
			else if (Position < 0 && GetChapter(-1) == null)
			{
				Position = 0;
			}
			
			return canMovePrevious;
		}
		
		public bool MovePosition(int index)
		{
			Episode episode = GetEpisode();
			
			// Accepts -1 as a valid index so that no chapter can be selected. Out-of-range values
			// leave Position unchanged and return false.
			if (episode != null && index >= -1 && index < episode.ChapterCount)
			{
				Position = index;
				return true;
			}
			
			return false;
		}
		
		public bool SwapPosition(int newIndex)
		{
			int index = CurrentIndex;
			return SwapPosition(index, newIndex);
		}
		
		/// <summary>
		/// Moves the chapter rather than swapping two chapters: it is removed, then inserted at
		/// newIndex. Example: A B C with index 0 and newIndex 2 gives B C A. For neighbours the
		/// result is the same as a swap.
		/// </summary>
		public bool SwapPosition(int index, int newIndex)
		{
			if (newIndex >= 0 && newIndex < Count && index != newIndex)
			{
				Episode episode = GetEpisode();
				
				Chapter chapter = episode.GetChapter(index);
								
				episode.RemoveChapterAt(index);
				episode.InsertChapter(newIndex, chapter);
				
				// The selection follows the moved chapter only if that chapter was the one
				// selected.
				if (Position == index)
				{
					Position = newIndex;
				}
				
				return true;
			}
			
			return false;
		}
		
		public bool SwapPositionLeft()
		{
			int index = CurrentIndex;
			// At index 0 the target is -1, which SwapPosition rejects, so the call returns false.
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
		
		#endregion
		
		#region Enumerator
		
		/// <summary>
		/// Enumerates the chapters of the episode chosen by the episode controller.
		/// </summary>
		public ChapterCollectionEnumerator GetEnumerator()
		{
			Episode episode = GetEpisode();
			
			return episode.ChapterCollectionEnumerator;
		}
		
		#endregion
		
		#region IEnumerable<Chapter> Members
		
		IEnumerator<Chapter> IEnumerable<Chapter>.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		#endregion
		
		#region IEnumerable Members
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		#endregion
		
		#region BaseController Overrides
		
		/// <summary>
		/// Each override runs the base handling first, then passes the same call to the script and
		/// sound controllers.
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
