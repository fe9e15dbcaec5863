/*
 * Holds application-wide option values in a lazily created single instance and raises
 * OptionsChanged when a property's value actually changes. Each setter compares against the stored
 * value first, so assigning the same value raises nothing. While notification is suspended, the
 * flags of changed options are OR-ed into one pending set instead of being raised.
 * ResumeNotification clears that set and, by default, raises a single event carrying all of them,
 * so callers pair SuspendNotification with ResumeNotification.
 */
using System;

namespace Evdador.Podium.Options
{
    /// <summary>
    /// Provider Class containing all Podium's Options i.e. Get/Setable attributes
    /// to help performance, derived Options are not cached
    /// </summary>
    class ApplicationOptions
    {
        /// <summary>
        /// Default Colours set
        /// </summary>
        private bool m_defaultColours;
        public bool DefaultColours
        {
            get { return m_defaultColours; }
            set
            {
                // Returning early on an equal value keeps redundant assignments from raising
                // OptionsChanged.
                if (m_defaultColours == value)
                    return;

                m_defaultColours = value;

                OnOptionsChanged(new OptionsChangedEventArgs(OptionNames.DefaultColours));
            }
        }

        /// <summary>
        /// Event that an Option has changed
        /// </summary>
        public event OptionsChangedEventHandler OptionsChanged;

        /// <summary>
        /// Allows the Event to be 'shut off', collecting the changed options
        /// until notification is resumed.
        /// </summary>
        private ApplicationOptions.OptionNames m_optionsChanged;
        private bool m_suspended;
        public bool Suspended
        {
            get { return m_suspended; }
        }

        public enum ToolTipsStatus
        {
            On,
            DisabledOnly,
            Off
        }
        private ToolTipsStatus m_toolTips;
        public ToolTipsStatus ToolTips
        {
            get { return m_toolTips; }
            set 
            {
                if (m_toolTips == value)
                    return;

                m_toolTips = value;
                OnOptionsChanged(new OptionsChangedEventArgs(OptionNames.ToolTips));
            }
        }

        /// <summary>
        /// Get the Application Options singleton instance
        /// </summary>
        private static ApplicationOptions m_instance;
        public static ApplicationOptions Instance
        {
            get
            {
                // Created on first access and reused by every later call.
                if (m_instance == null)
                {
                    m_instance = new ApplicationOptions();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private ApplicationOptions()
        {
        }

        /// <summary>
        /// Event definitions
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnOptionsChanged(OptionsChangedEventArgs e)
        {
            if (!m_suspended)
            {
                if (OptionsChanged != null)
                    OptionsChanged(this, e);
            }
            else
            {
                // Accumulates flags: DefaultColours (1) then ToolTips (2) gives 3, so each option
                // appears once in the pending set however often it changed.
                m_optionsChanged = m_optionsChanged | e.OptionsChanged;
            }
        }

        public void SuspendNotification()
        {
            m_suspended = true;
        }

        public void ResumeNotification()
        {
            ResumeNotification(true);
        }

        public void ResumeNotification(bool notify)
        {
            // Cleared before raising, so the event below is dispatched rather than folded back
            // into the pending set.
            m_suspended = false;

            OptionNames changed = m_optionsChanged;
            m_optionsChanged = OptionNames.None;
            // With notify true the event is raised even when nothing changed, carrying
            // OptionNames.None.
            if (notify)
                OnOptionsChanged(new OptionsChangedEventArgs(changed));
        }

        public delegate void OptionsChangedEventHandler(object sender, OptionsChangedEventArgs e);
        public class OptionsChangedEventArgs
        {
            private OptionNames m_optionsChanged;
            public OptionNames OptionsChanged
            {
                get { return m_optionsChanged; }
            }

            public OptionsChangedEventArgs(OptionNames changed)
            {
                m_optionsChanged = changed;
            }
        }

        /// <summary>
        /// Each value is a distinct bit, so several options can be combined in one OptionsChanged
        /// value.
        /// </summary>
        [FlagsAttribute]
        public enum OptionNames
        {
            None = 0,

            DefaultColours = 1 << 0,
            ToolTips = 1 << 1
        }
    }
}
