/*
 * Drives script rehearsal and recording and gives the user interface read and write access to the
 * script of the currently selected chapter. Start, stop, pause and resume calls set the rehearsing
 * and recording flags, adjust the application UI and raise events that outside handlers act on;
 * StopScript collects a highlight list back from its handlers. Script data is never cached: every
 * access resolves the current episode and chapter through the episode and chapter controllers, so
 * results follow the selection. The constructor registers colour palettes shared through
 * ColourPalette and makes the "script" palette active, and actor colours are read from that
 * palette. GetScriptPreview builds tooltip text for any chapter, using the live ScriptBox for the
 * current one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Evdador.Drawing;
using Evdador.Podium.Properties;
using Evdador.Podium.Controls;
using Evdador.Xml.Podcasting;

namespace Evdador.Podium.Controller
{
    /// <summary>
    /// The sript controller class.
    /// </summary>
    internal class ScriptController : BaseController
    {
        #region Private Constants

        /// <summary>
        /// The default maximum script preview length.
        /// </summary>
        private const int DefaultMaximumScriptPreviewLength = 100;

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Rehearsing script flag.
        /// </summary>
        private bool m_isRehearsing = false;

        /// <summary>
        /// Recording script flag.
        /// </summary>
        private bool m_isRecording = false;

        /// <summary>
        /// The script box.
        /// </summary>
        private ScriptBox m_scriptBox;

        /// <summary>
        /// Optional colour palette for ScriptActor index values.
        /// </summary>
        private ScriptColourPalette m_palette;

        #endregion Private Fields

        #region Public Events

        /// <summary>
        /// Rehearsing script event.
        /// </summary>
        public event EventHandler RehearsingScript;

        /// <summary>
        /// Recording script event.
        /// </summary>
        public event EventHandler RecordingScript;

        /// <summary>
        /// Stopping playback event.
        /// </summary>
        public event EventHandler StoppingScript;

        /// <summary>
        /// Recording script paused event.
        /// </summary>
        public event EventHandler RecordingScriptPaused;

        /// <summary>
        /// Recording script resumed event.
        /// </summary>
        public event EventHandler RecordingScriptResumed;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is rehearsing.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is rehearsing; otherwise, <c>false</c>.
        /// </value>
        public bool IsRehearsing
        {
            // Plain flag with no side effects; RehearseScript and StopScript are the methods that
            // also update the UI and raise events.
            get
            {
                return m_isRehearsing;
            }

            set
            {
                m_isRehearsing = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is recording.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is recording; otherwise, <c>false</c>.
        /// </value>
        public bool IsRecording
        {
            get
            {
                return m_isRecording;
            }

            set
            {
                m_isRecording = value;
            }
        }

        /// <summary>
        /// Gets or sets the script box.
        /// </summary>
        /// <value>The script box.</value>
        public ScriptBox ScriptBox
        {
            get
            {
                return m_scriptBox;
            }

            set
            {
                m_scriptBox = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Rehearses the script.
        /// </summary>
        public void RehearseScript()
        {
            // The flag is set before the UI refresh so that refreshed controls already see
            // rehearsal as running.
            IsRehearsing = true;

            List<string> enableElementIds = new List<string>();
            // Every element except the script stop button is disabled, so rehearsal can only be
            // ended through StopScript.
            enableElementIds.Add("ScriptGroupBox.stopButton");
            ApplicationController.Instance.DisableUI(Sr.GetString("ScriptGroupBox_playButton_DisableUI"), enableElementIds);
            ApplicationController.Instance.RefreshUI();
            OnRehearsingScript(EventArgs.Empty);
        }

        /// <summary>
        /// Called when [rehearsing script].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnRehearsingScript(EventArgs e)
        {
            if (RehearsingScript != null)
            {
                // start the playback
                RehearsingScript(this, e);
            }
        }

        /// <summary>
        /// Records the script.
        /// </summary>
        public void RecordScript()
        {
            // Unlike RehearseScript, this leaves the UI enabled and only refreshes it before
            // raising RecordingScript.
            IsRecording = true;
            ApplicationController.Instance.RefreshUI();
            OnRecordingScript(EventArgs.Empty);
        }

        /// <summary>
        /// Called when [recording script].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnRecordingScript(EventArgs e)
        {
            if (RecordingScript != null)
            {
                // start the recording
                RecordingScript(this, e);
            }
        }

        /// <summary>
        /// Stops the script.
        /// </summary>
        public List<Evdador.DirectShow.Highlight> StopScript()
        {
            // Both flags are cleared whichever mode was active, so StopScript ends rehearsal and
            // recording alike.
            IsRehearsing = false;
            IsRecording = false;
            ApplicationController.Instance.EnableUI();
            ApplicationController.Instance.RefreshUI();
            // Handlers of StoppingScript receive this object and may fill ProgressHighlightList;
            // the list is read back only after every handler has run.
            StopScriptEventArgs e = new StopScriptEventArgs();
            OnStoppingScript(e);
            // Null when no handler is attached or none assigns the list, so callers must allow for
            // a null result.
            return e.ProgressHighlightList;
        }

        /// <summary>
        /// Pauses the script recording.
        /// </summary>
        public void PauseScriptRecording()
        {
            // Pause and resume only raise their events; neither flag changes, so IsRecording stays
            // true while paused.
            OnScriptRecordingPause(EventArgs.Empty);
        }

        /// <summary>
        /// Resumes the script recording.
        /// </summary>
        public void ResumeScriptRecording()
        {
            OnScriptRecordingResumed(EventArgs.Empty);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Called when [stopping].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnStoppingScript(EventArgs e)
        {
            // StoppingScript is declared as EventHandler, so handlers that need the highlight list
            // must cast e to StopScriptEventArgs.
            if (StoppingScript != null)
            {
                // stop the playback
                StoppingScript(this, e);
            }
        }

        /// <summary>
        /// Called when [script recording pause].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnScriptRecordingPause(EventArgs e)
        {
            if (RecordingScriptPaused != null)
            {
                // start the pausing
                RecordingScriptPaused(this, e);
            }
        }

        /// <summary>
        /// Called when [recording script resumed].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnScriptRecordingResumed(EventArgs e)
        {
            if (RecordingScriptResumed != null)
            {
                // start the resuming
                RecordingScriptResumed(this, e);
            }
        }

        #endregion Private Methods
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptController"/> class.
        /// </summary>
        public ScriptController()
            : base()
        {
            // Palettes are registered before anything can read ScriptActorColors, which looks up
            // the "script" palette.
            CreatePalettes();
        }

        /// <summary>
        /// Creates the palettes for podcast scripts unless they already exist.
        /// </summary>
        /// <remarks>The new palette will be added to the Evdador.Drawing.ColourPalette object for possible reuse.</remarks>
        protected void CreatePalettes()
        {
            // index walks up through the palette slots; its value just before each colour pair is
            // stored as that actor's palette index.
            int index = 0;
            // Both lookups use as, so a palette registered under either name with another type
            // counts as missing and is rebuilt.
            ScriptColourPalette oldScriptPalette = ColourPalette.GetPalette("compatibility") as ScriptColourPalette;
            ScriptColourPalette newScriptPalette = ColourPalette.GetPalette("script") as ScriptColourPalette;

            // Layout built here, with two slots per entry: slots 0 to 3 are the no-actor colours
            // with NoActorPaletteIndex 0, then actor 1 starts at 4, actor 2 at 6, and so on to
            // actor 6 at 14, giving 16 slots.
            if (oldScriptPalette == null)
            {
                oldScriptPalette = new ScriptColourPalette();
                oldScriptPalette.HighlightShift = 1;
                oldScriptPalette.NoActorPaletteIndex = index;
                oldScriptPalette[index++] = Color.Black;
                oldScriptPalette[index++] = Color.Gray;
                oldScriptPalette[index++] = Color.Green;
                oldScriptPalette[index++] = Color.LightGreen;
                oldScriptPalette.Actor1PaletteIndex = index;
                oldScriptPalette[index++] = Color.Firebrick;
                // Each actor's second slot is computed from its first through Hsl by adding half
                // the gap between Luminance and 100 (a Luminance of 40 would become 70).
                Hsl hsl = Hsl.FromColor(Color.Firebrick);
                hsl.Luminance += (DefaultMaximumScriptPreviewLength - hsl.Luminance) / 2;
                oldScriptPalette[index++] = hsl.ToColor();
                oldScriptPalette.Actor2PaletteIndex = index;
                oldScriptPalette[index++] = Color.DarkBlue;
                hsl = Hsl.FromColor(Color.DarkBlue);
                hsl.Luminance += (DefaultMaximumScriptPreviewLength - hsl.Luminance) / 2;
                oldScriptPalette[index++] = hsl.ToColor();
                oldScriptPalette.Actor3PaletteIndex = index;
                oldScriptPalette[index++] = Color.DarkGreen;
                hsl = Hsl.FromColor(Color.DarkGreen);
                hsl.Luminance += (DefaultMaximumScriptPreviewLength - hsl.Luminance) / 2;
                oldScriptPalette[index++] = hsl.ToColor();
                oldScriptPalette.Actor4PaletteIndex = index;
                oldScriptPalette[index++] = Color.Teal;
                hsl = Hsl.FromColor(Color.Teal);
                hsl.Luminance += (DefaultMaximumScriptPreviewLength - hsl.Luminance) / 2;
                oldScriptPalette[index++] = hsl.ToColor();
                oldScriptPalette.Actor5PaletteIndex = index;
                oldScriptPalette[index++] = Color.DarkOrchid;
                hsl = Hsl.FromColor(Color.DarkOrchid);
                hsl.Luminance += (DefaultMaximumScriptPreviewLength - hsl.Luminance) / 2;
                oldScriptPalette[index++] = hsl.ToColor();
                oldScriptPalette.Actor6PaletteIndex = index;
                oldScriptPalette[index++] = Color.DimGray;
                hsl = Hsl.FromColor(Color.DimGray);
                hsl.Luminance += (DefaultMaximumScriptPreviewLength - hsl.Luminance) / 2;
                oldScriptPalette[index++] = hsl.ToColor();

                // Registered only when absent, so constructing further controllers reuses the
                // existing palette instead of rebuilding it.
                ColourPalette.AddPalette("compatibility", oldScriptPalette);
            }

            if (newScriptPalette == null)
            {
                // Brightness above 0.6 means a light window background, for which the dark
                // compatibility colours stay readable.
                if (SystemColors.Window.GetBrightness() > 0.6)
                {
                    // the background is light, so use the darker colours of the old palette
                    newScriptPalette = oldScriptPalette;
                }
                else
                {
                    // index is reset so the dark-background palette gets the same slot layout,
                    // keeping actor indices interchangeable between the two palettes.
                    index = 0;
                    newScriptPalette = new ScriptColourPalette();
                    newScriptPalette.HighlightShift = 1;
                    newScriptPalette.NoActorPaletteIndex = index;
                    newScriptPalette[index++] = Color.White;
                    newScriptPalette[index++] = Color.LightGray;
                    newScriptPalette[index++] = Color.Green;
                    newScriptPalette[index++] = Color.LightGreen;
                    newScriptPalette.Actor1PaletteIndex = index;
                    newScriptPalette[index++] = Color.Red;
                    newScriptPalette[index++] = Color.DarkRed;
                    newScriptPalette.Actor2PaletteIndex = index;
                    newScriptPalette[index++] = Color.SkyBlue;
                    newScriptPalette[index++] = Color.DeepSkyBlue;
                    newScriptPalette.Actor3PaletteIndex = index;
                    newScriptPalette[index++] = Color.LightGreen;
                    newScriptPalette[index++] = Color.Green;
                    newScriptPalette.Actor4PaletteIndex = index;
                    newScriptPalette[index++] = Color.Cyan;
                    newScriptPalette[index++] = Color.DarkCyan;
                    newScriptPalette.Actor5PaletteIndex = index;
                    newScriptPalette[index++] = Color.Orchid;
                    newScriptPalette[index++] = Color.DarkOrchid;
                    newScriptPalette.Actor6PaletteIndex = index;
                    newScriptPalette[index++] = Color.Silver;
                    newScriptPalette[index++] = Color.Gray;
                }

                ColourPalette.AddPalette("script", newScriptPalette);
            }

            // Runs whether or not the palettes already existed, so every new controller leaves
            // "script" as the active palette.
            ColourPalette.SetActivePalette("script");
        }

        /// <summary>
        /// Gets the script actor colours.
        /// </summary>
        /// <value>The script actor colors.</value>
        public ScriptColourPalette ScriptActorColors
        {
            get
            {
                // Looked up once and cached, so a palette registered under "script" after this
                // first access is not picked up.
                if (m_palette == null)
                    m_palette = (ScriptColourPalette)ColourPalette.GetPalette("script");

                return m_palette;
            }
        }

        /// <summary>
        /// Gets the script actor color 1.
        /// </summary>
        /// <value>The script actor color 1.</value>
        public Color ScriptActorColor1
        {
            get
            {
                // Each actor colour is the first slot of that actor's pair, reached through the
                // index stored when the palette was built.
                return ScriptActorColors[ScriptActorColors.Actor1PaletteIndex];
            }
        }

        /// <summary>
        /// Gets the script actor color 2.
        /// </summary>
        /// <value>The script actor color 2.</value>
        public Color ScriptActorColor2
        {
            get
            {
                return ScriptActorColors[ScriptActorColors.Actor2PaletteIndex];
            }
        }

        /// <summary>
        /// Gets the script actor color 3.
        /// </summary>
        /// <value>The script actor color 3.</value>
        public Color ScriptActorColor3
        {
            get
            {
                return ScriptActorColors[ScriptActorColors.Actor3PaletteIndex];
            }
        }

        /// <summary>
        /// Gets the script actor color 4.
        /// </summary>
        /// <value>The script actor color 4.</value>
        public Color ScriptActorColor4
        {
            get
            {
                return ScriptActorColors[ScriptActorColors.Actor4PaletteIndex];
            }
        }

        /// <summary>
        /// Gets the script actor color 5.
        /// </summary>
        /// <value>The script actor color 5.</value>
        public Color ScriptActorColor5
        {
            get
            {
                return ScriptActorColors[ScriptActorColors.Actor5PaletteIndex];
            }
        }

        /// <summary>
        /// Gets the script actor color 6.
        /// </summary>
        /// <value>The script actor color 6.</value>
        public Color ScriptActorColor6
        {
            get
            {
                return ScriptActorColors[ScriptActorColors.Actor6PaletteIndex];
            }
        }

        #endregion public Properties


        #region Private Properties

        /// <summary>
        /// Gets the current script.
        /// </summary>
        /// <value>The current script.</value>
        private Script Current
        {
            get
            {
                // Recomputed on every access from the current episode and chapter indices, so code
                // that changes the selection between two reads gets two different scripts.
                return GetScript();
            }

            set
            {
                // Replaces the Script object on the current chapter; any earlier reference to the
                // old script no longer reaches the chapter.
                SetScript(value);
            }
        }

        #endregion private Properties


        #region Private Methods

        /// <summary>
        /// Gets the script.
        /// </summary>
        /// <returns></returns>
        private Script GetScript()
        {
            Chapter chapter = GetChapter();
            return chapter.Script;
        }

        /// <summary>
        /// Sets the script.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetScript(Script value)
        {
            Chapter chapter = GetChapter();
            chapter.Script = value;
        }

        /// <summary>
        /// Gets the episode.
        /// </summary>
        /// <returns></returns>
        private Episode GetEpisode()
        {
            int currentIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
            Podcast podcast = Evdador.Podium.Data.ApplicationData.Instance.Podcast;
            // Indexes Episodes directly with the episode controller's CurrentIndex, so an index
            // outside the list throws here.
            Episode episode = podcast.Episodes[currentIndex];
            return episode;
        }

        /// <summary>
        /// Gets the chapter.
        /// </summary>
        /// <returns></returns>
        private Chapter GetChapter()
        {
            int currentIndex = ApplicationController.Instance.ChapterController.CurrentIndex;
            Episode episode = GetEpisode();
            // Chapter lookup goes through the current episode, so both the episode and chapter
            // selections must be valid.
            Chapter chapter = episode.GetChapter(currentIndex);
            return chapter;
        }

        /// <summary>
        /// Gets the font size.
        /// </summary>
        /// <value>The size of the font.</value>
        public float FontSize
        {
            get
            {
                return Current.FontSize;
            }

            set
            {
                // DeleteScript sets this to 0, so callers reading it after a deletion get 0.
                Current.FontSize = value;
            }
        }

        /// <summary>
        /// Gets the number of lines in the script, the first line is line 0.
        /// </summary>
        /// <value>The number of lines.</value>
        public int NumberOfLines
        {
            get
            {
                return Current.Lines.Count;
            }
        }

        /// <summary>
        /// Gets the number of actors in the script.
        /// </summary>
        /// <value>The number of actors.</value>
        public int NumberOfActors
        {
            get
            {
                return Current.Actors.Count;
            }
        }

        /// <summary>
        /// Gets the name of the actor at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetActorName(int index)
        {
            // Checked here so that an out-of-range index fails with IndexOutOfRangeException and a
            // specific message.
            if (index < 0 || index >= Current.Actors.Count)
                throw new System.IndexOutOfRangeException("Actor Name Index out of range");
            return Current.Actors[index].Name;
        }

        /// <summary>
        /// Gets the script line text at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetScriptLineText(int index)
        {
            if (index < 0 || index >= Current.Lines.Count)
                throw new System.IndexOutOfRangeException("Script Line Index out of range");
            return Current.Lines[index].Text;
        }

        /// <summary>
        /// Gets the index of the actor based on script line.
        /// </summary>
        /// <param name="index">The index of the script line.</param>
        /// <returns></returns>
        public int GetActorIndexFromLine(int index)
        {
            if (index < 0 || index >= Current.Lines.Count)
                throw new System.IndexOutOfRangeException("Script Line Index out of range.");
            Script.ScriptLine line = Current.Lines[index];
            // Matches the line's actor object against the script's actor collection, so a line
            // whose actor is not in the collection, or has none, does not yield a valid index.
            int actorIndex = Current.Actors.IndexOf(line.Actor, 0, Current.Actors.Count);
            return actorIndex;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Evdador.Xml.Podcasting.Script" /> class.
        /// </summary>
        /// <returns></returns>
        public Script CreateScript()
        {
            // The new script is detached; it reaches a chapter only when assigned through the
            // chapter, as SetScript does.
            return new Script()
            {
                Actors = new Script.ScriptActorCollection(),
                Lines = new Script.ScriptLineCollection()
            };
        }

        /// <summary>
        /// Deletes the script.
        /// </summary>
        public void DeleteScript()
        {
            // Clears the current script's collections in place instead of replacing the Script
            // object, so code holding the same Script sees it empty.
            Script script = Current;
            script.Actors.Clear();
            script.Lines.Clear();
            script.FontSize = 0f;
        }

        /// <summary>
        /// Adds an actor.
        /// </summary>
        /// <param name="name">The name.</param>
        public void AddActor(string name)
        {
            Script.ScriptActor actor = new Script.ScriptActor(name);
            Current.Actors.Add(actor);
        }

        /// <summary>
        /// Adds a script line.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="actorIndex">The actor index.</param>
        public void AddScriptLine(string text, int actorIndex)
        {
            Script currentScript = Current;
            Script.ScriptActor actor = null;
            // Any negative actorIndex creates a line with no actor; a non-negative one must be a
            // valid index into Actors.
            if (actorIndex >= 0)
            {
                actor = currentScript.Actors[actorIndex];
            }
            currentScript.Lines.Add(new Script.ScriptLine(text, actor));
        }

        /// <summary>
        /// Gets the lines.
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<int, string>> GetLines()
        {
            List<KeyValuePair<int, string>> lines = new List<KeyValuePair<int, string>>();
            int actorIndex;
            foreach (Script.ScriptLine sl in Current.Lines)
            {
                // Keys are positions in Actors; the -1 that SetLines reads as no actor is expected
                // here for lines without one.
                actorIndex = Current.Actors.IndexOf(sl.Actor);
                lines.Add(new KeyValuePair<int, string>(actorIndex, sl.Text));
            }
            return lines;
        }

        /// <summary>
        /// Sets the lines.
        /// </summary>
        /// <param name="lines">The lines.</param>
        public void SetLines(List<KeyValuePair<int, string>> lines)
        {
            // The old line collection is discarded, and each new line is built from its pair.
            Current.Lines = new Script.ScriptLineCollection();
            Script.ScriptActor actor;
            foreach (KeyValuePair<int, string> line in lines)
            {
                actor = null;
                // Only exactly -1 means no actor here, while AddScriptLine treats any negative as
                // none; other keys index Actors and must be valid for the actors currently set.
                if (line.Key != -1) actor = Current.Actors[line.Key];
                Current.Lines.Add(new Script.ScriptLine(line.Value, actor));
            }
        }

        /// <summary>
        /// Gets the actors.
        /// </summary>
        /// <returns></returns>
        public List<string> GetActors()
        {
            List<string> actors = new List<string>();
            foreach (Script.ScriptActor sa in Current.Actors)
            {
                actors.Add(sa.Name);
            }
            return actors;
        }

        /// <summary>
        /// Sets the actors.
        /// </summary>
        /// <param name="actors">The actors.</param>
        public void SetActors(List<string> actors)
        {
            // New ScriptActor objects replace the old ones, so lines still pointing at the old
            // actors no longer match any actor; to rebuild a script, call SetActors first and then
            // SetLines.
            Current.Actors = new Script.ScriptActorCollection();
            foreach (string name in actors)
            {
                Current.Actors.Add(new Script.ScriptActor(name));
            }
        }

        /// <summary>
        /// Playing processes the key down.
        /// </summary>
        /// <param name="keys">The pressed keys.</param>
        /// <returns></returns>
        public bool PlayingProcessKeyDown(Keys keys)
        {
            // The flags are read through the application's ScriptController instance rather than
            // this one.
            bool playing = ApplicationController.Instance.ScriptController.IsRehearsing ||
                ApplicationController.Instance.ScriptController.IsRecording;
            if (playing)
            {
                switch (keys)
                {
                    // Right is listed but does nothing; like any unlisted key it falls through to
                    // return false.
                    case Keys.Right:
                        break;
                    case Keys.Space:
                    case Keys.Down:
                        // ScriptBox must be assigned whenever rehearsal or recording is running,
                        // or this call throws.
                        ScriptBox.MoveNextPlayingLine();
                        // Returning true marks the key as handled, so the caller should not
                        // process it further.
                        return true;
                    case Keys.Up:
                        ScriptBox.MovePreviousPlayingLine();
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the script preview.
        /// </summary>
        /// <param name="index">The chapter index.</param>
        /// <returns></returns>
        public string GetScriptPreview(int index)
        {
            // Uses the 100-character default, so a long preview comes back as 95 characters
            // followed by the five-character "...\r\n".
            return GetScriptPreview(index, DefaultMaximumScriptPreviewLength);
        }

        /// <summary>
        /// Gets the script preview.
        /// </summary>
        /// <param name="index">The chapter index.</param>
        /// <param name="maximumPreviewLength">Maximum length of the preview.</param>
        /// <returns></returns>
        public string GetScriptPreview(int index, int maximumPreviewLength)
        {
            int currentIndex = ApplicationController.Instance.ChapterController.CurrentIndex;
            int count = ApplicationController.Instance.ChapterController.Count;
            ScriptBox scriptBox = ScriptBox;

            // Out-of-range chapters return an empty string, and so does the current chapter when
            // no ScriptBox is attached, since its text is read from that box.
            if (index < 0 || index >= count || (index == currentIndex && scriptBox == null)) return string.Empty;

            StringBuilder preview = new StringBuilder();

            // The current chapter is read from the ScriptBox's line controls, so the preview
            // includes edits made in the box.
            if (index == currentIndex)
            {
                ScriptLineCollection lines = scriptBox.Lines;
                foreach (ScriptLine line in lines)
                {
                    // Blank lines are skipped, but the test trims only for the check; the text is
                    // appended untrimmed.
                    if (line.TextBox.Text.Trim() != string.Empty)
                    {
                        // Lines without an actor are labelled with the localized no-actor string
                        // instead of a name.
                        if (line.Actor == null)
                        {
                            // Each entry is "Name: text" followed by a blank line, so a line
                            // "Hello" from actor "Ann" adds "Ann: Hello\r\n\r\n", 16 characters.
                            preview.AppendFormat("{0}: {1}\r\n\r\n", Sr.GetString("ChaptersGroupBox_chaptersContainer_noActor_ToolTip"), line.TextBox.Text);
                        }
                        else
                        {
                            preview.AppendFormat("{0}: {1}\r\n\r\n", line.Actor.Name, line.TextBox.Text);
                        }
                    }
                }
            }
            else
            {
                // Other chapters are read from the stored script of the current episode.
                Episode episode = GetEpisode();
                Chapter chapter = episode.GetChapter(index);
                Script.ScriptLineCollection lines = chapter.Script.Lines;

                foreach (Script.ScriptLine line in lines)
                {
                    if (line.Text.Trim() != string.Empty)
                    {
                        if (line.Actor == null)
                        {
                            preview.AppendFormat("{0}: {1}\r\n\r\n", Sr.GetString("ChaptersGroupBox_chaptersContainer_noActor_ToolTip"), line.Text);
                        }
                        else
                        {
                            preview.AppendFormat("{0}: {1}\r\n\r\n", line.Actor.Name, line.Text);
                        }
                    }
                }
            }

            // limit previewing
            if (preview.Length > maximumPreviewLength)
            {
                // The marker is five characters, and the cut below makes room for it so the result
                // is exactly maximumPreviewLength long: 130 characters with a limit of 100 become
                // 95 kept plus five.
                string quote = "...\r\n";
                // A limit below five makes this length negative, and StringBuilder throws
                // ArgumentOutOfRangeException.
                preview.Length = maximumPreviewLength - quote.Length;
                preview.Append(quote);
            }
            else if (preview.Length == 0)
            {
                // A chapter with no non-blank lines returns the localized no-preview string, never
                // an empty string.
                preview.Append(Sr.GetString("ChaptersGroupBox_chaptersContainer_noScriptPreview_ToolTip"));
            }

            return preview.ToString();
        }

        #endregion
    }
}
