/*
 * Static helpers over the Windows Forms clipboard for plain text and two serializable payload
 * types, one for chapters and one for sounds. Each payload type registers its own clipboard format
 * under its full type name. Callers use the Contains checks before fetching, AddObject to store an
 * item under a format name, and GetObject to read it back and cast it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Evdador.DirectShow;

namespace Evdador.Podium.Controller
{
    internal class ClipboardManager
    {
        #region Helpers

        public static bool ContainsText
        {
            get
            {
                // GetDataObject can return null when the clipboard holds nothing, so each check
                // treats null as absent.
                IDataObject clipboardData = Clipboard.GetDataObject();
                if (clipboardData == null)
                {
                    return false;
                }

                return clipboardData.GetDataPresent(DataFormats.Text);
            }
        }

        public static bool ContainsChapter
        {
            get
            {
                IDataObject clipboardData = Clipboard.GetDataObject();
                if (clipboardData == null)
                {
                    return false;
                }

                return clipboardData.GetDataPresent(ChapterClipboardObject.Format.Name);
            }
        }

        public static bool ContainsSound
        {
            get
            {
                IDataObject clipboardData = Clipboard.GetDataObject();
                if (clipboardData == null)
                {
                    return false;
                }

                return clipboardData.GetDataPresent(SoundClipboardObject.Format.Name);
            }
        }
        #endregion

        public static void Clear()
        {            
            Clipboard.Clear();
        }

        /// <summary>
        /// Replaces the whole clipboard content with this single item. Passing true keeps the data
        /// available after the application exits.
        /// </summary>
        public static void AddObject(object item, string format)
        {
            DataObject clipboardObject = new DataObject();
            clipboardObject.SetData(format, item);
            Clipboard.SetDataObject(clipboardObject, true);
        }

        public static T GetObject<T>(string format)
        {
            IDataObject clipboardData = Clipboard.GetDataObject();
            if (clipboardData == null)
            {
                return default(T);
            }
            // If the format is absent, GetData returns null. That casts to null for reference
            // types, but throws for value types.
            return (T)clipboardData.GetData(format);
        }

        public static T GetObject<T>(DataFormats.Format format)
        {
            return GetObject<T>(format.Name);
        }
        
        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void OutputClipboardObjects()
        {
            IDataObject clipboardData = Clipboard.GetDataObject();
            if (clipboardData == null)
            {
                return;
            }

            string[] formats = clipboardData.GetFormats(true);
            if (formats.Length == 0)
            {
                return;
            }

            foreach (string format in formats)
            {
            }
        }


        #region Supporting Classes

        /// <summary>
        /// Marked Serializable so the payload can be stored on the clipboard as serialized data
        /// under its custom format.
        /// </summary>
        [Serializable]
        public class ChapterClipboardObject
        {
            //Create the format object to use throughout the application
            private static DataFormats.Format m_format = DataFormats.GetFormat(typeof(ClipboardManager.ChapterClipboardObject).FullName);
            public static DataFormats.Format Format
            {
                get { return m_format; }
            }

            public string Name { get; set; }
            public List<String> Actors { get; set; }
            public List<KeyValuePair<int, string>> Lines { get; set; }
            public float FontSize { get; set; }
            public TimelineData TimelineData { get; set; }
        }

        [Serializable]
        public class SoundClipboardObject
        {
            //Create the format object to use throughout the application
            private static DataFormats.Format m_format = DataFormats.GetFormat(typeof(ClipboardManager.SoundClipboardObject).FullName);
            public static DataFormats.Format Format
            {
                get { return m_format; }
            }

            public TimelineData TimelineData { get; set; }
        }

        #endregion
    }
}
