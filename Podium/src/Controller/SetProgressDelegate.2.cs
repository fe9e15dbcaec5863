namespace Evdador.Podium.Controller
{
	/// <summary>
	/// Represents a delegate that can be invoked by a worker thread to signal completion of a given task.
	/// </summary>
	internal delegate void SetProgressDelegate();
}
