/*
 * Declares an undo record that acts on an IUndoRedo control and returns a record.
 */
namespace Evdador.Forms{
	/// <summary>
	/// Provides information about an undo record including the undo and redo actions. 
	/// </summary>
	public interface IUndoRecord{
		IUndoRecord Perform(IUndoRedo control);

	}
}
