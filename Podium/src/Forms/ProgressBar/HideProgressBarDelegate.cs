namespace Evdador.Podium.Forms.ProgressBar
{
	/// <summary>
	/// Represents a delegate that is invoked by a worker thread to signal the hiding of the progress bar.
	/// </summary>
	internal delegate void HideProgressBarDelegate();
}
