/*
 * Provides a picture slot that shows either a clickable, droppable prompt with corner marks or the
 * chosen image, scaled to fit, with a delete button over it. Every image change goes through the
 * inner UndoRedoPictureBox and is then followed by RefreshUserInterface, which decides which child
 * is visible. The undo and redo members forward straight to that inner box. Colour, font and
 * culture changes arrive as events from application-wide singletons and restyle the prompt button.
 * Painting rebuilds the background gradient each time and draws the corner marks only while no
 * picture is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Drawing;
using Evdador.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// A composite control that owns three children: the prompt button, the picture and the delete
    /// button, which sits inside the picture. It implements IUndoRedo by passing every call and
    /// event through to the picture.
    /// </summary>
    internal class PictureBox
        : GradientUserControl, IUndoRedo
    {
        #region Constants

        /// <summary>
        /// The gap, in pixels, between the control's edge and each corner mark.
        /// </summary>
        private const int CornerBorder = 5;
        /// <summary>
        /// The length, in pixels, of each arm of a corner mark. The placeholder is only drawn while
        /// the inset area is wider and taller than three times this value.
        /// </summary>
        private const int CornerLength = 5;

        #endregion

        #region Members

        private IContainer components;
        private TextButton imageButton;
        private UndoRedoPictureBox pictureBox;
        /// <summary>
        /// This button is a child of pictureBox, not of this control, so it is hidden whenever
        /// pictureBox is hidden.
        /// </summary>
        private ImageButton deleteButton;
          
        #endregion

        #region Methods

        /// <summary>
        /// Both ways of setting the image end with RefreshUserInterface. Without it the prompt
        /// would stay visible over a loaded image, or a blank picture would stay visible after a
        /// clear.
        /// </summary>
        public void SetImageNoUndo(Image image)
        {
            this.pictureBox.SetImageNoUndo(image);
            this.RefreshUserInterface();
        }

        /// <summary>
        /// Keeps one rule: exactly one of pictureBox and imageButton is visible, and the delete
        /// button shows only alongside a picture. A null image always gives the prompt.
        /// </summary>
        public void RefreshUserInterface()
        {
            if (this.pictureBox.Image != null)
            {
                this.deleteButton.Visible = true;
                this.pictureBox.Visible = true;
                this.imageButton.Visible = false;
            }
            else
            {
                this.deleteButton.Visible = false;
                this.pictureBox.Visible = false;
                this.imageButton.Visible = true;
            }
        }

        public PictureBox()
        {
            InitializeComponent();

            // Drag events only fire on controls with AllowDrop set, so both children need it to
            // reach the DoDrag methods below.
            this.imageButton.AllowDrop = true;
            this.pictureBox.AllowDrop = true;

            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);
            ApplicationFonts.Instance.FontChanged += new EventHandler(this.ApplicationFonts_FontChanged);

            this.imageButton.BackColor = Color.Transparent;
            this.imageButton.HoverBackColor = Color.Transparent;
            this.imageButton.PressedBackColor = Color.Transparent;

            // These subscriptions go to singletons that outlive this control, so the handlers run
            // on every colour, font or culture change for as long as they stay attached.
            ApplicationController.Instance.CultureChanged += new EventHandler(this.ApplicationController_CultureChanged);

            this.imageButton.Enter += this.imageButton_Enter;
            // Gives keyboard focus to the two buttons, overriding the designer's TabStop false, so
            // the prompt comes before the delete button in the tab order.
            this.imageButton.TabStop = true;
            this.imageButton.TabIndex = 2;

            this.deleteButton.Enter += this.deleteButton_Enter;
            this.deleteButton.TabStop = true;
            this.deleteButton.TabIndex = 3;
        }

        /// <summary>
        /// When the button gets focus from the keyboard, this shows its tooltip. An empty or null
        /// DisabledText chooses the enabled tooltip, and any text chooses the disabled one.
        /// </summary>
        void imageButton_Enter(object sender, EventArgs e)
        {
            if (sender is TextButton)
            {
                var button = (TextButton)sender;

                if (string.IsNullOrEmpty(button.DisabledText) == true)
                {
                    ApplicationController.Instance.EnabledToolTip.ForceShow(button);
                }
                else
                {
                    ApplicationController.Instance.DisabledToolTip.ForceShow(button);
                }
            }
        }

        /// <summary>
        /// Does the same as imageButton_Enter for the delete button.
        /// </summary>
        void deleteButton_Enter(object sender, EventArgs e)
        {
            if (sender is ImageButton)
            {
                var button = (ImageButton)sender;

                if (string.IsNullOrEmpty(button.DisabledText) == true)
                {
                    ApplicationController.Instance.EnabledToolTip.ForceShow(button);
                }
                else
                {
                    ApplicationController.Instance.DisabledToolTip.ForceShow(button);
                }
            }
        }

        /// <summary>
        /// Sets all three font states to the one application font, so hovering or pressing keeps
        /// the same font after a change.
        /// </summary>
        private void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            this.imageButton.Font = ApplicationFonts.Instance.Font;
            this.imageButton.HoverFont = ApplicationFonts.Instance.Font;
            this.imageButton.PressedFont = ApplicationFonts.Instance.Font;
        }

        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            this.OnApplicationColoursChanged(e);
        }

        /// <summary>
        /// Each flag is checked on its own, so one event can run several of the update hooks in
        /// turn.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            if (e.ApplicationChanged == true)
            {
                this.OnUpdateApplicationColours();
            }

            if (e.ToolStripChanged == true)
            {
                this.OnUpdateToolStripColours();
            }

            if (e.BorderChanged == true)
            {
                this.OnUpdateBorderColours();
            }
        }

        /// <summary>
        /// Left empty so that derived controls can react to application colour changes.
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {
        }

        /// <summary>
        /// Shadow colours are set here and again in OnUpdateBorderColours, so either kind of change
        /// keeps them current.
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {
            this.BackColor = ApplicationColours.Instance.ToolStripLight;
            this.BackColor2 = ApplicationColours.Instance.ToolStripNormal;

            this.imageButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            this.imageButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            this.imageButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }

        protected virtual void OnUpdateBorderColours()
        {
            // The border uses half opacity (alpha 128 out of 255). OnPaint draws the corner marks
            // with a pen in this BorderColor, so they follow this value.
            this.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);

            this.imageButton.ForeColor = ApplicationColours.Instance.TextColour;
            this.imageButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            this.imageButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;

            this.imageButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            this.imageButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            this.imageButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

            imageButton.BorderColor = ApplicationColours.Instance.BorderNormal;
            imageButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
            imageButton.PressedBorderColor = ApplicationColours.Instance.BorderNormal;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The blend is rebuilt before each paint, so new BackColor or BackColor2 values show
            // without extra calls.
            this.CreateColorBlend();
            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.CreateColorBlend();

            base.OnPaint(e);

            if (this.pictureBox.Visible == false)
            {
                // For a 200×200 control the inset is (5,5,190,190). After the one-pixel trim it is
                // 189×189, which passes the check below because it is larger than 15.
                Rectangle placeHolderArea = this.ClientRectangle;
                placeHolderArea.Inflate(-CornerBorder, -CornerBorder);

                //// Inflate moves from the middle outwards.

                placeHolderArea.Width -= 1;
                placeHolderArea.Height -= 1;

                // With a CornerBorder of 5, this needs a client width and height of at least 27
                // pixels. Below that, no corner marks are drawn.
                if ((placeHolderArea.Width > (CornerLength * 3)) && (placeHolderArea.Height > (CornerLength * 3)))
                {
                    //// When editing the splash picture frame will get too small - so keep at least 3 cornerlenth

                    //// Paint the corners
                    using (GraphicsPath path = this.GetPlaceHolderGraphicsPathFromRectangle(placeHolderArea))
                    {
                        // The four corners are drawn as one path, so a single DrawPath call with
                        // smoothing paints all of them.
                        if (path.PointCount > 0)
                        {
                            using (Pen borderPen = new Pen(this.BorderColor))
                            {
                                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                                e.Graphics.DrawPath(borderPen, path);
                            }
                        }
                    }
                }
            }

            // An outline in BackColor2, drawn 2 pixels inside the drawing rectangle, is painted
            // over whatever the edges show. It runs whether or not a picture is visible.
            var antiAliasingOffset = 2;
            var antiAliasingRectangle = this.ClientRectangleForDrawing;
            antiAliasingRectangle.Inflate((antiAliasingOffset * -1), (antiAliasingOffset * -1));

            using (var antiAliasing = new Pen(this.BackColor2))
            {
                e.Graphics.DrawRectangle(antiAliasing, antiAliasingRectangle);
            }
        }

        protected void CreateColorBlend()
        {
            // The gradient starts at the light colour that ApplicationColours derives from
            // BackColor and reaches BackColor2 halfway down. It then holds BackColor2 to the end,
            // so the lower half is flat.
            Color[] colors = new Color[] { ApplicationColours.Instance.GetLightColor(this.BackColor), this.BackColor2, this.BackColor2 };
            float[] relativeIntensities = new float[] { 0.0f, 0.5f, 1.0f };

            ColorBlend colorBlend = new ColorBlend();
            colorBlend.Colors = colors;
            colorBlend.Positions = relativeIntensities;

            this.GradientInterpolation = colorBlend;
        }

        /// <summary>
        /// Builds four separate figures, one L-shaped mark per corner, placed from the control's
        /// Width and Height. For a 200×200 control the top-right mark runs from (185,5) to (195,5)
        /// and down to (195,10). The bottom-left mark runs from (10,195) to (5,195) and up to
        /// (5,190).
        /// </summary>
        private GraphicsPath GetPlaceHolderGraphicsPathFromRectangle(Rectangle area)
        {
            GraphicsPath path = new GraphicsPath();

            path.StartFigure();
            path.AddLine(CornerBorder, (CornerBorder + CornerLength), CornerBorder, CornerBorder);
            path.AddLine((CornerBorder + CornerLength), CornerBorder, (CornerBorder + CornerLength), CornerBorder);

            path.StartFigure();
            path.AddLine((this.Width - CornerBorder - CornerLength), CornerBorder, (this.Width - CornerBorder), CornerBorder);
            path.AddLine((this.Width - CornerBorder), CornerBorder, (this.Width - CornerBorder), (CornerBorder + CornerLength));

            path.StartFigure();
            path.AddLine((this.Width - CornerBorder), (this.Height - CornerBorder - CornerLength), (this.Width - CornerBorder), (this.Height - CornerBorder));
            path.AddLine((this.Width - CornerBorder), (this.Height - CornerBorder), (this.Width - CornerBorder - CornerLength), (this.Height - CornerBorder));

            path.StartFigure();
            path.AddLine((CornerBorder + CornerLength), (this.Height - CornerBorder), CornerBorder, (this.Height - CornerBorder));
            path.AddLine(CornerBorder, (this.Height - CornerBorder), CornerBorder, (this.Height - CornerBorder - CornerLength));

            return path;
        }

        private void imageButton_Click(object sender, EventArgs e)
        {
            this.ChooseImageFromDialog();
        }

        /// <summary>
        /// Clicking either the prompt or the picture opens this dialog. The file filter comes from
        /// the localised resource strings.
        /// </summary>
        public void ChooseImageFromDialog()
        {
            using (OpenFileDialog open = new OpenFileDialog())
            {
            open.AddExtension = true;
            open.CheckFileExists = true;
            open.CheckPathExists = true;
            open.Filter = Sr.GetString("pictureBoxImageFiles");
            open.ShowHelp = false;
            open.ShowReadOnly = false;
            open.ValidateNames = true;
            open.RestoreDirectory = true;

            // Any result other than OK, such as cancelling, leaves the current image as it is.
            DialogResult dialog = open.ShowDialog(this);

            if (dialog == DialogResult.OK)
            {
                try
                {
                    // The loaded image is disposed when the using block ends, which releases the
                    // file. What gets stored is the clone, not the loaded image.
                    using (System.Drawing.Image image = Image.FromFile(open.FileName))
                    {
                        this.Image = ApplicationController.Instance.CloneSingleFrameImage(image);

                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading, for example a file that is not an image, is
                    // traced and reported to the user, and the current image stays as it was.
                    Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);

                    MessageBox.Show
                    (
                        Sr.GetString("AddImageErrorText"),
                        Sr.GetString("AddImageErrorTitle"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
            }
            }
        }

        private void pictureBox_Click(object sender, EventArgs e)
        {
            this.ChooseImageFromDialog();
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Clearing goes through the Image setter, so the inner box handles the change, and the
            // prompt comes back.
            this.Image = null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter reads from the inner box, so this control never keeps its own copy of the
        /// image.
        /// </summary>
        public Image Image
        {
            get { return this.pictureBox.Image; }
            set
            {
                this.pictureBox.Image = value;

                this.RefreshUserInterface();
            }
        }

        public TextButton TextButton
        {
            get
            {
                return this.imageButton;
            }
        }

        public ImageButton DeleteButton
        {
            get
            {
                return this.deleteButton;
            }
        }

        public UndoRedoPictureBox Picture
        {
            get
            {
                return this.pictureBox;
            }
        }

        #endregion

        #region Events Handling

        /// <summary>
        /// Called when the culture or UI has been changed, allows
        /// us to refresh ourselves with the new resources.
        /// </summary>
        private void ApplicationController_CultureChanged(object sender, EventArgs e)
        {
            // Only the prompt button's localised resources are applied again. Other text on this
            // control does not change with the culture.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PictureBox));

            resources.ApplyResources(this.imageButton, "imageButton");
        }

        private void imageButton_DragEnter(object sender, DragEventArgs e)
        {
            this.DoDragEnter(e);
        }

        private void imageButton_DragDrop(object sender, DragEventArgs e)
        {
            this.DoDragDrop(e);
        }

        private void imageButton_DragLeave(object sender, EventArgs e)
        {
            this.DoDragLeave();
        }

        private void pictureBox_DragEnter(object sender, DragEventArgs e)
        {
            this.DoDragEnter(e);
        }

        private void pictureBox_DragDrop(object sender, DragEventArgs e)
        {
            this.DoDragDrop(e);
        }

        private void pictureBox_DragLeave(object sender, EventArgs e)
        {
            this.DoDragLeave();
        }

        /// <summary>
        /// Both children send their drag events here, so dropping on the prompt and dropping on the
        /// picture behave the same way.
        /// </summary>
        private void DoDragEnter(DragEventArgs e)
        {
            ApplicationController.Instance.DoDragEnter(e);
        }

        private void DoDragDrop(DragEventArgs e)
        {
            // The drop is handed over together with the parent control, not this one, so the
            // controller works on the drop in the context of the containing control.
            ApplicationController.Instance.DoDragDrop(e, this.Parent);
        }

        private void DoDragLeave()
        {
            ApplicationController.Instance.DoDragLeave();
        }

        #endregion

        #region IUndoRedo

        public event EventHandler PerformRedo
        {
            // Handlers are attached directly to the inner picture box. This control adds nothing
            // between the box raising an event and the subscriber getting it.
            add { this.pictureBox.PerformRedo += value; }
            remove { this.pictureBox.PerformRedo -= value; }
        }

        public event EventHandler PerformUndo
        {
            add { this.pictureBox.PerformUndo += value; }
            remove { this.pictureBox.PerformUndo -= value; }
        }

        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
        {
            add { this.pictureBox.PreRedoRecordCreated += value; }
            remove { this.pictureBox.PreRedoRecordCreated -= value; }
        }

        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
        {
            add { this.pictureBox.PreUndoRecordCreated += value; }
            remove { this.pictureBox.PreUndoRecordCreated -= value; }
        }

        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
        {
            add { this.pictureBox.RedoRecordCreated += value; }
            remove { this.pictureBox.RedoRecordCreated -= value; }
        }

        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
        {
            add { this.pictureBox.UndoRecordCreated += value; }
            remove { this.pictureBox.UndoRecordCreated -= value; }
        }

        /// <summary>
        /// All the stack and undo or redo operations are carried out on the inner picture box's own
        /// history.
        /// </summary>
        public void CleanRedoStack()
        {
            this.pictureBox.CleanRedoStack();
        }

        public void CleanUndoStack()
        {
            this.pictureBox.CleanUndoStack();
        }

        public void Redo(bool useEvent)
        {
            this.pictureBox.Redo(useEvent);
            this.RefreshUserInterface();
        }

        public void Redo()
        {
            this.pictureBox.Redo();
            this.RefreshUserInterface();
        }

        public void Undo(bool useEvent)
        {
            this.pictureBox.Undo(useEvent);
            this.RefreshUserInterface();
        }

        public void Undo()
        {
            this.pictureBox.Undo();
            this.RefreshUserInterface();
        }

        #endregion

        #region Generated Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaches from the application-wide singletons, frees the designer's component
            // container if one exists, then lets the base class release the rest.
            if (disposing)
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);
                ApplicationFonts.Instance.FontChanged -= new EventHandler(this.ApplicationFonts_FontChanged);
                ApplicationController.Instance.CultureChanged -= new EventHandler(this.ApplicationController_CultureChanged);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The prompt button fills the control. The picture sits at (1,1) at 199×199 and is
        /// anchored on all four sides, so it resizes with the control. The 30×30 delete button sits
        /// inside the picture at x = 199 − 30 − 1 = 168 and is anchored to the top right. The
        /// picture is added first, so it lies in front of the prompt button. AutoScaleMode None
        /// keeps these sizes in fixed pixels. The resources applied for imageButton come after its
        /// other settings, so the resource values win.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PictureBox));
            this.imageButton = new Evdador.Forms.TextButton();
            this.pictureBox = new Evdador.Forms.UndoRedoPictureBox();
            this.deleteButton = new Evdador.Forms.ImageButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // imageButton
            // 
            this.imageButton.AutoSize = false;
            this.imageButton.BackColor = System.Drawing.Color.Transparent;
            this.imageButton.BorderStyle = BorderStyle.None;
            this.imageButton.Cursor = Cursors.Hand;
            this.imageButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.imageButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.imageButton.Location = new System.Drawing.Point(0, 0);
            this.imageButton.Margin = new System.Windows.Forms.Padding(4);
            this.imageButton.Name = "imageButton";
            this.imageButton.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.imageButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.imageButton.Shadow = true;
            this.imageButton.ShadowColor = System.Drawing.Color.White;
            this.imageButton.Size = new System.Drawing.Size(200, 200);
            this.imageButton.TabIndex = 0;
            resources.ApplyResources(this.imageButton, "imageButton");
            this.imageButton.Click += new System.EventHandler(this.imageButton_Click);
            this.imageButton.DragDrop += new System.Windows.Forms.DragEventHandler(this.imageButton_DragDrop);
            this.imageButton.DragEnter += new System.Windows.Forms.DragEventHandler(this.imageButton_DragEnter);
            this.imageButton.DragLeave += new System.EventHandler(this.imageButton_DragLeave);
            // 
            // pictureBox
            // 
            this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox.Cursor = Cursors.Hand;
            this.pictureBox.Location = new System.Drawing.Point(1, 1);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(1);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(199, 199);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 1;
            this.pictureBox.TabStop = false;
            this.pictureBox.Visible = false;
            this.pictureBox.Click += new System.EventHandler(this.pictureBox_Click);
            this.pictureBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox_DragDrop);
            this.pictureBox.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox_DragEnter);
            this.pictureBox.DragLeave += new System.EventHandler(this.pictureBox_DragLeave);
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteButton.BackColor = System.Drawing.Color.Transparent;
            this.deleteButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.deleteButton.DisabledImage = null;
            this.deleteButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.deleteButton.HoverImage = null;
            this.deleteButton.Size = new System.Drawing.Size(30, 30);
            this.deleteButton.Location = new System.Drawing.Point((this.pictureBox.Width - this.deleteButton.Width -1), 1);
            this.deleteButton.Mnemonic = '\0';
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.NormalImage = global::Evdador.Podium.Properties.Resources.DeletePicture;
            this.deleteButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.deleteButton.PressedImage = null;
            this.deleteButton.TabIndex = 2;
            this.deleteButton.Cursor = Cursors.Hand;
            this.deleteButton.TabStop = false;
            this.deleteButton.Visible = false;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // PictureBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
            this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.pictureBox.Controls.Add(this.deleteButton);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.imageButton);
            this.Font = new System.Drawing.Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, (Byte)0);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "PictureBox";
            this.Size = new System.Drawing.Size(200, 200);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
