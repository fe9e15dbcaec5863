namespace Evdador.Forms{
	/// <summary>
	/// Supports undo and redo for the implementing control. 
	/// </summary>
	public interface IUndoRedo{
		/// <summary>
		/// The event is raised when an undo record is about to be created, but has not happened yet. 
		/// </summary>
		event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;

		/// <summary>
		/// The event is raised when a redo record is about to be created, but has not happened yet. 
		/// </summary>
		event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;

		/// <summary>
		/// The event is raised when an undo record has been created. 
		/// </summary>
		event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

		/// <summary>
		/// The event is raised when a redo record has been created. 
		/// </summary>
		event UndoRedoRecordCreatedEventHandler RedoRecordCreated;

		/// <summary>
		/// The event is raised when an undo should occur. 
		/// </summary>
		event System.EventHandler PerformUndo;

		/// <summary>
		/// The event is raised when a redo should occur. 
		/// </summary>
		event System.EventHandler PerformRedo;

		/// <summary>
		/// Undoes the last action. 
		/// </summary>
		void Undo();
		/// <summary>
		/// Undoes the last action. 
		/// </summary>
		void Undo(bool useEvent);

		/// <summary>
		/// Redoes the last undo action. 
		/// </summary>
		void Redo();
		/// <summary>
		/// Redoes the last undo action. 
		/// </summary>
		void Redo(bool useEvent);

		/// <summary>
		/// Cleans the undo stack to force an undo to do what redos normally do 
		/// instead. 
		/// </summary>
		void CleanUndoStack();
		/// <summary>
		/// Cleans the redo stack to force a redo to do what undos normally do 
		/// instead. 
		/// </summary>
		void CleanRedoStack();
	}
}
