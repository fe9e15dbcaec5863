/*
 * Tool strip button for enlarging text that switches between the enabled and disabled resource
 * images as its state changes.
 */
using Evdador.Podium.Properties;

namespace Evdador.Podium.Controls {
    internal class ToolStripTextBiggerButton : ToolStripImageButton {
        public override void SetEnabledImage() {
            SetNormalImageFromByteArray( Resources.TextBiggerEnabled );
        }

        public override void SetDisabledImage() {
            SetNormalImageFromByteArray( Resources.TextBiggerDisabled );
        }
    }
}
