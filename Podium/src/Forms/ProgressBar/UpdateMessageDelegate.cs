namespace Evdador.Podium.Forms.ProgressBar
{
	/// <summary>
	/// Represents a delegate that is invoked by a worker thread to update the message in the progress bar.
	/// </summary>
	internal delegate void UpdateMessageDelegate(string message);
}
