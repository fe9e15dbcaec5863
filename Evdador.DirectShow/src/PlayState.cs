namespace Evdador.DirectShow
{
	#region Managed enumerations ==========================================

	/// <summary>
	/// Play state.
	/// </summary>
	public enum PlayState : int
	{
		/// <summary>
		/// Indicates error.
		/// </summary>
		Error = -1,

		/// <summary>
		/// Playback is stopped.
		/// </summary>
		Stopped,

		/// <summary>
		/// Playback is paused.
		/// </summary>
		Paused,

		/// <summary>
		/// Playback is playing.
		/// </summary>
		Playing,

		/// <summary>
		/// Recording is playing.
		/// </summary>
		Recording,

		/// <summary>
		/// Recording is paused.
		/// </summary>
		RecordingPaused,

		/// <summary>
		/// The script is being rehearsed.
		/// </summary>
		Rehearsing,

		/// <summary>
		/// Same as Paused.
		/// </summary>
		Pause = Paused
	}

	#endregion
}
