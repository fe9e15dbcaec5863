namespace Evdador.Podium.Controller
{
	/// <summary>
	/// Represents a method that, when invoked, return an instance of <see cref="SaveLoadGuiInfo"/> that
	/// represents the GUI information for a Podium publisher.
	/// </summary>
	internal delegate SaveLoadGuiInfo SaveGuiInfoHandler();
}
