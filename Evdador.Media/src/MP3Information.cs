/*
 * Holds an MP3 file together with picture, artist and composer values, and puts those values into
 * the file's ID3 tag. The UltraID3 property creates the library object on first use, but only
 * while a file is set. Write loads the file into that object, calls Clear and Write, then adds a
 * picture frame, a composer frame and an artist frame to the ID3v2.3 tag and writes again. Set the
 * file and tag values before calling Write.
 */
using System;
using System.IO;
using System.Drawing;

using HundredMilesSoftware.UltraID3Lib;

namespace Evdador.Media
{
    public class MP3Information
	{
		#region Private Variables
		
		/// <summary>
		/// Null when the constructor's path does not exist; every tag method checks it before
		/// adding a frame.
		/// </summary>
		private FileInfo m_File;
		private UltraID3 m_ID3;
		
		//Tags
		private Image m_Image;
		private string m_Artist;
		private string m_Composer;
		
		#endregion
		
		#region Public Properties

        public UltraID3 UltraID3
        {
            get  {
                    // With no file set this returns null, which makes Write do nothing. Once
                    // created, the object is kept even if File is later set to null.
                    if(m_ID3==null && m_File!=null)
                    {
                        m_ID3 = new UltraID3();
                        return m_ID3;
                    }
                    else
                    {
                        return m_ID3;
                    }
                 }
        }

        public string FilePath
        {
            get{
                if (m_File != null)
                {
                    return m_File.FullName;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // A null value makes the FileInfo constructor throw; a path that does not exist
                // leaves File null instead.
                FileInfo fileInfo = new FileInfo(value);
                if (fileInfo.Exists)
                {
                    File = fileInfo;
                }
                else
                {
                    File = null;
                }
               
            }
        }

        public FileInfo File
        {
            get { return m_File; }
            set { m_File = value; }
        }

		#endregion
		
		#region Tags

		/// <summary>
		/// The Picture Tag
		/// </summary>
		public Image Image
		{
			get { return m_Image; }
			set { m_Image = value; }
		}

        /// <summary>
        /// Load Image From File
        /// </summary>
        public string ImageFilePath
        {
            // Write-only. A null value keeps the current image, and an unreadable file clears it.
            // Copying into a new Bitmap lets the image loaded from the file be disposed.
            set
            {
                if (value != null)
                {
                    try
                    {
                        using (Image image = Image.FromFile(value))
                        {
                            m_Image = new Bitmap(image);
                        }
                    }
                    catch
                    {
                        m_Image = null;
                    }
                }
            }
        }

		/// <summary>
		/// Artist
		/// </summary>
		public string Artist
		{
			get { return m_Artist; }
			set { m_Artist = value; }
		}

		/// <summary>
		/// Composer
		/// </summary>
		public string Composer
		{
			get { return m_Composer; }
			set { m_Composer = value; }
		}
		#endregion
		
		#region Constructor Methods

        /// <summary>
        /// Unlike the path constructor, this one does not check that the file exists.
        /// </summary>
        public MP3Information(System.IO.FileInfo file)
        {
            this.File = file;
        }

        public MP3Information(string filePath)
        {
            this.FilePath = filePath;
        }

        #endregion
		
		#region Other Methods

        public void Write()
        {
            if (UltraID3 != null)
            {
                // The file must be read before Clear and Write act on it; the frames are added
                // afterwards, and the final Write stores them.
                UltraID3.Read(m_File.FullName);

                UltraID3.Clear();
                UltraID3.Write();

                AddImageTag();
                AddComposerTag();
                AddArtistTag();

                UltraID3.Write();
            }
        }

        private void AddComposerTag()
        {
            // A null or empty composer adds no frame; AddArtistTag follows the same rule.
            if (!String.IsNullOrEmpty(m_Composer) && m_File != null && UltraID3 != null)
            {
                ID3ComposersFrame ID3ComposersFrame = new ID3ComposersFrame(m_Composer);
                UltraID3.ID3v23Tag.WriteFlag = true;
                UltraID3.ID3v23Tag.Frames.Add(ID3ComposersFrame);
            }
        }

        private void AddArtistTag()
        {
            if (!String.IsNullOrEmpty(m_Artist) && m_File != null && UltraID3 != null)
            {
                ID3ArtistFrame ID3artistFrame = new ID3ArtistFrame(m_Artist);
                UltraID3.ID3v23Tag.WriteFlag = true;
                UltraID3.ID3v23Tag.Frames.Add(ID3artistFrame);
            }
        }

		/// <summary>
		/// Add Image Tag
		/// </summary>
		private void AddImageTag()
		{
            if (UltraID3 != null && m_Image != null && m_File != null)
			{
				// The frame gets its own copy of the image, with picture type Other, an empty
				// description and ISO-8859-1 text.
				Bitmap bitmap = new Bitmap(m_Image);
				ID3PictureFrame pictureFrame = new ID3PictureFrame(bitmap, PictureTypes.Other, string.Empty, TextEncodingTypes.ISO88591);
                UltraID3.ID3v23Tag.WriteFlag = true;
                UltraID3.ID3v23Tag.Frames.Add(pictureFrame);				
			}
		}
	
		#endregion
	}
}
