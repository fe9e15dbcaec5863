/*
 * Makes a button a drag source for an internet shortcut. The constructor hooks the button's own
 * MouseDown event, and the handler, once UrlTitle and Url are both non-empty, builds a DataObject
 * and starts a link drag. CreateUrlDataObject derives three formats from the two strings: a file
 * descriptor block, the shortcut file text and the raw URL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace Evdador.Forms
{
	[ToolboxBitmap( typeof( UrlDragButton ), "UrlDragButton.bmp" )]
	[ToolboxItem( true )]
	public class UrlDragButton : Button
	{

		#region Content

		private string m_urlTitle;
		public string UrlTitle
		{
			get
			{
				return m_urlTitle;
			}
			set
			{
				m_urlTitle = value;
			}
		}

		private string m_url;
		public string Url
		{
			get
			{
				return m_url;
			}
			set
			{
				m_url = value;
			}
		}

		#endregion Content

		#region Construction

		public UrlDragButton()
		{
			Cursor = Cursors.Hand;
			// This attaches a separate private handler that only shares its name with
			// Control.OnMouseDown; it does not override it.
			this.MouseDown += new MouseEventHandler( OnMouseDown );
		}

		#endregion Construction

		#region Handler

		private void OnMouseDown( object sender, MouseEventArgs e )
		{
			// A missing or empty title or URL starts no drag; a press of any mouse button
			// reaches the drag.
			if( String.IsNullOrEmpty( m_urlTitle ) )
				return;

			if( String.IsNullOrEmpty( m_url ) )
				return;

			DataObject dataObject = CreateUrlDataObject( m_urlTitle, m_url );
			DoDragDrop( dataObject, DragDropEffects.Link );
		}

		#endregion Handler

		#region Helper

		/// <summary>
		/// Every payload is ASCII-encoded, so characters outside ASCII become '?'. The 336-byte
		/// block takes the title plus ".url" from offset 76, which leaves room for 260 bytes; a
		/// longer name makes CopyTo throw ArgumentException. For example, title "Docs" fills
		/// offsets 76–83 with "Docs.url", and bytes not written stay zero.
		/// </summary>
		protected static DataObject CreateUrlDataObject( string urlTitle, string url )
		{
			byte[] urlTitleBytes = System.Text.Encoding.ASCII.GetBytes( urlTitle + ".url" );
			byte[] descriptor = new byte[336];

			urlTitleBytes.CopyTo( descriptor, 76 );

			descriptor[0] = 1;

			descriptor[4] = 64; descriptor[5] = 128;

			string internetShortcutText = "[InternetShortcut]" + System.Environment.NewLine +
			"URL=" + url + System.Environment.NewLine;
			byte[] internetShortcutTextBytes = System.Text.Encoding.ASCII.GetBytes( internetShortcutText );

			// Writes the encoded text length as a 4-byte int at offset 72. For url "abc" with a
			// two-character NewLine, the length is 18+2+4+3+2 = 29.
			BitConverter.GetBytes( internetShortcutTextBytes.Length ).CopyTo( descriptor, 72 );

			MemoryStream descriptorMemoryStream = new MemoryStream( descriptor );

			byte[] urlBytes = System.Text.Encoding.ASCII.GetBytes( url );
			MemoryStream urlMemoryStream = new MemoryStream( urlBytes );

			MemoryStream internetShortcutTextMemoryStream = new MemoryStream( internetShortcutTextBytes );

			DataObject dataObject = new DataObject();

			// Add our memory streams to the data object.
			dataObject.SetData( "FileGroupDescriptor", descriptorMemoryStream );
			dataObject.SetData( "FileContents", internetShortcutTextMemoryStream );
			dataObject.SetData( "UniformResourceLocator", urlMemoryStream );

			return dataObject;
		}

		#endregion

	}
}
