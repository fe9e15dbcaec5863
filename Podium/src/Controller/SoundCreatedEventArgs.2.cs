/*
 * Lets a SoundCreated or SoundCreatedThread handler hand back the waveform form that the newly
 * created sound will use.
 */
using System;

using Evdador.Forms;

namespace Evdador.Podium.Controller
{
    class SoundCreatedEventArgs : EventArgs
    {
        private WaveformForm m_Waveform = null;

        public WaveformForm Waveform 
        {
            get { return m_Waveform; } 
            set{m_Waveform = value;}
        }

    }
     
    
}
