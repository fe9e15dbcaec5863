/*
 * Handler signature for undo or redo completion, with only plain EventArgs.
 */
using System;

namespace Evdador.Podium.Controls
{
    public delegate void UndoRedoCompletedHandler(object sender, EventArgs e);
}
