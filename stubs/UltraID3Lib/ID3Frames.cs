/*
 * Stands in for the frame classes of the HundredMilesSoftware.UltraID3Lib ID3 tag library that
 * Evdador.Media.MP3Information builds: artist (TPE1), composers (TCOM) and picture (APIC, stored
 * as PNG), with the two enumeration values it passes. Each holds the TagLibSharp frame it writes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TagLib;
using TagLib.Id3v2;

namespace HundredMilesSoftware.UltraID3Lib
{
	public enum PictureTypes
	{
		Other = PictureType.Other
	}

	public enum TextEncodingTypes
	{
		ISO88591 = StringType.Latin1
	}

	public class ID3Frame
	{
		private Frame m_frame;

		internal ID3Frame(Frame frame)
		{
			m_frame = frame;
		}

		internal Frame Frame
		{
			get { return m_frame; }
		}
	}

	public class ID3ArtistFrame : ID3Frame
	{
		public ID3ArtistFrame(string artist)
			: base(new TextInformationFrame("TPE1") { Text = new string[] { artist } })
		{
		}
	}

	public class ID3ComposersFrame : ID3Frame
	{
		public ID3ComposersFrame(string composers)
			: base(new TextInformationFrame("TCOM") { Text = new string[] { composers } })
		{
		}
	}

	public class ID3PictureFrame : ID3Frame
	{
		public ID3PictureFrame(Bitmap picture, PictureTypes pictureType, string description, TextEncodingTypes textEncoding)
			: base(MakeFrame(picture, pictureType, description, textEncoding))
		{
		}

		private static Frame MakeFrame(Bitmap picture, PictureTypes pictureType, string description, TextEncodingTypes textEncoding)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				picture.Save(stream, ImageFormat.Png);

				AttachmentFrame frame = new AttachmentFrame();
				frame.Type = (PictureType)pictureType;
				frame.Description = description;
				frame.TextEncoding = (StringType)textEncoding;
				frame.MimeType = "image/png";
				frame.Data = new ByteVector(stream.ToArray());
				return frame;
			}
		}
	}
}
