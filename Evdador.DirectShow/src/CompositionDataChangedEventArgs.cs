/*
 * Defines an event argument that carries no data, so handlers learn only that a change happened.
 */
using System;

using Evdador;
using Evdador.Drawing;
using Evdador.Diagnostics;


namespace Evdador.DirectShow
{
   public class CompositionDataChangedEventArgs : EventArgs
   {
      public CompositionDataChangedEventArgs()
      {

      }
   }

}
