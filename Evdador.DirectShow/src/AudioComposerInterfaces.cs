using System;
using System.IO;

using Evdador.DirectShow;
		
namespace Evdador.DirectShow
{
	#region Delegate definitions ==========================================

	/// <summary>
	/// Reports progress as a percentage.
	/// </summary>
	/// <remarks>
	/// Callback to use when the waveform has been redrawn.  Can be used 
	/// in a background thread to show the progressive drawing of the 
	/// waveform on the front-end.
	/// </remarks>
	public 	delegate void ProgressChangedHandler(int progressPercentage);

	/// <summary>
	/// Delegate defining the callback to use to repaint the composition area
	/// </summary>
	/// <remarks>
	/// If the host application is using asynchronous functions for generating
	/// the waveform data, this callback is useful for refreshing the output
	/// area until the full waveform has been generated.  If you're moving the 
	/// cue markers whilst the waveform is being generated, the graphics output
	/// may end up messed up if you don't trap it and update the display.
	/// </remarks>
	public delegate void RepaintComposition();

	/// <summary>
	/// Delegate to track waveform repaint events.
	/// </summary>
	public 	delegate void RepaintWaveform();

	#endregion
	#region Managed enumerations ==========================================

	/// <summary>
	/// File types.
	/// </summary>
	public enum FileType : int
	{
		/// <summary>
		/// Indicates error.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// WAV PCM type file.
		/// </summary>
		Wav = 1,

		/// <summary>
		/// MP3 type file.
		/// </summary>
		Mp3,

		/// <summary>
		/// MPEG4 type file.
		/// </summary>
		Mp4,

		/// <summary>
		/// OGGFlac type file.
		/// </summary>
		OggFlac,

		/// <summary>
		/// M4a file.
		/// </summary>
		M4a,

		/// <summary>
		/// Audio CD track.
		/// </summary>
		CD_TRACK,

		/// <summary>
		/// Names the track sources and project files use for the types above; they read back as the
		/// same values.
		/// </summary>
		WAV_FILE = Wav,
		MP3_FILE = Mp3,
		AAC_FILE = M4a,
		OGG_FILE = OggFlac,
		MP3 = Mp3,
		Microsoft = Wav,
		WavAudioWithWaveform = Wav,
		MpgAudioWithWaveform = Mp3,
		Rtj = Mp3,
		Wmv = Mp3
	}

	/// <summary>
	/// Waveform Style Type.
	/// </summary>
	public enum WaveformStyle : int
	{
		/// <summary>
		/// The waveform is drawn in solid format.
		/// </summary>
		Solid,

		/// <summary>
		/// The waveform is draw in a line format.
		/// </summary>
		Line
	}
	#endregion	
}
