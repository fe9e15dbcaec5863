/*
 * Carries data from StoppingScript handlers back to ScriptController.StopScript, which creates one
 * instance per stop, raises the event with it and returns whatever list the handlers assigned.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Podium.Controller
{
    /// <summary>
    /// The Stop script EventArgs class.
    /// </summary>
    internal class StopScriptEventArgs : EventArgs
    {
        #region Private Fields

        /// <summary>
        /// The script progress highlight list.
        /// </summary>
        private List<Evdador.DirectShow.Highlight> m_scriptProgressHighlightList;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the progress highlight list.
        /// </summary>
        /// <value>The progress highlight list.</value>
        public List<Evdador.DirectShow.Highlight> ProgressHighlightList
        {
            get
            {
                // Null until a handler assigns a list, so StopScript's callers receive null when
                // no handler sets it.
                return m_scriptProgressHighlightList;
            }

            set
            {
                m_scriptProgressHighlightList = value;
            }
        }

        #endregion Public Properties
    }
}
