/*
 * Toolbar button with gradient text that restyles its hover and pressed colours whenever the
 * shared application colours change. The constructor subscribes to the colour-change event. Each
 * event is routed by its flags to update methods that copy colours from the shared palette. Before
 * every paint, a three-stop colour blend is rebuilt from the current back colours.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Controller;


namespace Evdador.Podium.Controls
{
    internal class ToolStripTitleButton : GradientRoundTextButton
    {
        #region Constructor

        public ToolStripTitleButton()
        {
            ApplicationColours.Instance.ApplicationColoursChanged += 
                new ApplicationColoursChangedEventHandler(
                ApplicationColours_ApplicationColoursChanged);

            LinearGradientMode = LinearGradientMode.Vertical;
            // The resting back and border colours are transparent, so only the text and its shadow
            // show against the tool strip until the button is hovered or pressed.
            BackColor = Color.Transparent;
            BackColor2 = Color.Transparent;
            BorderColor = Color.Transparent;
            BorderStyle = BorderStyle.FixedSingle;
            Shadow = true;
            ShadowColor = Color.White;
        }

        #endregion

        #region Protected Methods


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationColours.Instance.ApplicationColoursChanged -=
                    new ApplicationColoursChangedEventHandler(
                    ApplicationColours_ApplicationColoursChanged);
            }

            base.Dispose(disposing);
        }


        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            // A button with disabled text shows the controller's disabled tooltip when focused;
            // otherwise it shows the enabled one.
            if (string.IsNullOrEmpty(DisabledText))
            {
                ApplicationController.Instance.EnabledToolTip.ForceShow(this);
            }
            else
            {
                ApplicationController.Instance.DisabledToolTip.ForceShow(this);
            }
        }


        private void ApplicationColours_ApplicationColoursChanged(object sender,
            ApplicationColoursChangedEventArgs e)
        {
            OnApplicationColoursChanged(e);
        }


        /// <summary>
        /// Each flag is checked separately, so one event can run several of the update methods in
        /// turn.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(
            ApplicationColoursChangedEventArgs e)
        {
            if (e.ApplicationChanged)
            {
                OnUpdateApplicationColours();
            }

            if (e.BorderChanged)
            {
                OnUpdateBorderColours();
            }

            if (e.ToolStripChanged)
            {
                OnUpdateToolStripColours();
            }
        }


        /// <summary>
        /// Does nothing here, so a change flagged only as application colours leaves this button
        /// unchanged unless a subclass overrides this.
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {

        }


        /// <summary>
        /// Takes the text and shadow colours for all three states from the palette, and the pressed
        /// background from the border colours, with the pressed gradient running from BorderLight
        /// to BorderNormal.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            ForeColor = ApplicationColours.Instance.TextColour;
            HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            PressedForeColor = ApplicationColours.Instance.TextPressedColour;
            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
            PressedBackColor = ApplicationColours.Instance.BorderLight;
            PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            PressedBorderColor = ApplicationColours.Instance.BorderNormal;
        }


        protected virtual void OnUpdateToolStripColours()
        {
            HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
            HoverBorderColor = ApplicationColours.Instance.ToolStripNormal;
            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }


        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            CreateColorBlend();

            base.OnPaintBackground(pevent);
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            CreateColorBlend();

            base.OnPaint(e);
        }


        /// <summary>
        /// The top edge uses the first back colour, and the middle and bottom use the second. With
        /// positions 0, 0.5 and 1 and a vertical gradient, the colour changes over the upper half
        /// and stays flat over the lower half. Rebuilding on both background and foreground paint
        /// keeps the blend in step with the colours returned at that moment.
        /// </summary>
        protected void CreateColorBlend()
        {
            Color color1 = GetCurrentBackColor();
            Color color2 = GetCurrentBackColor2();

            Color [] colors = new Color[3] { color1, color2, color2 };
            float[] positions = new float [3] { 0.0f, 0.5f, 1.0f };

            ColorBlend colorBlend = new ColorBlend();
            colorBlend.Colors = colors;
            colorBlend.Positions = positions;

            GradientInterpolation = colorBlend;
        }

        #endregion

    }
}
