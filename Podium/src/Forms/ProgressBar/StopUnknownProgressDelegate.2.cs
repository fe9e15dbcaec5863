namespace Evdador.Podium.Forms.ProgressBar
{
	/// <summary>
	/// Represents a delegate that is invoked by a worker thread to signal the start and stopping of the
	/// progress for tasks that don't provide a indecation of increment.
	/// </summary>
	internal delegate void StopUnknownProgressDelegate(bool start);
}
