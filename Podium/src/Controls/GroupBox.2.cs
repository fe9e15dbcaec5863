namespace Evdador.Podium.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	
	/// <summary>
	/// Differences between user controls that support this group are:
	/// 1) the group needs edit commands. 
	/// 2) the group needs to be minimisable.
	/// 3) the group needs to publicise its currently selected control. 
	/// Bring these things together.
	/// </summary>
	internal class GroupBox : UserControl, IGroupBox
	{
		bool m_bMinimised;
		Control m_selectedControl;
		EnableDisableUserInterface m_enableDisableUserInterface;

		public GroupBox()
		{
			// The handlers are attached to application-wide singletons, so every group created
			// hears every colour and font change until it is disposed.
			ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
			ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
		}

		private void ApplicationFonts_FontChanged(object sender, EventArgs e)
		{
			OnApplicationFontChanged(e);
		}

		protected virtual void OnApplicationFontChanged(EventArgs e)
		{
			// Child controls that do not set their own font inherit this one, so they follow
			// application-wide font changes.
			Font = ApplicationFonts.Instance.Font;
		}

		[Browsable(false)]
		protected EnableDisableUserInterface EnableDisableUserInterface
		{
			get
			{
				// The object is created on first access, so the property never returns null.
				if (m_enableDisableUserInterface == null)
				{
					m_enableDisableUserInterface = new EnableDisableUserInterface();
				}
				return m_enableDisableUserInterface;
			}
		}

		/// <summary>
		/// Raised by OnMinimiseClick.
		/// </summary>
		[Category("Action")]
		public event EventHandler MinimiseClick;

		/// <summary>
		/// Forwards an EventArgs to subscribers of the MinimiseClick event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="EventArgs"/> instance.
		/// </param>
		protected virtual void OnMinimiseClick(EventArgs e)
		{
			if (MinimiseClick != null)
			{
				MinimiseClick(this, e);
			}
		}

		/// <summary>
		/// When the PreMinimiseChanged event is not null, the minimise or restore operation can be 
		/// cancelled before the operation has taken place.
		/// </summary>
		[Category("Action")]
		public event PreMinimiseChangedEventHandler PreMinimiseChanged;

		/// <summary>
		/// When the PostMinimiseChanged event is not null, the minimise or restore operation 
		/// has occurred.
		/// </summary>
		[Category("Action")]
		public event PostMinimiseChangedEventHandler PostMinimiseChanged;

		/// <summary>
		/// Performs the minimise action and asks subscribers of any preminimise event if it is OK 
		/// to do so and tells subscribers of any post minimise event that the minimise has occured. To
		/// return the state of the minimised variable, use the Minimised property.
		/// </summary>
		public virtual void Minimise()
		{
			// Minimising an already minimised group returns here, so no Pre or Post events are
			// raised for a call that changes nothing.
			if (m_bMinimised)
			{
				return;
			}
			if (PreMinimiseChanged != null)
			{
				PreMinimiseChangedEventArgs args = new PreMinimiseChangedEventArgs(true);
				PreMinimiseChanged(this, args);
				// A cancelled request leaves the flag and visibility untouched and raises no
				// PostMinimiseChanged event.
				if (args.Cancel)
				{
					return; // operation cancelled.
				}
			}
			// The flag is set before Hide so that handlers reacting to visibility changes, and
			// PostMinimiseChanged subscribers, already see Minimised as true.
			m_bMinimised = true;
			Hide();
			if (PostMinimiseChanged != null)
			{
				PostMinimiseChangedEventArgs args = new PostMinimiseChangedEventArgs(true);
				PostMinimiseChanged(this, args);
			}
		}

		/// <summary>
		/// Performs the restore action and asks subscribers of any premimise event if it is OK to 
		/// do so and tells subscribers of any post minimise event that the minimise has occurred.
		/// To check if this has been minimised use the Minimised property.
		/// </summary>
		public virtual void Restore()
		{
			// Restoring a group that is not minimised is a no-op and raises no events.
			if (!m_bMinimised)
			{
				return;
			}
			if (PreMinimiseChanged != null)
			{
				PreMinimiseChangedEventArgs args = new PreMinimiseChangedEventArgs(false);
				PreMinimiseChanged(this, args);
				if (args.Cancel)
				{
					return; // operation cancelled.
				}
			}
			// The flag is cleared before Show so that code run by the visibility change already
			// sees Minimised as false.
			m_bMinimised = false;
			Show();
			if (PostMinimiseChanged != null)
			{
				PostMinimiseChangedEventArgs args = new PostMinimiseChangedEventArgs(false);
				PostMinimiseChanged(this, args);
			}
		}

		/// <summary>
		/// When the Minimised property is set to true, any subscribers to the minimised event will be 
		/// raised.           
		/// </summary>
		[Browsable(false)]
		public bool Minimised
		{
			get
			{
				return m_bMinimised;
			}
			set
			{
				// Setting the current value changes nothing and raises no events, because Minimise
				// and Restore both return early in that case.
				if (value)
				{
					Minimise();
				}
				else
				{
					Restore();
				}
			}
		}

		/// <summary>
		/// Inidcates that a control within this has got the focus so that the parent can take notice 
		/// if it wishes. This is used to inform the menu system of where the focus lies, without the
		/// menu having to poll each control to find where the focus is.
		/// </summary>
		[Browsable(false)]
		protected virtual Control SelectedControl
		{
			get
			{
				return m_selectedControl;
			}
		}

		/// <summary>
		/// When a control within this group has the focus, the focused control can ask this whether it
		/// can cut any text. Inheriting classes therefore need to state whether this control has anything to
		/// cut. Feel free to not use this, if you have a better way of supporting cutting, eg if the 
		/// group has a collection of supported controls.
		/// </summary>
		[Browsable(false)]
		public virtual bool CanCut
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// When a control within this group has the focus, the focused control can ask this whether it
		/// can copy any text. Inheriting classes therefore need to state whether this control has anything to
		/// copy. Feel free to not use this, if you have a better way of supporting coying, eg if the 
		/// group has a collection of supported controls.
		/// </summary>
		[Browsable(false)]
		public virtual bool CanCopy
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Feel free to to use this.
		/// </summary>
		[Browsable(false)]
		public virtual bool CanPaste
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Feel free to to use this.
		/// </summary>
		public virtual void Cut()
		{
		}

		/// <summary>
		/// Feel free to to use this.
		/// </summary>
		public virtual void Copy()
		{
		}

		/// <summary>
		/// Feel free to not use this.
		/// </summary>
		public virtual void Paste()
		{
		}

		/// <summary>
		/// Feel free to to use this.
		/// </summary>
		public virtual ValidationResult Validate()
		{
			// By default a new ValidationResult is returned; overriding classes supply their own
			// checks.
			ValidationResult result = new ValidationResult();
			return result;
		}

		/// <summary>
		/// Hook into the control added so that the group learns when the control gets the focus.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// Only direct children are hooked. When a nested control gets the focus, Enter is also
			// raised on the direct child that contains it, so SelectedControl holds that direct
			// child rather than the innermost control.
			e.Control.Enter += new EventHandler(Control_Enter);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
				ApplicationFonts.Instance.FontChanged -= new EventHandler(ApplicationFonts_FontChanged);
			}

			base.Dispose(disposing);
		}

		private void Control_Enter(object sender, EventArgs e)
		{
			// remember which control has the focus and tell the application to refresh.
			m_selectedControl = sender as Control;
			// The refresh lets the menus re-read CanCut, CanCopy and CanPaste for the newly
			// focused part of the window, without polling every control.
			Controller.ApplicationController.Instance.RefreshUI();
		}

		protected virtual void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
			// Each flag is checked on its own, so a single change can run several hooks, always in
			// the order application, tool strip, border.
			if (e.ApplicationChanged)
			{
				OnUpdateApplicationColours();
			}
			if (e.ToolStripChanged)
			{
				OnUpdateToolStripColours();
			}
			if (e.BorderChanged)
			{
				OnUpdateBorderColours();
			}
		}

		protected virtual void OnUpdateApplicationColours()
		{
		}

		protected virtual void OnUpdateToolStripColours()
		{
		}

		protected virtual void OnUpdateBorderColours()
		{
		}
	}
}
