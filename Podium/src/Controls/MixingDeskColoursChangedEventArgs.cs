/*
 * Adds nothing beyond EventArgs, so handlers can only learn that the event fired, with no further
 * detail.
 */
using System;
using System.Drawing.Printing;
using System.Media;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using Evdador.Drawing;

namespace Evdador.Podium.Controls
{
    public class MixingDeskColoursChangedEventArgs : EventArgs
    {
        public MixingDeskColoursChangedEventArgs()
        {
        }
    }
}
