namespace Evdador.Podium.Controller
{
	/// <summary>
	/// Represents the method that handles errors raised when saving or loading a file.
	/// </summary>
	internal delegate void LoadSaveErrorHandler(object sender, SaveLoadError e);
}
