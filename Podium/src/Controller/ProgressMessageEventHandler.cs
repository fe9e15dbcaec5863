/*
 * Handler signature that delivers a progress message through ProgressMessageEventArgs.
 */
namespace Evdador.Podium.Controller
{
    delegate void ProgressMessageEventHandler(object sender, ProgressMessageEventArgs e);
}
