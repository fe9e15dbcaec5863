/*
 * Implements an abstract button base that tracks a display state from mouse events and picks
 * background and border colors for that state, which subclasses read through GetCurrentBackColor
 * and GetCurrentBorderColor. Every mouse override goes through SetState, which repaints and raises
 * StateChanged only when the state actually changes. Each hover, pressed and disabled color falls
 * back to BorderColor or BackColor until it is assigned. A non-empty DisabledText switches both
 * color getters to the disabled colors whatever the state. The IButtonControl members store a
 * dialog result and a default flag, and PerformClick raises Click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Forms
{
	public abstract class ButtonBase
		: System.Windows.Forms.Control, IButtonControl
	{
		#region Style

		/// <summary>
		/// Starts at the zero value of BorderStyle, which is None.
		/// </summary>
		private BorderStyle m_borderStyle;
		private Color m_borderColor = Color.Black;
		/// <summary>
		/// For the hover, pressed and disabled colors below, Empty means "not assigned", and the
		/// getters then read the fallback color live.
		/// </summary>
		private Color m_hoverBorderColor = Color.Empty;
		private Color m_hoverBackColor = Color.Empty;
		private Color m_pressedBorderColor = Color.Empty;
		private Color m_pressedBackColor = Color.Empty;
		private Color m_disabledBorderColor = Color.Empty;
		private Color m_disabledBackColor = Color.Empty;
		private string m_disabledText = "";

		[Description( "Indicates whether the control should have a border." )]
		[Browsable( true )]
		[Category( "Appearance" )]
		[DefaultValue( typeof( BorderStyle ), "None" )]
		public BorderStyle BorderStyle
		{
			get
			{
				return m_borderStyle;
			}
			set
			{
				if( m_borderStyle == value )
					return;

				// Rejects Fixed3D and any out-of-range cast value; when it throws, the field keeps
				// its old value.
				if( value != BorderStyle.None
				&& value != BorderStyle.FixedSingle)
					throw new ArgumentException( "Only BorderStyle.None and BorderStyle.FixedSingle are valid options for this button." );

				m_borderStyle = value;
				Invalidate();
			}
		}

		[Browsable( true )]
		[Category( "Appearance" )]
		[DefaultValue( typeof( Color ), "Black" )]
		[Description( "Specifies the color of the border." )]
		public Color BorderColor
		{
			get
			{
				if( m_borderColor == Color.Empty )
					return ForeColor;
				return m_borderColor;
			}
			set
			{
				if( m_borderColor == value )
					return;

				m_borderColor = value;
				// Assigning Empty stores the ForeColor of that moment rather than Empty, so the
				// stored color does not follow later ForeColor changes.
				if( m_borderColor == Color.Empty )
					m_borderColor = ForeColor;

				Invalidate();
			}
		}

		[Description( "Specifies the color of the border when the mouse is over the button." )]
		[Category( "Appearance" )]
		[DefaultValue( typeof( Color ), "Black" )]
		[Browsable( true )]
		public Color HoverBorderColor
		{
			get
			{
				// While unassigned, this follows BorderColor live: with BorderColor Red and
				// nothing assigned, HoverBorderColor returns Red, and it changes if BorderColor
				// changes later.
				if( m_hoverBorderColor == Color.Empty )
					return BorderColor;
				return m_hoverBorderColor;
			}
			set
			{
				if( m_hoverBorderColor == value )
					return;

				m_hoverBorderColor = value;
				// Assigning Empty stores a snapshot of the current BorderColor, which, unlike the
				// unassigned state, no longer follows BorderColor. The pressed and disabled colors
				// below use the same rule, against BorderColor or BackColor.
				if( m_hoverBorderColor == Color.Empty )
					m_hoverBorderColor = BorderColor;

				Invalidate();
			}
		}

		[Description( "Specifies the color of the border when the button has been clicked." )]
		[DefaultValue( typeof( Color ), "Black" )]
		[Category( "Appearance" )]
		[Browsable( true )]
		public Color PressedBorderColor
		{
			get
			{
				if( m_pressedBorderColor == Color.Empty )
					return BorderColor;
				return m_pressedBorderColor;
			}
			set
			{
				if( m_pressedBorderColor == value )
					return;

				m_pressedBorderColor = value;
				if( m_pressedBorderColor == Color.Empty )
					m_pressedBorderColor = BorderColor;

				Invalidate();
			}
		}

		[Browsable( true )]
		[Category( "Appearance" )]
		[Description( "The background color when the mouse is over the button." )]
		[DefaultValue( typeof( Color ), "Control" )]
		public Color HoverBackColor
		{
			get
			{
				if( m_hoverBackColor == Color.Empty )
					return BackColor;
				return m_hoverBackColor;
			}
			set
			{
				if( m_hoverBackColor == value )
					return;

				m_hoverBackColor = value;
				if( m_hoverBackColor == Color.Empty )
					m_hoverBackColor = BackColor;

				Invalidate();
			}
		}

		[Description( "The background color when the button has been clicked." )]
		[Browsable( true )]
		[DefaultValue( typeof( Color ), "Control" )]
		[Category( "Appearance" )]
		public Color PressedBackColor
		{
			get
			{
				if( m_pressedBackColor == Color.Empty )
					return BackColor;
				return m_pressedBackColor;
			}
			set
			{
				if( m_pressedBackColor == value )
					return;

				m_pressedBackColor = value;
				if( m_pressedBackColor == Color.Empty )
					m_pressedBackColor = BackColor;

				Invalidate();
			}
		}

		[DefaultValue( typeof( Color ), "Black" )]
		[Description( "Specifies the color of the border when the button is disabled." )]
		[Browsable( true )]
		[Category( "Appearance" )]
		public Color DisabledBorderColor
		{
			get
			{
				if( m_disabledBorderColor == Color.Empty )
					return BorderColor;
				return m_disabledBorderColor;
			}
			set
			{
				if( m_disabledBorderColor == value )
					return;

				m_disabledBorderColor = value;
				if( m_disabledBorderColor == Color.Empty )
					m_disabledBorderColor = BorderColor;

				Invalidate();
			}
		}

		[Description( "The background color when the button is disabled." )]
		[DefaultValue( typeof( Color ), "ControlDarkDark" )]
		[Category( "Appearance" )]
		[Browsable( true )]
		public Color DisabledBackColor
		{
			get
			{
				if( m_disabledBackColor == Color.Empty )
					return BackColor;
				return m_disabledBackColor;
			}
			set
			{
				if( m_disabledBackColor == value )
					return;

				m_disabledBackColor = value;
				if( m_disabledBackColor == Color.Empty )
					m_disabledBackColor = BackColor;

				Invalidate();
			}
		}

		[Description( "The text associated with a button when it is disabled." )]
		[Category( "Appearance" )]
		[Browsable( true )]
		[DefaultValue( "" )]
		public virtual string DisabledText
		{
			get
			{
				if( m_disabledText == null )
					m_disabledText = "";
				return m_disabledText;
			}
			set
			{
				if( m_disabledText == value )
					return;

				m_disabledText = value;
				// Null is stored as an empty string, so DisabledText never returns null and the
				// color getters can compare it with String.Empty.
				if( m_disabledText == null )
					m_disabledText = "";

				// Listeners are notified before the repaint is queued.
				OnDisabledTextChanged( EventArgs.Empty );
				Invalidate();
			}
		}

		private string m_accessibilityShortcut = "";

		[Description( "The keyboard shortcut text kept for accessibility tools." )]
		[Category( "Accessibility" )]
		[Browsable( true )]
		[DefaultValue( "" )]
		public string AccessibilityShortcut
		{
			get
			{
				return m_accessibilityShortcut;
			}
			set
			{
				// Null is stored as an empty string.
				m_accessibilityShortcut = value ?? "";
			}
		}

		#endregion

		#region State

		protected internal delegate void StateChangedEventHandler( object sender, StateChangedEventArgs e );
		protected event StateChangedEventHandler StateChanged;

		/// <summary>
		/// There is no disabled member; the disabled look comes only from a non-empty DisabledText.
		/// </summary>
		protected internal enum DisplayState
		{
			Normal,
			Hover,
			Pressed
		}

		/// <summary>
		/// Starts as Normal, the enum's zero value.
		/// </summary>
		private DisplayState m_state;
		protected DisplayState State
		{
			get
			{
				return m_state;
			}
		}

		#endregion

		#region Construction and destruction

		public ButtonBase()
		{
			// Double buffering avoids flicker when state changes trigger rapid repaints.
			DoubleBuffered = true;
			// Without this style, assigning a BackColor with alpha below 255 throws
			// ArgumentException.
			SetStyle( ControlStyles.SupportsTransparentBackColor, true );

			// Setting this to true causes fast clicks (for example, clicks on a web page
			// navigation button) to be treated as double clicks.  Since double clicks
			// are not tread differently for regular clicks in this UC, it is unclear how
			// this behavior is desirable and why it is implemented.
			SetStyle( ControlStyles.StandardDoubleClick, false );
		}

		#endregion

		#region Drawing helper

		/// <summary>
		/// A non-empty DisabledText takes priority over Enabled and over the mouse state; otherwise
		/// State chooses among the three colors. For example, State Hover with HoverBackColor never
		/// set returns BackColor.
		/// </summary>
		protected Color GetCurrentBackColor()
		{
			Color backColor = Color.Empty;

			if( DisabledText == String.Empty )
			{
				switch( State )
				{
					case DisplayState.Normal:
						backColor = BackColor;
						break;
					case DisplayState.Hover:
						backColor = HoverBackColor;
						break;
					case DisplayState.Pressed:
						backColor = PressedBackColor;
						break;
				}
			}
			else
			{
				backColor = DisabledBackColor;
			}

			return backColor;
		}

		/// <summary>
		/// Mirrors GetCurrentBackColor: a non-empty DisabledText selects DisabledBorderColor, and
		/// otherwise State picks the border color, each falling back to BorderColor.
		/// </summary>
		protected Color GetCurrentBorderColor()
		{
			Color borderColor = Color.Empty;

			if( DisabledText == String.Empty )
			{
				switch( State )
				{
					case DisplayState.Normal:
						borderColor = BorderColor;
						break;
					case DisplayState.Hover:
						borderColor = HoverBorderColor;
						break;
					case DisplayState.Pressed:
						borderColor = PressedBorderColor;
						break;
				}
			}
			else
			{
				borderColor = DisabledBorderColor;
			}

			return borderColor;
		}

		#endregion

		#region Event handling

		/// <summary>
		/// MouseMove calls this on every move with mostly the same state, and the early return
		/// keeps those calls from causing a repaint or event per pixel. The repaint is queued
		/// before the event is raised, and handlers already see the new State.
		/// </summary>
		private void SetState( DisplayState state )
		{
			if( m_state == state )
				return;

			DisplayState oldState = m_state;
			m_state = state;

			Invalidate();

			OnStateChanged( new StateChangedEventArgs( oldState, m_state ) );
		}

		protected virtual void OnStateChanged( StateChangedEventArgs e )
		{
			if( StateChanged != null )
				StateChanged( this, e );
		}

		#endregion

		#region Overrides

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );

			// This is a flag test, so a left press together with other buttons still counts. A
			// press whose point lies outside ClientRectangle resets to Normal.
			if( ( e.Button & MouseButtons.Left ) == MouseButtons.Left )
			{
				if( ClientRectangle.Contains( e.X, e.Y ) )
				{
					SetState( DisplayState.Pressed );
				}
				else
				{
					SetState( DisplayState.Normal );
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );

			if( ( e.Button & MouseButtons.Left ) == MouseButtons.Left )
			{
				// Releasing the left button always returns to Normal, even with the cursor still
				// over the button; the next MouseMove restores Hover.
				SetState( DisplayState.Normal );
			}
		}

		protected override void OnMouseEnter( EventArgs e )
		{
			base.OnMouseEnter( e );

			SetState( DisplayState.Hover );
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			base.OnMouseLeave( e );

			SetState( DisplayState.Normal );
		}

		/// <summary>
		/// Recomputes the state on each move: inside with the left button held gives Pressed,
		/// inside otherwise gives Hover, and outside gives Normal. Dragging off while pressed
		/// therefore drops the pressed look.
		/// </summary>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			if( ClientRectangle.Contains( e.X, e.Y ) )
			{
				if( ( e.Button & MouseButtons.Left ) == MouseButtons.Left )
				{
					SetState( DisplayState.Pressed );
				}
				else
				{
					SetState( DisplayState.Hover );
				}
			}
			else
			{
				SetState( DisplayState.Normal );
			}
		}

		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged( e );
			// Text changes repaint the control.
			Invalidate();
		}

		#endregion

		#region Disabled text changed

		public event EventHandler DisabledTextChanged;
		protected virtual void OnDisabledTextChanged( EventArgs e )
		{
			if( DisabledTextChanged != null )
				DisabledTextChanged( this, e );
		}

		#endregion

		#region IButtonControl Members

		/// <summary>
		/// Forwards to the public property, so both access paths share m_dialogResult.
		/// </summary>
		DialogResult IButtonControl.DialogResult
		{
			get
			{
				return DialogResult;
			}
			set
			{
				DialogResult = value;
			}
		}

		[Description( "The dialog-box result produced in a modal form by clicking the button." )]
		[DefaultValue( typeof( DialogResult ), "None" )]
		[Browsable( true )]
		[Category( "Appearance" )]
		public DialogResult DialogResult
		{
			get
			{
				return m_dialogResult;
			}
			set
			{
				m_dialogResult = value;
			}
		}

		void IButtonControl.NotifyDefault( bool value )
		{
			NotifyDefault( value );
		}

		/// <summary>
		/// The owning form calls this when the button becomes or stops being its default button; a
		/// repaint happens only when the flag actually flips.
		/// </summary>
		public void NotifyDefault( bool value )
		{
			bool previousDefaultState = m_default;
			m_default = value;

			if( m_default != previousDefaultState )
				Invalidate();
		}

		void IButtonControl.PerformClick()
		{
			PerformClick();
		}

		/// <summary>
		/// CanSelect is false for disabled or hidden controls, so Click is not raised for them; the
		/// stored DialogResult is not applied here.
		/// </summary>
		public void PerformClick()
		{
			if( CanSelect )
				OnClick( EventArgs.Empty );
		}

		#endregion

		/// <summary>
		/// Carries the state before and after a change, as passed by SetState.
		/// </summary>
		protected internal class StateChangedEventArgs : EventArgs
		{
			private DisplayState m_oldState;
			public DisplayState OldState
			{
				get
				{
					return m_oldState;
				}
			}
			private DisplayState m_newState;
			public DisplayState NewState
			{
				get
				{
					return m_newState;
				}
			}

			public StateChangedEventArgs( DisplayState oldState, DisplayState newState )
			{
				m_oldState = oldState;
				m_newState = newState;
			}
		}

		// IButtonControl implementation members

		private DialogResult m_dialogResult;
		/// <summary>
		/// Set only through NotifyDefault.
		/// </summary>
		private bool m_default;
	}
}
