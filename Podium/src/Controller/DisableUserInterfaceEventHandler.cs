/*
 * Handler signature for disabling the interface, carrying DisableUserInterfaceEventArgs.
 */
namespace Evdador.Podium.Controller
{
    delegate void DisableUserInterfaceEventHandler(object sender, DisableUserInterfaceEventArgs e);
}
