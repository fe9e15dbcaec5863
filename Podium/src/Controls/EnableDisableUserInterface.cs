/*
 * Bundles a request to switch the interface on or off: a reason, a list of names to leave out, and
 * the target state, all plain settable properties with no checks.
 */
using System.Collections.Generic;

namespace Evdador.Podium.Controls
{
    class EnableDisableUserInterface
    {
        #region Private Instance Fields

        private List<string> m_ignore;

        private string m_reason;

        private bool m_enableUserInterface;

        #endregion

        #region Public Instance Properties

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

        public bool EnableUserInterface
        {
            get { return m_enableUserInterface; }
            set { m_enableUserInterface = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Defaults to an empty reason, a null ignore list and enabled, so readers of Ignore must
        /// allow for null.
        /// </summary>
        public EnableDisableUserInterface() : this("", null, true)
        {
        }

        /// <summary>
        /// Keeps the caller's list itself, not a copy.
        /// </summary>
        public EnableDisableUserInterface(string reason, List<string> ignore, bool enable)
        {
            this.Reason = reason;
            this.Ignore = ignore;
            this.EnableUserInterface = enable;
        }

        #endregion
    }
}
