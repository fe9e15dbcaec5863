/*
 * The parts of MixingDesk the audio service calls: the graph notify message, delivered through
 * the control's own thread (posting to a window handle is not there under Mono), and the playing
 * position in tenths of a second.
 */
using System;
using System.Windows.Forms;

namespace Evdador.DirectShow
{
    public partial class MixingDesk
    {
        /// <summary>
        /// Delivers WM_GRAPHNOTIFY to WndProc on the control's thread without waiting for it.
        /// </summary>
        internal void PostGraphNotify()
        {
            BeginInvoke(new MethodInvoker(delegate
            {
                Message message = Message.Create(Handle, WM_GRAPHNOTIFY, IntPtr.Zero, IntPtr.Zero);
                WndProc(ref message);
            }));
        }

        /// <summary>
        /// The position of the playing composition, or else the edited one, in tenths of a second.
        /// </summary>
        public int GetPlaybackPositionInTenths()
        {
            Composition pComposition = this.PlaybackComposition;

            if (pComposition == null)
                pComposition = this.Composition;

            if (pComposition == null)
                return 0;

            PlaybackProgress pProgress = new PlaybackProgress();
            pComposition.GetPlaybackTimeInfo(pProgress);
            return (int)Math.Round(pProgress.CurrentTime / 1000000.0);
        }
    }
}
