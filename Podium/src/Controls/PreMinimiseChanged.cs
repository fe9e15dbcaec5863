namespace Evdador.Podium.Controls
{
     /// <summary>
    /// Describes a delegate and event sink which will be executed prior to a group being minimised or restored
    /// </summary>
    public delegate void PreMinimiseChangedEventHandler(object sender, PreMinimiseChangedEventArgs e);
}
