/*
 * A mutable holder pairing an enable flag with a reason and an ignore list, with no validation.
 * The parameterless constructor gives an empty reason, a null Ignore list and EnableUserInterface
 * true. Unlike DisableUserInterfaceEventArgs, readers here must handle a null list.
 */
using System.Collections.Generic;

namespace Evdador.Podium.Controls
{
    class EnableDisableUserInterface
    {
        private List<string> m_ignore;
        private string m_reason;
        public string Reason
        {
            get { return m_reason; } 
            set { m_reason = value; }
        }

        public List<string> Ignore
        {
            get { return m_ignore; }
            set { m_ignore = value; }
        }

        private bool m_enableUserInterface;
        public bool EnableUserInterface
        {
            get { return m_enableUserInterface; }
            set { m_enableUserInterface = value; }
        }

        public EnableDisableUserInterface()
            : this("", null, true)
        {
        }

        public EnableDisableUserInterface(string reason, List<string> ignore, bool enable)
        {
            this.Reason = reason;
            Ignore = ignore;
            EnableUserInterface = enable;
        }
    }
}
