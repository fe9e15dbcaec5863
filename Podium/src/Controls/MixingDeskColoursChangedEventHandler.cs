/*
 * Handler signature for events reporting that mixing desk colours changed.
 */
namespace Evdador.Podium.Controls
{
    public delegate void MixingDeskColoursChangedEventHandler(object sender, MixingDeskColoursChangedEventArgs e);
}
