/*
 * File type from a file's name, and new unique temporary sound file names.
 */
using System;
using System.IO;

namespace Evdador.DirectShow
{
    public partial class ConvertedFileManager
    {
        /// <summary>
        /// The type a file's extension names: .wav, .mp3, .mp4, .m4a, and .ogg/.oga/.flac for
        /// OggFlac; anything else is Unknown. Case does not matter.
        /// </summary>
        public static FileType FileTypeFromFileName(String pFileName)
        {
            if (pFileName == null)
                return FileType.Unknown;

            switch (Path.GetExtension(pFileName).ToLowerInvariant())
            {
                case ".wav": return FileType.Wav;
                case ".mp3": return FileType.Mp3;
                case ".mp4": return FileType.Mp4;
                case ".m4a": return FileType.M4a;
                case ".ogg":
                case ".oga":
                case ".flac": return FileType.OggFlac;
                default: return FileType.Unknown;
            }
        }

        /// <summary>
        /// A path in the temporary folder, not yet used, with the extension of the type.
        /// </summary>
        public static String GetUniqueTempSoundFilename(FileType type)
        {
            string extension = AudioService.GetExtensionForFileType(type);
            string path;
            do
            {
                path = Path.Combine(Path.GetTempPath(), "Podium" + Guid.NewGuid().ToString("N") + extension);
            }
            while (File.Exists(path));
            return path;
        }
    }
}
