/*
 * Declares delegates for user-interface enable and disable events, playback progress
 * initialisation, and yes-or-no playback checks. CanPlay receives an int array of tracks.
 */
using Evdador.Podium.Forms.ApplicationForm;

namespace Evdador.Podium.Controller
{
    delegate void DisableUserInterfaceEventHandler(object sender, DisableUserInterfaceEventArgs e);
    delegate void EnableUserInterfaceEventHandler(object sender, EnableUserInterfaceEventArgs e);

    delegate bool IsPlaying();
    delegate bool IsPaused();
    delegate bool CanPlay(int[] tracks);
    delegate void InitialisePlaybackProgressEventHandler(object sender, InitialisePlaybackProgressEventArgs e);
}
