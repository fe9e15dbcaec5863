/*
 * Event data for turning the user interface off and back on. Disabling must carry a reason and a
 * list of names to leave alone; enabling carries no data.
 */
namespace Evdador.Podium.Controller
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class DisableUserInterfaceEventArgs
    {
        #region Fields

        private List<string> m_ignore;
        private string m_reason;
 
        #endregion

        #region Properties
        public List<string> Ignore
        {
            get { return m_ignore; }
        }

        public string Reason
        {
            get { return m_reason; }
        } 

        #endregion

        #region Constructors
        public DisableUserInterfaceEventArgs(string reason) 
            : this(reason, null)
        {
        }

        /// <summary>
        /// A null or empty reason throws ArgumentException. A null ignore list becomes a new empty
        /// list, so Ignore is never null. A list that is passed in is kept as is, so later changes
        /// by the caller show through.
        /// </summary>
        public DisableUserInterfaceEventArgs(string reason, List<string> ignore) 
        {
            if (String.IsNullOrEmpty(reason))
            {
                throw new ArgumentException(
                    "Cannot disable the user interface without specifying a reason!", "reason");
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
        #endregion
    }

    internal class EnableUserInterfaceEventArgs
    {
        #region Constructors
        public EnableUserInterfaceEventArgs()
        {
        } 
        #endregion
    }

}
