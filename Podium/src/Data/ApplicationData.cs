/*
 * Holds one shared ApplicationData, created on first access to Instance, whose Podcast property is
 * never returned as null.
 */
using System.Diagnostics;
using Evdador.Xml.Podcasting;

namespace Evdador.Podium.Data
{
    internal class ApplicationData
    {
        private Podcast m_podcast;

        public Podcast Podcast
        {
            [DebuggerStepThrough]
            get
            {
                // A null Podcast, whether never set or assigned null through the setter, is
                // replaced by a new empty Podcast on the next read.
                if (m_podcast == null)
                    m_podcast = new Podcast();

                return m_podcast;
            }

            [DebuggerStepThrough]
            set { m_podcast = value; }
        }

        private static ApplicationData m_instance;
        public static ApplicationData Instance
        {
            [DebuggerStepThrough]
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ApplicationData();
                }

                return m_instance;
            }
        }

        private ApplicationData()
        {

        }
    }
}
