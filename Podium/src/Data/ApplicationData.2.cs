/*
 * Application-wide holder for the current Podcast, reached through a lazily created singleton
 * whose private constructor leaves Instance as the only way to get one.
 */
using System.Diagnostics;
using Evdador.Xml.Podcasting;

namespace Evdador.Podium.Data {
    internal class ApplicationData {
        #region Data members

        private Podcast m_podcast;

        private static ApplicationData m_instance;

        #endregion

        #region Constructors

        private ApplicationData() {}

        #endregion

        #region Properties

        public Podcast Podcast {
            // DebuggerStepThrough makes the debugger step over these accessors.
            [DebuggerStepThrough]
            get {
                // Assigning null is allowed, and the next read then creates a fresh empty Podcast.
                if ( m_podcast == null ) {
                    m_podcast = new Podcast();
                }
                return m_podcast;
            }
            [DebuggerStepThrough]
            set { m_podcast = value; }
        }

        public static ApplicationData Instance {
            [DebuggerStepThrough]
            get {
                if ( m_instance == null ) {
                    m_instance = new ApplicationData();
                }
                return m_instance;
            }
        }

        #endregion
    }
}
