/*
 * Declares the delegate types for TimeoutCounter's Timeout and Progress events.
 */
namespace Evdador.Network
{
    public delegate void TimeoutEventHandler(object sender, TimeoutEventArgs e);
    public delegate void TimeoutProgressEventHandler(object sender, TimeoutProgressEventArgs e);
}
