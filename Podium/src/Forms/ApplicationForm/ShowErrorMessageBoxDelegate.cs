namespace Evdador.Podium.Forms.ApplicationForm
{
	using Evdador.Podium.Controller;

	/// <summary>
	/// Represents the method that will be called when a delegate is invoked by the thread that
	/// loads a podium file - needed because a show of a message box will also hide a progress form
	/// in the other thread.
	/// </summary>
	internal delegate void ShowErrorMessageBoxDelegate(object sender, SaveLoadError e);
}
