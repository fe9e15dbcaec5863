/*
 * Carries a single progress text from the chapter audio loader to its ProgressMessageEvent
 * subscribers, fixed when the object is built.
 */
using System;

namespace Evdador.Podium.Controller
{
    class ProgressMessageEventArgs : EventArgs
    {
        private string m_message;
        
        public ProgressMessageEventArgs(string message)
        {
            m_message = message;
        }

        public string Message { get { return m_message; } }
    }
    
}
