/*
 * Carries three flags that tell ApplicationColoursChanged handlers which base colours
 * (application, tool strip, border) to treat as changed. The flags are set once in the constructor
 * and only read afterwards, so handlers cannot alter what later handlers see.
 */
using System;

namespace Evdador.Podium
{
    public class ApplicationColoursChangedEventArgs : EventArgs
    {
        private bool m_applicationChanged;
        private bool m_toolStripChanged;
        private bool m_borderChanged;

        public bool ApplicationChanged
        {
            get { return m_applicationChanged; }
        }

        public bool ToolStripChanged
        {
            get { return m_toolStripChanged; }
        }

        public bool BorderChanged
        {
            get { return m_borderChanged; }
        }

        public ApplicationColoursChangedEventArgs(bool applicationChanged, bool toolStripChanged, bool borderChanged)
        {
            m_applicationChanged = applicationChanged;
            m_toolStripChanged = toolStripChanged;
            m_borderChanged = borderChanged;
        }
    }
}
