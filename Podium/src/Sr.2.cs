/*
 * Gives static access to strings and objects in the LocalisedResources resource set through a
 * lazily created single instance. Culture is null, so ResourceManager looks values up for the
 * current UI culture.
 */
namespace Evdador.Podium
{
  using System.Reflection;
  using System.Globalization;
  using System.Resources;
  using System.Threading;

  /// <summary>
  /// <para>Digitises the access to the apps Local Resources via the LocalisedResources.resx File</para>
  /// </summary>
  internal sealed class Sr
  {
    #region Fields

    #region Static Classes

    static Sr m_instance;
    static object m_lock;

    #endregion Static Classes

    ResourceManager m_resources;

    #endregion Fields

    #region Constructors
    internal Sr()
    {
      m_resources = new ResourceManager("Evdador.Podium.LocalisedResources", GetType().Assembly);
    }

    #endregion Constructors
    #region Properties

    #region Static Properties

    static object Lock
    {
      // Separate lock only because FxCop wants it.
      get
      {
        if (m_lock == null)
        {
          object obj = new object();
          // If two threads race, CompareExchange stores only the first object, so every caller
          // ends up locking on the same instance.
          Interlocked.CompareExchange(ref m_lock, obj, null);
        }
        return m_lock;
      }
    }

    // Handles the .Net Singleton
    static Sr Instance
    {
      get
      {
        // The second null check inside the lock stops two racing threads from both creating an
        // instance.
        if (m_instance == null)
        {
          lock (Lock)
          {
            if (m_instance == null)
            {
              m_instance = new Sr();
            }
          }
        }
        return m_instance;
      }
    }

    static CultureInfo Culture
    {
      get { return null; }
    }

    #endregion Static Properties

    #endregion Properties

    #region Methods

    #region Static Methods

    // Handles the public methods

    public static object GetObject(string name)
    {
      Sr sr = Instance;
      if (sr == null)
      {
        return null;
      }
      else
      {
        return sr.m_resources.GetObject(name, Sr.Culture);
      }
    }

    public static string GetString(string name)
    {
      Sr sr = Instance;
      if (sr == null)
      {
        return null;
      }
      else
      {
        return sr.m_resources.GetString(name, Sr.Culture);
      }
    }

    public static string GetString(string name, params object[] args)
    {
      Sr sr = Instance;
      if (sr == null)
      {
        return null;
      }
      string str = sr.m_resources.GetString(name, Sr.Culture);
      // Each string argument longer than 1024 characters is cut to 1021 characters plus "...",
      // 1024 in all. This is written back into the args array itself.
      if (args != null && args.Length > 0)
      {
        for (int i = 0; i < args.Length; i++)
        {
          string text = args[i] as string;
          if (text != null && text.Length > 1024)
          {
            args[i] = text.Substring(0, 1021) + "...";
          }
        }
        // Formatting uses the current culture, while the pattern itself was looked up through the
        // UI culture.
        return string.Format(CultureInfo.CurrentCulture, str, args);
      }
      return str;
    }
    #endregion Static Methods

    #endregion Methods

  }
}
