/*
 * Keeps a picture box's image history on two stacks so that assigned images can be stepped back
 * and forth. Assigning Image swaps the picture in and raises PreUndoRecordCreated, which a handler
 * can cancel. If nobody cancels, it pushes a record holding the previous image and raises
 * UndoRecordCreated. Undo and Redo pop a record from one stack and let it restore its image. They
 * then push the inverse record it returns onto the other stack, again behind a cancellable
 * pre-event. SetImageNoUndo changes the picture without touching either stack, so restores are
 * never recorded as new changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Evdador.Forms
{
    public class UndoRedoPictureBox : PictureBox, IUndoRedo
    {
        /// <summary>
        /// Records that bring back earlier images. The top is the most recent change, so undo runs
        /// in reverse order of assignment.
        /// </summary>
        private Stack<IUndoRecord> m_undoStack =
            new Stack<IUndoRecord>();
        /// <summary>
        /// Filled only by Undo with the inverse of each undone record. It is drained by Redo or
        /// cleared by CleanRedoStack.
        /// </summary>
        private Stack<IUndoRecord> m_redoStack =
            new Stack<IUndoRecord>();

        /// <summary>
        /// Hides the base Image, so only assignments through this control type are recorded. Code
        /// that sets the image through a PictureBox reference reaches base.Image directly and
        /// records nothing.
        /// </summary>
        public new Image Image
        {
            get { return base.Image; }
            set {
                // This is a reference comparison: reassigning the same Image object changes
                // nothing and adds no record.
                if( base.Image == value )
                    return;
                Image oldImage = base.Image;
                // The picture changes before the pre-event, so cancelling only suppresses the
                // record, never the change itself.
                SetImageNoUndo( value );
                // Passes true here, whereas Undo and Redo pass false.
                PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs( true );
                this.OnPreUndoRecordCreated( e );
                if( !e.Cancel )
                {
                    ChangeImageUndoRecord changeTextRecord = new ChangeImageUndoRecord();
                    // Stores the previous image, possibly null, so that undoing restores exactly
                    // what was shown before. Example: with A shown and B assigned, the stack gains
                    // a record holding A.
                    changeTextRecord.Image = oldImage;
                    m_undoStack.Push( changeTextRecord );
                    OnUndoRecordCreated( new UndoRedoRecordCreatedEventArgs( true ) );
                }
            }
        }

        private event PreUndoRedoRecordCreatedEventHandler _PreUndoRecordCreated;
        /// <summary>
        /// The public accessors are marked Synchronized, so adding or removing a handler locks on
        /// this instance. The IUndoRedo accessors below reach the same backing delegate without
        /// that lock.
        /// </summary>
        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                _PreUndoRecordCreated += value;
            }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                _PreUndoRecordCreated -= value;
            }
        }
        private event PreUndoRedoRecordCreatedEventHandler _PreRedoRecordCreated;
        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                _PreRedoRecordCreated += value;
            }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                _PreRedoRecordCreated -= value;
            }
        }
        private event UndoRedoRecordCreatedEventHandler _UndoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                _UndoRecordCreated += value;
            }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                _UndoRecordCreated -= value;
            }
        }
        private event UndoRedoRecordCreatedEventHandler _RedoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                _RedoRecordCreated += value;
            }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                _RedoRecordCreated -= value;
            }
        }
        private event EventHandler _PerformUndo;
        public event EventHandler PerformUndo
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                _PerformUndo += value;
            }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                _PerformUndo -= value;
            }
        }
        private event EventHandler _PerformRedo;
        public event EventHandler PerformRedo
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                _PerformRedo += value;
            }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                _PerformRedo -= value;
            }
        }

        /// <summary>
        /// Any exception from the base PictureBox painting is caught and discarded, so a failed
        /// paint leaves that pass undrawn instead of propagating.
        /// </summary>
        protected override void OnPaint( PaintEventArgs pe )
        {
            try
            {
                base.OnPaint( pe );
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// Changes the picture with no record and no events. The undo records call it to restore
        /// images so that a restore is not itself recorded as a new change.
        /// </summary>
        public void SetImageNoUndo( Image image )
        {
            base.Image = image;
        }

        // undo redo records:
        private class ChangeImageUndoRecord : IUndoRecord
        {
            /// <summary>
            /// Image the record restores when performed. Null is allowed and clears the picture
            /// box.
            /// </summary>
            private Image m_image;
            public Image Image
            {
                get { return m_image; }
                set { m_image = value; }
            }

            /// <summary>
            /// Swaps the stored image back in and returns a new record holding the image it
            /// replaced, which is the inverse operation. The cast throws InvalidCastException for
            /// any other IUndoRedo implementation.
            /// </summary>
            public IUndoRecord Perform( IUndoRedo control )
            {
                UndoRedoPictureBox box = ( UndoRedoPictureBox )control;

                ChangeImageUndoRecord undo = new ChangeImageUndoRecord();
                // Captured before the swap, because reading it afterwards would return the
                // restored image and make the inverse record a no-op.
                undo.Image = box.Image;
                box.SetImageNoUndo( this.Image );

                return undo;
            }

            #region IUndoRecord Members

            /// <summary>
            /// Interface entry point that forwards to the public Perform, so both paths behave the
            /// same.
            /// </summary>
            IUndoRecord IUndoRecord.Perform(IUndoRedo control)
            {
                return this.Perform(control);
            }

            #endregion
        }

        //// undo/redo operations:
        protected virtual void OnPreUndoRecordCreated( PreUndoRedoRecordCreatedEventArgs e )
        {
            if( _PreUndoRecordCreated != null )
                _PreUndoRecordCreated( this, e );
        }
        protected virtual void OnPreRedoRecordCreated( PreUndoRedoRecordCreatedEventArgs e )
        {
            if( _PreRedoRecordCreated != null )
                _PreRedoRecordCreated( this, e );
        }
        protected virtual void OnUndoRecordCreated( UndoRedoRecordCreatedEventArgs e )
        {
            if( _UndoRecordCreated != null )
                _UndoRecordCreated( this, e );
        }
        protected virtual void OnRedoRecordCreated( UndoRedoRecordCreatedEventArgs e )
        {
            if( _RedoRecordCreated != null )
                _RedoRecordCreated( this, e );
        }
        protected virtual void OnPerformUndo( EventArgs e )
        {
            if( _PerformUndo != null )
                _PerformUndo( this, e );
        }
        protected virtual void OnPerformRedo( EventArgs e )
        {
            if( _PerformRedo != null )
                _PerformRedo( this, e );
        }

        public void Undo()
        {
            this.Undo( false );
        }
        /// <summary>
        /// With useEvent true, only PerformUndo is raised and neither stack changes. With false, an
        /// empty undo stack is a silent no-op.
        /// </summary>
        public void Undo( bool useEvent )
        {
            if( useEvent )
            {
                this.OnPerformUndo( EventArgs.Empty );
            }
            else
            {
                int undoDepth = m_undoStack.Count;
                if( undoDepth < 1 )
                    return;

                IUndoRecord record = m_undoStack.Pop();
                // Trace: the undo stack holds [A] while B is shown. Popping and performing shows A
                // and returns a record holding B, which becomes the redo entry.
                IUndoRecord redoRecord = record.Perform( this );

                PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs( false );
                this.OnPreRedoRecordCreated( e );
                // If a handler cancels, the undone step is gone from both stacks and cannot be
                // redone.
                if( !e.Cancel )
                {
                    m_redoStack.Push( redoRecord );
                    this.OnRedoRecordCreated( new UndoRedoRecordCreatedEventArgs( false ) );
                }
            }
        }
        public void Redo()
        {
            this.Redo( false );
        }
        /// <summary>
        /// Mirrors Undo with the stacks swapped. Continuing the trace, Redo pops the record holding
        /// B and shows B. It then pushes a record holding A back onto the undo stack unless
        /// PreUndoRecordCreated is cancelled.
        /// </summary>
        public void Redo( bool useEvent )
        {
            if( useEvent )
            {
                this.OnPerformRedo( EventArgs.Empty );
            }
            else
            {
                int redoDepth = m_redoStack.Count;
                if( redoDepth < 1 )
                    return;

                IUndoRecord record = m_redoStack.Pop();
                IUndoRecord undoRecord = record.Perform( this );

                PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs( false );
                this.OnPreUndoRecordCreated( e );
                if( !e.Cancel )
                {
                    m_undoStack.Push( undoRecord );
                    this.OnUndoRecordCreated( new UndoRedoRecordCreatedEventArgs( false ) );
                }
            }
        }

        /// <summary>
        /// Clears without raising any event, so listeners tracking stack contents are not notified.
        /// </summary>
        public void CleanUndoStack()
        {
            this.m_undoStack.Clear();
        }
        public void CleanRedoStack()
        {
            this.m_redoStack.Clear();
        }

        #region IUndoRedo Members

        /// <summary>
        /// Interface calls always take the direct path with useEvent false.
        /// </summary>
        void IUndoRedo.Undo()
        {
            this.Undo();
        }

        void IUndoRedo.Redo()
        {
            this.Redo();
        }

        /// <summary>
        /// The explicit interface events share backing delegates with the public events, so a
        /// handler added through either is invoked by the same On methods. These accessors are not
        /// synchronized.
        /// </summary>
        event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreUndoRecordCreated
        {
            add
            {
                _PreUndoRecordCreated += value;
            }

            remove
            {
                _PreUndoRecordCreated -= value;
            }
        }

        event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreRedoRecordCreated
        {
            add
            {
                _PreRedoRecordCreated += value;
            }

            remove
            {
                _PreRedoRecordCreated -= value;
            }
        }

        event UndoRedoRecordCreatedEventHandler IUndoRedo.UndoRecordCreated
        {
            add
            {
                _UndoRecordCreated += value;
            }

            remove
            {
                _UndoRecordCreated -= value;
            }
        }

        event UndoRedoRecordCreatedEventHandler IUndoRedo.RedoRecordCreated
        {
            add
            {
                _RedoRecordCreated += value;
            }

            remove
            {
                _RedoRecordCreated -= value;
            }
        }

        event EventHandler IUndoRedo.PerformUndo
        {
            add
            {
                _PerformUndo += value;
            }

            remove
            {
                _PerformUndo -= value;
            }
        }

        event EventHandler IUndoRedo.PerformRedo
        {
            add
            {
                _PerformRedo += value;
            }

            remove
            {
                _PerformRedo -= value;
            }
        }

        #endregion
    }
}
