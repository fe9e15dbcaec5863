/*
 * Carries the reason for disabling the user interface and the names of controls to leave
 * untouched. The two-argument constructor rejects a null or empty reason with ArgumentException. A
 * null ignore list becomes a new empty list, so Ignore is never null. A supplied list is kept as
 * the same object, so later changes by the caller show through.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Evdador.Podium.Controller
{
    /// <summary>
    /// Contains the reason for disabling the user interface, and a list of
    /// controls sat on the main ApplicationForm to ignore.
    /// </summary>
    class DisableUserInterfaceEventArgs
    {
        private List<string> m_ignore;
        public List<string> Ignore
        {
            get { return m_ignore; }
        }

        private string m_reason;
        public string Reason
        {
            get { return m_reason; }
        }

        public DisableUserInterfaceEventArgs(string reason)
            : this(reason, null)
        {
        }

        public DisableUserInterfaceEventArgs(string reason, List<string> ignore)
        {
            if (string.IsNullOrEmpty(reason))
            {
                throw new ArgumentException("Cannot disable the user interface without specifying a reason!", "reason");
            }

            m_reason = reason;

            if (ignore == null)
            {
                m_ignore = new List<string>();
            }
            else
            {
                m_ignore = ignore;
            }
        }
    }
}
