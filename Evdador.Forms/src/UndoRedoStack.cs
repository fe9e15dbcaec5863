/*
 * Declares the handler signatures that IUndoRedo's record-creation events use.
 */
namespace Evdador.Forms{
	public delegate void PreUndoRedoRecordCreatedEventHandler(object sender, PreUndoRedoRecordCreatedEventArgs e);
	public delegate void UndoRedoRecordCreatedEventHandler(object sender, UndoRedoRecordCreatedEventArgs e);
}
