/*
 * Starts a drag when the button is pressed. The drag offers the configured address both as raw
 * text and as a virtual internet shortcut file named after UrlTitle. CreateUrlDataObject builds
 * the three data formats from the title and address, and OnMouseDown hands them to DoDragDrop with
 * link as the only allowed effect.
 */
using System;
using System.ComponentModel;
using Evdador;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Evdador.Forms
{
    public class UrlDragGradientRoundTextButton : GradientRoundTextButton
    {
        private string m_urlTitle;
        private string m_url;

        public string UrlTitle
        {
            get { return m_urlTitle; }
            set { m_urlTitle = value; }
        }
        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        public UrlDragGradientRoundTextButton()
            : base()
        {
            this.Cursor = Cursors.Hand;
        }

        protected override void OnMouseDown( MouseEventArgs e )
        {
            // A null or empty title or address starts no drag.
            if( string.IsNullOrEmpty( this.UrlTitle ) )
                return;
            if( string.IsNullOrEmpty( this.Url ) )
                return;

            // Use the DataObject and DoDragDrop methods to
            // begin the drag.
            DataObject data = CreateUrlDataObject( this.UrlTitle, this.Url );
            // DoDragDrop does not return until the drop completes or is cancelled.
            this.DoDragDrop( data, DragDropEffects.Link );
        }

        protected static DataObject CreateUrlDataObject( string urlTitle, string url )
        {
            // ASCII encoding turns non-ASCII characters into question marks. A name whose bytes do
            // not fit after the copy offset in the fixed buffer makes CopyTo throw.
            byte[] rawBytes = Encoding.ASCII.GetBytes( urlTitle + ".url" );
            byte[] fileGroupDescriptorBytes = new byte[ 0x150 ];
            rawBytes.CopyTo( fileGroupDescriptorBytes, 0x4C );
            fileGroupDescriptorBytes[ 0x00 ] = 1;
            fileGroupDescriptorBytes[ 0x04 ] = 0x40;
            fileGroupDescriptorBytes[ 0x05 ] = 0x80;
            MemoryStream fileGroupDescriptor = new MemoryStream( fileGroupDescriptorBytes );

            byte[] urlBytes = Encoding.ASCII.GetBytes( url );
            MemoryStream urlStream = new MemoryStream( urlBytes );

            // The shortcut body is an INI-style section with the address on a URL= line, ending
            // with a line break.
            string urlFile = "[InternetShortcut]" + Environment.NewLine + "URL=" + url + Environment.NewLine;
            byte[] urlFileBytes = Encoding.ASCII.GetBytes( urlFile );
            BitConverter.GetBytes( urlFileBytes.Length ).CopyTo( fileGroupDescriptorBytes, 0x48 );
            MemoryStream urlFileStream = new MemoryStream( urlFileBytes );

            DataObject data = new DataObject();
            // The descriptor names the file and the contents stream supplies its bytes, while
            // UniformResourceLocator carries the bare address for targets that accept a link.
            data.SetData( "FileGroupDescriptor", fileGroupDescriptor );
            data.SetData( "FileContents", urlFileStream );
            data.SetData( "UniformResourceLocator", urlStream );

            return data;
        }
    }
}
