namespace Evdador.Podium.Controller
{
	using Evdador.Media;

	/// <summary>
	/// Represents the method that handles the <see cref="Controller.MainController.UpdatePlaybackProgress"/> event.
	/// </summary>
	internal delegate void UpdatePlaybackProgressEventHandler(object sender, UpdatePlaybackProgressEventArgs e);
}
