/*
 * Stop recording tool strip button whose enabled image comes from resources, while the disabled
 * override sets no image.
 */
using Evdador.Podium.Forms.ApplicationForm;
using Evdador.Podium.Properties;

namespace Evdador.Podium.Controls {
    internal class StopRecordingButton : ToolStripButton {
        public override void SetEnabledImage() {
            SetNormalImageFromByteArray( Resources.StopRecording );
        }

        public override void SetDisabledImage() {
        }
    }
}
