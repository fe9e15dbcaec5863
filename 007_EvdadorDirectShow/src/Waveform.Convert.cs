/*
 * Converting imported sound files to the internal work format.
 */
using System;

namespace Evdador.DirectShow
{
    public partial class Waveform
    {
        /// <summary>
        /// Returns the path of the file in the internal type: the file itself when its content
        /// already is of that type, otherwise a converted copy (made once and reused).
        /// </summary>
        public static string ConvertToInternalFormat(string pFilePath, IntPtr progressHandle, FileType internalType)
        {
            if (pFilePath == null)
                return null;

            if (SoundFileReader.ContentTypeOf(pFilePath) == internalType)
                return pFilePath;
            return PerfomConvertToInternalFormat(pFilePath, progressHandle, internalType);
        }

        /// <summary>
        /// As ConvertToInternalFormat, but a file the engine cannot read gives null instead of an
        /// error.
        /// </summary>
        public static string ConvertUnsupported(string pFilePath, IntPtr progressHandle, FileType internalType)
        {
            try
            {
                return ConvertToInternalFormat(pFilePath, progressHandle, internalType);
            }
            catch (InvalidMediaTypeException)
            {
                return null;
            }
            catch (System.IO.IOException)
            {
                return null;
            }
        }
    }
}
