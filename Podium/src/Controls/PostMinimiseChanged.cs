using System;

namespace Evdador.Podium.Controls
{
     /// <summary>
    /// Delegate will be called after the control has been minimised or restored
    /// </summary>
    public delegate void PostMinimiseChangedEventHandler(object sender, PostMinimiseChangedEventArgs e);
}
