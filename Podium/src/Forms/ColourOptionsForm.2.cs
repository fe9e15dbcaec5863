using System;
using System.Collections.Generic;
using Evdador.Drawing;
using System.Windows.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms
{
	/// <summary>
	/// The form for selecting the colours of the application.
	/// </summary>
	internal class ColourOptionsForm : BaseForm
	{
		private System.ComponentModel.IContainer components;
		private ApplicationColourPicker colourPicker;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ComboBox fontComboBox;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ApplicationController.Instance.EnableUserInterface -= this.ApplicationController_EnableUserInterface;
				ApplicationController.Instance.DisableUserInterface -= this.ApplicationController_DisableUserInterface;
				ApplicationFonts.Instance.FontChanged -= this.ApplicationFonts_FontChanged;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the form's controls.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColourOptionsForm));
			System.Windows.Forms.Label fontLabel;
			System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
			this.colourPicker = new ApplicationColourPicker();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.fontComboBox = new System.Windows.Forms.ComboBox();
			fontLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// colourPicker
			//
			resources.ApplyResources(this.colourPicker, "colourPicker");
			this.colourPicker.BackColor = System.Drawing.Color.Transparent;
			this.colourPicker.Colours = ((List<Hsl>)(resources.GetObject("colourPicker.Colours")));
			this.colourPicker.Name = "colourPicker";
			this.colourPicker.MouseDown += new System.Windows.Forms.MouseEventHandler(this.colourPicker_MouseDown);
			this.colourPicker.MouseMove += new System.Windows.Forms.MouseEventHandler(this.colourPicker_MouseMove);
			//
			// toolTip
			//
			this.toolTip.IsBalloon = true;
			//
			// fontComboBox
			//
			resources.ApplyResources(this.fontComboBox, "fontComboBox");
			this.fontComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fontComboBox.FormattingEnabled = true;
			this.fontComboBox.Name = "fontComboBox";
			this.fontComboBox.SelectedIndexChanged += new System.EventHandler(this.FontComboBox_SelectedIndexChanged);
			this.fontComboBox.Sorted = true;
			//
			// fontLabel
			//
			resources.ApplyResources(fontLabel, "fontLabel");
			fontLabel.Name = "fontLabel";
			//
			// ColourOptionsForm
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CanSize = false;
			this.Controls.Add(fontLabel);
			this.Controls.Add(this.fontComboBox);
			this.Controls.Add(this.colourPicker);
			colorBlend1.Colors = new System.Drawing.Color[] {
				System.Drawing.Color.FromArgb(204, 235, 255),
				System.Drawing.Color.FromArgb(1, 92, 152),
				System.Drawing.Color.FromArgb(1, 92, 152),
				System.Drawing.Color.FromArgb(0, 0, 0)};
			colorBlend1.Positions = new float[] {
				0F,
				0.09302326F,
				0.9534883F,
				1F};
			this.GradientInterpolation = colorBlend1;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColourOptionsForm";
			this.ShowInTaskbar = false;
			this.TitleVisible = false;
			this.Controls.SetChildIndex(this.colourPicker, 0);
			this.Controls.SetChildIndex(this.fontComboBox, 0);
			this.Controls.SetChildIndex(fontLabel, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Gets the form's tool tip.
		/// </summary>
		protected System.Windows.Forms.ToolTip ToolTip
		{
			get
			{
				return this.toolTip;
			}
		}

		/// <summary>
		/// Both start at -1 so the first mouse move over the picker always counts as a change and
		/// sets a tool tip.
		/// </summary>
		private System.Drawing.Point previousLocation = new System.Drawing.Point(-1, -1);
		private int previousRing = -1;

		/// <summary>
		/// Creates the form and listens for interface and font changes.
		/// </summary>
		public ColourOptionsForm()
		{
			InitializeComponent();

			// These handlers are added to long-lived singletons and are removed when the form is
			// disposed.
			ApplicationController.Instance.EnableUserInterface += this.ApplicationController_EnableUserInterface;
			ApplicationController.Instance.DisableUserInterface += this.ApplicationController_DisableUserInterface;

			ApplicationFonts.Instance.FontChanged += this.ApplicationFonts_FontChanged;
		}

		private void ApplicationController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
		{
			this.colourPicker.Enabled = true;
			this.fontComboBox.Enabled = true;
		}

		private void ApplicationController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
		{
			this.colourPicker.Enabled = false;
			this.fontComboBox.Enabled = false;
		}
		
		/// <summary>
		/// Handler for the application font changing.
		/// </summary>
		private void ApplicationFonts_FontChanged(object sender, EventArgs e)
		{
			this.Font = ApplicationFonts.Instance.Font;
		}

		/// <summary>
		/// The mouse has gone down within the colour picker, start moving the form if we can.
		/// </summary>
		private void colourPicker_MouseDown(object sender, MouseEventArgs e)
		{
			this.SizeMoveMouseDown(e);
		}

		/// <summary>
		/// The mouse has moved within the colour picker.
		/// </summary>
		private void colourPicker_MouseMove(object sender, MouseEventArgs e)
		{
			this.SizeMoveMouseMove(e);

			// if the tooltips are on display them
			if (Options.ApplicationOptions.Instance.ToolTips == Options.ApplicationOptions.ToolTipsStatus.On)
			{
				// if the mouse has moved since the last time we need to check the ring under the mouse
				if (this.previousLocation != e.Location)
				{
					// The ring index is read from the picker itself, not from e.Location; any
					// index outside 0 to 2 clears the tool tip.
					int currentRingIndex = this.colourPicker.GetRingIndex();
					// The tip is only replaced when the ring changes, so moving within one ring
					// does not restart the balloon.
					if (this.previousRing != currentRingIndex)
					{
						switch (currentRingIndex)
						{
							case 0:
								// Hiding first makes the old balloon go away before the new text
								// is set, rather than lingering over the new ring.
								this.ToolTip.Hide(this.colourPicker);
								this.ToolTip.SetToolTip(this.colourPicker, Sr.GetString("ColourOptionsForm_colourPicker_Ring0_ToolTip"));
								break;

							case 1:
								this.ToolTip.Hide(this.colourPicker);
								this.ToolTip.SetToolTip(this.colourPicker, Sr.GetString("ColourOptionsForm_colourPicker_Ring1_ToolTip"));
								break;

							case 2:
								this.ToolTip.Hide(this.colourPicker);
								this.ToolTip.SetToolTip(this.colourPicker, Sr.GetString("ColourOptionsForm_colourPicker_Ring2_ToolTip"));
								break;

							default:
								this.ToolTip.Hide(this.colourPicker);
								this.ToolTip.SetToolTip(this.colourPicker, null);
								break;
						}
					}

					this.previousRing = currentRingIndex;
				}

				// The location is only recorded while tool tips are on, so after switching them on
				// the first move is compared with a stale point.
				this.previousLocation = e.Location;
			}
		}

		/// <summary>
		/// Sets up the form's resources.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			//
			// Put the font names into the combo box.
			// The default font is the one to use if there are no fonts available.
			//
			string[] fonts = ApplicationFonts.Instance.GetSupportedInstalledFontNames();
			// With no supported fonts installed the list holds just the default font's name, so
			// the combo box is never empty.
			if (fonts.Length == 0)
			{
				this.fontComboBox.Items.Add(ApplicationFonts.Instance.DefaultFont.Name);
			}
			else
			{
				foreach (string fontFamilyName in fonts)
				{
					this.fontComboBox.Items.Add(fontFamilyName);
				}
			}

			//
			// Select the application's current font in the combo box.
			//
			this.SelectCurrentFontInComboBox();
		}

		/// <summary>
		/// Gets the applicaiton's current font and selects it in the combo box.
		/// </summary>
		private void SelectCurrentFontInComboBox()
		{
			// The list is sorted, so this search is by name, not by position; if the current font
			// is not listed nothing is selected.
			int itemCount = this.fontComboBox.Items.Count;
			for (int i = 0; i < itemCount; i++)
			{
				string fontName = (string)this.fontComboBox.Items[ i ];
				if (fontName == ApplicationFonts.Instance.Font.Name)
				{
					// Setting SelectedIndex raises SelectedIndexChanged, which assigns a new
					// application font at the default size and style.
					this.fontComboBox.SelectedIndex = i;
					return;
				}
			}
		}

		/// <summary>
		/// Selects a new application font.
		/// </summary>
		private void FontComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The size and style always come from the defaults, so picking a font resets any other
			// size or style the application font had.
			ApplicationFonts.Instance.Font = new System.Drawing.Font(this.fontComboBox.SelectedItem.ToString(), ApplicationFonts.Instance.DefaultFontSize, ApplicationFonts.Instance.DefaultFontStyle);
		}
	}
}
