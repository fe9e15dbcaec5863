/*
 * Keeps two stacks of IUndoRedo objects and moves entries between them. Participants report
 * through the On methods. A user-action undo record pushes its sender onto the undo stack and
 * empties the redo stack. OnPerformUndo and OnPerformRedo pop one entry, move it to the other
 * stack and call its Undo or Redo, and they raise their events after the manager's own work.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Forms
{
    public class UndoRedoManager
    {
        private bool m_undoEnabled = true;
        private Stack<IUndoRedo> m_undoObjects = new Stack<IUndoRedo>();
        private Stack<IUndoRedo> m_redoObjects = new Stack<IUndoRedo>();

        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;

        public event EventHandler PerformUndo;
        public event EventHandler PerformRedo;

        /// <summary>
        /// This is a switch, not a count: both pre-record checks cancel when it is false, whatever
        /// the stacks hold.
        /// </summary>
        public bool CanUndo
        {
            get { return m_undoEnabled; }
            set { m_undoEnabled = value; }

        }

        /// <summary>
        /// Returns the live stack, so anything pushed through it skips the redo clearing done in
        /// OnUndoRecordCreated.
        /// </summary>
        public Stack<IUndoRedo> UndoObjects
        {
            get { return m_undoObjects; }
        }

        public Stack<IUndoRedo> RedoObjects
        {
            get { return m_redoObjects; }
        }

        public int UndoStackSize
        {
            get { return m_undoObjects.Count; }
        }

        public int RedoStackSize
        {
            get { return m_redoObjects.Count; }
        }

        /// <summary>
        /// Does nothing on an empty stack. The entry moves to the redo stack before its own Undo
        /// runs, so it is already there during that call.
        /// </summary>
        public void Undo()
        {
            int iSize = m_undoObjects.Count;

            if (iSize < 1)
                return;

            IUndoRedo iUndoRedo = m_undoObjects.Pop();
            RedoObjects.Push(iUndoRedo);

            iUndoRedo.Undo();
        }

        public void Redo()
        {
            int iSize = m_redoObjects.Count;

            if (iSize < 1)
                return;

            IUndoRedo iUndoRedo = m_redoObjects.Pop();
            UndoObjects.Push(iUndoRedo);

            iUndoRedo.Redo();
        }

        /// <summary>
        /// Each entry first gets its own CleanUndoStack call, starting from the top of the stack,
        /// and then the manager's stack is cleared.
        /// </summary>
        public void CleanUndoStack()
        {
            foreach (IUndoRedo iUndoRedo in m_undoObjects)
            {
                iUndoRedo.CleanUndoStack();
            }

            m_undoObjects.Clear();
        }

        public void CleanRedoStack()
        {
            foreach (IUndoRedo iUndoRedo in m_redoObjects)
            {
                iUndoRedo.CleanRedoStack();
            }

            m_redoObjects.Clear();
        }

        /// <summary>
        /// Subscribers can only force a cancel. If one of them sets Cancel, that result stands;
        /// otherwise Cancel is overwritten with !CanUndo. Example: no subscriber cancels and
        /// CanUndo is false, so Cancel becomes true.
        /// </summary>
        public void OnPreUndoRecordCreated(object sender, PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreUndoRecordCreated != null)
            {
                PreUndoRecordCreated(sender, e);

                if (e.Cancel)
                    return;
            }

            e.Cancel = !CanUndo;
        }

        public void OnPreRedoRecordCreated(object sender, PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreRedoRecordCreated != null)
            {
                PreRedoRecordCreated(sender, e);

                if (e.Cancel)
                    return;
            }

            // The redo check also reads CanUndo.
            e.Cancel = !CanUndo;
        }

        public void OnUndoRecordCreated(object sender, UndoRedoRecordCreatedEventArgs e)
        {
            // Only user actions are recorded, and the sender must be an IUndoRedo or the cast
            // throws. Each new user action discards every redo entry.
            if (e.UserAction)
            {
                UndoObjects.Push((IUndoRedo)sender);
                CleanRedoStack();
            }

            if (UndoRecordCreated != null)
                UndoRecordCreated(sender, e);
        }

        /// <summary>
        /// Only forwards the event; redo entries come from Undo, not from here.
        /// </summary>
        public void OnRedoRecordCreated(object sender, UndoRedoRecordCreatedEventArgs e)
        {
            if (RedoRecordCreated != null)
                RedoRecordCreated(sender, e);
        }

        /// <summary>
        /// PerformUndo is raised even when the undo stack was empty and nothing moved.
        /// </summary>
        public void OnPerformUndo(object sender, EventArgs e)
        {
            Undo();

            if (PerformUndo != null)
                PerformUndo(sender, e);
        }

        public void OnPerformRedo(object sender, EventArgs e)
        {
            Redo();

            if (PerformRedo != null)
                PerformRedo(sender, e);
        }

   }

    /// <summary>
    /// UserAction is fixed at construction; PreUndoRedoRecordCreatedEventArgs adds a Cancel flag
    /// that starts false.
    /// </summary>
    public class UndoRedoRecordCreatedEventArgs : EventArgs
    {
        private bool m_userAction;

        public bool UserAction
        {
            get { return m_userAction; }
        }

        public UndoRedoRecordCreatedEventArgs(bool userAction)
        {
            m_userAction = userAction;
        }
    }

    public class PreUndoRedoRecordCreatedEventArgs : UndoRedoRecordCreatedEventArgs
    {
        private bool m_cancel;

        public bool Cancel
        {
            get { return m_cancel; }
            set { m_cancel = value; }
        }

        public PreUndoRedoRecordCreatedEventArgs(bool userAction) : base (userAction)
        { }
    }
}
