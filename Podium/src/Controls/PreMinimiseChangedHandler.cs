namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Represents the method that handles the <see cref="IGroupBox.PreMinimiseChanged"/> event.
	/// </summary>
	public delegate void PreMinimiseChangedEventHandler(object sender, PreMinimiseChangedEventArgs e);
}
