/*
 * Event data passed after a group has been minimised or restored; it carries only the state
 * captured at construction and, unlike the pre-change data, has no Cancel flag.
 */
using System;

namespace Evdador.Podium.Controls
{
    public class PostMinimiseChangedEventArgs : EventArgs
    {
        #region Private Instance Fields

        /// <summary>
        /// Only the constructor assigns it, so handlers cannot alter it.
        /// </summary>
        private bool minimised;

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// whether the control is currently minimised
        /// </summary>
        public bool Minimised
        {
            get { return minimised; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// creates an instance of PostMinimiseChangedEventArgs.
        /// </summary>
        /// <param name="isMinimised">whether the control is currently minimised</param>
        public PostMinimiseChangedEventArgs(bool isMinimised)
        {
            this.minimised = isMinimised;
        }

        #endregion
    }
}
