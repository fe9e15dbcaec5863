namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Represents the method that handles the <see cref="IGroupBox.PostMinimiseChanged"/> event.
	/// </summary>
	public delegate void PostMinimiseChangedEventHandler(object sender, PostMinimiseChangedEventArgs e);
}
