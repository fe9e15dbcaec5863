/*
 * ScriptController holds the rehearse and record state of the script panel, raises events as
 * scripts start, stop, pause and resume, and reads and edits the script of the selected chapter.
 * It finds that chapter through the podcast in ApplicationData and the current indexes of the
 * episode and chapter controllers. No script is cached, so every accessor follows the current
 * selection. For the current chapter, previews read the live ScriptBox; other chapters use their
 * stored Script. StopScript gets progress back from its event handlers through
 * StopScriptEventArgs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;

using Evdador.Podium.Controls;
using Evdador.Podium.Data;
using Evdador.Xml.Podcasting;
using System.Windows.Forms;
using Script=Evdador.Xml.Podcasting.Script;
using System.Text;

namespace Evdador.Podium.Controller {
	
	internal class ScriptController : BaseController {
		
		#region Private Auto Constants
		
		/// <summary>
		/// Counted in characters, and the trailing ellipsis is included in the count.
		/// </summary>
		private const int DefaultMaximumScriptPreviewLength = 100;
		
		#endregion
		
		#region Public Events
		
		/// <summary>
		/// Each of these events is raised only after the matching flags are set and the UI is
		/// refreshed, so handlers see the new state.
		/// </summary>
		public event EventHandler RehearsingScript;
		public event EventHandler RecordingScript;
		public event EventHandler StoppingScript;
		public event EventHandler RecordingScriptPaused;
		public event EventHandler RecordingScriptResumed;

		#endregion

		#region Private Instance Variables
		
		/// <summary>
		/// Only RehearseScript and RecordScript set these flags to true; StopScript clears both.
		/// </summary>
		private bool m_isRehearsing;
		private bool m_isRecording;
		
		/// <summary>
		/// This is the live editing control. GetScriptPreview reads the current chapter from it,
		/// and while it is null the preview for the current chapter is an empty string.
		/// </summary>
		private ScriptBox m_scriptBox;
		
		#endregion
		
		#region Public Properties
		
		public bool IsRehearsing {
			get {
				return m_isRehearsing;
			}
			set {
				m_isRehearsing = value;
			}
		}
		
		public bool IsRecording {
			get {
				return m_isRecording;
			}
			set {
				m_isRecording = value;
			}
		}
		
		public ScriptBox ScriptBox {
			get {
				return m_scriptBox;
			}
			set {
				m_scriptBox = value;
			}
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// The flag is set before RefreshUI so the refreshed UI reflects rehearsal. All UI except
		/// the stop button, which is listed in the exceptions, is disabled so the rehearsal can
		/// still be ended.
		/// </summary>
		public void RehearseScript() {
			this.IsRehearsing = true;
			
			List<string> exceptions = new List<string>();
			exceptions.Add("ScriptGroupBox.stopButton");
			ApplicationController.Instance.DisableUI(Sr.GetString("ScriptGroupBox_playButton_DisableUI"), exceptions);
			
			ApplicationController.Instance.RefreshUI();
			OnRehearsingScript(EventArgs.Empty);
		}
		
		protected virtual void OnRehearsingScript(EventArgs e)
		{
			if (RehearsingScript != null)
			{
				RehearsingScript(this, e);
			}
		}
		
		/// <summary>
		/// Unlike rehearsal, recording leaves the UI enabled.
		/// </summary>
		public void RecordScript() {
			this.IsRecording = true;
			ApplicationController.Instance.RefreshUI();
			OnRecordingScript(EventArgs.Empty);
		}
		
		protected virtual void OnRecordingScript(EventArgs e)
		{
			if (RecordingScript != null)
			{
				RecordingScript(this, e);
			}
		}
		
		/// <summary>
		/// Handlers run synchronously on the new args, so the returned list is whatever a handler
		/// assigned to ArrayListProgress. If no handler assigns it, the result is null.
		/// </summary>
		public ArrayList StopScript() {
			this.IsRehearsing = false;
			this.IsRecording = false;
			ApplicationController.Instance.EnableUI();
			ApplicationController.Instance.RefreshUI();
			
			StopScriptEventArgs e = new StopScriptEventArgs();
			OnStoppingScript(e);
			
			return e.ArrayListProgress;
		}
		
		/// <summary>
		/// Pause and resume only raise their events and leave IsRecording unchanged.
		/// </summary>
		public void PauseScriptRecording()
		{
			OnScriptRecordingPause(EventArgs.Empty);
		}
		
		public void ResumeScriptRecording()
		{
			OnScriptRecordingResumed(EventArgs.Empty);
		}
		
		private void OnStoppingScript(EventArgs e)
		{
			if (StoppingScript != null)
			{
				StoppingScript(this, e);
			}
		}
		
		private void OnScriptRecordingPause(EventArgs e)
		{
			if (RecordingScriptPaused != null)
			{
				RecordingScriptPaused(this, e);
			}
		}
		
		private void OnScriptRecordingResumed(EventArgs e)
		{
			if (RecordingScriptResumed != null)
			{
				RecordingScriptResumed(this, e);
			}
		}
		
		#endregion
		
		#region Script Constants
		
		/// <summary>
		/// A new array is built on every read, so changing the returned array has no effect on
		/// later reads or on ScriptActorColor1 to ScriptActorColor6, which map to positions 0 to 5.
		/// </summary>
		public Color[] ScriptActorColors {
			get {
				return new Color[] {
					Color.Firebrick,
					Color.DarkBlue,
					Color.DarkGreen,
					Color.Teal,
					Color.DarkOrchid,
					Color.DimGray,
				};
			}
		}
		
		public Color ScriptActorColor1 {
			get {
				return ScriptActorColors[0];
			}
		}
		
		public Color ScriptActorColor2 {
			get {
				return ScriptActorColors[1];
			}
		}
		
		public Color ScriptActorColor3 {
			get {
				return ScriptActorColors[2];
			}
		}
		
		public Color ScriptActorColor4 {
			get {
				return ScriptActorColors[3];
			}
		}
		
		public Color ScriptActorColor5 {
			get {
				return ScriptActorColors[4];
			}
		}
		
		public Color ScriptActorColor6 {
			get {
				return ScriptActorColors[5];
			}
		}
		
		#endregion
		
		#region Script Accessors
		
		/// <summary>
		/// Every read or write walks podcast, then episode, then chapter again, so a change of
		/// selection between calls switches the target script.
		/// </summary>
		private Script Current {
			get {
				return this.GetScript();
			}
			
			set {
				this.SetScript(value);
			}
		}
		
		private Script GetScript() {
			Chapter chapter = this.GetChapter();
			return chapter.Script;
		}
		
		private void SetScript(Script value) {
			Chapter chapter = this.GetChapter();
			chapter.Script = value;
		}
		
		#endregion
		
		#region Utility Methods
		
		private Episode GetEpisode() {
			int episodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
			Podcast podcast = ApplicationData.Instance.Podcast;
			
			return podcast.Episodes[episodeIndex];
		}
		
		private Chapter GetChapter() {
			int chapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;
			Episode episode = this.GetEpisode();
			
			return episode.Chapters[chapterIndex];
		}
		
		#endregion

		#region Properties
		
		public float FontSize {
			get {
				return Current.FontSize;
			}
			set {
				Current.FontSize = value;
			}
		}
		
		public int NumberOfLines {
			get {
				return Current.Lines.Count;
			}
		}
		
		public int NumberOfActors {
			get {
				return Current.Actors.Count;
			}
		}
		
		/// <summary>
		/// The range is checked against the current chapter's actors.
		/// </summary>
		public string GetActorName(int index) {
			if (index < 0 || index >= Current.Actors.Count) {
				throw new IndexOutOfRangeException("Actor Name Index out of range");
			}
			
			return Current.Actors[index].Name;
		}
		
		public string GetScriptLineText(int index) {
			if (index < 0 || index >= Current.Lines.Count) {
				throw new IndexOutOfRangeException("Script Line Index out of range");
			}
			
			return Current.Lines[index].Text;
		}
		
		/// <summary>
		/// The result is the actor's position in the current chapter's Actors, which is the key
		/// shape that GetLines and SetLines use.
		/// </summary>
		public int GetActorIndexFromLine(int index) {
			if (index < 0 || index >= Current.Lines.Count) {
				throw new IndexOutOfRangeException("Script Line Index out of range.");
			}
			
			Script.ScriptLine scriptLine = Current.Lines[index];
			int actorIndex = Current.Actors.IndexOf(scriptLine.Actor, 0, Current.Actors.Count);
			return actorIndex;
		}
		
		#endregion
		
		#region Script Management
		
		/// <summary>
		/// The new script is not attached to any chapter; the caller must assign it.
		/// </summary>
		public Script CreateScript() {
			return new Script() {
				Actors = new Script.ScriptActorCollection(),
				Lines = new Script.ScriptLineCollection(),
			};
		}
		
		/// <summary>
		/// The script is emptied in place rather than replaced, so the chapter keeps its Script
		/// object and FontSize goes back to 0.
		/// </summary>
		public void DeleteScript() {
			Script script = Current;
			script.Actors.Clear();
			script.Lines.Clear();
			script.FontSize = 0;
		}
		
		public void AddActor(string name) {
			Script.ScriptActor scriptActor = new Script.ScriptActor(name);
			Current.Actors.Add(scriptActor);
		}
		
		/// <summary>
		/// Any negative actorIndex stores the line with no actor; other values must be valid
		/// positions in Actors.
		/// </summary>
		public void AddScriptLine(string text, int actorIndex) {
			Script script = Current;
			Script.ScriptActor scriptActor = null;
			
			if (actorIndex > -1) {
				scriptActor = script.Actors[actorIndex];
			}
			
			script.Lines.Add(new Script.ScriptLine(text, scriptActor));
		}
		
		/// <summary>
		/// Each pair is an actor position and the line's text. This is the same shape SetLines
		/// accepts, where a key of -1 means no actor.
		/// </summary>
		public List<KeyValuePair<int, string>> GetLines() {
			List<KeyValuePair<int, string>> lines = new List<KeyValuePair<int, string>>();
			
			foreach (Script.ScriptLine scriptLine in Current.Lines) {
				int actorIndex = Current.Actors.IndexOf(scriptLine.Actor);
				lines.Add(new KeyValuePair<int, string>(actorIndex, scriptLine.Text));
			}
			
			return lines;
		}
		
		/// <summary>
		/// Keys are resolved against the actor collection at call time, so SetActors must run first
		/// when both are replaced.
		/// </summary>
		public void SetLines(List<KeyValuePair<int, string>> lines) {
			Current.Lines = new Script.ScriptLineCollection();
			
			foreach (KeyValuePair<int, string> line in lines) {
				Script.ScriptActor actor = null;
				
				if (line.Key != -1) {
					actor = Current.Actors[line.Key];
				}
				
				Current.Lines.Add(new Script.ScriptLine(line.Value, actor));
			}
		}
		
		public List<string> GetActors() {
			List<string> actors = new List<string>();
			
			foreach (Script.ScriptActor scriptActor in Current.Actors) {
				actors.Add(scriptActor.Name);
			}
			
			return actors;
		}
		
		/// <summary>
		/// New actor objects are created, so existing lines should be rebuilt through SetLines
		/// afterwards.
		/// </summary>
		public void SetActors(List<string> actors) {
			Current.Actors = new Script.ScriptActorCollection();
			
			foreach (string actor in actors) {
				Current.Actors.Add(new Script.ScriptActor(actor));
			}
		}
		
		public string GetScriptPreview(int index) {
			return GetScriptPreview(index, DefaultMaximumScriptPreviewLength);
		}
		
		/// <summary>
		/// Out-of-range chapter indexes give an empty string. Lines that are blank after trimming
		/// are skipped. Each remaining line becomes "Name: text" plus a blank line, and a line with
		/// no actor uses the localized no-actor label instead of a name.
		/// </summary>
		public string GetScriptPreview(int index, int maximumPreviewLength) {
			int currentChapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;
			int chapterCount = ApplicationController.Instance.ChapterController.Count;
			ScriptBox currentScriptBox = this.ScriptBox;
			
			if (index < 0 || index >= chapterCount || (index == currentChapterIndex && currentScriptBox == null)) {
				return String.Empty;
			}
			
			StringBuilder preview = new StringBuilder();
			
			// The current chapter is read from the ScriptBox, so unsaved edits show up in its
			// preview.
			if (index == currentChapterIndex) {
				ScriptLineCollection scriptBoxLines = currentScriptBox.Lines;
				
				foreach (ScriptLine scriptLine in scriptBoxLines) {
					if (scriptLine.TextBox.Text.Trim() != String.Empty) {
						if (scriptLine.Actor == null) {
							preview.AppendFormat("{0}: {1}\r\n\r\n", Sr.GetString("ChaptersGroupBox_chaptersContainer_noActor_ToolTip"), scriptLine.TextBox.Text);
						}
						else {
							preview.AppendFormat("{0}: {1}\r\n\r\n", scriptLine.Actor.Name, scriptLine.TextBox.Text);
						}
					}
				}
			}
			else {
				Episode episode = this.GetEpisode();
				Chapter chapter = episode.Chapters[index];
				Evdador.Xml.Podcasting.Script.ScriptLineCollection scriptLines = chapter.Script.Lines;
				
				foreach (Evdador.Xml.Podcasting.Script.ScriptLine scriptLine in scriptLines) {
					if (scriptLine.Text.Trim() != String.Empty) {
						if (scriptLine.Actor == null) {
							preview.AppendFormat("{0}: {1}\r\n\r\n", Sr.GetString("ChaptersGroupBox_chaptersContainer_noActor_ToolTip"), scriptLine.Text);
						}
						else {
							preview.AppendFormat("{0}: {1}\r\n\r\n", scriptLine.Actor.Name, scriptLine.Text);
						}
					}
				}
			}
			
			// With a limit of 100 and 150 characters built, the length is cut to 95 and the
			// 5-character "...\r\n" is appended, giving 100 characters; the cut may fall mid-line.
			if (preview.Length > maximumPreviewLength) {
				const string ellipses = "...\r\n";
				
				preview.Length = maximumPreviewLength - ellipses.Length;
				preview.Append(ellipses);
			}
			else if (preview.Length == 0) {
				preview.Append(Sr.GetString("ChaptersGroupBox_chaptersContainer_noScriptPreview_ToolTip"));
			}
			
			return preview.ToString();
		}
		
		#endregion
		
	}
	
	/// <summary>
	/// Handlers of StoppingScript fill ArrayListProgress so StopScript can return it to its caller.
	/// </summary>
	internal class StopScriptEventArgs : EventArgs
	{
		private ArrayList m_ArrayListScriptProgress;
		
		public ArrayList ArrayListProgress {
			get
			{
				return m_ArrayListScriptProgress;
			}
			set
			{
				m_ArrayListScriptProgress = value;
			}
		}
	}
}
