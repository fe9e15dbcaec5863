/*
 * Stands in for UltraID3 of the HundredMilesSoftware.UltraID3Lib ID3 tag library (not served on
 * NuGet), with only what Evdador.Media.MP3Information calls: Read loads a file's ID3v2 frames,
 * Clear empties them, Write saves them to the file as an ID3v2.3 tag. TagLibSharp does the tag
 * work.
 */
using System;
using TagLib;

namespace HundredMilesSoftware.UltraID3Lib
{
	public class UltraID3
	{
		private string m_fileName;
		private bool m_removeOtherTags;
		private ID3v23Tag m_id3v23Tag = new ID3v23Tag();

		public ID3v23Tag ID3v23Tag
		{
			get { return m_id3v23Tag; }
		}

		/// <summary>
		/// Remembers the file for Write and takes its ID3v2 frames; the tag is marked for writing
		/// when the file has one.
		/// </summary>
		public void Read(string fileName)
		{
			m_fileName = fileName;
			m_removeOtherTags = false;
			m_id3v23Tag.Frames.Clear();
			m_id3v23Tag.WriteFlag = false;

			using(File file = OpenFile())
			{
				if((file.TagTypesOnDisk & TagTypes.Id3v2) != 0)
				{
					foreach(TagLib.Id3v2.Frame frame in (TagLib.Id3v2.Tag)file.GetTag(TagTypes.Id3v2, false))
					{
						m_id3v23Tag.Frames.Add(new ID3Frame(frame.Clone()));
					}
					m_id3v23Tag.WriteFlag = true;
				}
			}
		}

		/// <summary>
		/// Empties the tag; the next Write then removes every tag the file has.
		/// </summary>
		public void Clear()
		{
			m_id3v23Tag.Frames.Clear();
			m_id3v23Tag.WriteFlag = false;
			m_removeOtherTags = true;
		}

		/// <summary>
		/// Replaces the file's ID3v2 tag by the frames held here, as version 2.3, when WriteFlag is
		/// set; otherwise the file is left without an ID3v2 tag.
		/// </summary>
		public void Write()
		{
			if(m_fileName == null)
			{
				throw new InvalidOperationException("No file has been read.");
			}

			using(File file = OpenFile())
			{
				file.RemoveTags(m_removeOtherTags ? TagTypes.AllTags : TagTypes.Id3v2);

				if(m_id3v23Tag.WriteFlag)
				{
					TagLib.Id3v2.Tag tag = (TagLib.Id3v2.Tag)file.GetTag(TagTypes.Id3v2, true);
					tag.Version = 3;
					foreach(ID3Frame frame in m_id3v23Tag.Frames)
					{
						tag.AddFrame(frame.Frame.Clone());
					}
				}

				file.Save();
			}
		}

		private File OpenFile()
		{
			// The library handles MP3 files only, whatever their extension.
			return File.Create(m_fileName, "taglib/mp3", ReadStyle.None);
		}
	}
}
