/*
 * Handler signature for track control selection, with no data beyond EventArgs.
 */
using System;

namespace Evdador.Podium.Controls
{
    public delegate void TrackControlSelectedEventHandler(object sender, EventArgs e);
}
