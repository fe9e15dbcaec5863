/*
 * The device and codec questions the sound settings ask, answered from what is installed here:
 * the capture stand-in as the input device, and the encoder programs as compressors ("MPEG
 * Layer-3" when lame is there, "FLAC" when flac is).
 */
using System.Collections.Generic;

using AudioDevices;

namespace Evdador.DirectShow
{
    public partial class Library
    {
        private const string Mp3CompressorName = "MPEG Layer-3";
        private const string FlacCompressorName = "FLAC";

        public static string[] GetAudioInputDeviceNames()
        {
            return CaptureDevice.GetDeviceNames();
        }

        public static string[] GetAudioCompressorNames()
        {
            List<string> names = new List<string>();
            if (ExternalEncoder.Exists(ExternalEncoder.Lame))
                names.Add(Mp3CompressorName);
            if (ExternalEncoder.Exists(ExternalEncoder.Flac))
                names.Add(FlacCompressorName);
            return names.ToArray();
        }

        public static bool LameAudioEncoderExists()
        {
            return ExternalEncoder.Exists(ExternalEncoder.Lame);
        }

        /// <summary>
        /// True when the named compressor is installed and runs.
        /// </summary>
        public static bool AudioCompressorSupportsOutputFormats(string pCompressorName)
        {
            string program = pCompressorName == Mp3CompressorName ? ExternalEncoder.Lame
                           : pCompressorName == FlacCompressorName ? ExternalEncoder.Flac : null;
            if (program == null || !ExternalEncoder.Exists(program))
                return false;
            try
            {
                ExternalEncoder.Run(program, "--version");
                return true;
            }
            catch (CodecException)
            {
                return false;
            }
        }
    }
}
