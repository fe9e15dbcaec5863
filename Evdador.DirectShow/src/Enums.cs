/*
 * Declares the library's enumerations for audio capture state, playback state, cue points, file
 * types and waveform style, plus two callback delegate signatures.
 */
using System;

namespace Evdador.DirectShow {
    public enum AudioCaptureState {
        Streaming = 1,
        Ready = 0,
        Paused = 2
    }
    public enum PlayState {
        RecordingPaused = 4,
        Recording = 3,
        Playing = 2,
        Paused = 1,
        Stopped = 0,
        Error = -1
    }
    /// <summary>
    /// Both is Start | End (1 | 2), so a bitwise test for either flag also matches Both.
    /// </summary>
    [Flags]
    public enum CuePoint {
        Both = 3,
        End = 2,
        Start = 1
    }
    public enum FileType {
        Mp3 = 2,
        Wav = 1,
        Unknown = 0
    }
    public delegate void ProgressChangedHandler(int progressPercentage);
    public delegate void RepaintWaveform();
    public enum WaveformStyle {
        Line = 1,
        Solid = 0
    }
}
