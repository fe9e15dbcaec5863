/*
 * Moves binary content between files or streams and base64 text inside the current XML element, in
 * 4096-byte chunks. The save side reads a stream and writes base64 through the writer. The load
 * side decodes the reader's current element either into a file, returning its path, or into an
 * in-memory image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;


namespace Evdador.Xml
{
    public class Base64
    {
        #region Constants
        const int BufferSize = 4096;
        #endregion


        #region Public static methods
        public static void SaveBinaryData(XmlTextWriter xmlTextWriter, Stream fileStream)
        {
            if (xmlTextWriter == null ||
                fileStream == null)
            {
                throw new NullReferenceException();
            }

            byte[] buffer = new byte[BufferSize];
            int readBytes = 0;

            // Disposing the BinaryReader also closes fileStream, so the caller's stream is closed
            // when this returns. The stream must support Seek because it is rewound to the start
            // first.
            using (BinaryReader bReader = new BinaryReader(fileStream))
            {
                bReader.BaseStream.Seek(0, SeekOrigin.Begin);

                // Read all binary data
                do
                {
                    // The loop ends on the first read shorter than the buffer. A 10000-byte stream
                    // takes reads of 4096, 4096 and 1808. An 8192-byte stream takes a third read
                    // that returns 0 and writes nothing.
                    readBytes = bReader.Read(buffer, 0, BufferSize);
                    xmlTextWriter.WriteBase64(buffer, 0, readBytes);

                } while (readBytes >= BufferSize);

                bReader.BaseStream.Flush();
            }
        }


        public static void SaveBinaryData(XmlTextWriter xmlTextWriter, String filename)
        {
            if (xmlTextWriter == null || 
                filename == null)
            {
                throw new NullReferenceException();
            }

            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                SaveBinaryData(xmlTextWriter, fileStream);
            }
        }


        public static String LoadBinaryData(XmlTextReader xmlTextReader, String filename)
        {
            if (xmlTextReader == null)
            {
                throw new System.NullReferenceException("xmlTextReader");
            }

            byte[] buffer = new byte[BufferSize];
            int readBytes = 0;

            // Create the tempSaveFilename name if we were not provided with a filename
            if (filename == null)
            {
                // A null filename gets a new temporary file. FileMode.Create below truncates any
                // existing file of the given name, so passing a filename overwrites it.
                filename = System.IO.Path.GetTempFileName();
            }

            using (FileStream fileStream = new FileStream(filename, FileMode.Create,
                                                FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                BinaryWriter bWriter = new BinaryWriter(fileStream);

                // Copy the file to the local file system.
                do
                {
                    // ReadBase64 decodes the content of the reader's current element, so the
                    // reader must already be positioned on it.
                    readBytes = xmlTextReader.ReadBase64(buffer, 0, BufferSize);
                    bWriter.Write(buffer, 0, readBytes);

                } while (readBytes >= BufferSize);

                bWriter.Flush();
                // FileStream.Name is the full path, which is what callers get back even when they
                // passed a relative filename.
                return fileStream.Name;
            }
        }


        public static Image LoadBinaryImage(XmlTextReader xmlTextReader )
        {
            if (xmlTextReader == null )
            {
                throw new NullReferenceException();
            }

            byte[] buffer = new byte[BufferSize];
            int readBytes = 0;
            Image image = null;

            // The stream must stay open for the lifetime of the image
            MemoryStream memStream = new MemoryStream();

            // Load up the binary image
            do
            {
                readBytes = xmlTextReader.ReadBase64(buffer, 0, BufferSize);
                memStream.Write(buffer, 0, readBytes);

            } while (readBytes >= BufferSize);

            // Create the image
            if (memStream.Length > 0)
            {
                // When no bytes were decoded, null is returned instead of calling Image.FromStream
                // on an empty stream.
                memStream.Position = 0;
                image = Image.FromStream(memStream);
            }

            memStream.Flush();
            return image;
        }
        #endregion
    }
}
