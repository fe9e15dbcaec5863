/*
 * Wraps the Windows Forms clipboard for the authoring tool: format checks, clearing, storing an
 * object under one format name, and reading it back cast to a type. Two nested serializable
 * classes carry the chapter and sound data that are copied. Each registers a clipboard format
 * named after its own full type name. The Contains checks use that format name, and AddObject and
 * GetObject take it as their format argument. Only one format is on the clipboard after AddObject,
 * because it replaces the whole clipboard content with a new data object.
 */
using System;
using System.Windows.Forms;
using Evdador.DirectShow;

namespace Evdador.Podium.Controller
{
	internal class ClipboardManager
	{
		#region Constructors
		
		public ClipboardManager()
		{
			
		}
		
		#endregion
		
		#region ClipboardManager : Properties
		
		/// <summary>
		/// Gets a value indicating whether text can be pasted from the clipboard.
		/// </summary>
		/// <value><c>true</c> if text data is available from the <see cref="Clipboard"/>; otherwise, <c>false</c>.</value>
		public static bool ContainsText
		{
			get
			{
				// GetDataObject returns null when the clipboard holds nothing, so each property
				// checks for that before asking for a format.
				IDataObject retrievedObject = Clipboard.GetDataObject();
				
				if (retrievedObject == null)
				{
					return false;
				}
				
				return retrievedObject.GetDataPresent(DataFormats.Text);
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the copied <see cref="Chapter"/> data can be pasted from the clipboard.
		/// </summary>
		/// <value><c>true</c> if <see cref="Chapter"/> data (in a recognized format) is available from the <see cref="Clipboard"/>; otherwise, <c>false</c>.</value>
		public static bool ContainsChapter
		{
			get
			{
				IDataObject retrievedObject = Clipboard.GetDataObject();
				
				if (retrievedObject == null)
				{
					return false;
				}
				
				// Tests for the custom format registered in ChapterClipboardObject's static
				// constructor, not for the object's type.
				return retrievedObject.GetDataPresent(ChapterClipboardObject.Format.Name);
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the copied <see cref="TimelineData"/> data can be pasted from the clipboard.
		/// </summary>
		/// <value><c>true</c> if <see cref="TimelineData"/> data (in a recognized format) is available from the <see cref="Clipboard"/>; otherwise, <c>false</c>.</value>
		public static bool ContainsSound
		{
			get
			{
				IDataObject retrievedObject = Clipboard.GetDataObject();
				
				if (retrievedObject == null)
				{
					return false;
				}
				
				return retrievedObject.GetDataPresent(SoundClipboardObject.Format.Name);
			}
		}
				
		#endregion
		
		#region ClipboardManager : Application Clipboard Data Manipulation Methods
		
		/// <summary>
		/// Clears all data from the system <see cref="Clipboard"/>.
		/// </summary>
		public static void Clear()
		{
			Clipboard.Clear();
		}
		
		/// <summary>
		/// Adds the specified object to the <see cref="Clipboard"/> using the specified format.
		/// </summary>
		/// <param name="item">The data to add to the <see cref="Clipboard"/>.</param>
		/// <param name="format">The name of the format of the data type to add to the <see cref="Clipboard"/>.</param>
		public static void AddObject(object item, string format)
		{
			// A fresh DataObject means any earlier clipboard content in other formats is replaced,
			// not added to.
			DataObject clipboardDataObject = new DataObject();
			
			clipboardDataObject.SetData(format, item);
			
			// Passing true keeps the data on the clipboard after the application exits. This is
			// why the stored objects must be serializable.
			Clipboard.SetDataObject(clipboardDataObject, true);
			
			// The call is compiled only in DEBUG builds because of the Conditional attribute on
			// OutputClipboardObjects.
			OutputClipboardObjects();
		}
		
		/// <summary>
		/// Retrieves the specified format's clipboard data from <see cref="Clipboard"/>.
		/// </summary>
		/// <param name="format">The name of the format of the data to retrieve from <see cref="Clipboard"/>.</param>
		/// <returns>The retrieved format of data object requested, or <code>null</code> if no data is available from <see cref="Clipboard"/> in the specified format.</returns>
		public static T GetObject<T>(string format)
		{
			IDataObject retrievedObject = Clipboard.GetDataObject();
			
			if (retrievedObject == null)
			{
				return default(T);
			}
			
			// GetData returns the object stored under that format name, and the cast to T throws
			// if it holds another type.
			return (T)retrievedObject.GetData(format);
		}
		
		/// <summary>
		/// Retrieves the specified format's clipboard data from <see cref="Clipboard"/>.
		/// </summary>
		/// <param name="format">The format of the data to retrieve from <see cref="Clipboard"/>.</param>
		/// <returns>The retrieved format of data object requested, or <code>null</code> if no data is available from <see cref="Clipboard"/> in the specified format.</returns>
		public static T GetObject<T>(DataFormats.Format format)
		{
			// Lets callers pass the Format property of a clipboard object class directly.
			return GetObject<T>(format.Name);
		}
		
		#endregion
	
		#region ClipboardManager : Debugging Methods
		
		/// <summary>
		/// Calls to this method are removed from non-DEBUG builds.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void OutputClipboardObjects()
		{
			IDataObject retrievedObject = Clipboard.GetDataObject();
			
			if (retrievedObject == null)
			{
				return;
			}
			
			// Passing true also lists formats the data can be converted to, not only those stored
			// directly.
			String[] formats = retrievedObject.GetFormats(true);
			
			if (formats.Length == 0)
			{
				return;
			}
			
			foreach (String formatName in formats)
			{
			}
		}
		
		#endregion
		
		#region ClipboardManager : Embedded Classes
		
		/// <summary>
		/// Represents all of the necessary data that gets serialized for a chapter copy operation.
		/// </summary>
		[Serializable()]
		public class ChapterClipboardObject
		{
			/// <summary>
			/// Shared by all instances and set once by the static constructor, before any member of
			/// the class is first used.
			/// </summary>
			private static DataFormats.Format	m_format;
			private String						m_name;
			private System.Collections.Generic.List<string> m_actors;
			/// <summary>
			/// Dialogue lines as integer and text pairs; Actors holds the actor definitions these
			/// lines refer to.
			/// </summary>
			private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int,string>> m_lines;
			private Single						m_fontSize;
			/// <summary>
			/// Composition data of the chapter's media, copied so a pasted chapter keeps its media
			/// layout.
			/// </summary>
			private CompositionData				m_compositionData;
			
			/// <summary>
			/// Gets the <see cref="T:DataFormats.Format"/> for this clipboard object type.
			/// </summary>
			public static DataFormats.Format Format
			{
				get
				{
					return m_format;
				}
			}
			
			/// <summary>
			/// Gets or sets the name.
			/// </summary>
			public String Name
			{
				get
				{
					return m_name;
				}
				set
				{
					m_name = value;
				}
			}
			
			/// <summary>
			/// Gets or sets the definition of actors that are referenced by the lines in the episode.
			/// </summary>
			public System.Collections.Generic.List<string> Actors
			{
				get
				{
					return m_actors;
				}
				set
				{
					m_actors = value;
				}
			}
			
			/// <summary>
			/// Gets or sets the lines of dialogue.
			/// </summary>
			public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int,string>> Lines
			{
				get
				{
					return m_lines;
				}
				set
				{
					m_lines = value;
				}
			}						

			/// <summary>
			/// Gets or sets the size of the font to be used for this episode's subtitle text.
			/// </summary>
			public Single FontSize
			{
				get
				{
					return m_fontSize;
				}
				set
				{
					m_fontSize = value;
				}
			}

			/// <summary>
			/// Gets or sets the composition data of the chapter's media.
			/// </summary>
			public CompositionData CompositionData
			{
				get
				{
					return m_compositionData;
				}
				set
				{
					m_compositionData = value;
				}
			}
			
			static ChapterClipboardObject()
			{
				// GetFormat registers the name with Windows the first time it is seen and returns
				// the same format for later calls. Every process using this type therefore agrees
				// on the format.
				m_format = DataFormats.GetFormat(typeof(ChapterClipboardObject).FullName);
			}
		}
		

		
		/// <summary>
		/// Represents all of the necessary data that gets serialized for a sound copy operation.
		/// </summary>
		[Serializable()]
		public class SoundClipboardObject
		{
			private static DataFormats.Format	m_format;
			private TimelineData				m_TimelineData;
			/// <summary>
			/// A duration in ticks carried with the copied timeline data; its use is up to the code
			/// that pastes it.
			/// </summary>
			private long						m_DurationAfter;
			
			/// <summary>
			/// Gets the <see cref="T:DataFormats.Format"/> for this clipboard object type.
			/// </summary>
			public static DataFormats.Format Format
			{
				get
				{
					return m_format;
				}
			}
			
			/// <summary>
			/// Gets or sets the <see cref="T:TimelineData"/> for the <see cref="Chapter"/>.
			/// </summary>
			public TimelineData TimelineData
			{
				get
				{
					return m_TimelineData;
				}
				set
				{
					m_TimelineData = value;
				}
			}
	
			public long	DurationAfter
			{
				get
				{
					return m_DurationAfter;
				}
				set
				{
					m_DurationAfter = value;
				}
					
			}
					
			static SoundClipboardObject()
			{
				// The format name is the type's full name, so it is distinct from
				// ChapterClipboardObject's format.
				m_format = DataFormats.GetFormat(typeof(SoundClipboardObject).FullName);
			}
		}
		
		#endregion
    }
}
