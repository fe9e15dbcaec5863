/*
 * Binds one AudioTrack to a strip made of a name button, a volume slider and a TrackSegment that
 * holds the waveform and volume-point controls. Setting AudioTrack walks the track's timelines and
 * either reuses existing segments or adds new ones to Controls. The ControlAdded handler then
 * sizes each new segment inside GetContainerRect and records it, and the segment's Load event
 * turns the waveform's stored volume times into percentage control points. RefreshControl is the
 * main resync: it pulls the volume, disabled text, tooltips and selection colours from the first
 * segment's waveform and from the application-wide colour and option singletons. Selection, copy
 * and cue-point calls go to that first waveform and do nothing when no segment exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.DirectShow;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;

namespace Evdador.Podium.Controls
{

    /// <summary>
    /// Represents a visual user control containing audio track, waveform and volume controls.
    /// </summary>
    public class TrackControl : Evdador.Forms.UserControl
    {
        /// <summary>
        /// Provides a constant value indicating the mouse is not currently moving.
        /// </summary>
        private const 
            int NO_MOUSE_X = -1;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Provides the control with which the user interacts to move the 
        /// track representation around the screen and select it.
        /// </summary>
        private GradientLabel m_TrackButton;

        /// <summary>
        /// Provides access to the visual volume control that reveals the current 
        /// volume level of the audio track as well as enabling the user to increase
        /// or decrease that level.
        /// </summary>
        private TransparentTrackBar m_VolumeTrackBar;

        /// <summary>
        /// Gets or sets a list containing pointers to all the track segment controls.
        /// </summary>
        private List<TrackSegment> m_trackSegments = new List<TrackSegment>();

        /// <summary>
        /// Gets or sets the audio track linked to this track.
        /// </summary>
        private AudioTrack m_audioTrack;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Children are released only on an explicit Dispose call, not when called with false
            // from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
                ApplicationFonts.Instance.FontChanged -= new EventHandler(OnApplicationFontChanged);
            }
            // The base call runs in both cases so the control's own window handle and child
            // controls are released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrackControl));
            System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
            this.m_TrackButton = new Evdador.Forms.GradientLabel();
            this.m_VolumeTrackBar = new Evdador.Forms.TransparentTrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.m_VolumeTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // m_TrackButton
            // 
            resources.ApplyResources(this.m_TrackButton, "m_TrackButton");
            this.m_TrackButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.m_TrackButton.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.m_TrackButton.BorderColor = System.Drawing.Color.White;
            this.m_TrackButton.BorderWidth = 5F;
            this.m_TrackButton.DisplayName = "";
            colorBlend1.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))))};
            colorBlend1.Positions = new float[] {
        0F,
        0.5F,
        1F};
            this.m_TrackButton.GradientInterpolation = colorBlend1;
            this.m_TrackButton.LineAlignment = System.Drawing.StringAlignment.Far;
            this.m_TrackButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.m_TrackButton.Name = "m_TrackButton";
            this.m_TrackButton.TabStop = false;
            this.m_TrackButton.VerticalText = true;
            this.m_TrackButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_TrackButton_MouseClick);
            // 
            // m_VolumeTrackBar
            // 
            resources.ApplyResources(this.m_VolumeTrackBar, "m_VolumeTrackBar");
            this.m_VolumeTrackBar.BackColor = System.Drawing.Color.Transparent;
            this.m_VolumeTrackBar.LargeChange = 10;
            this.m_VolumeTrackBar.Maximum = 100;
            this.m_VolumeTrackBar.Name = "m_VolumeTrackBar";
            this.m_VolumeTrackBar.TickFrequency = 10;
            this.m_VolumeTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.m_VolumeTrackBar.Value = 100;
            // 
            // TrackControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_VolumeTrackBar);
            this.Controls.Add(this.m_TrackButton);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Name = "TrackControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.TrackControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TrackControl_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TrackControl_MouseMove);
            this.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.TrackControl_ControlAdded);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TrackControl_MouseUp);
            this.SizeChanged += new System.EventHandler(this.TrackControl_SizeChanged);
            this.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.TrackControl_ControlRemoved);
            ((System.ComponentModel.ISupportInitialize)(this.m_VolumeTrackBar)).EndInit();
            this.ResumeLayout(false);

        }
        #region Track control selected event stuff

        /// <summary>
        /// Occurs when the user requests that the track control be selected.
        /// </summary>
        public event TrackControlSelectedEventHandler TrackControlSelected
        {
            // Synchronized locks the instance during add and remove, so two subscribers
            // registering at once cannot overwrite each other's Combine result.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_TrackControlSelected = (TrackControlSelectedEventHandler)System.Delegate.Combine(m_TrackControlSelected, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_TrackControlSelected = (TrackControlSelectedEventHandler)System.Delegate.Remove(m_TrackControlSelected, value); }
        }
        /// <summary>
        /// Backing delegate for TrackControlSelected; it stays null until the first subscriber,
        /// which is why m_TrackButton_MouseClick checks it before invoking.
        /// </summary>
        private TrackControlSelectedEventHandler m_TrackControlSelected;

        #endregion
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the TrackControl class using
        /// the specified audio track.
        /// </summary>
        /// <param name="audioTrack">The audio track for the new control.</param>
        public TrackControl(AudioTrack audioTrack)
        {
            // Layout stays suspended while properties are set and segments are added by the
            // AudioTrack setter, so no layout pass runs per change; ResumeLayout(false) at the end
            // does not force one either.
            this.SuspendLayout();
            this.InitializeComponent();
            this.AllowDrop = true;
            // Anchoring to left and right stretches the strip with its parent's width while its
            // height stays fixed.
            this.Anchor = System.Windows.Forms.AnchorStyles.Top 
                | System.Windows.Forms.AnchorStyles.Left 
                | System.Windows.Forms.AnchorStyles.Right;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Margin = new System.Windows.Forms.Padding(0);
            // Replaces the "TrackControl" name set by InitializeComponent.
            this.Name = "soundPanel";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.TabIndex = 0;

            #region Initialize the audio track

            // Must come after InitializeComponent, because the ControlAdded handler wired there is
            // what sizes each segment created by this setter and adds it to the segment list.
            this.AudioTrack = audioTrack;

            #endregion

            // Register for application gui colour and font changes

            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
            // Colour changes either recolour the border or run RefreshControl, and font changes
            // copy the application font; both singletons hold a reference to this control through
            // these handlers.
            ApplicationFonts.Instance.FontChanged += new EventHandler(OnApplicationFontChanged);

            // Allow the controls to have tool tips

            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                // The text comes from the button's DisplayName as it stands during construction;
                // RefreshControl later rewrites the volume tooltip with a localised suffix.
                string baseString = DisplayName.ToString();
                string volumeString = baseString + " Volume Control";

                ApplicationController.Instance.EnabledToolTip.SetToolTip(this.m_TrackButton, DisplayName.ToString());
                ApplicationController.Instance.EnabledToolTip.SetToolTip(this.m_VolumeTrackBar, volumeString);
            }

            // Force volume control to show a tip as its label
            this.m_VolumeTrackBar.Enter += new EventHandler(m_VolumeTrackBar_Enter);

            // Matches the SuspendLayout at the start of the constructor.
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Initialises a new instance of the TrackControl class.
        /// </summary>
        public TrackControl()
        {
            // Same setup as the other constructor but without a track, so no segments exist and no
            // tooltips are set until AudioTrack is assigned.
            this.SuspendLayout();
            this.InitializeComponent();
            this.AllowDrop = true;
            this.Anchor = System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Left
                | System.Windows.Forms.AnchorStyles.Right;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "soundPanel";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.TabIndex = 0;

            // Register for application gui colour and font changes

            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
            ApplicationFonts.Instance.FontChanged += new EventHandler(OnApplicationFontChanged);

            // Force volume control to show a tip as its label
            this.m_VolumeTrackBar.Enter += new EventHandler(m_VolumeTrackBar_Enter);

            // AutoSize is turned off only in this constructor, so the slider keeps the height
            // given in TrackControl_SizeChanged instead of its own preferred size.
            this.m_VolumeTrackBar.AutoSize = false;
            this.ResumeLayout(false);
        }

        #endregion
        #region Public properties

        /// <summary>
        /// Gets or sets a list containing pointers to all the track segment controls.
        /// </summary>
        private List<TrackSegment> TrackSegments
        {
            get { return m_trackSegments; }
            set { m_trackSegments = value; }
        }

        /// <summary>
        /// Gets or sets the audio track linked to this track.
        /// </summary>
        public AudioTrack AudioTrack
        {
            get { return m_audioTrack; }
            // A null value is ignored, which leaves the previous track and its segments in place.
            set { if (value != null)
                {
                    m_audioTrack = value;
                    // Becomes true once the existing segments run out; from then on every
                    // remaining timeline gets a new segment without advancing the enumerator
                    // again.
                    bool needToAddSegments = false;
                    // The enumerator must not be advanced after the first Controls.Add, because
                    // ControlAdded appends to this same list and a later MoveNext would see a
                    // modified collection.
                    IEnumerator<TrackSegment> segmentEnumerator = this.TrackSegments.GetEnumerator();
                    List<Timeline> timelines = m_audioTrack.TimelineList;
                    foreach (Timeline timeline in timelines)
                    {
                        // A null timeline is skipped and uses up no segment.
                        if (timeline != null)
                        {
                            TrackSegment trackSegment = null;
                            if (!needToAddSegments)
                            {
                                // Example: with one existing segment and one timeline, MoveNext
                                // succeeds and that segment is reused; with no segments, it fails
                                // and a new segment is created for the timeline.
                                if (segmentEnumerator.MoveNext())
                                {
                                    // Use the next available segment to display the data in this timeline
                                    // Move on to next segment
                                    trackSegment = segmentEnumerator.Current;
                                    // Reusing a segment only rebinds its waveform to the timeline
                                    // and creates no new controls.
                                    trackSegment.WaveformControl.SetTimeline(timeline);
                                }
                                else
                                {
                                    // While we still have data to display we need to add new 
                                    // track segments to display this
                                    needToAddSegments = true;

                                    trackSegment = new TrackSegment(timeline);
                                    // Controls.Add raises TrackControl_ControlAdded, which sizes
                                    // the segment, hooks its Load event and records it in
                                    // TrackSegments.
                                    this.Controls.Add(trackSegment);
                                }
                            }
                            else
                            {
                                trackSegment = new TrackSegment(timeline);
                                this.Controls.Add(trackSegment);
                            }
                        }
                    }
                    if (!needToAddSegments && (timelines.Count > this.TrackSegments.Count))
                    {
                        // Every timeline that holds data has a segment by now, so the surplus
                        // entries are the null ones
                        timelines.RemoveAll(t => t == null);
                    }
                } 
            }
        }

        /// <summary>
        /// Gets the first waveform control associated with this track control.
        /// </summary>
        public WaveformForm WaveformControl
        {
            // Returns the waveform of the first non-null segment, or null when there are none;
            // every forwarding method below checks for that null.
            get
            {
                foreach (TrackSegment trackSegment in this.TrackSegments)
                {
                    if (trackSegment != null)
                    {
                        return trackSegment.WaveformControl;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the first volume control associated with this track control.
        /// </summary>
        public VolumeControl VolumeControl
        {
            // Same lookup as WaveformControl, returning the first segment's volume-point control
            // or null.
            get
            {
                foreach (TrackSegment trackSegment in this.TrackSegments)
                {
                    if (trackSegment != null)
                    {
                        return trackSegment.VolumeControl;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the associated volume trackbar.
        /// </summary>
        public TrackBar VolumeTrackBar
        {
            get { return this.m_VolumeTrackBar;}
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Indicate whether this track has a selection.
        /// </summary>
        /// <returns>True if the first waveform has a selection.</returns>
        public bool HasSelection()
        {
            // False when there is no segment, as well as when the waveform reports no selection.
            if (this.WaveformControl != null && this.WaveformControl.IsSelection())
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Indicate whether this track has a valid track.
        /// </summary>
        /// <returns>True if the first waveform's timeline has a track.</returns>
        public bool HasTrack()
        {
            // False when there is no segment, as well as when the waveform's timeline reports no
            // track.
            return (this.WaveformControl != null && this.WaveformControl.TimelineHasTrack());
        }
        
        /// <summary>
        /// Refresh the control, possibly caused by sound data change.
        /// </summary>
        public void RefreshControl()
        {
            // Segments refresh first so the waveform values read below reflect current data.
            foreach (TrackSegment trackSegment in this.TrackSegments)
            {
                trackSegment.RefreshControl();
            }
            
            #region Check volume track level

            // The track's volume is the source of truth: the slider is written only when it
            // differs, and the waveform is then repainted so its volume display follows.
            int volume = this.AudioTrack != null ? this.AudioTrack.GetVolume() : this.VolumeTrackBar.Value;
            if (volume != this.VolumeTrackBar.Value)
            {
                this.VolumeTrackBar.Value = volume;
                if (this.WaveformControl != null)
                {
                    this.WaveformControl.WaveformInvalidate(false, true);
                }
            }

            #endregion
            #region Check waveform control

            // A waveform with a positive duration clears the disabled text; zero duration gets the
            // localised disabled message, and with no waveform nothing is set.
            if (this.WaveformControl != null && this.WaveformControl.TotalDuration > 0)
            {
                if (this.WaveformControl != null)
                {
                    this.WaveformControl.DisabledText = "";
                }
            }
            else
            {
                if (this.WaveformControl != null)
                {
                    this.WaveformControl.DisabledText 
                        = Evdador.Podium.Sr.GetString("TrackControl_waveformControlDisabled_ToolTip");
                }
            }

            /* Selection highlight */
            Color buttonColour, borderColour;
            DashStyle borderDashStyle;
            // A selected waveform gives the application-normal colour with a black dashed border;
            // otherwise the tool-strip colour with a solid white border is used.
            if (this.WaveformControl != null && this.WaveformControl.Selected)
            {
                buttonColour = ApplicationColours.Instance.ApplicationNormal;
                borderDashStyle = DashStyle.Dash;
                borderColour = Color.Black;
            }
            else
            {
                buttonColour = ApplicationColours.Instance.ToolStripNormal;
                borderDashStyle = DashStyle.Solid;
                borderColour = Color.White;
            }
            // Each tooltip reads "DisplayName, " followed by a localised resource string.
            string tooltipBaseString = this.DisplayName.ToString() + ", ";
            string volumeTooltipString = tooltipBaseString + Sr.GetString("TrackControl_volumeTrackBar_ToolTip");
            string waveformTooltipString = tooltipBaseString + Sr.GetString("TrackControl_waveformControl_ToolTip");
            string volumeControlTooltipString = tooltipBaseString + Sr.GetString("TrackControl_volumeControl_ToolTip");

            // Set tool tips on the volume, waveform and volume point controls
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                // When tooltips are off, existing tooltips are left as they are, not cleared.
                ApplicationController.Instance.EnabledToolTip.SetToolTip(this.VolumeTrackBar, volumeTooltipString);
                if (this.WaveformControl != null)
                {
                    ApplicationController.Instance.EnabledToolTip.SetToolTip(this.WaveformControl, waveformTooltipString);
                }
                if (this.VolumeControl != null)
                {
                    ApplicationController.Instance.EnabledToolTip.SetToolTip(this.VolumeControl, volumeControlTooltipString);
                }
            }

            Color buttonGradientColour;
            // Comparing against the button's current colours means the recolour and the forced
            // Update run only when the selection state or colour scheme has changed, not on every
            // refresh.
            if (this.m_TrackButton.BackColor != buttonColour || this.m_TrackButton.BorderColor != borderColour)
            {
                // The button's vertical gradient runs from the base colour to a lighter variant of
                // it.
                buttonGradientColour = ApplicationColours.Instance.GetLightColor(buttonColour);
                this.m_TrackButton.BackColor = buttonColour;
                this.m_TrackButton.BackColor2 = buttonGradientColour;
                this.m_TrackButton.BorderDashStyle = borderDashStyle;
                this.m_TrackButton.BorderColor = borderColour;
                // Repaints invalidated areas immediately, before the slider background is changed
                // to match the button.
                this.Update();
                this.m_VolumeTrackBar.BackColor = buttonColour;
            }
            #endregion
        }

        /// <summary>
        /// Checks to see if we can copy/cut any waveform data that might be highlighted
        /// on this track.
        /// </summary>
        /// <returns>True if we can copy.</returns>
        public bool CanCopy()
        {
            // False when there is no segment.
            return (this.WaveformControl != null && this.WaveformControl.CanCopy());
        }
        
        /// <summary>
        /// Copy the volume control data into the waveform
        /// </summary>
        public void SetWaveformVolumeFromVolumeControlPoints()
        {
            // Each segment writes its own volume points into its own waveform.
            foreach (TrackSegment trackSegment in this.TrackSegments)
            {
                trackSegment.SetWaveformVolumeFromVolumeControlPoints();
            }
        }

        /// <summary>
        /// Copy the waveform volume data into the waveform controls.
        /// </summary>
        public void SetVolumeControlPointsFromWaveformVolume()
        {
            // Needs both the first waveform and the first volume control; if either is missing,
            // nothing changes.
            if (this.WaveformControl != null && this.VolumeControl != null)
            {
                // If the timeline data is missing or its volume was never edited, the else branch
                // resets the graph to default points.
                TimelineData timelineData = this.WaveformControl.GetTimelineData();
                // Check if we need to re-initialise the waveforms volume control
                if (timelineData != null && timelineData.VolumeEdited)
                {
                    List<VolumeTime> waveformTimes = this.WaveformControl.GetVolumeTimes();
                    long waveformDuration = this.WaveformControl.TotalDuration;
                    // Are there points to convert
                    if (waveformTimes != null && waveformTimes.Count > 0 && waveformDuration > 0)
                    {
                        // Update track segment control with these new points
                        VolumeControl.VolumeControlPointDataList pointList = this.VolumeControl.ControlPointsData;
                        // The existing list object is cleared and rebuilt in place, then assigned
                        // back below; if there are no times or the duration is zero, the points
                        // are left untouched.
                        pointList.Clear();
                        float x, prevX, prevY;

                        // The graph starts from x 0 at volume 100; prevY is only used by the
                        // interpolation below when the very first time already lies past the end.
                        x = 0;
                        prevX = 0;
                        prevY = 100;
                        foreach (VolumeTime volumeTime in waveformTimes)
                        {
                            // Converts a time to a percentage of the waveform length; for example,
                            // time 30 of duration 120 gives x 25.
                            x = (float)volumeTime.Time / (float)waveformDuration * 100f;
                            // A time past the end is clipped to x 100 by linear interpolation with
                            // the previous point; for example, previous (80, 50) and x 120 at
                            // volume 90 give 50 + (40 / 40) × 20 = 70, so the point becomes (100,
                            // 70).
                            if (x > 100)
                            {
                                float prevx, prevy;
                                prevx = prevX;
                                prevy = prevY;
                                prevX = 100;
                                prevY = prevy + (float)((volumeTime.Volume - prevy) / (x - prevx)) * (prevX - prevx);
                            }
                            else
                            {
                                prevX = x;
                                prevY = (float)volumeTime.Volume;
                            }
                            // Every volume time adds exactly one point, so the list is never empty
                            // at this stage.
                            pointList.Add(new VolumeControl.VolumeControlPointData(prevX, prevY));
                        }
                        // Check the graph is completed at the end - if not 
                        // stretch the graph out to the end anyway
                        if (prevX < 100)
                        {
                            // If the last point ends before x 100 at a volume other than 100, a
                            // vertical step back to 100 is added at the same x; for example, a
                            // last point of (60, 40) adds (60, 100) and then (100, 100).
                            if (prevY != 100)
                            {
                                pointList.Add(new VolumeControl.VolumeControlPointData(prevX, 100));
                            }
                            pointList.Add(new VolumeControl.VolumeControlPointData(100, 100));
                        }

                        // Initialise the first and last point
                        int count = pointList.Count;
                        // The end points cannot be deleted and move only vertically, so the graph
                        // always spans 0 to 100; the list has at least one point because
                        // waveformTimes was non-empty.
                        pointList[0].CanDelete = false;
                        pointList[0].Direction = VolumeControl.VolumeControlPointDirection.VERTICAL;
                        pointList[count - 1].CanDelete = false;
                        pointList[count - 1].Direction = VolumeControl.VolumeControlPointDirection.VERTICAL;

                        // Hands the rebuilt list back through the volume control's property.
                        this.VolumeControl.ControlPointsData = pointList;

                        // When closing points were added, the graph no longer matches the
                        // waveform's stored volume, so the waveform is rewritten from the new
                        // points.
                        if (prevX < 100)
                        {
                            this.SetWaveformVolumeFromVolumeControlPoints();
                        }
                    }
                }
                else
                {
                    // A timeline whose volume was never edited gets the control's default point
                    // set.
                    this.VolumeControl.ResetToDefaultPoints();
                }
            }
        }
        
        /// <summary>
        /// Select all the track to the end.
        /// </summary>
        public void SelectAll()
        {
            if (this.WaveformControl != null)
            {
                // Selects from time zero to the total duration, then repaints the waveform.
                this.WaveformControl.SetSelection(0, this.WaveformControl.TotalDuration);
                this.WaveformControl.Invalidate();
            }
        }

        /// <summary>
        /// Move the cue point curor by the pixels given.
        /// </summary>
        /// <param name="movePixels">The number of pixels to move by.</param>
        /// <param name="cuePoint">The cue point to move.</param>
        public void MoveCuePoint(int movePixels, CuePoint cuePoint)
        {
            if (this.WaveformControl != null)
            {
                // Does nothing when the track has no segment.
                this.WaveformControl.MoveCuePoint(movePixels, cuePoint);
            }
        }
        
        /// <summary>
        /// Check waveform edit control for any clear selection.
        /// </summary>
        /// <returns>True if the selection can be cleared.</returns>
        public bool CanClearSelection()
        {
            // False when there is no segment.
            return (this.WaveformControl != null && this.WaveformControl.CanClearSelection());
        }

        /// <summary>
        /// Clear a current selection in this control.
        /// </summary>
        public void ClearSelection()
        {
            if (this.WaveformControl != null)
            {
                // An empty range at time zero counts as no selection.
                this.WaveformControl.SetSelection(0 , 0);
                this.WaveformControl.Invalidate();
            }
        }

        /// <summary>
        /// Select just the end of the track.
        /// </summary>
        public void SelectEnd()
        {
            if (this.WaveformControl != null)
            {
                // A zero-length selection at the total duration puts the cursor at the end of the
                // track.
                long totalDuration = this.WaveformControl.TotalDuration;
                this.WaveformControl.SetSelection(totalDuration, totalDuration);
                this.WaveformControl.Invalidate();
            }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Forces the volume control to display a tooltip as its label when it receives the focus.
        /// </summary>
        private void m_VolumeTrackBar_Enter(object sender, EventArgs e)
        {
            // Shows the enabled or the disabled tooltip according to the slider's state, so a tip
            // appears when the slider takes keyboard focus.
            TransparentTrackBar control= sender as TransparentTrackBar;
            if (control != null)
            {
                if (control.Enabled)
                {
                    ApplicationController.Instance.EnabledToolTip.ForceShow(control);
                }
                else
                {
                    if (!control.Enabled)
                    {
                        ApplicationController.Instance.DisabledToolTip.ForceShow(control);
                    }
                }
            }
        }

        /// <summary>
        /// Fire track control size changed event.
        /// </summary>
        private void TrackControl_SizeChanged(object sender, EventArgs e)
        {
            #region Size the track button and position it at the top
            // The button fills the full height at a fixed 50-pixel width on the left, matching the
            // left edge of GetContainerRect.
            this.m_TrackButton.Height = this.Height;
            this.m_TrackButton.Width = 50;
            this.m_TrackButton.Location = new Point(0, 0);
            #endregion
            #region Size the volume track slider to the track height

            // The slider sits at x 25 inside the button's width and is one pixel shorter than the
            // strip.
            this.m_VolumeTrackBar.Height = this.Height - 1;
            this.m_VolumeTrackBar.Location = new Point(25, 0);

            #endregion
            #region Size the waveform and volume controls on the track

            // Only the first segment is resized.
            if (this.TrackSegments != null && this.TrackSegments.Count > 0)
            {
                TrackSegment trackSegment = this.TrackSegments[0];
                if (trackSegment != null)
                {
                    // Example: a 400 × 80 strip places the segment at (50, 0) with size 349 × 78;
                    // ControlAdded uses y 1 for the same rectangle.
                    Rectangle containerRect = this.GetContainerRect();
                    trackSegment.Location = new Point(containerRect.Left, 0);
                    trackSegment.Size = new Size(containerRect.Width, containerRect.Height);
                }
            }
            #endregion
        }

        /// <summary>
        /// Get track container rect.
        /// </summary>
        public Rectangle GetContainerRect()
        {
            // Leaves 50 pixels on the left for the button and one pixel at the top, right and
            // bottom; for example, 400 × 80 gives X 50, Y 1, width 349 and height 78.
            Rectangle rect = new Rectangle();
            rect.Y = 1;

            rect.X = 50;
            rect.Width = this.Width - 1 - rect.Left;

            rect.Height = this.Height - 1 - rect.Top;
            return rect;
        }

        /// <summary>
        /// Gets the display name of this track control instance.
        /// </summary>
        public string DisplayName
        {
            // The name is stored on the button, which draws it vertically; the tooltips built in
            // the constructor and in RefreshControl read it from here.
            get { return this.m_TrackButton.DisplayName; }
            set { this.m_TrackButton.DisplayName = value; }
        }

        /// <summary>
        /// Delegate scroll events to the track segment controls in this track.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The scroll event data.</param>
        public void On_ScrollSegments(object sender, ScrollEventArgs e)
        {
            // The scroll bar's new value becomes the start passed to every segment; vertical
            // events throw, so this handler must only receive horizontal scroll events.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                this.ScaleTrackSegments(e.NewValue);
            }
            else
            {
                throw new NotImplementedException("Cannot scroll the track segments vertically");
            }
        }

        /// <summary>
        /// Arrange the track segments to represent the start value given.
        /// </summary>
        /// <param name="start">The start time value.</param>
        public void ScaleTrackSegments(int start)
        {
            // Segments without a waveform are skipped, and every other segment gets the same
            // start.
            foreach (TrackSegment trackSegment in this.TrackSegments)
            {
                if (trackSegment != null)
                {
                    if (trackSegment.WaveformControl != null)
                    {
                        trackSegment.Arrange(start);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current selection range.
        /// </summary>
        /// <param name="selectionStart">The start of the selection.</param>
        /// <param name="selectionEnd">The end of the selection.</param>
        public void GetSelection(ref long selectionStart, ref long selectionEnd)
        {
            // When there is no waveform, the ref arguments keep the values the caller passed in.
            Waveform waveform = this.WaveformControl;
            if (waveform != null)
            {
                waveform.GetSelection(ref selectionStart, ref selectionEnd);
            }
        }

        /// <summary>
        /// Sets the current selection range.
        /// </summary>
        /// <param name="selectionStart">The start of the selection.</param>
        /// <param name="selectionEnd">The end of the selection.</param>
        public void SetSelection(long selectionStart, long selectionEnd)
        {
            // Does nothing without a waveform; unlike ClearSelection, this does not invalidate the
            // waveform.
            Waveform waveform = this.WaveformControl;
            if (waveform != null)
            {
                waveform.SetSelection(selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Gets the index of the specified segment in the segments collection.
        /// </summary>
        /// <param name="seg">The segment whose index is required.</param>
        /// <returns>The index of the segment.</returns>
        public int GetSegmentIndex(TrackSegment seg)
        {
            // Matches by reference in list order and returns -1 when the segment is not in the
            // list.
            int i = 0;
            foreach (TrackSegment s in m_trackSegments)
            {
                if (s == seg)
                {
                    return i;
                }
                i += 1;
            }
            return -1;
        }

        /// <summary>
        /// Handles the application colours changing.
        /// </summary>
        private void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            // Modified GUI changed so refresh the track control.
            if (e.BorderChanged)
            {
                // A border-only change updates just this control's BorderColor; any other colour
                // change runs the full RefreshControl.
                this.BorderColor = ApplicationColours.Instance.BorderNormal;
            }
            else
            {
                this.RefreshControl();
            }
        }

        /// <summary>
        /// Handles the application font changes.
        /// </summary>
        private void OnApplicationFontChanged(object sender, EventArgs e)
        {
            // Child controls that have no font of their own follow this control's Font, as is
            // usual in Windows Forms.
            this.Font = ApplicationFonts.Instance.Font;
        }
        
        /// <summary>
        /// Fires a track control selected event.
        /// </summary>
        private void m_TrackButton_MouseClick(object sender, MouseEventArgs e)
        {
            // Raised with empty EventArgs; there is nothing to raise while no one has subscribed.
            if (this.m_TrackControlSelected != null)
            {
                this.m_TrackControlSelected(this, new EventArgs());
            }
        }

        /// <summary>
        /// Add a segment track to the track control.
        /// </summary>
        private void TrackControl_ControlAdded(object sender, ControlEventArgs e)
        {
            // The button and slider are added in InitializeComponent before this handler is wired,
            // so only later children reach it, and anything that is not a TrackSegment is ignored.
            if (!(e.Control is TrackSegment))
            {
                return;
            }

            TrackSegment trackSegment = e.Control as TrackSegment;
            // The control holds at most one segment; adding another raises an exception.
            if (this.TrackSegments.Count > 0)
            {
                throw new Exception("We should only have one track segment");
            }
            else
            {
                // Places the new segment in the container area to the right of the button before
                // it is recorded.
                Rectangle containerRect = this.GetContainerRect();
                trackSegment.Location = new Point(containerRect.Left, containerRect.Top);
                trackSegment.Size = new Size(containerRect.Width, containerRect.Height);

                // When the segment loads, its waveform's stored volume is converted into control
                // points.
                trackSegment.Load += new EventHandler(trackSegment_Load);
                this.TrackSegments.Add(trackSegment);
            }
        }
        
        /// <summary>
        /// Handles the track segment load event.
        /// </summary>
        void trackSegment_Load(object sender, EventArgs e)
        {
            // Runs once the segment's child controls exist, since
            // SetVolumeControlPointsFromWaveformVolume needs both the waveform and the volume
            // control.
            this.SetVolumeControlPointsFromWaveformVolume();
        }

        /// <summary>
        /// Handle a track segment being removed.
        /// </summary>
        private void TrackControl_ControlRemoved(object sender, ControlEventArgs e)
        {
            if (!(e.Control is TrackSegment))
            {
                return;
            }

            TrackSegment trackSegment = e.Control as TrackSegment;
            // Keeps the segment list in step with Controls, so later lookups and resizes never
            // reach a segment that was removed.
            this.TrackSegments.Remove(trackSegment);
        }

        /// <summary>
        /// Paint the track control.
        /// </summary>
        private void TrackControl_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Handle mouse up event.
        /// </summary>
        private void TrackControl_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Handle mouse move event.
        /// </summary>
        private void TrackControl_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Track control loaded event.
        /// </summary>
        private void TrackControl_Load(object sender, EventArgs e)
        {
            
        }
        #endregion
    }
}
