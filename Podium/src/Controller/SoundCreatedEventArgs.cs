/*
 * Event payload carrying a mixing desk control; no constructor sets it, so it stays null until
 * assigned.
 */
using System;

using Evdador.Podium.Controls;
namespace Evdador.Podium.Controller
{
    internal class SoundCreatedEventArgs : EventArgs
    {
     
      private MixingDeskControl m_MixingDesk;

      public MixingDeskControl MixingDesk
      {
       get{return m_MixingDesk;}
       set{m_MixingDesk=value;}
      }
      
    }
}
