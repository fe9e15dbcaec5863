namespace Evdador.Podium.Forms.ApplicationForm
{
	using Evdador.Podium.Controller;

	/// <summary>
	/// Represents the method that will be called when a delegate is invoked by the thread that
	/// loads a podium file.
	/// </summary>
	internal delegate void LoadGuiInfoDel(SaveLoadGuiInfo guiInfo);
}
