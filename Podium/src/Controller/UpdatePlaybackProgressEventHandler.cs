/*
 * Handler signature for playback progress updates, carrying UpdatePlaybackProgressEventArgs.
 */
namespace Evdador.Podium.Controller
{
    delegate void UpdatePlaybackProgressEventHandler(object sender, UpdatePlaybackProgressEventArgs e);
}
