/*
 * Generates sine-wave test files and measures rendered ones for the audio tests. Sine and Mp3
 * write to paths from TempPath, which keeps every path it hands out in one static list until
 * DeleteTempFiles removes those files. Read decodes a WAV through NAudio or an MP3 through NLayer
 * into the first channel's float samples, and Peak and Seconds measure such arrays against the
 * rate Read returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NAudio.Wave;

namespace Podium.Tests.Audio
{
    /// <summary>Test sounds made in code, and level measurements of rendered files.</summary>
    static class AudioTestSounds
    {
        /// <summary>
        /// The program's time unit: 10,000,000 per second, so 3 * OneSecond is three seconds.
        /// </summary>
        public const long OneSecond = 10000000;

        static readonly List<string> s_tempPaths = new List<string>();

        public static string TempPath(string extension)
        {
            // A new GUID in "N" format, 32 hex digits without hyphens, gives each call a new file
            // name.
            string path = Path.Combine(Path.GetTempPath(), "audiotest" + Guid.NewGuid().ToString("N") + extension);
            s_tempPaths.Add(path);
            return path;
        }

        /// <summary>Deletes the files made at the paths TempPath gave.</summary>
        public static void DeleteTempFiles()
        {
            // File.Delete does not throw for a missing file, so paths that were handed out but
            // never written cause no error.
            foreach (string path in s_tempPaths)
                File.Delete(path);
            s_tempPaths.Clear();
        }

        /// <summary>Writes a 16-bit sine WAV made of (seconds, amplitude) parts at one frequency.</summary>
        public static string Sine(double frequency, int sampleRate, int channels, params double[] secondsAndAmplitudes)
        {
            string path = TempPath(".wav");
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(sampleRate, 16, channels)))
            {
                // n counts frames across all parts, so the sine's phase carries on through a
                // change of amplitude without a jump.
                long n = 0;
                for (int part = 0; part < secondsAndAmplitudes.Length; part += 2)
                {
                    // Truncated: 2.0 s at 44100 Hz gives 88200 frames.
                    long frames = (long)(secondsAndAmplitudes[part] * sampleRate);
                    float[] frame = new float[channels];
                    for (long i = 0; i < frames; i++, n++)
                    {
                        float v = (float)(secondsAndAmplitudes[part + 1] * Math.Sin(2 * Math.PI * frequency * n / sampleRate));
                        // Every channel gets the same value, so Read loses nothing by keeping only
                        // the first channel.
                        for (int c = 0; c < channels; c++) frame[c] = v;
                        writer.WriteSamples(frame, 0, channels);
                    }
                }
            }
            return path;
        }

        public static string Mp3(string wavPath)
        {
            string path = TempPath(".mp3");
            // Runs the lame encoder from the PATH at 128 kbit/s. The paths are quoted so that
            // folders with spaces work, and the call waits for the encoder to exit before the MP3
            // is used.
            using (Process p = Process.Start(new ProcessStartInfo("lame", "--quiet -b 128 \"" + wavPath + "\" \"" + path + "\"") { UseShellExecute = false }))
                p.WaitForExit();
            return path;
        }

        /// <summary>Samples of a sound file as mono floats (the first channel) with its rate.</summary>
        public static float[] Read(string path, out int sampleRate)
        {
            List<float> samples = new List<float>();
            if (Path.GetExtension(path) == ".mp3")
            {
                using (NLayer.MpegFile mp3 = new NLayer.MpegFile(path))
                {
                    sampleRate = mp3.SampleRate;
                    float[] buffer = new float[4096 * mp3.Channels];
                    int read;
                    // Samples come interleaved, so stepping i by the channel count picks the first
                    // channel of each frame.
                    while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                        for (int i = 0; i < read; i += mp3.Channels) samples.Add(buffer[i]);
                }
            }
            else
            {
                using (WaveFileReader wav = new WaveFileReader(path))
                {
                    sampleRate = wav.WaveFormat.SampleRate;
                    // The sample provider converts the file's PCM to floats between -1 and 1, the
                    // scale Peak's ranges use.
                    ISampleProvider provider = wav.ToSampleProvider();
                    float[] buffer = new float[4096 * wav.WaveFormat.Channels];
                    int read;
                    while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
                        for (int i = 0; i < read; i += wav.WaveFormat.Channels) samples.Add(buffer[i]);
                }
            }
            return samples.ToArray();
        }

        /// <summary>Peak level between two times in seconds.</summary>
        public static double Peak(float[] samples, int sampleRate, double from, double to)
        {
            double peak = 0;
            // Indices run from from * rate up to, but not including, to * rate, cut short at the
            // array's end, so a window past the end gives 0. At 44100 Hz, 0.1 to 0.9 s covers
            // samples 4410 to 39689.
            for (long i = (long)(from * sampleRate); i < Math.Min(samples.Length, (long)(to * sampleRate)); i++)
                peak = Math.Max(peak, Math.Abs(samples[i]));
            return peak;
        }

        public static double Seconds(float[] samples, int sampleRate)
        {
            // Frames of the first channel over the rate: 132300 samples at 44100 Hz give 3.0 s.
            return samples.Length / (double)sampleRate;
        }
    }
}
