namespace Evdador.DirectShow
{
	using System;

	/// <summary>
	/// Represents the event handler for the CompositionDataChanged event.
	/// </summary>
	public delegate void CompositionDataChangedEventHandler(object pSender, CompositionDataChangedEventArgs e);

	/// <summary>
	/// Label flags for the cue point.
	/// </summary>
	[Flags]
	public enum CuePoint : int
	{
		/// <summary>
		/// Specifies a cue point at the end of a selection.
		/// </summary>
		End = 0x0002,

		/// <summary>
		/// Specifies a cue point at the start of a selection.
		/// </summary>
		Start = 0x0001,

		/// <summary>
		/// Specifies a symmetric cue point at both the start and end of a selection.
		/// </summary>
		Both = (Start | End),

		/// <summary>
		/// Specifies displaying the start cue point only.
		/// </summary>
		StartOnly = 0x0004, // only display cue points at start

		/// <summary>
		/// Same as Start.
		/// </summary>
		Begin = Start,

		/// <summary>
		/// Moves the whole selection: same as Both.
		/// </summary>
		Middle = Both
	}

	/// <summary>
	/// Callback for managing updating of the playstate and the position in
	/// the host application.
	/// </summary>
	public delegate void PlaybackProgressUpdatedEventHandler(object pSender, PlaybackProgressUpdatedEventArgs pE);

	/// <summary>
	/// Represents the event handler for the WaveformSelectionChanged event.
	/// </summary>
	public delegate void WaveformSelectionChangedEventHandler(object pSender, EventArgs e);
}
