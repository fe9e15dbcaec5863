/*
 * Runs Debian's command-line encoders, which stand where DirectShow's encoder filters stood: lame
 * for MP3 and flac for FLAC (plain or in Ogg). A program that is missing or fails raises a
 * CodecException carrying its error output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Evdador.DirectShow
{
    internal static class ExternalEncoder
    {
        public const string Lame = "lame";
        public const string Flac = "flac";

        /// <summary>
        /// True when the program is found on the PATH.
        /// </summary>
        public static bool Exists(string program)
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            foreach (string dir in path.Split(Path.PathSeparator))
            {
                if (dir.Length > 0 && (File.Exists(Path.Combine(dir, program)) || File.Exists(Path.Combine(dir, program + ".exe"))))
                    return true;
            }
            return false;
        }

        public static string Quote(string path)
        {
            return "\"" + path.Replace("\"", "\\\"") + "\"";
        }

        public static void Run(string program, string arguments)
        {
            if (!Exists(program))
                throw new CodecException("The " + program + " encoder is not installed");

            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                process.StandardOutput.ReadToEndAsync();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new CodecException(program + " failed: " + error.Trim());
            }
        }

        /// <summary>
        /// Encodes a WAV file into the given type at path: WAV is copied, MP3 goes through lame and
        /// OggFlac through flac. MP4 and M4A have no writer here.
        /// </summary>
        public static void Encode(string wavPath, string path, FileType format)
        {
            switch (format)
            {
                case FileType.Wav:
                    File.Copy(wavPath, path, true);
                    break;
                case FileType.Mp3:
                    Run(Lame, "--quiet -h -b 128 " + Quote(wavPath) + " " + Quote(path));
                    break;
                case FileType.OggFlac:
                    Run(Flac, "--ogg -s -f -o " + Quote(path) + " " + Quote(wavPath));
                    break;
                case FileType.Mp4:
                case FileType.M4a:
                    throw new Mp4WriterException("No MP4 writer is available for " + path);
                default:
                    throw new InvalidMediaTypeException("Cannot write files of type " + format);
            }
        }
    }
}
