/*
 * Looks up localised strings and objects from the LocalisedResources set in this assembly through
 * one shared instance. The static getters create that instance on first use under a lock. They
 * pass a null culture, which makes ResourceManager use the current UI culture. The formatting
 * overload shortens long string arguments, then formats with the current culture.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Evdador.Podium
{
    sealed class Sr
    {
        internal Sr()
        {
            m_resources = new ResourceManager("Evdador.Podium.LocalisedResources", GetType().Assembly);
        }

        private static Sr m_instance;
        /// <summary>
        /// Created on first use by Lock; CompareExchange stores only the first object, so threads
        /// that race still all lock on the same one.
        /// </summary>
        private static object m_lock;
        private ResourceManager m_resources;

        private static object Lock
        {
            get
            {
                if (m_lock == null)
                {
                    object oNewLock = new object();
                    Interlocked.CompareExchange(ref m_lock, oNewLock, null);
                }

                return m_lock;
            }
        }

        private static Sr Instance
        {
            get
            {
                if (m_instance == null)
                {
                    lock (Lock)
                    {
                        // Checked again inside the lock, so two threads that both saw null build
                        // only one instance.
                        if (m_instance == null)
                        {
                            m_instance = new Sr();
                        }
                    }
                }

                return m_instance;
            }
        }

        private static CultureInfo Culture
        {
            get { return null; }
        }

        public static object GetObject(string name)
        {
            Sr sys = Instance;
            return (sys == null) ? (null) : sys.m_resources.GetObject(name, Culture);
        }

        public static string GetString(string name)
        {
            Sr sys = Instance;
            return (sys == null) ? (null) : sys.m_resources.GetString(name, Culture);
        }

        /// <summary>
        /// Strings over 1024 characters become their first 1021 plus "...", 1024 in all, and the
        /// shortened value is written into the args array the caller passed. With no args the
        /// resource text is returned unformatted, so any braces in it are left as they are.
        /// </summary>
        public static string GetString(string name, params object[] args)
        {
            Sr sys = Instance;
            if (sys == null)
                return (null);
            string res = sys.m_resources.GetString(name, Culture);

            if (args != null && args.Length > 0)
            {

                for (int i = 0; i < args.Length; i++)
                {
                    string str = args[i] as string;
                    if (str != null && str.Length > 1024)
                        args[i] = str.Substring(0, 1021) + "...";
                }

                return string.Format(CultureInfo.CurrentCulture, res, args);
            }
            else
            {

                return res;
            }
        }
    };
}
