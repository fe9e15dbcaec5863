/*
 * Toolbar button that shows one of two pictures, pause or continue recording, by loading its
 * normal image from the matching resource byte array.
 */
using Evdador.DirectShow;

namespace Evdador.Podium.Controls
{
    class PauseRecordingButton : Forms.ApplicationForm.ToolStripButton
    {
        #region Overrides

        override public void SetEnabledImage()
        {
            base.SetNormalImageFromByteArray(Properties.Resources.PauseRecording);
        }

        override public void SetDisabledImage()
        {
        }

        public void SetPauseEnabledImage()
        {
            base.SetNormalImageFromByteArray(Properties.Resources.PauseRecording);
        }

        /// <summary>
        /// Swaps to the ContinueRecording picture, and SetPauseEnabledImage swaps it back.
        /// </summary>
        public void SetRecordEnabledImage()
        {
            base.SetNormalImageFromByteArray(Properties.Resources.ContinueRecording);
        }

        #endregion
    }
}
