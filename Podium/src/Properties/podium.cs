/*
 * Holds the application settings singleton, a restore button that paints its own frame, a copy
 * toolbar button, and the workspace that stacks the show, episode, chapters, script and sound
 * panels in one column. WorkSpace lays the panels out inside WorkingArea. GetGroupHeights gives
 * each open panel a preferred height and then trims or stretches the heights to fit, and
 * SizeGroups turns those heights into stacked rectangles and applies them. A panel's
 * PostMinimiseChanged event leads back into SizeGroups, so the column reflows whenever a panel
 * opens or closes. Each panel's Enter event records it as the selected panel, which the next and
 * previous focus moves start from. WorkingArea must be set before SizeGroups, because setting it
 * does not trigger a layout.
 */
namespace Evdador.Podium.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Built once when the class is first used and wrapped by
        /// ApplicationSettingsBase.Synchronized. Every caller of Default therefore shares this
        /// single instance, and access to its property values is synchronized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        public Settings() : base()
        {
        }
    }
}
namespace Evdador.Podium.Forms {
    /// <summary>
    /// Round button that draws a frame with a thicker top edge and a filled inside over the base
    /// look, and forces a tooltip to show whenever it takes focus.
    /// </summary>
    internal class FormRestoreButton : Evdador.Forms.RoundButtonBase {
        public FormRestoreButton() : base()
        {
            // A fixed single border is set here, and the frame drawn in OnPaint follows the base
            // class's current border colour.
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }
        protected override void OnEnter(System.EventArgs e)
        {
            // The base call comes first so normal Enter handling runs before the tooltip is
            // forced.
            base.OnEnter(e);
            // The tooltip is chosen by Enabled, so a focused disabled button still shows one,
            // taken from the separate disabled tooltip.
            if (base.Enabled)
            {
                Evdador.Podium.Controller.ApplicationController.Instance.EnabledToolTip.ForceShow(this);
            }
            else
            {
                Evdador.Podium.Controller.ApplicationController.Instance.DisabledToolTip.ForceShow(this);
            }
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            System.Drawing.Rectangle outer = base.ClientRectangle;
            // Inflate with negative values shrinks the rectangle by 5 on every side, so a 30 by 30
            // client area gives an outer box at (5,5) that is 20 by 20.
            outer.Inflate(-5, -5);
            // The inner box sits one pixel inside outer on the left, right and bottom but three
            // pixels below its top. For the 20 by 20 outer at (5,5), inner is at (6,8), is 18 by
            // 16, and its last pixel is at x 23 and y 23.
            System.Drawing.Rectangle inner = new System.Drawing.Rectangle((outer.Left + 1), (outer.Top + 3), (outer.Width - 2), (outer.Height - 4));
            System.Drawing.Region region = new System.Drawing.Region(outer);
            System.Drawing.Region clip = e.Graphics.Clip;
            // XOR of the outer box with the inner one leaves only the frame between them: a three
            // pixel band along the top and one pixel lines on the other three sides.
            region.Xor(inner);
            e.Graphics.Clip = region;
            using (System.Drawing.SolidBrush darkBrush = new System.Drawing.SolidBrush(base.GetCurrentBorderColor()))
            {
                // Filling the whole client area while the frame clip is active paints only the
                // frame, in the current border colour.
                e.Graphics.FillRectangle(darkBrush, base.ClientRectangle);
                // The inside brush is built from ApplicationColours.GetDarkColor of the same
                // border colour, so both parts change together when the border colour changes.
                using (System.Drawing.SolidBrush lightBrush = new System.Drawing.SolidBrush(ApplicationColours.Instance.GetDarkColor(base.GetCurrentBorderColor())))
                {
                    // Shrinking inner by one pixel each way leaves a one pixel gap before the
                    // frame's right and bottom lines. In the example the fill covers (6,8) to
                    // (22,22), and column 23 and row 23 stay unpainted.
                    inner.Width = (inner.Width - 1);
                    inner.Height = (inner.Height - 1);
                    // The clip saved earlier is restored first because inner lies wholly outside
                    // the frame region, and the fill would otherwise be clipped away.
                    e.Graphics.Clip = clip;
                    e.Graphics.FillRectangle(lightBrush, inner);
                }
            }
            region.Dispose();
            clip.Dispose();
        }
    }
}
namespace Evdador.Podium.Forms.ApplicationForm {
    /// <summary>
    /// Toolbar button whose two overrides swap its normal image between the enabled and disabled
    /// copy pictures, both taken from image resources stored as byte arrays.
    /// </summary>
    internal class CopyButton : ToolStripButton {
        public override void SetEnabledImage()
        {
            this.SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.CopyEnabled);
        }
        public override void SetDisabledImage()
        {
            this.SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.CopyDisabled);
        }
    }
}
namespace Evdador.Podium.Controls {
    /// <summary>
    /// Not a control itself: it creates the five panels and leaves adding them to a parent to its
    /// caller, while SizeGroups reads the parent from the podcast panel.
    /// </summary>
    internal class WorkSpace {
        /// <summary>
        /// Preferred heights in pixels for open panels. GetGroupHeights starts from these values
        /// and then trims or stretches them to fit WorkingArea.
        /// </summary>
        private const int PodcastHeight = 80;
        
        private const int EpisodeHeight = 80;
        
        private const int ChaptersHeight = 160;
        
        private const int SoundHeight = 320;
        
        /// <summary>
        /// The script panel's value is a starting height rather than a fixed one. Whenever space is
        /// left over and the script panel is open, all the spare height is added to it.
        /// </summary>
        private const int ScriptMinimumHeight = 160;
        
        /// <summary>
        /// The height of a minimised panel's row: its GroupBoxMinimised.
        /// </summary>
        private const int MinimisedHeight = 32;
        
        /// <summary>
        /// Each panel's collapsed form, which stands in the panel's place in the column while the
        /// panel is minimised; its "+" button restores the panel.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<GroupBox, GroupBoxMinimised> m_minimisedGroupBoxes = new System.Collections.Generic.Dictionary<GroupBox, GroupBoxMinimised>();
        
        private EpisodeGroupBox episodeGroupBox;
        
        private ChaptersGroupBox chaptersGroupBox;
        
        private ScriptGroupBox scriptGroupBox;
        
        private SoundGroupBox soundGroupBox;
        
        private PodcastGroupBox podcastGroupBox;
        
        /// <summary>
        /// Null until some panel raises Enter. SelectNextGroupBox and SelectPreviousGroupBox read
        /// it directly, so a panel must have been entered before either is called.
        /// </summary>
        private IGroupBox m_selectedGroupBox;
        
        /// <summary>
        /// Starts as an empty rectangle at the origin. Every rectangle and height that
        /// GetGroupHeights and SizeGroups compute is relative to this value.
        /// </summary>
        private System.Drawing.Rectangle m_workingArea = new System.Drawing.Rectangle(0, 0, 0, 0);
        
        public IGroupBox PodcastGroupBox {
            get {
                return this.podcastGroupBox;
            }
        }
        
        public IGroupBox EpisodeGroupBox {
            get {
                return this.episodeGroupBox;
            }
        }
        
        public IGroupBox ChaptersGroupBox {
            get {
                return this.chaptersGroupBox;
            }
        }
        
        public IGroupBox ScriptGroupBox {
            get {
                return this.scriptGroupBox;
            }
        }
        
        public IGroupBox SoundGroupBox {
            get {
                return this.soundGroupBox;
            }
        }
        
        public IGroupBox SelectedGroupBox {
            get {
                return this.m_selectedGroupBox;
            }
        }
        
        /// <summary>
        /// Setting this lays nothing out; call SizeGroups afterwards to apply the new area.
        /// </summary>
        public System.Drawing.Rectangle WorkingArea {
            get {
                return this.m_workingArea;
            }
            set {
                m_workingArea = value;
            }
        }
        
        public WorkSpace() : base()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Creates the five panels and wires their Enter, MinimiseClick and PostMinimiseChanged
        /// events to this class. The locations and sizes set here are starting values that
        /// SizeGroups replaces. TabIndex 15 to 19 follows the same top-to-bottom order as the focus
        /// moves.
        /// </summary>
        private void InitializeComponent()
        {
            this.podcastGroupBox = new PodcastGroupBox();
            this.soundGroupBox = new SoundGroupBox();
            this.scriptGroupBox = new ScriptGroupBox();
            this.chaptersGroupBox = new ChaptersGroupBox();
            this.episodeGroupBox = new EpisodeGroupBox();
            this.podcastGroupBox.BackColor = System.Drawing.SystemColors.Window;
            this.podcastGroupBox.Enter += new System.EventHandler(this.podcastGroupBox_Enter);
            this.podcastGroupBox.Font = ApplicationFonts.Instance.Font;
            this.podcastGroupBox.ForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
            this.podcastGroupBox.Location = new System.Drawing.Point(10, 10);
            this.podcastGroupBox.Margin = new System.Windows.Forms.Padding(0, 0, 5, 5);
            this.podcastGroupBox.Minimised = false;
            this.podcastGroupBox.Name = "podcastGroupBox";
            this.podcastGroupBox.Size = new System.Drawing.Size(385, 137);
            this.podcastGroupBox.TabIndex = 15;
            this.podcastGroupBox.MinimiseClick += new System.EventHandler(this.podcastGroupBox_MinimiseClick);
            this.podcastGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(this.GroupBox_PostMinimiseChanged);
            this.episodeGroupBox.BackColor = System.Drawing.SystemColors.Window;
            this.episodeGroupBox.Enter += new System.EventHandler(this.episodeGroupBox_Enter);
            this.episodeGroupBox.Font = ApplicationFonts.Instance.Font;
            this.episodeGroupBox.ForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
            this.episodeGroupBox.Location = new System.Drawing.Point(405, 10);
            this.episodeGroupBox.Margin = new System.Windows.Forms.Padding(5, 0, 0, 5);
            this.episodeGroupBox.Minimised = false;
            this.episodeGroupBox.Name = "episodeGroupBox";
            this.episodeGroupBox.Size = new System.Drawing.Size(385, 137);
            this.episodeGroupBox.TabIndex = 16;
            this.episodeGroupBox.MinimiseClick += new System.EventHandler(this.episodeGroupBox_MinimiseClick);
            this.episodeGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(this.GroupBox_PostMinimiseChanged);
            this.chaptersGroupBox.BackColor = System.Drawing.SystemColors.Window;
            this.chaptersGroupBox.Enter += new System.EventHandler(this.chaptersGroupBox_Enter);
            this.chaptersGroupBox.Font = ApplicationFonts.Instance.Font;
            this.chaptersGroupBox.ForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
            this.chaptersGroupBox.Location = new System.Drawing.Point(10, 157);
            this.chaptersGroupBox.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.chaptersGroupBox.Minimised = false;
            this.chaptersGroupBox.Name = "chaptersGroupBox";
            this.chaptersGroupBox.Size = new System.Drawing.Size(780, 155);
            this.chaptersGroupBox.TabIndex = 17;
            this.chaptersGroupBox.TabStop = true;
            this.chaptersGroupBox.MinimiseClick += new System.EventHandler(this.chaptersGroupBox_MinimiseClick);
            this.chaptersGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(this.GroupBox_PostMinimiseChanged);
            this.scriptGroupBox.BackColor = System.Drawing.SystemColors.Window;
            this.scriptGroupBox.Enter += new System.EventHandler(this.scriptGroupBox_Enter);
            this.scriptGroupBox.Font = ApplicationFonts.Instance.Font;
            this.scriptGroupBox.ForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
            this.scriptGroupBox.Location = new System.Drawing.Point(10, 305);
            this.scriptGroupBox.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.scriptGroupBox.Minimised = false;
            this.scriptGroupBox.Name = "scriptGroupBox";
            this.scriptGroupBox.Size = new System.Drawing.Size(780, 138);
            this.scriptGroupBox.TabIndex = 18;
            this.scriptGroupBox.TabStop = true;
            this.scriptGroupBox.MinimiseClick += new System.EventHandler(this.scriptGroupBox_MinimiseClick);
            this.scriptGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(this.GroupBox_PostMinimiseChanged);
            this.soundGroupBox.BackColor = System.Drawing.SystemColors.Window;
            this.soundGroupBox.Enter += new System.EventHandler(this.soundGroupBox_Enter);
            this.soundGroupBox.Font = ApplicationFonts.Instance.Font;
            this.soundGroupBox.ForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
            this.soundGroupBox.Location = new System.Drawing.Point(10, 453);
            this.soundGroupBox.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.soundGroupBox.Minimised = false;
            this.soundGroupBox.Name = "soundGroupBox";
            this.soundGroupBox.Size = new System.Drawing.Size(780, 137);
            this.soundGroupBox.TabIndex = 19;
            this.soundGroupBox.TabStop = true;
            this.soundGroupBox.MinimiseClick += new System.EventHandler(this.soundGroupBox_MinimiseClick);
            this.soundGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(this.GroupBox_PostMinimiseChanged);
        }
        
        /// <summary>
        /// Focuses the first control of the topmost open panel, checking podcast, episode,
        /// chapters, script and sound in that order. Returns false and leaves focus unchanged when
        /// every panel is minimised.
        /// </summary>
        public bool SelectFirstGroupBox()
        {
            if (!(this.PodcastGroupBox.Minimised))
            {
                this.PodcastGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.EpisodeGroupBox.Minimised))
            {
                this.EpisodeGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.ChaptersGroupBox.Minimised))
            {
                this.ChaptersGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.ScriptGroupBox.Minimised))
            {
                this.ScriptGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.SoundGroupBox.Minimised))
            {
                this.SoundGroupBox.SelectFirstControl();
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Mirror of SelectFirstGroupBox that scans from the sound panel upward. It still focuses
        /// the first control inside the panel it picks.
        /// </summary>
        public bool SelectLastGroupBox()
        {
            if (!(this.SoundGroupBox.Minimised))
            {
                this.SoundGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.ScriptGroupBox.Minimised))
            {
                this.ScriptGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.ChaptersGroupBox.Minimised))
            {
                this.ChaptersGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.EpisodeGroupBox.Minimised))
            {
                this.EpisodeGroupBox.SelectFirstControl();
                return true;
            }
            else if (!(this.PodcastGroupBox.Minimised))
            {
                this.PodcastGroupBox.SelectFirstControl();
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public bool SelectNextGroupBox()
        {
            // A minimised selected panel returns false without moving focus. So does a selected
            // sound panel, since no block below matches it.
            if (!(this.SelectedGroupBox.Minimised))
            {
                // The flag carries the search past a minimised panel. Each later block runs either
                // because the selected panel is the one just above it or because every panel in
                // between was minimised. With podcast selected, episode minimised and chapters
                // open, the podcast block sets the flag and the chapters block takes focus.
                bool nextGroupBoxFound = false;
                if ((this.SelectedGroupBox == this.PodcastGroupBox))
                {
                    if (!(this.EpisodeGroupBox.Minimised))
                    {
                        this.EpisodeGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        nextGroupBoxFound = true;
                    }
                }
                if (((this.SelectedGroupBox == this.EpisodeGroupBox)
                            || nextGroupBoxFound))
                {
                    if (!(this.ChaptersGroupBox.Minimised))
                    {
                        this.ChaptersGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        nextGroupBoxFound = true;
                    }
                }
                if (((this.SelectedGroupBox == this.ChaptersGroupBox)
                            || nextGroupBoxFound))
                {
                    if (!(this.ScriptGroupBox.Minimised))
                    {
                        this.ScriptGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        nextGroupBoxFound = true;
                    }
                }
                if (((this.SelectedGroupBox == this.ScriptGroupBox)
                            || nextGroupBoxFound))
                {
                    if (!(this.SoundGroupBox.Minimised))
                    {
                        this.SoundGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        nextGroupBoxFound = true;
                    }
                }
            }
            // Reached when no open panel follows the selected one, for example when script is
            // selected and sound is minimised.
            return false;
        }
        
        public bool SelectPreviousGroupBox()
        {
            // Same walk as SelectNextGroupBox in reverse order, from sound up to podcast. A
            // selected podcast panel or a minimised selected panel returns false.
            if (!(this.SelectedGroupBox.Minimised))
            {
                // Set whenever the panel just above is minimised, so the next block up is tried.
                // With sound selected and script and chapters both minimised, focus goes to
                // episode if it is open.
                bool previousGroupBoxFound = false;
                if ((this.SelectedGroupBox == this.SoundGroupBox))
                {
                    if (!(this.ScriptGroupBox.Minimised))
                    {
                        this.ScriptGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        previousGroupBoxFound = true;
                    }
                }
                if (((this.SelectedGroupBox == this.ScriptGroupBox)
                            || previousGroupBoxFound))
                {
                    if (!(this.ChaptersGroupBox.Minimised))
                    {
                        this.ChaptersGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        previousGroupBoxFound = true;
                    }
                }
                if (((this.SelectedGroupBox == this.ChaptersGroupBox)
                            || previousGroupBoxFound))
                {
                    if (!(this.EpisodeGroupBox.Minimised))
                    {
                        this.EpisodeGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        previousGroupBoxFound = true;
                    }
                }
                if (((this.SelectedGroupBox == this.EpisodeGroupBox)
                            || previousGroupBoxFound))
                {
                    if (!(this.PodcastGroupBox.Minimised))
                    {
                        this.PodcastGroupBox.SelectFirstControl();
                        return true;
                    }
                    else
                    {
                        previousGroupBoxFound = true;
                    }
                }
            }
            // Reached when no open panel lies above the selected one.
            return false;
        }
        
        /// <summary>
        /// Any panel's minimise change reflows the whole column, because the tops of the later
        /// panels and the shared height budget both depend on which panels are open.
        /// </summary>
        private void GroupBox_PostMinimiseChanged(object sender, PostMinimiseChangedEventArgs e)
        {
            this.SizeGroups();
        }
        
        /// <summary>
        /// Returns five heights indexed podcast, episode, chapters, script, sound, and minimised
        /// panels stay at zero. For a 700 pixel area with all five panels open, the available
        /// height is 640 against a required 800.
        /// </summary>
        private int[] GetGroupHeights()
        {
            int[] heights = new int[5];
            if (!(this.podcastGroupBox.Minimised))
            {
                heights[0] = PodcastHeight;
            }
            if (!(this.episodeGroupBox.Minimised))
            {
                heights[1] = EpisodeHeight;
            }
            if (!(this.chaptersGroupBox.Minimised))
            {
                heights[2] = ChaptersHeight;
            }
            if (!(this.scriptGroupBox.Minimised))
            {
                heights[3] = ScriptMinimumHeight;
            }
            if (!(this.soundGroupBox.Minimised))
            {
                heights[4] = SoundHeight;
            }
            int availableHeight;
            int rows;
            int required;
            int difference;
            int reduceBy;
            int expandBy;
            // Removes the 10 pixel margins at top and bottom that SizeGroups leaves around the
            // column.
            availableHeight = (this.WorkingArea.Height - 20);
            rows = this.GetVisibleGroupBoxRows();
            // Allows one 10 pixel gap per pair of adjacent open rows, matching the gap SizeGroups
            // adds: 700 - 20 - 4 * 10 = 640. With no panel open, rows is zero and this adds 10
            // back.
            availableHeight = (availableHeight - ((rows - 1)
                        * 10));
            // Each minimised panel's row takes its GroupBoxMinimised and a gap.
            availableHeight = (availableHeight - ((5 - rows)
                        * (MinimisedHeight + 10)));
            required = (((heights[0]
                        + heights[1])
                        + heights[2])
                        + heights[3]);
            required = (required + heights[4]);
            // Kept as an absolute value so it serves as the shortfall when shrinking and as the
            // spare room when growing.
            difference = System.Math.Abs((availableHeight - required));
            // When the column is too tall, panels are cut in a fixed order, each by at most its
            // own height, so no height goes below zero. With sound open the order is sound,
            // chapters, episode, podcast. In the 700 pixel example sound loses 160 and ends at
            // 160, required becomes 640, and nothing else is cut.
            if ((required > availableHeight))
            {
                if (!(this.soundGroupBox.Minimised))
                {
                    reduceBy = System.Math.Min(heights[4], difference);
                    heights[4] = (heights[4] - reduceBy);
                    required = (required - reduceBy);
                    difference = System.Math.Abs((availableHeight - required));
                    // In this branch the script panel keeps its height. With a zero-height area
                    // and all panels open, sound, chapters, episode and podcast all end at zero
                    // while script stays at 160.
                    if ((required > availableHeight))
                    {
                        if (!(this.chaptersGroupBox.Minimised))
                        {
                            reduceBy = System.Math.Min(heights[2], difference);
                            heights[2] = (heights[2] - reduceBy);
                            required = (required - reduceBy);
                            difference = System.Math.Abs((availableHeight - required));
                        }
                        if ((required > availableHeight))
                        {
                            if (!(this.episodeGroupBox.Minimised))
                            {
                                reduceBy = System.Math.Min(heights[1], difference);
                                heights[1] = (heights[1] - reduceBy);
                                required = (required - reduceBy);
                                difference = System.Math.Abs((availableHeight - required));
                            }
                            if (((required > availableHeight) 
                                        && !(this.podcastGroupBox.Minimised)))
                            {
                                reduceBy = System.Math.Min(heights[0], difference);
                                heights[0] = (heights[0] - reduceBy);
                                required = (required - reduceBy);
                                difference = System.Math.Abs((availableHeight - required));
                            }
                        }
                    }
                }
                else if (!(this.scriptGroupBox.Minimised))
                {
                    // With sound minimised the script panel is cut first, then chapters, episode
                    // and podcast in the same way.
                    reduceBy = System.Math.Min(heights[3], difference);
                    heights[3] = (heights[3] - reduceBy);
                    required = (required - reduceBy);
                    difference = System.Math.Abs((availableHeight - required));
                    if ((required > availableHeight))
                    {
                        if (!(this.chaptersGroupBox.Minimised))
                        {
                            reduceBy = System.Math.Min(heights[2], difference);
                            heights[2] = (heights[2] - reduceBy);
                            required = (required - reduceBy);
                            difference = System.Math.Abs((availableHeight - required));
                        }
                        if ((required > availableHeight))
                        {
                            if (!(this.episodeGroupBox.Minimised))
                            {
                                reduceBy = System.Math.Min(heights[1], difference);
                                heights[1] = (heights[1] - reduceBy);
                                required = (required - reduceBy);
                                difference = System.Math.Abs((availableHeight - required));
                            }
                            if (((required > availableHeight) 
                                        && !(this.podcastGroupBox.Minimised)))
                            {
                                reduceBy = System.Math.Min(heights[0], difference);
                                heights[0] = (heights[0] - reduceBy);
                                required = (required - reduceBy);
                                difference = System.Math.Abs((availableHeight - required));
                            }
                        }
                    }
                }
            }
            else if (!(this.scriptGroupBox.Minimised))
            {
                // When the column fits or has room to spare, all spare height goes to one choice:
                // script if open, else sound, else podcast and episode together, else episode,
                // podcast or chapters. For a 1000 pixel area with all panels open the spare is 940
                // - 800 = 140, so script grows from 160 to 300. An exact fit gives a difference of
                // zero and changes nothing.
                expandBy = difference;
                heights[3] = (heights[3] + expandBy);
            }
            else if (!(this.soundGroupBox.Minimised))
            {
                expandBy = difference;
                heights[4] = (heights[4] + expandBy);
            }
            else if (!((this.podcastGroupBox.Minimised 
                            || this.episodeGroupBox.Minimised)))
            {
                // The spare is split between the two top panels and the float division is
                // truncated, so a spare of 141 gives each panel 70 and one pixel stays unused.
                expandBy = ((int)((difference / 2F)));
                heights[0] = (heights[0] + expandBy);
                heights[1] = (heights[1] + expandBy);
            }
            else if (!(this.episodeGroupBox.Minimised))
            {
                expandBy = difference;
                heights[1] = (heights[1] + expandBy);
            }
            else if (!(this.podcastGroupBox.Minimised))
            {
                expandBy = difference;
                heights[0] = (heights[0] + expandBy);
            }
            else if (!(this.chaptersGroupBox.Minimised))
            {
                expandBy = difference;
                heights[2] = (heights[2] + expandBy);
            }
            return heights;
        }
        
        // <summary>
        // Size the groupboxes to fit within the allowed working area.
        // </summary>
        public void SizeGroups()
        {
            int left;
            int top;
            int width;
            int[] heights;
            System.Drawing.Rectangle podcast;
            System.Drawing.Rectangle episode;
            System.Drawing.Rectangle chapters;
            System.Drawing.Rectangle script;
            System.Drawing.Rectangle sound;
            // Leaves 10 pixels of margin on each side; every panel gets the full inner width and
            // the same left edge.
            left = (this.WorkingArea.Left + 10);
            top = (this.WorkingArea.Top + 10);
            width = (this.WorkingArea.Width - 20);
            heights = this.GetGroupHeights();
            podcast = new System.Drawing.Rectangle();
            podcast.X = left;
            podcast.Y = top;
            podcast.Width = width;
            podcast.Height = heights[0];
            // An open panel moves the running top down by its height plus a 10 pixel gap, a
            // minimised one by its GroupBoxMinimised's height plus the gap. With all open and
            // heights 80, 80, 160, 160, 160 and the area at the origin, the tops are 10, 100, 190,
            // 360 and 530. The sound panel then ends at 690, which leaves the 10 pixel bottom
            // margin.
            if (!(this.podcastGroupBox.Minimised))
            {
                top = (top + (podcast.Height + 10));
            }
            else
            {
                top = (top + (MinimisedHeight + 10));
            }
            episode = new System.Drawing.Rectangle();
            episode.X = left;
            episode.Y = top;
            episode.Width = width;
            episode.Height = heights[1];
            if (!(this.episodeGroupBox.Minimised))
            {
                top = (top + (episode.Height + 10));
            }
            else
            {
                top = (top + (MinimisedHeight + 10));
            }
            chapters = new System.Drawing.Rectangle();
            chapters.X = left;
            chapters.Y = top;
            chapters.Width = width;
            chapters.Height = heights[2];
            if (!(this.chaptersGroupBox.Minimised))
            {
                top = (top + (chapters.Height + 10));
            }
            else
            {
                top = (top + (MinimisedHeight + 10));
            }
            script = new System.Drawing.Rectangle();
            script.X = left;
            script.Y = top;
            script.Width = width;
            script.Height = heights[3];
            if (!(this.scriptGroupBox.Minimised))
            {
                top = (top + (script.Height + 10));
            }
            else
            {
                top = (top + (MinimisedHeight + 10));
            }
            sound = new System.Drawing.Rectangle();
            sound.X = left;
            sound.Y = top;
            sound.Width = width;
            sound.Height = heights[4];
            // Hands the five rectangles to the overload that applies them to the panels.
            this.SizeGroups(podcast, episode, chapters, script, sound);
        }
        
        /// <summary>
        /// Applies the rectangles inside one SuspendLayout and ResumeLayout pair on the podcast
        /// panel's parent, so the parent lays out once instead of after every move. When that panel
        /// has no parent, the panels are updated without suspending layout.
        /// </summary>
        private void SizeGroups(System.Drawing.Rectangle podcast, System.Drawing.Rectangle episode, System.Drawing.Rectangle chapters, System.Drawing.Rectangle script, System.Drawing.Rectangle sound)
        {
            System.Windows.Forms.Control parent;
            parent = this.podcastGroupBox.Parent;
            if ((parent != null))
            {
                parent.SuspendLayout();
            }
            // A minimised panel keeps the bounds it has and its GroupBoxMinimised shows at the top
            // of its rectangle. Open panels get Location and Size assigned only when these differ
            // from the target rectangle.
            this.PlaceMinimisedGroupBox(this.podcastGroupBox, podcast, parent, "PodcastToolbarTitle");
            this.PlaceMinimisedGroupBox(this.episodeGroupBox, episode, parent, "EpisodeToolbarTitle");
            this.PlaceMinimisedGroupBox(this.chaptersGroupBox, chapters, parent, "ChaptersToolbarTitle");
            this.PlaceMinimisedGroupBox(this.scriptGroupBox, script, parent, "ScriptToolbarTitle");
            this.PlaceMinimisedGroupBox(this.soundGroupBox, sound, parent, "SoundToolbarTitle");
            if (!(this.podcastGroupBox.Minimised))
            {
                if (((this.podcastGroupBox.Left != podcast.Left)
                            || (this.podcastGroupBox.Top != podcast.Top)))
                {
                    this.podcastGroupBox.Location = new System.Drawing.Point(podcast.X, podcast.Y);
                }
                if (((this.podcastGroupBox.Width != podcast.Width)
                            || (this.podcastGroupBox.Height != podcast.Height)))
                {
                    this.podcastGroupBox.Size = new System.Drawing.Size(podcast.Width, podcast.Height);
                }
            }
            if (!(this.episodeGroupBox.Minimised))
            {
                if (((this.episodeGroupBox.Left != episode.Left)
                            || (this.episodeGroupBox.Top != episode.Top)))
                {
                    this.episodeGroupBox.Location = new System.Drawing.Point(episode.X, episode.Y);
                }
                if (((this.episodeGroupBox.Width != episode.Width)
                            || (this.episodeGroupBox.Height != episode.Height)))
                {
                    this.episodeGroupBox.Size = new System.Drawing.Size(episode.Width, episode.Height);
                }
            }
            if (!(this.chaptersGroupBox.Minimised))
            {
                if (((this.chaptersGroupBox.Left != chapters.Left)
                            || (this.chaptersGroupBox.Top != chapters.Top)))
                {
                    this.chaptersGroupBox.Location = new System.Drawing.Point(chapters.X, chapters.Y);
                }
                if (((this.chaptersGroupBox.Width != chapters.Width)
                            || (this.chaptersGroupBox.Height != chapters.Height)))
                {
                    this.chaptersGroupBox.Size = new System.Drawing.Size(chapters.Width, chapters.Height);
                }
            }
            if (!(this.scriptGroupBox.Minimised))
            {
                if (((this.scriptGroupBox.Left != script.Left)
                            || (this.scriptGroupBox.Top != script.Top)))
                {
                    this.scriptGroupBox.Location = new System.Drawing.Point(script.X, script.Y);
                }
                if (((this.scriptGroupBox.Width != script.Width)
                            || (this.scriptGroupBox.Height != script.Height)))
                {
                    this.scriptGroupBox.Size = new System.Drawing.Size(script.Width, script.Height);
                }
            }
            if (!(this.soundGroupBox.Minimised))
            {
                if (((this.soundGroupBox.Left != sound.Left)
                            || (this.soundGroupBox.Top != sound.Top)))
                {
                    this.soundGroupBox.Location = new System.Drawing.Point(sound.X, sound.Y);
                }
                if (((this.soundGroupBox.Width != sound.Width)
                            || (this.soundGroupBox.Height != sound.Height)))
                {
                    this.soundGroupBox.Size = new System.Drawing.Size(sound.Width, sound.Height);
                }
            }
            if ((parent != null))
            {
                // Pairs with the SuspendLayout above and lets the parent run its pending layout.
                parent.ResumeLayout();
            }
        }
        
        /// <summary>
        /// The GroupBoxMinimised is made the first time its panel is minimised, straight into the
        /// panel's parent: one made earlier and refreshed before it has a parent loses its "+"
        /// button's window under Mono.
        /// </summary>
        private void PlaceMinimisedGroupBox(GroupBox groupBox, System.Drawing.Rectangle rectangle, System.Windows.Forms.Control parent, string titleKey)
        {
            GroupBoxMinimised minimised;
            if (!(this.m_minimisedGroupBoxes.TryGetValue(groupBox, out minimised)))
            {
                if (((parent == null)
                            || !(groupBox.Minimised)))
                {
                    return;
                }
                minimised = new GroupBoxMinimised();
                minimised.Title = Sr.GetString(titleKey);
                minimised.MaximiseClick += delegate { groupBox.Minimised = false; };
                parent.Controls.Add(minimised);
                this.m_minimisedGroupBoxes.Add(groupBox, minimised);
            }
            minimised.Location = rectangle.Location;
            minimised.Visible = groupBox.Minimised;
        }
        
        /// <summary>
        /// Get the number of GroupBox rows visible.
        /// </summary>
        private int GetVisibleGroupBoxRows()
        {
            // All five panels sit in one column, so each open panel is its own row and the result
            // is the count of open panels. GetGroupHeights uses this count to work out the gaps.
            int rows;
            rows = 0;
            if (!(this.podcastGroupBox.Minimised))
            {
                rows = (rows + 1);
            }
            if (!(this.episodeGroupBox.Minimised))
            {
                rows = (rows + 1);
            }
            if (!(this.chaptersGroupBox.Minimised))
            {
                rows = (rows + 1);
            }
            if (!(this.scriptGroupBox.Minimised))
            {
                rows = (rows + 1);
            }
            if (!(this.soundGroupBox.Minimised))
            {
                rows = (rows + 1);
            }
            return rows;
        }
        
        private bool GetAllGroupBoxesVisible()
        {
            // True only when no panel is minimised.
            return (!(this.podcastGroupBox.Minimised) 
                        && (!(this.episodeGroupBox.Minimised) 
                            && (!(this.chaptersGroupBox.Minimised) 
                                && (!(this.scriptGroupBox.Minimised) 
                                    && !(this.soundGroupBox.Minimised)))));
        }
        
        private void podcastGroupBox_MinimiseClick(object sender, System.EventArgs e)
        {
            // Only flips the panel's own Minimised flag. Any reflow comes from the panel's
            // PostMinimiseChanged event, which this class routes to SizeGroups.
            this.podcastGroupBox.Minimised = !(this.podcastGroupBox.Minimised);
        }
        
        private void episodeGroupBox_MinimiseClick(object sender, System.EventArgs e)
        {
            this.episodeGroupBox.Minimised = !(this.episodeGroupBox.Minimised);
        }
        
        private void chaptersGroupBox_MinimiseClick(object sender, System.EventArgs e)
        {
            this.chaptersGroupBox.Minimised = !(this.chaptersGroupBox.Minimised);
        }
        
        private void scriptGroupBox_MinimiseClick(object sender, System.EventArgs e)
        {
            this.scriptGroupBox.Minimised = !(this.scriptGroupBox.Minimised);
        }
        
        private void soundGroupBox_MinimiseClick(object sender, System.EventArgs e)
        {
            this.soundGroupBox.Minimised = !(this.soundGroupBox.Minimised);
        }
        
        private void podcastGroupBox_Enter(object sender, System.EventArgs e)
        {
            // Enter fires when focus moves into the panel from outside it, so each Enter handler
            // keeps SelectedGroupBox pointing at the panel that holds focus for the next and
            // previous moves.
            this.m_selectedGroupBox = this.podcastGroupBox;
        }
        
        private void episodeGroupBox_Enter(object sender, System.EventArgs e)
        {
            this.m_selectedGroupBox = this.episodeGroupBox;
        }
        
        private void chaptersGroupBox_Enter(object sender, System.EventArgs e)
        {
            this.m_selectedGroupBox = this.chaptersGroupBox;
        }
        
        private void scriptGroupBox_Enter(object sender, System.EventArgs e)
        {
            this.m_selectedGroupBox = this.scriptGroupBox;
        }
        
        private void soundGroupBox_Enter(object sender, System.EventArgs e)
        {
            this.m_selectedGroupBox = this.soundGroupBox;
        }
    }
}
