/*
 * Keeps one shared set of application settings (default colours, tooltip mode and the file types
 * for publishing, recording, internal work and saving) and raises OptionsChanged when one of them
 * takes a new value. Every setter compares before storing, so assigning the current value raises
 * nothing. Callers can wrap a batch of changes in SuspendNotification and ResumeNotification.
 * While notification is suspended, the names of the changed options are merged into one flag set
 * and sent as a single event on resume.
 */
using System;
using Evdador.DirectShow;
using System.Runtime.CompilerServices;


namespace Evdador.Podium.Options
{
	internal class ApplicationOptions
	{
		#region Events

		public event OptionsChangedEventHandler OptionsChanged;

		#endregion
		

		#region Types

		#region Public Event Args Class

		/// <summary>
		/// The event args that gets sent to the options changed event handlers
		/// </summary>
		public class OptionsChangedEventArgs
		{
            #region Member Variables

            private OptionNames m_optionsChanged;

            #endregion


            #region Properties

            /// <summary>
            /// After a resumed batch this can hold several flags at once, so a handler looking for
            /// one option needs a bitwise test, not an equality check.
            /// </summary>
            public OptionNames OptionsChanged { get { return m_optionsChanged; } }

            #endregion


            #region Constructor

            public OptionsChangedEventArgs(OptionNames changed)
			{
				m_optionsChanged = changed;
			}

            #endregion
		}

		#endregion


        #region Event Handlers

        public delegate void OptionsChangedEventHandler(object sender,
             OptionsChangedEventArgs e);

        #endregion

        #region Enums
        
        public enum ToolTipsStatus
        {
            On,
            DisabledOnly,
            Off,
            OnExceptTab
        }


        /// <summary>
        /// Each value is a distinct bit so options can be combined; for example ToolTips (0x02)
        /// with RecordFileType (0x08) gives 0x0A.
        /// </summary>
        [Flags]
        public enum OptionNames
        {
            None = 0x00,
            DefaultColours = 0x01,
            ToolTips = 0x02,
            PublishFileType = 0x04,
            RecordFileType = 0x08,
            InternalFileType = 0x10,
            SaveFileType = 0x20
        }

        #endregion
		
		#endregion


		#region Private Member Variables
		
		private bool m_suspended;
        /// <summary>
        /// Collects the options changed while notification is suspended, which ResumeNotification
        /// then reports in one event.
        /// </summary>
        private OptionNames m_optionsChanged;

        private bool m_defaultColours;
        private ToolTipsStatus m_toolTips;
        private FileType m_publishFileType;
        private FileType m_recordFileType;
        private FileType m_internalFileType;
        private FileType m_saveFileType;
        private bool m_optimiseSave;

		#endregion


		#region Singleton

		private static ApplicationOptions m_instance;

		public static ApplicationOptions Instance
		{
			get
			{
				// Creates the instance on first access; every later call returns the same object,
				// so all listeners share these settings.
				if (m_instance == null)
				{
                    m_instance = new ApplicationOptions();
				}
				return m_instance;
			}
		}

		/// <summary>
		/// Starting values are Microsoft for the internal and record types, Rtj for saving, Wmv for
		/// publishing, and save optimisation on; DefaultColours starts false and ToolTips starts On
		/// from the field defaults.
		/// </summary>
		private ApplicationOptions()
		{
            m_internalFileType = FileType.Microsoft;
            m_recordFileType = FileType.Microsoft;
            m_saveFileType = FileType.Rtj;
            m_optimiseSave = true;
            m_publishFileType = FileType.Wmv;
		}


		#endregion


		#region Properties
		
		public bool Suspended 
		{
			get { return m_suspended; }
		}

        public bool DefaultColours
        {
            get { return m_defaultColours; }

            set
            {
                if (m_defaultColours != value)
                {
                    m_defaultColours = value;

                    OnOptionsChanged(new OptionsChangedEventArgs(
                        OptionNames.DefaultColours));
                }
            }
        }


        public ToolTipsStatus ToolTips
        {
            get { return m_toolTips; }
            set 
            {
                if (m_toolTips != value)
                {
                    m_toolTips = value;

                    OnOptionsChanged(new OptionsChangedEventArgs(
                        OptionNames.ToolTips));
                }
            }
        }


        public FileType PublishFileType
        {
            get { return m_publishFileType; }

            set 
            {
                if (!m_publishFileType.Equals(value))
                {
                    m_publishFileType = value;

                    OnOptionsChanged(new OptionsChangedEventArgs(
                        OptionNames.PublishFileType));
                }
            }
        }


        public FileType RecordFileType
        {
            get { return m_recordFileType; }

            set 
            {
                if (!m_recordFileType.Equals(value))
                {
                    m_recordFileType = value;

                    OnOptionsChanged(new OptionsChangedEventArgs(
                        OptionNames.RecordFileType));
                }
            }
        }


        public FileType InternalFileType
        {
            get { return m_internalFileType; }

            set 
            {
                if (m_internalFileType != value)
                {
                    m_internalFileType = value;

                    OnOptionsChanged(new OptionsChangedEventArgs(
                        OptionNames.InternalFileType));
                }
            }
        }


        public FileType SaveFileType
        {
            get { return m_saveFileType; }

            set 
            {
                if (!m_saveFileType.Equals(value))
                {
                    m_saveFileType = value;
                    // Choosing a different save type turns OptimiseSave off; it starts true and no
                    // member of this class sets it back.
                    m_optimiseSave = false;

                    OnOptionsChanged(new OptionsChangedEventArgs(
                        OptionNames.SaveFileType));
                }
            }
        }


        public bool OptimiseSave
        {
            get { return m_optimiseSave; }
        }


        #endregion

        #region Event Methods

        protected virtual void OnOptionsChanged(OptionsChangedEventArgs e)
        {
            // While suspended, the event is not raised and the option's bit is ORed into the
            // pending set instead, so changing the same option twice is recorded once.
            if (!m_suspended)
            {
                // The null check skips raising when nobody has subscribed.
                if (OptionsChanged != null)
                {
                    OptionsChanged(this, e);
                }
            }
            else
            {
                m_optionsChanged |= e.OptionsChanged;
            }
        }

        #endregion
 
        #region Methods



        public void SuspendNotification()
        {
            m_suspended = true;
        }

        public void ResumeNotification()
        {
            ResumeNotification(true);
        }

        /// <summary>
        /// Clears the suspended state before raising, so the event goes to listeners rather than
        /// back into the pending set. With notify true, the event carries every option changed
        /// during suspension, or None if nothing changed. With notify false, no event is raised.
        /// </summary>
        public void ResumeNotification(bool notify)
        {
            m_suspended = false;
            OptionNames changed = m_optionsChanged;
            m_optionsChanged = OptionNames.None;

            if (notify)
            {
                OnOptionsChanged(new OptionsChangedEventArgs(changed));
            }
        }

        #endregion
    }
}
