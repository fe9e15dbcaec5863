/*
 * Declares the handler signature for ApplicationColours.ApplicationColoursChanged subscribers.
 */
namespace Evdador.Podium
{
    public delegate void ApplicationColoursChangedEventHandler(object sender, ApplicationColoursChangedEventArgs e);
}
