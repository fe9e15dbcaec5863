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
        /// As ConvertToInternalFormat: a file the engine cannot read throws, so the importer can
        /// report it.
        /// </summary>
        public static string ConvertUnsupported(string pFilePath, IntPtr progressHandle, FileType internalType)
        {
            return ConvertToInternalFormat(pFilePath, progressHandle, internalType);
        }
    }
}
