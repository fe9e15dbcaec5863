/*
 * Handler signature for a created sound, carrying SoundCreatedEventArgs.
 */
namespace Evdador.Podium.Controller
{
    delegate void SoundCreatedEventHandler(object sender, SoundCreatedEventArgs e);
}
