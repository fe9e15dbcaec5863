namespace Evdador.Podium.Controller
{
	using Evdador.Media;

	/// <summary>
	/// Represents the method that handles the <see cref="MainController.SoundCreated"/> event.
	/// </summary>
	internal delegate void SoundCreatedEventHandler(object sender, SoundCreatedEventArgs e);
}
