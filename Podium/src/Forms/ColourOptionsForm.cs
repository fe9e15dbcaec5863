/*
 * Shows a dialog where the user picks the application colours with a ring-based colour picker and
 * the application font from a sorted drop-down list. The constructor localises the label, moves
 * the combo box right if the translated label would overlap it, and subscribes to the controller's
 * enable and disable events and to the shared font's change event. OnLoad fills the list and
 * selects the current font. Picking an entry writes a new font back to the shared font instance.
 * Mouse moves over the picker drive both window dragging and a balloon tool tip for each ring, and
 * Escape closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;

namespace Evdador.Podium.Forms;

/// <summary>
/// Summary description for ColourOptionsForm.
/// </summary>
internal class ColourOptionsForm : BaseForm
{
    /// <summary>
    /// Both fields start at values the picker is not expected to produce. As a result, the first
    /// mouse move does the ring lookup and normally sets the tool tip text.
    /// </summary>
    private Point previousLocation = new(-1, -1);
    private int previousRing = -1;
    private global::System.ComponentModel.IContainer components;
    private ApplicationColourPicker colourPicker;
    private ToolTip toolTip;
    private ComboBox fontComboBox;
    private global::System.Windows.Forms.Label fontLabel;

    public ColourOptionsForm()
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();

        this.fontComboBox.AccessibleName = Sr.GetString("ApplicationForm_colourOptionFontAccessibleName");
        this.AccessibleRole = AccessibleRole.Dialog;
        this.AccessibleName = Sr.GetString("ApplicationForm_colourOptionsDialog");

        // I18n
        this.fontLabel.Text = Sr.GetString("ApplicationForm_colourOptionFontText");
        // A translated label may be wider than the designer layout allows. When it is, the combo
        // box starts 10 px after the label and keeps its right edge where it fits. Example: label
        // Right 80, combo Left 53 and Right 366 give a new Left of 90 and a width of min(Width -
        // 90, 276).
        if (this.fontLabel.Right > this.fontComboBox.Left)
        {
            int right = this.fontComboBox.Right;
            this.fontComboBox.Left = this.fontLabel.Right + 10;
            this.fontComboBox.Width = Math.Min(this.Width - this.fontComboBox.Left,
                                               Math.Max(0, right - this.fontComboBox.Left));
        }

        // These handlers grey out the picker and font list while the controller has the user
        // interface disabled.
        ApplicationController.Instance.EnableUserInterface += ApplicationController_EnableUserInterface;
        ApplicationController.Instance.DisableUserInterface += ApplicationController_DisableUserInterface;
        ApplicationFonts.Instance.FontChanged += ApplicationFonts_FontChanged;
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
    /// Keeps this dialog's own text in step with the application font, including changes made from
    /// this dialog.
    /// </summary>
    private void ApplicationFonts_FontChanged(object sender, EventArgs e)
    {
        this.Font = ApplicationFonts.Instance.Font;
    }

    #region IDispose
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            ApplicationController.Instance.EnableUserInterface -= ApplicationController_EnableUserInterface;
            ApplicationController.Instance.DisableUserInterface -= ApplicationController_DisableUserInterface;
            ApplicationFonts.Instance.FontChanged -= ApplicationFonts_FontChanged;
        }
        if (disposing && this.components != null)
        {
            this.components.Dispose();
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
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColourOptionsForm));
        this.colourPicker = new ApplicationColourPicker();
        this.toolTip = new ToolTip(this.components);
        this.fontComboBox = new ComboBox();
        this.fontLabel = new global::System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // fontLabel
        // 
        this.fontLabel.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left);
        this.fontLabel.AutoSize = true;
        this.fontLabel.Location = new System.Drawing.Point(5, 375);
        this.fontLabel.Name = "fontLabel";
        this.fontLabel.Size = new global::System.Drawing.Size(42, 21);
        this.fontLabel.TabIndex = 24;
        this.fontLabel.Text = "";
        // 
        // colourPicker
        // 
        this.colourPicker.AccessibleName = "Colour picker";
        this.colourPicker.AccessibleRole = AccessibleRole.Window;
        this.colourPicker.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
        this.colourPicker.BackColor = System.Drawing.Color.Transparent;
        this.colourPicker.Location = new System.Drawing.Point(9, 9);
        this.colourPicker.Name = "colourPicker";
        this.colourPicker.Size = new System.Drawing.Size(357, 356);
        this.colourPicker.TabIndex = 0;
        this.colourPicker.MouseMove += colourPicker_MouseMove;
        this.colourPicker.MouseDown += colourPicker_MouseDown;
        // 
        // toolTip
        // 
        this.toolTip.IsBalloon = true;
        // 
        // fontComboBox
        // 
        this.fontComboBox.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
        this.fontComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.fontComboBox.FormattingEnabled = true;
        this.fontComboBox.Location = new System.Drawing.Point(53, 372);
        this.fontComboBox.Name = "fontComboBox";
        this.fontComboBox.Size = new global::System.Drawing.Size(313, 29);
        this.fontComboBox.Sorted = true;
        this.fontComboBox.TabIndex = 1;
        this.fontComboBox.SelectedIndexChanged += FontComboBox_SelectedIndexChanged;
        // 
        // ColourOptionsForm
        // 
        this.AutoScaleMode = AutoScaleMode.None;
        this.CanSize = false;

        this.ClientSize = new System.Drawing.Size(392, 430);
        this.Controls.Add(this.fontLabel);
        this.Controls.Add(this.fontComboBox);
        this.Controls.Add(this.colourPicker);
        global::System.Drawing.Drawing2D.ColorBlend gradientInterpolation = new global::System.Drawing.Drawing2D.ColorBlend();
        gradientInterpolation.Colors = new global::System.Drawing.Color[] {(global::System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))))), (global::System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(146)))), ((int)(((byte)(25)))))), (global::System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(146)))), ((int)(((byte)(25)))))), (global::System.Drawing.Color.FromArgb(((int)(((byte)(113)))), ((int)(((byte)(64)))), ((int)(((byte)(5))))))};
        gradientInterpolation.Positions = new float[] { 0F, 0.09302326F, 0.9534883F, 1F};
        this.GradientInterpolation = gradientInterpolation;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ColourOptionsForm";
        this.Padding = new global::System.Windows.Forms.Padding(0, 0, 0, 26);
        this.ShowInTaskbar = false;
        this.Text = "ColourOptionsForm";
        this.TitleVisible = false;
        this.Controls.SetChildIndex(this.colourPicker, 0);
        this.Controls.SetChildIndex(this.fontComboBox, 0);
        this.Controls.SetChildIndex(this.fontLabel, 0);
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    protected ToolTip ToolTip => toolTip;

    /// <summary>
    /// Passing the press to the base form's size and move handling lets the user drag the dialog by
    /// the picker.
    /// </summary>
    private void colourPicker_MouseDown(object sender, MouseEventArgs e)
    {
        SizeMoveMouseDown(e);
    }

    private void colourPicker_MouseMove(object sender, MouseEventArgs e)
    {
        SizeMoveMouseMove(e);

        // The ring lookup runs only when the pointer has actually moved. The text is replaced only
        // when the ring under the pointer changes. When tool tips are off, neither position nor
        // ring is tracked.
        if (ApplicationOptions.Instance.ToolTips == ApplicationOptions.ToolTipsStatus.On)
        {
            if (previousLocation != e.Location)
            {
                int ring = this.colourPicker.GetRingIndex();

                if (previousRing != ring)
                {
                    // Each case hides the current balloon first so the old text does not stay on
                    // screen. Rings 0 to 2 get their own text, and any other index clears the tool
                    // tip.
                    switch (ring)
                    {
                        case 0:
                            ToolTip.Hide(this.colourPicker);
                            ToolTip.SetToolTip(this.colourPicker, Sr.GetString("ColourOptionsForm_colourPicker_Ring0_ToolTip"));
                            break;

                        case 1:
                            ToolTip.Hide(this.colourPicker);
                            ToolTip.SetToolTip(this.colourPicker, Sr.GetString("ColourOptionsForm_colourPicker_Ring1_ToolTip"));
                            break;

                        case 2:
                            ToolTip.Hide(this.colourPicker);
                            ToolTip.SetToolTip(this.colourPicker, Sr.GetString("ColourOptionsForm_colourPicker_Ring2_ToolTip"));
                            break;

                        default:
                            ToolTip.Hide(this.colourPicker);
                            ToolTip.SetToolTip(this.colourPicker, null);
                            break;
                    }
                }

                previousRing = ring;
            }

            previousLocation = e.Location;
        }
    }

    /// <summary>
    /// Escape is handled here, before any child control sees the key, so it closes the dialog even
    /// while the combo box has focus.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        switch (keyData)
        {
            case Keys.Escape:
                Close();
                return true;
        }

        return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        var fontNames = ApplicationFonts.Instance.GetSupportedInstalledFontNames();
        // If no supported installed font is found, the default font's name is added so the list is
        // never empty. The combo box is Sorted, so entries appear alphabetically whatever order
        // they are added in.
        if (fontNames.Length == 0)
        {
            this.fontComboBox.Items.Add(ApplicationFonts.Instance.DefaultFont.Name);
        }
        else
        {
            foreach (string fontName in fontNames)
            {
                this.fontComboBox.Items.Add(fontName);
            }
        }
        SelectCurrentFontInComboBox();
    }

    /// <summary>
    /// A linear search by exact name, in which currentFontIndex always equals i. If no entry
    /// matches, SelectedIndex is left unset. Setting SelectedIndex raises SelectedIndexChanged,
    /// which writes the font back.
    /// </summary>
    private void SelectCurrentFontInComboBox()
    {
        int currentFontIndex = 0;
        int numFonts = fontComboBox.Items.Count;
        for (int i = 0; i < numFonts; ++i, ++currentFontIndex)
        {
            string currentFontName = (string)fontComboBox.Items[i];
            if (currentFontName == ApplicationFonts.Instance.Font.Name)
            {
                fontComboBox.SelectedIndex = currentFontIndex;
                break;
            }
        }
    }

    /// <summary>
    /// The new font always uses the default size and style, so only the family name comes from the
    /// list.
    /// </summary>
    private void FontComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        string fontName = (string)this.fontComboBox.SelectedItem;
        ApplicationFonts.Instance.Font = new Font(fontName, ApplicationFonts.Instance.DefaultFontSize, ApplicationFonts.Instance.DefaultFontStyle);
    }
}
