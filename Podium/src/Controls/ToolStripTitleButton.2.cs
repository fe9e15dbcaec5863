using System.Windows.Forms;
using Evdador.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Special form of ToolStripButton that is built from GradientRoundTextButton
    /// that provides a ToolStripButton that has the four basic states of image button:
    ///     Normal = BackColor & BackColor2 (with this LinearGradient representing a Solid colour)
    ///     Hover = HoverBackColor & HoverBackColor2 (Or if not set, assumes Normal)
    ///     Pressed = PressedBackColor & PressedBackColor2 (Or if not set, inverts Normal colour set)
    ///     Disabled = DisabledBackColor & DisabledBackColor2 (Or if not set, assumes Normal)
    /// </summary>
    class ToolStripTitleButton : GradientRoundTextButton
    {  
        /// <summary>
        /// Constructor
        /// </summary>
        public ToolStripTitleButton()
        {
            // The singleton now holds a reference to this button through the event for as long as
            // the subscription lasts.
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);

            // The normal state is fully transparent, so the container shows through until colour
            // updates assign hover and pressed colours.
            LinearGradientMode = LinearGradientMode.Vertical;
            BackColor = Color.Transparent;
            BackColor2 = Color.Transparent;
            BorderColor = Color.Transparent;
            BorderStyle = BorderStyle.FixedSingle;
            Shadow = true;
            ShadowColor = Color.White; 
        }

        /// <summary>
        /// Event Definition for ApplicationColoursChanged passes event through OnApplicationColourChanged for other
        /// controls to override defaults event handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            OnApplicationColoursChanged(e);
        }

        /// <summary>
        /// This controls Event Definition of ApplicationColoursChanged
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            // The flags are independent, so one event may run more than one update below.
            if (e.ApplicationChanged)
                OnUpdateApplicationColours();

            if (e.BorderChanged)
                OnUpdateBorderColours();

            if (e.ToolStripChanged)
                OnUpdateToolStripColours();
        }

        /// <summary>
        /// Event handling method of ApplicationColoursChanged
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {
            // Provided to allow derived controls to act differently
        }

        /// <summary>
        /// Event handling method of ApplicationColoursChanged
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            // Set Defaults Accordingly
            ForeColor = ApplicationColours.Instance.TextColour;
            // Only the hover and pressed text colours come from the theme here. The normal
            // ForeColor set above is kept as well.
            HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            PressedForeColor = ApplicationColours.Instance.TextPressedColour;

            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

            // Pressed uses a light-to-normal border gradient, so it stands apart from the
            // transparent normal state.
            PressedBackColor = ApplicationColours.Instance.BorderLight;
            PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            PressedBorderColor = ApplicationColours.Instance.BorderNormal;
        }

        /// <summary>
        /// Event handling method of ApplicationColoursChanged
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {
            // Set Defaults Accordingly
            HoverBackColor = ApplicationColours.Instance.ToolStripLightLight; 
            HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
            HoverBorderColor = ApplicationColours.Instance.ToolStripNormal;

            // The border update assigns the same shadow values. Whichever of the two runs last
            // gives the same result.
            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }

        /// <summary>
        /// Overrides to ensure that we can paint the button in the correct colours
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // The blend is rebuilt before every paint so it follows the colours of the current
            // state, such as hover or pressed.
            CreateColorBlend();

            base.OnPaintBackground(pevent);
        }

        /// <summary>
        /// Overrides to ensure that we can paint the button in the correct colours
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The foreground paint rebuilds the blend as well, in case the state changed after the
            // background was painted.
            CreateColorBlend();

            base.OnPaint(e);
        }

        protected void CreateColorBlend()
        {
            Color x = GetCurrentBackColor();
            Color y = GetCurrentBackColor2();
                        

            // The second colour appears twice, so the gradient runs from x to y over the first
            // half and stays solid y for the second half.
            Color[] colors = { x, y, y };
            // The positions must match the colours one for one and run from 0 to 1, which
            // ColorBlend requires.
            float[] positions = { 0.0f, 0.5f, 1.0f };

            ColorBlend CB = new ColorBlend();          
            CB.Colors = colors;
            CB.Positions = positions;

            base.GradientInterpolation = CB;
        }
    }
}
