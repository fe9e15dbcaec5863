/*
 * Turns the gradient round form into a dialog frame with four custom system buttons stacked down
 * the top-right corner, a shadowed centred title, a size grip, and mouse-driven move and resize.
 * The constructor wires the buttons and subscribes to the application colour and font singletons,
 * whose change events pass through protected virtual hooks that derived dialogs can extend. OnLoad
 * applies colours and button visibility once the starting WindowState is known. Mouse down, move
 * and up share the m_sizing and m_moving flags and their drag anchors. Maximise and Restore share
 * m_previousCornerRadius so that the rounded corners come back after a restore.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms
{
	internal class BaseForm : GradientRoundForm
    {
        #region Constructor

		/// <summary>
		/// InitializeComponent must run first because every later step touches the button fields it
		/// creates. Each button then gets a white border that darkens on hover and press.
		/// </summary>
		public BaseForm()
		{
            //
			// Required for Windows Form Designer support
			//
            InitializeComponent();

            FormCloseButton.BorderColor = Color.White;
            FormCloseButton.HoverBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );
            FormCloseButton.PressedBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );

            FormMaximiseButton.BorderColor = Color.White;
            FormMaximiseButton.HoverBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );
            FormMaximiseButton.PressedBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );

            FormRestoreButton.BorderColor = Color.White;
            FormRestoreButton.HoverBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );
            FormRestoreButton.PressedBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );

            FormMinimiseButton.BorderColor = Color.White;
            FormMinimiseButton.HoverBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );
            FormMinimiseButton.PressedBorderColor = ApplicationColours.Instance.GetDarkColor( Color.White );

            // The singleton raises this for every subscribed form, and OnApplicationColoursChanged
            // uses the flags in the event arguments to decide which parts to refresh.
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler( ApplicationColours_ApplicationColoursChanged );

            ApplicationFonts.Instance.FontChanged += new EventHandler( ApplicationFonts_FontChanged );
            // Takes the current application font at once, so the form does not wait for the first
            // FontChanged event.
            this.Font = ApplicationFonts.Instance.Font;

            SetMinMaxCloseToolTips();
        }

        /// <summary>
        /// Fetches the four localised captions by key through Sr and passes each one, with its
        /// button, to the controller's EnabledToolTip. It is public, so the tooltips can be set
        /// again after construction. Restore uses the "RestoreDown" key.
        /// </summary>
        public void SetMinMaxCloseToolTips()
        {
            string strMinimise = Sr.GetString( "Minimise" );
            string strMaximise = Sr.GetString( "Maximise" );
            string strRestoreDown = Sr.GetString( "RestoreDown" );
            string strClose = Sr.GetString( "Close" );
            
            ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled( FormMinimiseButton, strMinimise );
            ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled( FormMaximiseButton, strMaximise );
            ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled( FormRestoreButton, strRestoreDown );
            ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled( FormCloseButton, strClose );
        }

		#endregion

        #region Application Fonts

        private void ApplicationFonts_FontChanged( object sender, EventArgs e )
        {
            OnApplicationFontsChanged( e );
        }

        /// <summary>
        /// A derived form can override this to restyle its own controls, and calling the base keeps
        /// this form's Font in step with the application font.
        /// </summary>
        protected virtual void OnApplicationFontsChanged( EventArgs e )
        {
            this.Font = ApplicationFonts.Instance.Font;
        }

        #endregion

		#region OnLoad

		/// <summary>
		/// This handles Load rather than running in the constructor, so a WindowState set before
		/// showing is already in place. A form that opens maximised saves its radius and squares
		/// its corners the same way Maximise does, so a later Restore brings the radius back.
		/// </summary>
		private void OnLoad( object sender, EventArgs e )
		{
			
			if( WindowState == FormWindowState.Maximized )
			{
                m_previousCornerRadius = CornerRadius;
            	CornerRadius = 0;
			}

            // All three colour hooks run unconditionally so a derived form starts fully coloured,
            // then the system buttons are set for the current state.
            OnUpdateApplicationColours();
            OnUpdateToolStripColours();
            OnUpdateBorderColours();

            UpdateSystemButtons();
		}	

		#endregion	

        #region Application Colours

        private void ApplicationColours_ApplicationColoursChanged( object sender, ApplicationColoursChangedEventArgs e )
        {
            OnApplicationColoursChanged( e );
        }

        /// <summary>
        /// Each flag selects one hook, so a border-only change reruns only OnUpdateBorderColours.
        /// Several flags may be set at once.
        /// </summary>
        protected virtual void OnApplicationColoursChanged( ApplicationColoursChangedEventArgs e )
        {
            if( e.ApplicationChanged )
            {
                OnUpdateApplicationColours();
            }
            if( e.ToolStripChanged )
            {
                OnUpdateToolStripColours();
            }
            if( e.BorderChanged )
            {
                OnUpdateBorderColours();
            }
        }

        /// <summary>
        /// Only the back colour is set here. Both the gradient blend and the border pen are derived
        /// from BackColor on every paint, so changing it restyles the whole frame.
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {
            this.BackColor = ApplicationColours.Instance.ApplicationNormal;

        }

        /// <summary>
        /// Empty hook for derived forms that have tool strips of their own.
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {

        }

        protected virtual void OnUpdateBorderColours()
        {
        }

        #endregion

		#region Size/Move Support 	
        
        /// <summary>
        /// Determines whether the form can be resized.
        /// </summary>
		[DefaultValue( true )]
		[Browsable( true )]
		[Category( "Appearance" )]
		[Description( "Determines whether the form can be resized." )]
        public bool CanSize
		{
			get
			{
				return m_canSize;
			}
			set
			{
				// When this is false, PointInSizingGrip returns false, so a left press anywhere
				// starts a move, and OnPaint stops drawing the grip.
				m_canSize = value;
			}
		}

        /// <summary>
        /// This hides rather than overrides the Form property, so only a set made through a
        /// BaseForm reference refreshes the custom buttons. A set made through a Form reference
        /// skips UpdateSystemButtons.
        /// </summary>
        public new bool ControlBox
        {
            get
            {
                return base.ControlBox;
            }
            set
            {
                base.ControlBox = value;
                UpdateSystemButtons();
            }
        }

        public new bool MinimizeBox
        {
            get
            {
                return base.MinimizeBox;
            }
            set
            {
                // Same pattern as ControlBox, so the Minimise button's state follows the property.
                base.MinimizeBox = value;
                UpdateSystemButtons();
            }
        }


        public new bool MaximizeBox
        {
            get
            {
                return base.MaximizeBox;
            }
            set
            {
                // Same pattern as ControlBox; it also decides whether a double-click can toggle
                // the window state.
                base.MaximizeBox = value;
                UpdateSystemButtons();
            }
        }

		/// <summary>
		/// The base runs first, so MouseDown subscribers see the event before the drag state is
		/// set.
		/// </summary>
		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown (e);
			SizeMoveMouseDown( e );
		}

		/// <summary>
		/// Decides at press time whether the drag will resize or move. A left press inside the grip
		/// starts a resize, and a left press anywhere else on the form's own surface starts a move.
		/// Both flags are cleared first, so a press with another button, or any press while
		/// maximised, leaves no drag running.
		/// </summary>
		protected void SizeMoveMouseDown( MouseEventArgs e )
		{
			m_sizing = false;
			m_moving = false;

			if( WindowState != FormWindowState.Maximized )
			{
				if( PointInSizingGrip( e.Location ) && CanSize )
				{
					if( e.Button == MouseButtons.Left )
					{
						m_sizing = true;
					
						m_sizeDrag = e.Location;
					}
				}
				else
				{
					if( e.Button == MouseButtons.Left )
					{
						m_moving = true;
					
						m_moveDrag = e.Location;
					}
				}
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove (e);
			SizeMoveMouseMove( e );
		}

		protected void SizeMoveMouseMove( MouseEventArgs e )
		{
			if( WindowState != FormWindowState.Maximized )
			{
				if( m_sizing && CanSize )
				{
					if( e.Button == MouseButtons.Left )
					{
						int previousWidth = Width;
						int previousHeight = Height;

						// The anchor is in client coordinates and the grip sits at the bottom
						// right, so the pointer's movement from the anchor equals the change in
						// size. Example: with the anchor at (390, 290) and the pointer at (400,
						// 285), xChange is -10 and yChange is 5, so a 400×300 form becomes
						// 410×295.
						int xChange = m_sizeDrag.X - e.X;
						int yChange = m_sizeDrag.Y - e.Y;

						int newWidth = Width - xChange;
						int newHeight = Height - yChange;

						// Windows Forms may clamp this to MinimumSize or MaximumSize, so Width and
						// Height are read back below instead of being assumed.
						Size = new Size( newWidth, newHeight );
						
						// This is for dealing with minimum size possibility
						if( previousHeight != Height || previousWidth != Width )
						{
							// The size did change, so the pointer, which keeps its offset from the
							// new corner, becomes the next anchor.
							m_sizeDrag = e.Location;
						}
						else
						{
							// Nothing changed, so the anchor snaps to the grip centre, and
							// movement is measured from the corner again once the pointer returns.
							// Example: a 400×300 client area with the 18×18 grip gives an anchor
							// of (391, 291).
							m_sizeDrag = new Point( ClientRectangle.Width - SizingGripSize.Width/2, ClientRectangle.Height - SizingGripSize.Height/2 );
						}
					} 
				}
				else
				{
					if( m_moving && e.Button == MouseButtons.Left )
					{
						// Location is in screen coordinates and the anchor is in client
						// coordinates. While the form follows the pointer, the client point under
						// it stays at the anchor, so the pointer's offset from the anchor is the
						// distance to shift. Example: with the anchor at (50, 10) and the pointer
						// at (55, 8), the form moves right 5 and up 2.
						Point topLeft = this.Location;
				
						int previousTop = topLeft.X - (m_moveDrag.X - e.X);
						int previousLeft = Location.Y - (m_moveDrag.Y - e.Y);

						Location = new Point( previousTop, previousLeft );
					}
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp (e);
			SizeMoveMouseUp( e );
		}

		/// <summary>
		/// Ends either drag. The anchors are left unchanged because the next press overwrites them.
		/// </summary>
		protected void SizeMoveMouseUp ( MouseEventArgs e )
		{
			m_sizing = false;
			m_moving = false;			
		}

		#endregion

		#region Overrides

        /// <summary>
        /// Lays out the buttons before the base handler runs, so SizeChanged subscribers see the
        /// final layout. Close sits at the top right, inset by ControlBoxPadding and its own
        /// margin. Maximise goes below it, Restore shares Maximise's slot, and Minimise sits below
        /// that. Example: a 400-wide client area with 20-wide buttons and 2-pixel margins gives
        /// Left = 400 - 6 - 2 - 20 = 372.
        /// </summary>
        protected override void OnSizeChanged( EventArgs e )
		{
			SuspendLayout();

            FormCloseButton.Left = ClientRectangle.Width - ControlBoxPadding.Right - FormCloseButton.Margin.Right - FormCloseButton.Width;
            FormCloseButton.Top = ClientRectangle.Top + ControlBoxPadding.Top + FormCloseButton.Margin.Top;
            
            FormMaximiseButton.Left = ClientRectangle.Width - ControlBoxPadding.Right - FormMaximiseButton.Margin.Right - FormMaximiseButton.Width;
            FormMaximiseButton.Top = FormCloseButton.Bottom + FormCloseButton.Margin.Bottom + FormMaximiseButton.Margin.Top;

            FormRestoreButton.Left = ClientRectangle.Width - ControlBoxPadding.Right - FormRestoreButton.Margin.Right - FormRestoreButton.Width;
            FormRestoreButton.Top = FormMaximiseButton.Top;

            FormMinimiseButton.Left = ClientRectangle.Width - ControlBoxPadding.Right - FormMinimiseButton.Margin.Right - FormMinimiseButton.Width;
            FormMinimiseButton.Top = FormRestoreButton.Bottom + FormRestoreButton.Margin.Bottom + FormMinimiseButton.Margin.Top;

            ResumeLayout();

			base.OnSizeChanged( e );
		}

        /// <summary>
        /// OnPaint draws the title itself rather than through a control, so new Text needs an
        /// explicit repaint.
        /// </summary>
        protected override void OnTextChanged( EventArgs e )
        {
            base.OnTextChanged( e );
            Invalidate();
        }

        /// <summary>
        /// Derives each button's visibility and enabled state from ControlBox, MaximizeBox,
        /// MinimizeBox and WindowState. With ControlBox off, every button is hidden. With neither
        /// box on, only Close shows. With one box on, all three buttons still appear and the other
        /// is disabled, which keeps the stack fixed. When maximised, Restore takes Maximise's
        /// place. Call this again whenever any of these inputs changes.
        /// </summary>
        protected virtual void UpdateSystemButtons()
        {
            if( ControlBox )
            {
                FormCloseButton.Visible = true;

                if( MaximizeBox || MinimizeBox )
                {
                    if( MaximizeBox )
                    {
                        if( WindowState == FormWindowState.Maximized )
                        {
                            FormMaximiseButton.Visible = false;
                            FormRestoreButton.Visible = true;
                            FormMaximiseButton.Enabled = false;
                            FormRestoreButton.Enabled = true;
                        }
                        else
                        {
                            FormMaximiseButton.Visible = true;
                            FormRestoreButton.Visible = false;
                            FormMaximiseButton.Enabled = true;
                            FormRestoreButton.Enabled = false;
                        }
                    }
                    else
                    {
                        if( WindowState == FormWindowState.Maximized )
                        {
                            FormMaximiseButton.Visible = false;
                            FormRestoreButton.Visible = true;
                            FormMaximiseButton.Enabled = false;
                            FormRestoreButton.Enabled = false;
                        }
                        else
                        {
                            FormMaximiseButton.Visible = true;
                            FormRestoreButton.Visible = false;
                            FormMaximiseButton.Enabled = false;
                            FormRestoreButton.Enabled = false;
                        }
                    }

                    FormMinimiseButton.Visible = true;
                    
                    if( MinimizeBox )
                    {
                        FormMinimiseButton.Enabled = true;
                    }
                    else
                    {
                        FormMinimiseButton.Enabled = false;
                    }
                }
                else
                {
                    FormMaximiseButton.Visible = false;
                    FormRestoreButton.Visible = false;
                    FormMinimiseButton.Visible = false;
                }
            }
            else
            {
                FormCloseButton.Visible = false;
                FormMaximiseButton.Visible = false;
                FormRestoreButton.Visible = false;
                FormMinimiseButton.Visible = false;
            }
        }

        /// <summary>
        /// Measures Text at a fixed 20.25-point size in the application font family, the same font
        /// OnPaint draws with, so the two must stay in step. X centres the text and then shifts by
        /// HorizontalTitleOffset. Example: a 400-wide client area, a 120-wide title and an offset
        /// of 10 give X = 200 - 60 + 10 = 150.
        /// </summary>
        private Rectangle GetTitlePosition()
        {
			Rectangle titlePosition = new Rectangle();

			using ( Graphics g = this.CreateGraphics() )
			{
				StringFormat format = new StringFormat();
				format.FormatFlags = StringFormatFlags.NoWrap;

				Font testFont = new Font(ApplicationFonts.Instance.Font.Name, 20.25f, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				SizeF size = g.MeasureString(this.Text, testFont, new PointF(0,0), format);
				testFont.Dispose();
				format.Dispose();

				titlePosition.X = (int)(ClientRectangle.Width/2.0f - size.Width/2.0f + HorizontalTitleOffset);
                // VerticalTitleOffset is used directly as the top of the title, in client pixels.
                titlePosition.Y = VerticalTitleOffset;
				titlePosition.Width = (int)size.Width;
				titlePosition.Height = (int)size.Height;
			}

			return titlePosition;
        }

        /// <summary>
        /// Toggles only when the maximise button could be used, so a double-click never maximises a
        /// form with ControlBox or MaximizeBox off.
        /// </summary>
        private void ToggleWindowState()
        {
            if( ControlBox && MaximizeBox )
            {
                if( WindowState == FormWindowState.Maximized )
                {
                    Restore();
                }
                else
                {
                    Maximise();
                }
            }
        }

        /// <summary>
        /// Mono 6.8 reads Normal back while a window manager keeps the window maximised, so it
        /// neither reports nor restores that state: there the form keeps the state itself and
        /// maximises and restores by its bounds.
        /// </summary>
        public new FormWindowState WindowState
        {
            get { return s_mono ? m_windowState : base.WindowState; }
            set
            {
                if( !s_mono || value == FormWindowState.Minimized )
                    base.WindowState = value;
                else if( value == FormWindowState.Maximized && m_windowState != value )
                {
                    m_restoreBounds = Bounds;
                    Bounds = Screen.FromControl( this ).WorkingArea;
                }
                else if( value == FormWindowState.Normal && m_windowState == FormWindowState.Maximized )
                    Bounds = m_restoreBounds;
                m_windowState = value;
            }
        }
        private static readonly bool s_mono = Type.GetType( "Mono.Runtime" ) != null;
        private FormWindowState m_windowState = FormWindowState.Normal;
        private Rectangle m_restoreBounds;

        /// <summary>
        /// The guard stops a second call from overwriting the saved radius with 0. The radius is
        /// saved before the corners are squared, and the buttons are then refreshed so that Restore
        /// replaces Maximise.
        /// </summary>
        private void Maximise()
        {
            if( WindowState != FormWindowState.Maximized )
            {
                m_previousCornerRadius = CornerRadius;
            	CornerRadius = 0;

                WindowState = FormWindowState.Maximized;

                UpdateSystemButtons();
            }
        }

        /// <summary>
        /// Puts back the radius saved by Maximise or OnLoad, then refreshes the buttons so that
        /// Maximise reappears.
        /// </summary>
        private void Restore()
        {
            if( WindowState != FormWindowState.Normal )
            {
                CornerRadius = m_previousCornerRadius;

                WindowState = FormWindowState.Normal;
                UpdateSystemButtons();
            }
        }

        private void FormCloseButton_Click( object sender, EventArgs e )
        {
            Close();
        }

        private void FormMaximiseButton_Click( object sender, EventArgs e )
        {
            Maximise();
        }

        private void FormRestoreButton_Click( object sender, EventArgs e )
        {
            Restore();
        }

        /// <summary>
        /// Sets WindowState directly and leaves the corner radius and buttons unchanged.
        /// </summary>
        private void FormMinimiseButton_Click( object sender, EventArgs e )
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// A double-click on the form's own surface toggles between maximised and restored. The
        /// first click of the pair has already passed through SizeMoveMouseDown.
        /// </summary>
        protected override void OnMouseDoubleClick( MouseEventArgs e )
        {
            base.OnMouseDoubleClick( e );

            ToggleWindowState();
        }

        /// <summary>
        /// The blend depends on Height, so it is rebuilt before every background paint, and the
        /// base then paints using GradientInterpolation.
        /// </summary>
        protected override void OnPaintBackground( PaintEventArgs e )
        {
            CreateColorBlend();

            base.OnPaintBackground( e );
        }

		/// <summary>
		/// After the base paint, this traces a 2-pixel BackColor border along the form's path
		/// shape, one pixel inside the drawing rectangle, and then draws the title and grip on top.
		/// </summary>
		protected override void OnPaint( PaintEventArgs e )
		{
            CreateColorBlend();

			base.OnPaint( e );

            Rectangle drawRect = ClientRectangleForDrawing;

            drawRect.Inflate( -1, -1 );

            using( GraphicsPath graphPath = GetGraphicsPathFromRectangle( drawRect ) )
            {	
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                using( Pen borderColor = new Pen( BackColor, 2 ) )
                {
                    // Inset alignment keeps the whole 2-pixel stroke inside the path.
                    borderColor.Alignment = PenAlignment.Inset;

                    e.Graphics.DrawPath( borderColor, graphPath );
                }
            }

            if( TitleVisible )
            {
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoWrap;

                Rectangle titlePosition = GetTitlePosition();
                Rectangle textRect = titlePosition;

                // The copy offset one pixel right and down is drawn first in the tool strip
                // colour, and the white text goes over it, so the darker copy shows only along the
                // lower-right edges.
                Rectangle shadowRect = titlePosition;
                int xyOffset = Math.Abs( 1 );
                shadowRect.X += xyOffset;
                shadowRect.Y += xyOffset;

                using( Font testFont = new Font(ApplicationFonts.Instance.Font.Name, 20.25f, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0))) )
                {
                    using( SolidBrush darkBrush = new SolidBrush( ApplicationColours.Instance.ToolStripDefaultColour.ToColor() ) )
                    {
                        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                        e.Graphics.DrawString( this.Text, testFont, darkBrush, shadowRect.Location, format );
                    }

                    using( SolidBrush lightBrush = new SolidBrush( Color.White ) )
                    {
                        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                        e.Graphics.DrawString( this.Text, testFont, lightBrush, textRect.Location, format );
                    }
                }
                format.Dispose();
            }

            

            // The grip is drawn only when dragging it would work, using the same CanSize and
            // not-maximised tests that SizeMoveMouseDown and PointInSizingGrip apply.
            if( WindowState != FormWindowState.Maximized && CanSize )
            {
                // Offset so that the border stays consistent at the right. The height offset is so that it doesn't overlap straight corners
                Rectangle gripRectangle = new Rectangle( ClientRectangle.Width - SizingGripSize.Width - 1, ClientRectangle.Height - SizingGripSize.Height, SizingGripSize.Width, SizingGripSize.Height );

                System.Windows.Forms.ControlPaint.DrawSizeGrip( e.Graphics, ApplicationColours.Instance.GetLightColor( this.BackColor ), gripRectangle );	
			}
		}
        
        /// <summary>
        /// Hit-tests the same 18×18 square that OnPaint draws, so the two must stay in step or the
        /// visible grip and the active area will differ. Example: a 400×300 client area accepts X
        /// from 381 to 399 and Y from 282 to 300.
        /// </summary>
        private bool PointInSizingGrip( Point clientPoint )
		{
            if( CanSize )
            {
                // Offset so that the border stays consistent at the right
                if( clientPoint.X >= ClientRectangle.Width - SizingGripSize.Width - 1 && clientPoint.X <= ClientRectangle.Width - 1 &&
                    clientPoint.Y >= ClientRectangle.Height - SizingGripSize.Height && clientPoint.Y <= ClientRectangle.Height )
                {
                    return true;
                }
            }

			return false;
        }

		/// <summary>
		/// Builds a four-stop vertical blend. It starts with a light tint at the top that fades to
		/// BackColor over the first 40 pixels, then flat BackColor, then a dark tint over the last
		/// 20 pixels. Positions are fractions of Height, so the blend is rebuilt on each paint.
		/// Example: a Height of 400 gives positions of 0, 0.1, 0.95 and 1.
		/// </summary>
		protected void CreateColorBlend()
		{
			Color backGround = BackColor;
			Color gradColorTop = ApplicationColours.Instance.GetDarkColor( backGround );
			Color gradColorMiddle  = ApplicationColours.Instance.GetLightLightColor( backGround );

			Color[] presetColors = new Color[4] { gradColorMiddle, backGround, backGround, gradColorTop };

			float[] positions = new float[4];
			// positions[0] keeps its default of 0, which ColorBlend requires as the first
			// position.
			positions[1] = (float)40 / (float)Height;
			positions[2] = 1.0f - (float)20 / (float)Height;
			positions[3] = 1.0f;

            ColorBlend blend = new ColorBlend();
			blend.Colors = presetColors;
			blend.Positions = positions;

			GradientInterpolation = blend;
		}
		#endregion

        /// <summary>
        /// Creates the four buttons, applies their size and placement from the form's resources,
        /// and makes each transparent in every state so the gradient shows through. It also wires
        /// each button's Click. The form gets a 30-pixel corner radius and a vertical gradient, and
        /// Load is routed to OnLoad.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( BaseForm ) );
            this.FormRestoreButton = new FormRestoreButton();
            this.FormMaximiseButton = new FormMaximiseButton();
            this.FormCloseButton = new FormCloseButton();
            this.FormMinimiseButton = new FormMinimiseButton();
            this.SuspendLayout();
            // 
            // FormRestoreButton
            // 
            this.FormRestoreButton.AccessibilityShortcut = "";
            resources.ApplyResources( this.FormRestoreButton, "FormRestoreButton" );
            this.FormRestoreButton.BackColor = Color.Transparent;
            this.FormRestoreButton.BorderStyle = BorderStyle.FixedSingle;
            this.FormRestoreButton.CornerRadius = 4;
            this.FormRestoreButton.DisabledBackColor = Color.Transparent;
            this.FormRestoreButton.HoverBackColor = Color.Transparent;
            this.FormRestoreButton.Name = "FormRestoreButton";
            this.FormRestoreButton.PressedBackColor = Color.Transparent;
            this.FormRestoreButton.Click += new EventHandler( this.FormRestoreButton_Click );
            // 
            // FormMaximiseButton
            // 
            this.FormMaximiseButton.AccessibilityShortcut = "";
            resources.ApplyResources( this.FormMaximiseButton, "FormMaximiseButton" );
            this.FormMaximiseButton.BackColor = Color.Transparent;
            this.FormMaximiseButton.BorderStyle = BorderStyle.FixedSingle;
            this.FormMaximiseButton.CornerRadius = 4;
            this.FormMaximiseButton.DisabledBackColor = Color.Transparent;
            this.FormMaximiseButton.HoverBackColor = Color.Transparent;
            this.FormMaximiseButton.Name = "FormMaximiseButton";
            this.FormMaximiseButton.PressedBackColor = Color.Transparent;
            this.FormMaximiseButton.Click += new EventHandler( this.FormMaximiseButton_Click );
            // 
            // FormCloseButton
            // 
            this.FormCloseButton.AccessibilityShortcut = "";
            resources.ApplyResources( this.FormCloseButton, "FormCloseButton" );
            this.FormCloseButton.BackColor = Color.Transparent;
            this.FormCloseButton.BorderStyle = BorderStyle.FixedSingle;
            this.FormCloseButton.CornerRadius = 4;
            this.FormCloseButton.DisabledBackColor = Color.Transparent;
            this.FormCloseButton.HoverBackColor = Color.Transparent;
            this.FormCloseButton.Name = "FormCloseButton";
            this.FormCloseButton.PressedBackColor = Color.Transparent;
            this.FormCloseButton.Click += new EventHandler( this.FormCloseButton_Click );
            // 
            // FormMinimiseButton
            // 
            this.FormMinimiseButton.AccessibilityShortcut = "";
            resources.ApplyResources( this.FormMinimiseButton, "FormMinimiseButton" );
            this.FormMinimiseButton.BackColor = Color.Transparent;
            this.FormMinimiseButton.BorderStyle = BorderStyle.FixedSingle;
            this.FormMinimiseButton.CornerRadius = 4;
            this.FormMinimiseButton.DisabledBackColor = Color.Transparent;
            this.FormMinimiseButton.HoverBackColor = Color.Transparent;
            this.FormMinimiseButton.Name = "FormMinimiseButton";
            this.FormMinimiseButton.PressedBackColor = Color.Transparent;
            this.FormMinimiseButton.Click += new EventHandler( this.FormMinimiseButton_Click );
            // 
            // BaseForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.FormRestoreButton );
            this.Controls.Add( this.FormMaximiseButton );
            this.Controls.Add( this.FormCloseButton );
            this.Controls.Add( this.FormMinimiseButton );
            this.CornerRadius = 30;
            this.LinearGradientMode = LinearGradientMode.Vertical;
            this.Name = "BaseForm";
            this.Load += new EventHandler( this.OnLoad );
            this.ResumeLayout( false );
        }

        /// <summary>
        /// The buttons sit in Controls, so Control.Dispose disposes them along with the form.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler( ApplicationColours_ApplicationColoursChanged );
                ApplicationFonts.Instance.FontChanged -= new EventHandler( ApplicationFonts_FontChanged );
            }
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        #region Member Fields

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Stacked by OnSizeChanged from the top: Close, then Maximise or Restore, then Minimise.
        /// </summary>
        private FormMinimiseButton FormMinimiseButton;
        private FormCloseButton FormCloseButton;
        private FormMaximiseButton FormMaximiseButton;
        private FormRestoreButton FormRestoreButton;

        private const int ShadowOffset = 1;

		private int m_horizontalTitleOffset = 0;

		private bool m_canSize = true;
		
		/// <summary>
		/// Drag anchors in client coordinates, set on a left press. The sizing anchor moves as the
		/// form's size changes.
		/// </summary>
		private Point m_sizeDrag;
		private Point m_moveDrag;

		/// <summary>
		/// At most one of these is true, and both are cleared on every press and release.
		/// </summary>
		private bool m_sizing;
		private bool m_moving;

		/// <summary>
		/// Corner radius saved on maximising and put back by Restore.
		/// </summary>
		private int m_previousCornerRadius = 0;

		/// <summary>
		/// Size of the grip square, shared by the paint, the hit test and the sizing anchor reset.
		/// </summary>
		protected readonly Size SizingGripSize = new Size( 18, 18 );

		/// <summary>
		/// Inset of the button stack from the client edges. Only Top and Right are read.
		/// </summary>
		private readonly Padding ControlBoxPadding = new Padding( 6, 6, 6, 6 );

        #endregion Member Fields

        #region Properties

        /// <summary>
        /// The horizontal offset from centre to display the form's title.
        /// </summary>
		[DefaultValue( (Int32)(0) )]
		[Browsable( true )]
		[Category( "Layout" )]
		[Description( "The horizontal offset from centre to display the form's title." )]
        public int HorizontalTitleOffset
		{
			get
			{
				return m_horizontalTitleOffset;
			}
			set
			{
				if( m_horizontalTitleOffset == value )
				{
					return;
				}

				// Repaints only on a real change, because the title position is recomputed from
				// this value on each paint.
				m_horizontalTitleOffset = value;
				this.Invalidate();
			}
		}

		private int m_verticalTitleOffset = 18;
		
        /// <summary>
        /// The vertical offset from centre to display the form's title.
        /// </summary>
		[DefaultValue( (Int32)(18) )]
		[Browsable( true )]
		[Category( "Layout" )]
		[Description( "The vertical offset from centre to display the form's title." )]
        public int VerticalTitleOffset
		{
			get
			{
				return m_verticalTitleOffset;
			}
			set
			{
				if( m_verticalTitleOffset == value )
				{
					return;
				}

				// Repaints only on a real change, and GetTitlePosition reads the new value on the
				// next paint.
				m_verticalTitleOffset = value;
				this.Invalidate();
			}
		}

		private bool m_titleVisible = true;
		
        /// <summary>
        /// Determines whether the form title is visible.
        /// </summary>
		[DefaultValue( (Boolean)(true) )]
		[Browsable( true )]
		[Category( "Appearance" )]
		[Description( "Determines whether the form title is visible." )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public bool TitleVisible
		{
			get
			{
				return m_titleVisible;
			}
			set
			{
				// Read on each paint; OnPaint skips the title and its shadow when this is false.
				m_titleVisible = value;
				this.Invalidate();
			}
		}

        #endregion Properties
    }
}
