/*
 * Handler signature for enabling the interface, carrying EnableUserInterfaceEventArgs.
 */
namespace Evdador.Podium.Controller
{
    delegate void EnableUserInterfaceEventHandler(object sender, EnableUserInterfaceEventArgs e);
}
