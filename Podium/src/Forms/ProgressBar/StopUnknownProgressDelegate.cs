/*
 * Delegate that takes one bool, start, for the unknown-progress display.
 */
namespace Evdador.Podium.Forms.ProgressBar
{
    delegate void StopUnknownProgressDelegate(bool start);
}
