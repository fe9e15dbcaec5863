/*
 * Holds one process-wide application font, lets it be chosen only from a fixed list of preferred
 * family names that are installed and usable, and saves the choice as XML in the per-user
 * application data folder. Construction picks a default font from the first usable listed family,
 * falling back to the generic sans-serif family when none is usable. The Font property checks
 * every assignment against the cached list of usable names, then clears that cache and raises
 * FontChanged. Loading and saving go through XmlSerializer, which writes only XmlFont, a name,
 * size and style wrapper that converts to and from a real Font.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Evdador.Forms;
using Evdador.Maths;
using Evdador.Drawing;
using Evdador.Diagnostics;
using Evdador.Media;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
namespace Evdador.Podium
{
    /// <summary>
    /// A single instance is reached through Instance, and the private constructor builds
    /// DefaultFont before any caller can read Font.
    /// </summary>
    public sealed class ApplicationFonts
    {
        public event EventHandler FontChanged;
        /// <summary>
        /// The serialized form of Font, written as a Font element. Reading it snapshots the current
        /// Font, and assigning it rebuilds a Font and passes it through the Font setter, so an
        /// unusable or unlisted family throws.
        /// </summary>
        [XmlElement("Font")]
        public XmlSerializableFont XmlFont 
        { 
            get 
            {
                return XmlSerializableFont.FromFont(Font);

            } 
            set
            {
               Font=value.ToFont();
            }
        
        }
        public class XmlSerializableFont
        {
            string m_fontName;
            float m_fontSize;
            FontStyle m_fontStyle;
            public string FontName 
            { 
                get
                {
                    return m_fontName;

                }
                set
                {
                    m_fontName=value;
                }
            
            }
            public float FontSize 
            { 
                get 
                {
                    return m_fontSize;
                } 
                set
                {
                    m_fontSize=value;

                }
            
            }
            public FontStyle FontStyle 
            { 
                get 
                {
                    return m_fontStyle;

                } 
                set
                {
                    m_fontStyle=value;

                }
            
            }

            public static XmlSerializableFont FromFont(Font font)
            {
                return new XmlSerializableFont { FontName = font.Name, FontSize = font.Size, FontStyle = font.Style };
            }

            public Font ToFont()
            {
                return ToFont(this);
            }

            /// <summary>
            /// Constructing a Font with an unknown family name does not throw in System.Drawing; it
            /// yields a different family, so the name is compared afterwards. On a mismatch the
            /// unwanted font is disposed before ArgumentException is thrown. For example, a saved
            /// name whose family has since been uninstalled comes back under another name and is
            /// rejected.
            /// </summary>
            public static Font ToFont(XmlSerializableFont xmlSerializableFont)
            {
                Font font = new Font(xmlSerializableFont.FontName, xmlSerializableFont.FontSize, xmlSerializableFont.FontStyle);
                if (font.Name != xmlSerializableFont.FontName)
                {
                    font.Dispose();
                    throw new ArgumentException();
                }
                return font;
            }

            /// <summary>
            /// XmlSerializer needs this parameterless constructor so it can create the object
            /// before setting its three properties.
            /// </summary>
            public XmlSerializableFont()
            {
            }
        }
        /// <summary>
        /// Handlers receive a null sender, not the instance.
        /// </summary>
        void OnFontChanged(EventArgs e)
        {
            if (FontChanged != null)
            {
                FontChanged(null, e);
            }
        }
        /// <summary>
        /// Holds the usable entries of SupportedFontNames in list order.
        /// GetSupportedInstalledFontNames builds it lazily, and each Font assignment resets it to
        /// null so the next query rescans the installed fonts.
        /// </summary>
        string[] m_cachedSupportedInstalledFontNames;
        /// <summary>
        /// This is the preference order: the first entry that is installed and usable becomes
        /// DefaultFont.
        /// </summary>
        private static readonly string[] SupportedFontNames = new string[]{
										 "Avant Garde Book", 
										 "Century Gothic", 
										 "Verdana", 
										 "Arial",
                                         "SassoonPrimaryType",
                                         "SassoonPrimaryInfant",
                                         "Comic Sans MS"
									  };
        Font m_defaultFont;
        [XmlIgnore]
        public Font DefaultFont { get { return m_defaultFont; } private set { m_defaultFont = value; } }
        [XmlIgnore]
        public float DefaultFontSize { get { return 12F; } }
        [XmlIgnore]
        public FontStyle DefaultFontStyle { get { return FontStyle.Regular; } }
        static ApplicationFonts m_instance;
        static object m_lock;
        /// <summary>
        /// Creates the shared lock object lazily. CompareExchange stores newLock only while m_lock
        /// is still null, so all racing threads return the one object that won.
        /// </summary>
        static object Lock
        {
            [DebuggerStepThrough]
            get
            {
                if (m_lock == null)
                {
                    object newLock = new object();
                    Interlocked.CompareExchange(ref m_lock, newLock, null);
                }
                return m_lock;
            }
        }
        /// <summary>
        /// Uses double-checked locking: the outer null test skips the lock once the instance
        /// exists, and the inner test stops a thread that waited on the lock from building a second
        /// instance.
        /// </summary>
        public static ApplicationFonts Instance
        {
            [DebuggerStepThrough]
            get
            {
                if (m_instance == null)
                {
                    lock (Lock)
                    {
                        if (m_instance == null)
                        {
                            m_instance = new ApplicationFonts();
                        }
                    }
                }
                return m_instance;
            }
        }
        private ApplicationFonts()
        {
            CreateDefaultFont();
        }
        /// <summary>
        /// For example, with only Verdana and Arial usable the list is {Verdana, Arial} and the
        /// default is Verdana at 12 point regular. With none usable, the generic sans-serif family
        /// is used, which the Font setter accepts without checking the list.
        /// </summary>
        void CreateDefaultFont()
        {
            string[] supportedFontNames = GetSupportedInstalledFontNames();
            if (supportedFontNames.Length == 0)
            {
                supportedFontNames = new string[] { FontFamily.GenericSansSerif.Name };
            }
            string defaultFontName = supportedFontNames[0];
            DefaultFont = new Font(defaultFontName, DefaultFontSize, DefaultFontStyle);
        }
        [XmlIgnore]
        public Font Font
        {
            [DebuggerStepThrough]
            get
            {
                // On first read the default goes through the setter, so it is checked, the name
                // cache is cleared and FontChanged is raised once.
                if (m_font == null)
                {
                    lock (Lock)
                    {
                        if (m_font == null)
                        {
                            m_font = DefaultFont;
                            Font = m_font;
                        }
                    }
                }
                return m_font;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The generic sans-serif family is exempt because CreateDefaultFont falls back to
                // it when no listed family is usable. Any other name must match a usable listed
                // name exactly, or the assignment throws and the current font is kept.
                if (value.Name != FontFamily.GenericSansSerif.Name)
                {
                    if (!GetSupportedInstalledFontNames(value.Name))
                    {
                        throw new ArgumentOutOfRangeException("value");
                    }
                }
                // The cache is cleared only after the check passes, which forces the next name
                // query to rescan.
                m_cachedSupportedInstalledFontNames = null;
                m_font = value;
                OnFontChanged(EventArgs.Empty);
            }
        }
        Font m_font;
        /// <summary>
        /// Returns the cached array itself, so all callers share it. Each installed family whose
        /// name exactly matches a listed one is test-constructed at the default size and style, and
        /// an ArgumentException leaves it marked unusable. Results come out in SupportedFontNames
        /// order, not in installation order.
        /// </summary>
        public string[] GetSupportedInstalledFontNames()
        {
            if (m_cachedSupportedInstalledFontNames != null)
            {
                return m_cachedSupportedInstalledFontNames;
            }
            bool[] available = new bool[SupportedFontNames.Length];
            System.Drawing.Text.InstalledFontCollection installedFontCollection = new System.Drawing.Text.InstalledFontCollection();
            foreach (FontFamily fontFamily in installedFontCollection.Families)
            {
                int supportedFontNameIndex = GetSupportedFontNameIndex(fontFamily.Name);
                if (supportedFontNameIndex != -1)
                {
                    try
                    {
                        Font testFont = new Font(fontFamily.Name, DefaultFontSize, DefaultFontStyle);
                        testFont.Dispose();
                        available[supportedFontNameIndex] = true;
                    }
                    catch (ArgumentException)
                    {

                    }
                }
            }
            installedFontCollection.Dispose();
            List<string> availableSupportedFonts = new List<string>();
            for (int i = 0, count = available.Length; i < count; i++)
            {
                bool isAvailable = available[i];
                if (isAvailable)
                {
                    availableSupportedFonts.Add(SupportedFontNames[i]);
                }
            }
            m_cachedSupportedInstalledFontNames = availableSupportedFonts.ToArray();
            return m_cachedSupportedInstalledFontNames;
        }
        /// <summary>
        /// Reports whether fontName is one of the usable listed names, using an exact,
        /// case-sensitive comparison against the cached list.
        /// </summary>
        bool GetSupportedInstalledFontNames(string fontName)
        {
            string[] installedFontFamilyNames = GetSupportedInstalledFontNames();
            foreach (string installedFontFamilyName in installedFontFamilyNames)
            {
                if (installedFontFamilyName == fontName)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs a linear search over SupportedFontNames and returns -1 when the name is not listed.
        /// </summary>
        int GetSupportedFontNameIndex(string fontName)
        {
            int index = -1;
            for (int i = 0, count = SupportedFontNames.Length; i < count; i++)
            {
                string supportedFontName = SupportedFontNames[i];
                if (fontName == supportedFontName)
                {
                   index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// The default is set first, so anything the catch swallows leaves the default in place: a
        /// missing or unreadable file, malformed XML, or a saved font that fails the setter's
        /// checks.
        /// </summary>
        public void LoadFromUserSettings()
        {
            Font = DefaultFont;
            string dataDirectory = System.Windows.Forms.Application.UserAppDataPath;
            string fontConfigPath = Path.Combine(dataDirectory, "ApplicationFonts.config");
            StreamReader fontConfiguration = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ApplicationFonts));
                fontConfiguration = new StreamReader(fontConfigPath);
                // DTDs are prohibited and no resolver is set, so the reader rejects document type
                // declarations and resolves no external resources.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(fontConfiguration, readerSettings))
                {
                    ApplicationFonts applicationFonts = (ApplicationFonts)serializer.Deserialize(reader);
                    // Only the font of the deserialized object is copied; Instance keeps referring
                    // to this object.
                    Font = applicationFonts.Font;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (fontConfiguration != null)
                {
                    fontConfiguration.Close();
                }
            }
            
        }
        /// <summary>
        /// Skips saving when the current font is not a usable listed family, such as the generic
        /// sans-serif fallback when its name is not in the list, so such a font is never written to
        /// the file.
        /// </summary>
        public void SaveToUserSettings()
        {
            if(!GetSupportedInstalledFontNames(Font.Name))
            {
                return;
            }
            string dataDirectory = System.Windows.Forms.Application.UserAppDataPath;
            string fontConfigPath = Path.Combine(dataDirectory, "ApplicationFonts.config");
            StreamWriter fontConfiguration = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ApplicationFonts));
                // Append is false, so an existing file is overwritten. Any error is swallowed, and
                // the finally block closes the writer.
                fontConfiguration = new StreamWriter(fontConfigPath, false);
                serializer.Serialize(fontConfiguration, this);
            }
            catch (Exception)
            {

            }
            finally
            {
                if (fontConfiguration != null)
                {
                    fontConfiguration.Close();
                }
            }
        }
    }
}
