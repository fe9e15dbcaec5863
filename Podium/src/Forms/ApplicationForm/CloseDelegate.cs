namespace Evdador.Podium.Forms.ApplicationForm
{
	/// <summary>
	/// Represent a method that performs final processing and closes this <see cref="ApplicationForm"/>. Implemented
	/// to overcome shortcomings when invoke is used on partially similar controls.
	/// </summary>
	internal delegate void CloseDelegate();
}
