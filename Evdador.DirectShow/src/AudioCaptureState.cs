namespace Evdador.DirectShow

{
	/// <summary>
	/// Record and Playback state
	/// </summary>
	public enum AudioCaptureState : int
	{
		/// <summary>
		/// The state is ready.
		/// </summary>
		Ready,

		/// <summary>
		/// The state is streaming.
		/// </summary>
		Streaming,

		/// <summary>
		/// The state is paused.
		/// </summary>
		Paused,

		/// <summary>
		/// Same as Ready: nothing is being captured.
		/// </summary>
		Off = Ready
	}
}
