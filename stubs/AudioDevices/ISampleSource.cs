// Stand-in for the sound card's renderer input (the DirectShow audio renderer pin): the mix a
// SoundOutput plays is pulled from an ISampleSource as interleaved float samples.
namespace AudioDevices
{
    public interface ISampleSource
    {
        int SampleRate { get; }
        int Channels { get; }
        /// <summary>
        /// Fills buffer with up to count interleaved samples; 0 at the end.
        /// </summary>
        int Read(float[] buffer, int offset, int count);
    }
}
