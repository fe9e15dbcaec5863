namespace Evdador.Podium.Controller
{
	/// <summary>
	/// Represents the method that handles the <see cref="Controller.MainController.SetMessageBarMessage()"/> event.
	/// </summary>
	internal delegate void ProgressMessageEventHandler(object sender, ProgressMessageEventArgs e);
}
