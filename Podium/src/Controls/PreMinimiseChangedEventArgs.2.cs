using System;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Holds event args for MinimiseChanging event, allowing the invoking method
    /// to cancel the proceeding minimise.
    /// </summary>
    public class PreMinimiseChangedEventArgs : EventArgs
    {
        /// <summary>
        /// This is set only by the constructor; only Cancel can change afterwards.
        /// </summary>
        private bool minimised;
        private bool cancel;

        public bool Minimised
        {
            get { return minimised; }
        }

        /// <summary>
        /// Handlers set this to true to stop the minimise state from changing.
        /// </summary>
        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        public PreMinimiseChangedEventArgs(bool isMinimised)
        {
            minimised = isMinimised;
        }
    }
    
    /// <summary>
    /// Holds event args for MinimiseChanged event.
    /// </summary>
    public class PostMinimiseChangedEventArgs : EventArgs
    {
        private bool minimised;

        public bool Minimised
        {
            get { return minimised; }
        }

        public PostMinimiseChangedEventArgs(bool isMinimised)
        {
            minimised = isMinimised;
        }
    }
}
