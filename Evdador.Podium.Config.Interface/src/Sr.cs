/*
 * Looks up localised strings and objects through one lazily created shared instance that wraps a
 * ResourceManager for the assembly's embedded resources. The first lookup builds that instance
 * under a lock and sets the UI culture of the calling thread once. All later calls reuse the
 * instance, and the formatting overload shortens long string arguments before formatting.
 */
namespace Evdador.Podium.Config.Interface {
    using System.Diagnostics;
    using System.Resources;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    ///   Provides access to localised strings. The strings provided depend on the current UI
    ///   culture at the time of each string's retrieval (see Thread.CurrentThread.CurrentUICulture 
    ///   on MSDN) and are retrieved from the embedded 
    ///   resource stream with the root name "Evdador.Podium.Config.Interface.LocalisedResources".
    /// </summary>
    internal sealed class Sr {
        
        static Sr m_instance;
        static object m_lock;
        ResourceManager m_resources;
        
        static object Lock {
             get {
                 if (m_lock == null)
                 {
                     object newObject = new object();
                     // CompareExchange stores only the first new object, so threads that race here
                     // all end up locking the same object.
                     Interlocked.CompareExchange(ref m_lock, newObject, null);
                 }

                 return m_lock;
             }
        }

        static Sr Instance {
             get {
                 if (m_instance == null) {
                     lock (Lock) {
                         // The second test inside the lock stops two threads that both passed the
                         // outer test from each building an instance.
                         if (m_instance == null) {
                             m_instance = new Sr();
                         }
                     }
                 }
                
                 return m_instance;
             }
        }
        
        static CultureInfo Culture {
             get {
                 // A null culture makes each ResourceManager lookup use the calling thread's
                 // CurrentUICulture at the time of that call.
                 return null;
             }
        }

        internal Sr() {
            m_resources = new ResourceManager("Evdador.Podium.Config.Interface.LocalisedResources", GetType().Assembly);
            InitialiseCurrentCulture();
        }

        private void InitialiseCurrentCulture() {
            // The UI culture starts as en-GB and switches to the thread's CurrentCulture only if a
            // resource set exists for that exact culture, since tryParents is false.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");           
            if ( m_resources.GetResourceSet( Thread.CurrentThread.CurrentCulture, true, false) != null )
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }
        }
        
        public static object GetObject( string name )
        {
            Sr sys = Sr.Instance;
            if (sys == null) 
                return null;

            return sys.m_resources.GetObject( name, Sr.Culture );
        }
        
        public static string GetString( string name)
        {
            Sr sys = Sr.Instance;
            if (sys == null) 
                return null;

            return sys.m_resources.GetString( name, Sr.Culture );
        }

        public static string GetString( string name, params object[] args )
        {
            Sr sys = Sr.Instance;
            if (sys == null) 
                return null;

            string res = sys.m_resources.GetString( name, Sr.Culture );
            if ( args != null && args.Length > 0 ) {
                for ( int i = 0; i < args.Length; i ++ ) {
                    string str = args[i] as string;
                    // A string argument longer than 1024 characters becomes its first 1021
                    // characters plus "...", exactly 1024 in total, and the caller's array is
                    // changed in place.
                    if ( str != null && str.Length > 1024 ) {
                        args[i] = str.Substring( 0, 1021 ) + "...";
                    }
                }
                return string.Format( CultureInfo.CurrentCulture, res, args );
            } else {
                // With no arguments the resource text is returned without formatting, so any
                // braces in it stay as written.
                Debug.Assert( res != null );
                return res;
            }
        }
    }
}
