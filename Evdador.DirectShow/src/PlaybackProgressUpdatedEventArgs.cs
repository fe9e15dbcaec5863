/*
 * Carries one playback progress update to UpdatePlaybackProgress handlers: the composition's
 * shared progress object together with the position reported on the previous tick. MixingDesk
 * sends a null TimeInfo and a position of 0 when its indicator stops.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

using Timer = System.Timers.Timer;

namespace Evdador.DirectShow
{
    // ---------------------------------------------------------------------------	
    public class PlaybackProgressUpdatedEventArgs : EventArgs
    {
        private PlaybackProgress m_pTimeInfo;
        private long m_lastPosition;

        public PlaybackProgressUpdatedEventArgs ( PlaybackProgress pPlaybackProgress, long lastPosition )
        {
            m_pTimeInfo = pPlaybackProgress;
            m_lastPosition = lastPosition;
        }

        public Evdador.DirectShow.PlaybackProgress TimeInfo
        {
            get
            {
                return m_pTimeInfo;
            }
        }

        public long LastPosition
        {
            get
            {
                return m_lastPosition;
            }
        }
    };
}
