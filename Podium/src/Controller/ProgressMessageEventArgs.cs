/*
 * Event payload holding a progress text fixed by the constructor; handlers can read it but not
 * replace it.
 */
using System;

namespace Evdador.Podium.Controller
{
 internal class ProgressMessageEventArgs:System.EventArgs
 {
  private string m_message; 
  public ProgressMessageEventArgs(string message)
  {
m_message=message;
  }

  public string Message
  {
   get{ return m_message;}
  }
 }
}
