/*
 * Event data passed before a group is minimised or restored: the current state is fixed when the
 * object is built, while Cancel is writable so handlers can refuse the change.
 */
using System;

namespace Evdador.Podium.Controls
{
    public class PreMinimiseChangedEventArgs : EventArgs
    {
        #region Private Instance Fields

        /// <summary>
        /// There is no setter, and only the constructor assigns it.
        /// </summary>
        private bool minimised;

        /// <summary>
        /// Starts false, so the change goes ahead unless a handler sets it.
        /// </summary>
        private bool cancel;

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// whether the control is currently minimised
        /// </summary>
        public bool Minimised
        {
            get { return minimised; }
        }

        public bool Cancel
        {
            get { return cancel; }
            set { this.cancel = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// creates an instance of PreMinimiseChanged EventArgs.
        /// </summary>
        /// <param name="isMinimised">whether the control is currently minimised</param>
        public PreMinimiseChangedEventArgs(bool isMinimised)
        {
            this.minimised = isMinimised;
        }

        #endregion
    }
}
