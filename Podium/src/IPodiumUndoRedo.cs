namespace Evdador.Podium
{
    /// <summary>
    /// IPodiumUndoRedo extends IUndoRedo
    /// </summary>
    interface IPodiumUndoRedo : Evdador.Forms.IUndoRedo
    {
        /// <summary>
        /// returns true if the next Undo record will affect FormMain.SavePromptNeeded
        /// </summary>
        bool UndoRecordsChangeProject();

        /// <summary>
        /// returns true if the next Redo record will affect FormMain.SavePromptNeeded
        /// </summary>
        bool RedoRecordsChangeProject();

        /// <summary>
        /// returns true if the last Undo record to complete affected FormMain.SavePromptNeeded
        /// </summary>
        bool LastUndoRecordChangesProject();


        /// <summary>
        /// returns true if the last Redo record to complete affected FormMain.SavePromptNeeded
        /// </summary>
        bool LastRedoRecordChangesProject();
    }
}
