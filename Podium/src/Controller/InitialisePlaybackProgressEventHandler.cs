/*
 * Handler signature for setting up playback progress, carrying
 * InitialisePlaybackProgressEventArgs.
 */
namespace Evdador.Podium.Controller
{
    delegate void InitialisePlaybackProgressEventHandler(object sender, InitialisePlaybackProgressEventArgs e);
}
