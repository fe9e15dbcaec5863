/*
 * Event arguments for a track control selection; they carry no data.
 */
namespace Evdador.Podium.Controls
{
    using System;

    public class TrackControlSelectedEventArgs : EventArgs
    {
        public TrackControlSelectedEventArgs()
        {
        }
    }
}
