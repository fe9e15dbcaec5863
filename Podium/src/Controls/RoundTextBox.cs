/*
 * A themed text box that keeps a disabled text and sets its border colour from the application
 * palette. Palette change events go through OnApplicationColoursChanged to three virtual hooks.
 * Only the border hook does work here, and it picks the source colour by brightness. Subclasses
 * can override any hook to react to the other palette parts.
 */
namespace Evdador.Podium.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    using Evdador.Drawing;
    using Evdador.Forms;
    using Evdador.Podium.Controller;
 
    internal class RoundTextBox : Evdador.Forms.TextBox
    {
        #region Fields
        private string m_disabledText = ""; 
        #endregion

        /// <summary>
        /// Never returns null, because a null is stored as an empty string. Setting the same value
        /// returns early without repainting. A change invalidates the control so the new text is
        /// drawn.
        /// </summary>
        public string DisabledText
        {
            get
            {
                if (m_disabledText == null)
                {
                    m_disabledText = "";
                }

                return m_disabledText;
            }
            set
            {
                if (m_disabledText == value)
                {
                    return;
                }

                m_disabledText = value;

                if (m_disabledText == null)
                {
                    m_disabledText = "";
                }

                Invalidate();
            }
        }
        
        #region Constructors
        public RoundTextBox()
        {
            ApplicationColours.Instance.ApplicationColoursChanged +=
                new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
        }

        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            OnApplicationColoursChanged(e);
        }

        /// <summary>
        /// Each flag triggers only its own hook, in the order application, border, toolstrip.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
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

        protected virtual void OnUpdateApplicationColours()
        {
        }

        /// <summary>
        /// When the border colour's Hsl luminance is above 90, the border takes the toolstrip
        /// colour instead. Both choices use alpha 128, so the border is half transparent.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            Color borderNormal = ApplicationColours.Instance.BorderNormal;

            Hsl hslBorderNormal = Hsl.FromColor(borderNormal);

            if (hslBorderNormal.Luminance > 90)
            {
                BorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);                
            }
            else
            {
                BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            }
        } 
        #endregion

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected virtual void OnUpdateToolStripColours()
        {
        }
    }
}
