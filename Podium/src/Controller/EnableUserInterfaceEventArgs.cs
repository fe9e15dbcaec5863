/*
 * An event argument type with no members; it carries no data.
 */
using System.Windows.Forms;

namespace Evdador.Podium.Controller
{
    class EnableUserInterfaceEventArgs
    {
    }
}
