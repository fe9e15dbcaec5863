/*
 * Stop-recording toolbar button with a single image; SetEnabledImage loads it, while
 * SetDisabledImage is empty and keeps whatever image is showing.
 */
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Properties;

namespace Evdador.Podium.Controls
{
    internal class StopRecordingButton : Podium.Forms.ApplicationForm.ToolStripButton
    {
        public StopRecordingButton()
            : base()
        {

        }

        public override void SetEnabledImage()
        {
            base.SetNormalImageFromByteArray(Resources.StopRecording);
        }

        public override void SetDisabledImage()
        {
        }
    }
}
