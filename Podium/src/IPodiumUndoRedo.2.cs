/*
 * Extends IUndoRedo with four queries about whether undo or redo records change the project.
 */
using Evdador.Forms;
using Evdador.Forms.Undo;

namespace Evdador.Podium
{
    interface IPodiumUndoRedo : Evdador.Forms.IUndoRedo
    {
        bool UndoRecordsChangeProject();
        bool RedoRecordsChangeProject();
        bool LastUndoRecordChangesProject();
        bool LastRedoRecordChangesProject();
    }
}
