/*
 * Loads the pause-recording button's pictures from embedded image bytes. SetEnabledImage and
 * SetPauseEnabledImage load the same picture, and SetRecordEnabledImage swaps in the continue
 * picture. SetDisabledImage does nothing, so the last loaded picture stays shown.
 */
using System.Windows.Forms;

using Evdador.Forms.Actions;

using Evdador.Podium.Controller;
using Evdador.Podium.Settings;
using Evdador.Podium.Undo;

namespace Evdador.Podium.Controls
{
    class PauseRecordingButton : Evdador.Podium.Forms.ApplicationForm.ToolStripButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.PauseRecording);
        }

        public override void SetDisabledImage()
        {
        }

        public void SetPauseEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.PauseRecording);
        }

        public void SetRecordEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.ContinueRecording);
        }
    }
}
