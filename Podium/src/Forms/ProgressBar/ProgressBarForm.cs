/*
 * Delegate shapes for changing the progress message and hiding the bar.
 */
using System.Windows.Forms;

namespace Evdador.Podium.Forms.ProgressBar
{
    delegate void UpdateMessageDelegate(string message);
    delegate void HideProgressBarDelegate();
}
