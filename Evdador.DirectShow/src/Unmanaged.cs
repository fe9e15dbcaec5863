/*
 * The native records the track sources and waveform code read through pointers: the wave format
 * and media type of a decoded file, the 16-bit sample collection a waveform is drawn from and the
 * span record handed to WaveformData. All of them live in memory from Marshal.AllocHGlobal, which
 * NativeMemory.Delete frees again, so the pointers stay valid while the garbage collector moves
 * managed objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Evdador.DirectShow
{
    /// <summary>
    /// The format of a decoded file: channels, sample rate and bits per sample.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tWAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;
    }

    /// <summary>
    /// The media type of a decoded file: its file type, its length in 100 ns units and its format.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _AMMediaType
    {
        public int fileType;
        public long duration;
        public tWAVEFORMATEX format;
    }
}

namespace Evdador.DirectShow.Unmanaged
{
    /// <summary>
    /// Allocates and frees the native records.
    /// </summary>
    public static unsafe class NativeMemory
    {
        public static T* New<T>() where T : unmanaged
        {
            T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *p = default(T);
            return p;
        }

        public static void Delete(void* p)
        {
            if (p != null)
            {
                Marshal.FreeHGlobal((IntPtr)p);
            }
        }
    }

    /// <summary>
    /// A growable run of 16-bit samples, one value per waveform point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct SampleCollection
    {
        public short* pSamples;
        public int Count;
        public int Capacity;

        public void Add(short sample)
        {
            if (Count == Capacity)
            {
                int capacity = Capacity < 1024 ? 1024 : Capacity * 2;
                pSamples = (short*)(pSamples == null ? Marshal.AllocHGlobal(capacity * sizeof(short))
                                                      : Marshal.ReAllocHGlobal((IntPtr)pSamples, (IntPtr)(capacity * sizeof(short))));
                Capacity = capacity;
            }
            pSamples[Count++] = sample;
        }

        /// <summary>
        /// Maps every sample onto a decibel scale over a 60 dB range, keeping its sign, so quiet
        /// passages show on the waveform: full scale stays full scale, -30 dBFS reads as half and
        /// anything below -60 dBFS as 0.
        /// </summary>
        public void dBFS()
        {
            for (int i = 0; i < Count; i++)
            {
                int s = pSamples[i];
                double magnitude = Math.Abs((double)s) / 32768.0;
                double level = magnitude > 0 ? 1.0 + (20.0 * Math.Log10(magnitude)) / 60.0 : 0.0;
                if (level < 0) level = 0;
                short scaled = (short)Math.Min(32767.0, Math.Round(level * 32767.0));
                pSamples[i] = s < 0 ? (short)-scaled : scaled;
            }
        }

        public void clear()
        {
            if (pSamples != null)
            {
                Marshal.FreeHGlobal((IntPtr)pSamples);
            }
            pSamples = null;
            Count = 0;
            Capacity = 0;
        }
    }

    /// <summary>
    /// One span of samples for WaveformData: [pSamplesStart, pSamplesEnd) with its timeline place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct tagUnmanagedWaveformData
    {
        public long sizeInSamples;
        public short* pSamplesStart;
        public short* pSamplesEnd;
        public long timelineTime;
        public long timelineStart;
        public int pixels;
    }
}
