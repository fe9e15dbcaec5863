/*
 * Delegate for a progress update call that takes no arguments and returns nothing.
 */
namespace Evdador.Podium.Controller
{
    delegate void SetProgressDelegate();
}
