/*
 * The waveform shown in a track, adding the text that tells why it cannot be used (for example
 * while the track holds no sound); the disabled tool tip shows that text.
 */
namespace Evdador.Podium.Controls
{
    public class WaveformForm : Evdador.DirectShow.Waveform
    {
        private string m_disabledText;

        /// <summary>
        /// Gets or sets the text to display when the control is disabled; never null.
        /// </summary>
        public string DisabledText
        {
            get { return m_disabledText ?? ""; }
            set
            {
                if (m_disabledText == value)
                    return;
                m_disabledText = value ?? "";
                Invalidate();
            }
        }
    }
}
