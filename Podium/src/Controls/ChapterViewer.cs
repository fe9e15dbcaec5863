/*
 * Shows a vertical title strip beside a holder panel that contains one gradient label per chapter.
 * Each label's width is proportional to the chapter's duration as a share of Duration, and the
 * labels are laid end to end. Callers set ChapterDataList, Duration and ZoomScale and then call
 * CreateChapterDisplay. That call can also be driven by a horizontal scroll bar through OnScroll,
 * which passes in the scroll offset. Labels created in the holder are tracked through its
 * ControlAdded event, so a rebuild can remove them and so application colour and font changes
 * reach each one. Resizing relayouts the title and holder but does not rebuild the chapter labels.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Represents a <see cref="Evdador.Forms.UserControl"/> displaying the start times of chapters, within a label and also
    /// in a ruler type display showing the duration of the chapter.
    /// </summary>
    public class ChapterViewer : Evdador.Forms.UserControl
    {
        #region Data Members
        private IContainer components = null;
        private GradientLabel m_chaptersTitle;
        private Evdador.Forms.UserControl m_chapterHolder;
        /// <summary>
        /// Chapters are drawn in list order, and only those with a positive Duration get a label.
        /// </summary>
        private List<ChapterData> m_chapterDataList;
        private long m_duration;
        /// <summary>
        /// Percentage zoom. 100 fits the full Duration into the viewable width, and smaller values
        /// widen the track.
        /// </summary>
        private int m_zoomScale;

        #endregion Data Members

        #region IDispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
                ApplicationFonts.Instance.FontChanged -= new EventHandler(OnApplicationFontChanged);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		        
        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_chaptersTitle = new Evdador.Forms.GradientLabel();
            this.m_chapterHolder = new Evdador.Forms.UserControl();
            this.SuspendLayout();
            // 
            // m_chaptersTitle
            // 
            this.m_chaptersTitle.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)));
            this.m_chaptersTitle.BackColor = System.Drawing.SystemColors.Control;
            this.m_chaptersTitle.DisplayName = "Chapters";
            System.Drawing.Drawing2D.ColorBlend colorBlend1 = new ColorBlend();
            colorBlend1.Colors = new Color[] {
        System.Drawing.SystemColors.Control,
        System.Drawing.SystemColors.Control,
        System.Drawing.SystemColors.Control};
            float[] numArray1 = new float[] { 0F, 0.5F, 1F };
            colorBlend1.Positions = numArray1;
            this.m_chaptersTitle.GradientInterpolation = colorBlend1;
            this.m_chaptersTitle.Location = new System.Drawing.Point(0, 0);
            this.m_chaptersTitle.Name = "m_chaptersTitle";
            this.m_chaptersTitle.Size = new System.Drawing.Size(100, 150);
            this.m_chaptersTitle.TabIndex = 0;
            this.m_chaptersTitle.VerticalText = true;
            // 
            // m_chapterHolder
            // 
            this.m_chapterHolder.Anchor = AnchorStyles.None;
            this.m_chapterHolder.BorderColor = Color.Transparent;
            this.m_chapterHolder.Location = new System.Drawing.Point(106, 0);
            this.m_chapterHolder.Name = "m_chapterHolder";
            this.m_chapterHolder.Padding = new Padding(5, 0, 10, 0);
            this.m_chapterHolder.Size = new System.Drawing.Size(896, 150);
            this.m_chapterHolder.TabIndex = 1;
            // 
            // ChapterViewer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.m_chapterHolder);
            this.Controls.Add(this.m_chaptersTitle);
            this.Name = "ChapterViewer";
            this.Size = new System.Drawing.Size(1002, 150);
            this.ControlAdded += new ControlEventHandler(this.ChapterViewer_ControlAdded);
            this.SizeChanged += new EventHandler(ChapterViewer_SizeChanged);
            this.ResumeLayout(false);

        }
#endregion

        #region Public Properties
        /// <summary>
        /// Accessor to a <see cref="List"/>&lt;<see cref="ChapterData"/>>
        /// </summary>
        public List<ChapterData> ChapterDataList
        {
            get { return m_chapterDataList; }
            set { m_chapterDataList = value; }
        }

        /// <summary>
        /// The duration in milliseconds that the chapter data applies to.
        /// </summary>
        public long Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }

        /// <summary>
        /// Zoom scale being applied.
        /// </summary>
        public int ZoomScale
        {
            get { return m_zoomScale; }
            set { m_zoomScale = value; }
        }

        #endregion Public Properties

        #region Protected Properties

        protected Evdador.Forms.UserControl ChapterHolder
        {
            get { return m_chapterHolder; }
        }

        #endregion Protected Properties

        public long ChaptersDuration
        {
            get
            {
                // This sums the chapter durations and returns 0 for a null or empty list. It is
                // independent of the Duration property, which sets the scale.
                long totalDuration = 0;

                if (ChapterDataList != null)
                {
                    foreach (ChapterData data in ChapterDataList)
                    {
                        totalDuration += data.Duration;
                    }
                }

                return totalDuration;
            }
        }

        #region Event Handlers

        public void OnScroll(object sender, ScrollEventArgs e)
        {
            // For horizontal scrolling, the scroll bar's new value is the pixel offset of the
            // track's left edge.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                CreateChapterDisplay(e.NewValue);
            }
            else
            {
                throw new NotImplementedException("Cannot scroll the chapter tracks chapters");
            }
        }

        #endregion Event Handlers

        /// <summary>
        /// Creates a panel type display of the Chapter data.
        /// </summary>
        public void CreateChapterDisplay(int start)
        {
            // delete the previous data.
            foreach (GradientLabel label in m_chapterDisplayControls)
            {
                // Labels are detached from the holder before the tracking list is cleared.
                // Otherwise the old labels would stay on screen beneath the new ones.
                ChapterHolder.Controls.Remove(label);
                label.Dispose();
            }

            m_chapterDisplayControls.Clear();

            if (m_chapterDataList != null)
            {
                // Calculate the percentage to view then scale it to the width of the display.
                double percentageToView = (100.0 / ZoomScale);
                // With the default holder of 896 pixels and horizontal padding of 5 + 10, the
                // viewable width is 881 pixels.
                int viewableWidth = ChapterHolder.Width - ChapterHolder.Padding.Horizontal;
                // The maximum width we can create a control, if we are not using SetBounds.
                int maximumWidth = Int16.MaxValue - ChapterHolder.Padding.Horizontal;

                int width = percentageToView < 1.0 ? viewableWidth : (int)Math.Round(percentageToView * viewableWidth);
                // Note the negative on start. The value of the scroll bar is 0 at the far left and
                // increases as the scrollbar is moved to the right... when working with controls on 
                // the Client surface it is opposite.
                int xt = -start + ChapterHolder.Padding.Left;
                // Each label is 2 pixels shorter than the holder.
                int yt = ChapterHolder.Height - 2;

                // If a Control is created with a width greater than the maximum width we can create a control
                // with then it will throw an Exception.
                if (width > maximumWidth)
                {
                    width = maximumWidth;
                }

                // Pixels per millisecond. For example, 881 pixels over 60000 ms gives about
                // 0.0147, so a 15000 ms chapter becomes round(220.25) = 220 pixels.
                double szFactor = (double)width / (double)m_duration;

                // As we add controls it will cause the Control to request a resize, which 
                // then requests an update be perfomed via PerformLayout, which includes an
                // update to the scroll bars, the first time this occurs the scroll bar does
                // not appear, then the second time it does, but then we have a resize event
                // which we do not need to handle. Using SuspendLayout/ResumeLayout resolves these issues.
                ChapterHolder.SuspendLayout();
                foreach (ChapterData data in m_chapterDataList)
                {
                    // Chapters with zero or negative duration are skipped entirely and do not move
                    // the x cursor.
                    if (data.Duration > 0)
                    {
                        // Each width is rounded on its own, so the labels together can differ from
                        // the track width by a few pixels.
                        int w = (int)Math.Round(szFactor * data.Duration);
                        int x = xt + w;

                        GradientLabel gradient = new GradientLabel();
                        gradient.Anchor = AnchorStyles.None;
                        gradient.Visible = false;
                        ChapterHolder.Controls.Add(gradient);

                        // Set location and size first and then become visible in the order it goes together.
                        gradient.Location = new Point(xt, 1);
                        gradient.Size = new Size(w, yt);
                        gradient.DisplayName = data.Name;
                        gradient.BackColor = Color.FromArgb(198, 229, 179);
                        gradient.BackColor2 = Color.FromArgb(113, 191, 64);
                        gradient.BorderColor = Color.White;
                        gradient.BorderWidth = 5f;
                        gradient.LinearGradientMode = LinearGradientMode.Vertical;
                        gradient.VerticalText = false;
                        gradient.ForeColor = Color.Black;
                        gradient.Visible = true;

                        // The next chapter starts exactly at this one's right edge, so the labels
                        // never overlap and have no gaps.
                        xt = x;
                    }
                }

                // Passing true performs the layout that was held back, which updates the holder's
                // scroll bars once for the whole batch.
                ChapterHolder.ResumeLayout(true);
            }
        }
        private List<GradientLabel> m_chapterDisplayControls = new List<GradientLabel>();
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChapterViewer()
        {
            InitializeComponent();
            // The defaults are an empty chapter list, a duration of 0 and a zoom of 100, which
            // maps the full duration onto the viewable width.
            m_chapterDataList = new List<ChapterData>();
            m_duration = 0;
            m_zoomScale = 100;

            m_chaptersTitle.DisplayName = Evdador.Podium.Sr.GetString("ChapterViewerTitle");
            m_chaptersTitle.BackColor = Color.FromArgb(198, 229, 179);
            m_chaptersTitle.BackColor2 = Color.FromArgb(113, 191, 64);
            m_chaptersTitle.BorderColor = Color.White;
            m_chaptersTitle.BorderWidth = 5f;
            m_chaptersTitle.ForeColor = Color.Black;

            // The holder's ControlAdded event is what fills m_chapterDisplayControls with the
            // labels that CreateChapterDisplay adds.
            m_chapterHolder.ControlAdded += new ControlEventHandler(this.ChapterViewer_ControlAdded);

            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
            ApplicationFonts.Instance.FontChanged += new EventHandler(OnApplicationFontChanged);
        }

        private void ChapterViewer_ControlAdded(object sender, ControlEventArgs e)
        {
            // Only GradientLabel children are tracked, since those are the ones a rebuild removes.
            if (e.Control is GradientLabel)
            {
                m_chapterDisplayControls.Add(e.Control as GradientLabel);
            }
        }
        #endregion Constructors

        #region Recieve Event Handlers

        private void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            // The viewer takes the application's normal border colour and copies it onto every
            // chapter label, so they match.
            BorderColor = ApplicationColours.Instance.BorderNormal;
            foreach (GradientLabel label in m_chapterDisplayControls)
            {
                label.BorderColor = BorderColor;
            }

            Invalidate();
        }

        private void OnApplicationFontChanged(object sender, EventArgs e)
        {
            // The new application font is pushed to every existing chapter label as well. Labels
            // created later do not get this font assigned.
            this.Font = ApplicationFonts.Instance.Font;
            foreach (GradientLabel label in m_chapterDisplayControls)
            {
                label.Font = Font;
            }
        }

        #endregion

        private void ChapterViewer_SizeChanged(object sender, EventArgs e)
        {
            m_chaptersTitle.Height = Height;
            // The title is kept at a fixed 50 pixels wide and spans the full height. The holder
            // starts at x = 50, is 2 pixels shorter, and stops 1 pixel short of the right edge.
            m_chaptersTitle.Width = 50;
            m_chaptersTitle.Location = new Point(0, 0);

            m_chapterHolder.Height = Height - 2;
            m_chapterHolder.Location = new Point(50, 0);           
            m_chapterHolder.Width = Width - m_chapterHolder.Left - 1;
        }
    }

    /// <summary>
    /// Represents two data values a string for displaying the start/index of the chapter in the display, and
    /// a duration of the chapter in milliseconds.
    /// </summary>
    public class ChapterData
    {
        #region Data Members
        private string m_name;
        private long m_duration;
        #endregion

        #region Public Properties
        /// <summary>
        /// Duration in milliseconds
        /// </summary>
        public long Duration
        {
            get { return m_duration; }
        }

        /// <summary>
        /// Typically the start time.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
        #endregion

        public ChapterData(string name, long duration)
        {
            m_name = name;
            m_duration = duration;
        }
    }
}
