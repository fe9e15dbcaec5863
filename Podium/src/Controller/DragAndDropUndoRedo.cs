/*
 * Records the episode changes made by one drag-and-drop and replays them as undo and redo. A
 * caller resets the pending list, sets the start indexes, and logs each touched episode through
 * ChangeEpisode or AddNewEpisode. It then calls CreateUndoRecord, which snapshots the pending
 * items into a DropUndoRecord on the undo stack. Undo and Redo take the newest record from one
 * stack and let it apply itself through the application's episode, podcast and chapter
 * controllers, then push the inverse record it returns onto the other stack. Each stack change is
 * announced through events that the constructor wires to the shared undo/redo manager.
 */
using System;
using System.Collections.Generic;
using Evdador.Forms;
using System.Drawing;

namespace Evdador.Podium.Controller
{
    internal class DragAndDropUndoRedo : IUndoRedo 
    {
        #region Event Stuff

        private PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreatedEvent;
		private PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreatedEvent;

        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
		{
			// MethodImplOptions.Synchronized on an instance accessor locks on this object, so two
			// threads subscribing at once cannot lose a handler while the delegate is being
			// combined; every accessor below follows the same pattern.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				PreUndoRecordCreatedEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				PreUndoRecordCreatedEvent -= value;
			}
		}

		public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				PreRedoRecordCreatedEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				PreRedoRecordCreatedEvent -= value;
			}
		}

        private UndoRedoRecordCreatedEventHandler UndoRecordCreatedEvent;
        private UndoRedoRecordCreatedEventHandler RedoRecordCreatedEvent;

        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				UndoRecordCreatedEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				UndoRecordCreatedEvent -= value;
			}
		}

		public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				RedoRecordCreatedEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				RedoRecordCreatedEvent -= value;
			}
		}

        private EventHandler PerformUndoEvent;
        private EventHandler PerformRedoEvent;

        public event EventHandler PerformUndo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                PerformUndoEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                PerformUndoEvent -= value;
            }
        }

        public event EventHandler PerformRedo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                PerformRedoEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                PerformRedoEvent -= value;
            }
        }

        #endregion Event Stuff
        #region DropUndoItem

        /// <summary>
        /// One episode slot touched by a drop. If Exists is true, the episode was already there and
        /// Title/Image hold the values to write back. If Exists is false and Delete is true, the
        /// slot was inserted and must be removed. If Exists is false and Delete is false, an
        /// episode must be reinserted with Title/Image.
        /// </summary>
        private class DropUndoItem 
        {
            private int m_index;
            public int Index
            {
                get { return m_index; }
                set { m_index = value; }
            }

            private string m_title;
            public string Title
            {
                get { return m_title; }
                set { m_title = value; }
            }

            private System.Drawing.Image m_image;
            public System.Drawing.Image Image
            {
                get { return m_image; }
                set { m_image = value; }
            }

            private bool m_exists = false;
            public bool Exists
            {
                get { return m_exists; }
                set { m_exists = value; }
            }

            private bool m_delete = false; 
            public bool Delete
            {
                get { return m_delete; }
                set { m_delete = value; }
            }

        }

        #endregion DropUndoItem
        #region DropUndoRecord

        private class DropUndoRecord : IUndoRecord
        {
            #region IUndoRecord Members

            /// <summary>
            /// Applies this record and returns its inverse. The inverse is built first, from the
            /// live controller state, so that it captures what this record is about to overwrite.
            /// Undo and Redo rely on this: the record they push onto the other stack is always the
            /// one returned here.
            /// </summary>
            public IUndoRecord Perform(IUndoRedo control)
            {
                DragAndDropUndoRedo podControl = (DragAndDropUndoRedo) control; 

                // Runs before the inverse is snapshotted, so the titles and images read in
                // CreateOppositeRecordItems are read only after this sync.
                ApplicationController.Instance.EpisodeController.SyncData();  

                DropUndoRecord opposingRecord = new DropUndoRecord();

                opposingRecord.Items = CreateOppositeRecordItems();
                // Start and finish are swapped for both episodes and chapters. For example, with
                // an undo record of 5..7, this Perform ends on episode 5, and the redo record it
                // returns has start 7, so a later redo ends on 7.
                opposingRecord.EpisodeStartIndex = this.EpisodeFinishIndex;
                opposingRecord.EpisodeFinishIndex = this.EpisodeStartIndex;

                opposingRecord.ChapterStartIndex = this.ChapterFinishIndex;
                opposingRecord.ChapterFinishIndex = this.ChapterStartIndex;                

                List<int> deleteArray = new List<int>(); 

                // Existing slots are overwritten in place, and reinsertions happen immediately in
                // list order. Deletions are only collected here, so the indexes used by the rest
                // of the loop are resolved before anything is removed.
                foreach(DropUndoItem item in this.Items)
                {
                    if (item.Exists)
                    {
                        ApplicationController.Instance.EpisodeController.MovePosition(item.Index); 
                        ApplicationController.Instance.EpisodeController.Title = item.Title; 
                        ApplicationController.Instance.EpisodeController.Image = item.Image; 
                    }
                    else
                    {
                        if (item.Delete)
                        {
                            deleteArray.Add(item.Index); 
                        }
                        // This is the complement of the test above: the slot was deleted by the
                        // previous step, so an empty episode is inserted at its old index and then
                        // filled with the saved title and image.
                        if (!item.Delete)
                        {
                            ApplicationController.Instance.PodcastController.InsertNewEpisode(item.Index); 
                            ApplicationController.Instance.EpisodeController.MovePosition(item.Index); 
                            ApplicationController.Instance.EpisodeController.Title = item.Title; 
                            ApplicationController.Instance.EpisodeController.Image = item.Image; 
                        }
                    }
                }

                // Deletions run from the last collected index back to the first. When the indexes
                // were logged in ascending order, as a run of dropped episodes such as 3,4 would
                // be, index 4 goes before 3, so the earlier removal cannot move a slot still
                // waiting to be deleted.
                for (int i = deleteArray.Count - 1; i >= 0; i--)
                {
                    ApplicationController.Instance.EpisodeController.Delete(deleteArray[i]);
                    
                }

                // Leaves the episode and chapter cursors where this record's range starts, and
                // only then refreshes the interface.
                ApplicationController.Instance.EpisodeController.MovePosition(this.EpisodeStartIndex);
                ApplicationController.Instance.ChapterController.MovePosition(this.ChapterStartIndex);

                ApplicationController.Instance.EpisodeController.SyncUserInterface();                 

                return opposingRecord;
                
            }

            /// <summary>
            /// Builds the inverse items by visiting each slot and reading what is there now.
            /// Changed slots keep Exists and store the current title and image. Inserted slots flip
            /// Delete, so an insertion becomes a reinsertion and a reinsertion becomes a deletion.
            /// The current title and image are captured only when the inverse will need to recreate
            /// the episode.
            /// </summary>
            private List<DropUndoItem> CreateOppositeRecordItems()
            {
                List<DropUndoItem> oppItems = new List<DropUndoItem>(Items.Count); 

                int originalIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;

                foreach (DropUndoItem item in Items)
                {
                    DropUndoItem newItem = new DropUndoItem();

                    // The controller's Title and Image read the current position, so the cursor
                    // must be on the slot before either is read.
                    ApplicationController.Instance.EpisodeController.MovePosition(item.Index); 

                    newItem.Index = item.Index; 

                    if (item.Exists)
                    {

                        newItem.Title = ApplicationController.Instance.EpisodeController.Title;
                        newItem.Image = ApplicationController.Instance.EpisodeController.Image;
                    }
                    else
                    {
                        newItem.Delete = !item.Delete; 
                        if (!newItem.Delete)
                        {
                            newItem.Title = ApplicationController.Instance.EpisodeController.Title;
                            newItem.Image = ApplicationController.Instance.EpisodeController.Image; 
                        }
                    }

                    newItem.Exists = item.Exists;

                    oppItems.Add(newItem); 

                }

                // Puts the cursor back where it was, because the visits above moved it once per
                // item.
                ApplicationController.Instance.EpisodeController.MovePosition(originalIndex); 

                return oppItems;
            }


            private List<DropUndoItem> m_items = new List<DropUndoItem>();
            public List<DropUndoItem> Items
            {
                get { return m_items; }
                set { m_items = value; }
            }

            private int m_episodeStartIndex;
            public int EpisodeStartIndex
            {
                get { return m_episodeStartIndex; }
                set { m_episodeStartIndex = value; }
            }

            private int m_episodeFinishIndex;
            public int EpisodeFinishIndex
            {
                get { return m_episodeFinishIndex; }
                set { m_episodeFinishIndex = value; }
            }


            private int m_chapterStartIndex;
            public int ChapterStartIndex
            {
                get { return m_chapterStartIndex; }
                set { m_chapterStartIndex = value; }
            }

            private int m_chapterFinishIndex;
            public int ChapterFinishIndex
            {
                get { return m_chapterFinishIndex; }
                set { m_chapterFinishIndex = value; }
            }
	
            #endregion

        }

        #endregion DropUndoRecord

        /// <summary>
        /// -1 marks "not yet set". CreateUndoRecord refuses to build a record while any of the
        /// three indexes still holds it.
        /// </summary>
        private int m_episodeStartIndex = -1; 
        public int EpisodeStartIndex
        {
            get { return m_episodeStartIndex; }
            set { m_episodeStartIndex = value; }
        }

        private int m_chapterStartIndex = -1;
        public int ChapterStartIndex
        {
            get { return m_chapterStartIndex; }
            set { m_chapterStartIndex = value; }
        }

        private int m_chapterFinishIndex = -1;
        public int ChapterFinishIndex
        {
            get { return m_chapterFinishIndex; }
            set { m_chapterFinishIndex = value; }
        }



        /// <summary>
        /// The undo and redo stacks are lists whose last element is the top; Undo and Redo only
        /// ever read and remove at Count - 1.
        /// </summary>
        private List<IUndoRecord> m_undoStack = new List<IUndoRecord>();
        private List<IUndoRecord> m_redoStack = new List<IUndoRecord>();
        /// <summary>
        /// Items logged for the drop in progress, in call order; CreateUndoRecord turns them into a
        /// record.
        /// </summary>
        private List<DropUndoItem> m_dropItems = new List<DropUndoItem>(); 

        /// <summary>
        /// The six handlers are attached to the private delegate fields directly, so every instance
        /// reports to the shared UndoRedoManager without going through the synchronized accessors.
        /// </summary>
        public DragAndDropUndoRedo() 
        {
            PreUndoRecordCreatedEvent += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            PreRedoRecordCreatedEvent += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            UndoRecordCreatedEvent += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            RedoRecordCreatedEvent += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            PerformUndoEvent += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
            PerformRedoEvent += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

            this.ResetEpisodesList(); 
        }

        #region IUndoRedo Members

        /// <summary>
        /// A new list instance is assigned rather than clearing the old one. A record already built
        /// from the previous list keeps its items unaffected, because it holds its own list.
        /// </summary>
        public void ResetEpisodesList() 
        {
            m_dropItems = new List<DropUndoItem>();
            EpisodeStartIndex = -1; 
            ChapterStartIndex = -1; 
            ChapterFinishIndex = -1; 
            
        }

        /// <summary>
        /// Does nothing when no episode was logged. The record's episode range is derived from the
        /// start index and the item count, and the items are copied across in logging order.
        /// </summary>
        public void CreateUndoRecord()
        {
            if (m_dropItems.Count == 0)
            {
                return; 
            }

            // All three start/finish indexes must have been set after the last ResetEpisodesList;
            // otherwise the record could not restore the cursors.
            if (EpisodeStartIndex == -1 || ChapterStartIndex == -1 || ChapterFinishIndex == -1)
            {
                throw new InvalidOperationException(); 
            }

            // A pre-creation handler can set Cancel to stop the record from being made. In that
            // case the undo stack and the created event are both left untouched.
            PreUndoRedoRecordCreatedEventArgs eventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
            OnPreUndoRecordCreated(eventArgs);

            if (!eventArgs.Cancel)
            {
                DropUndoRecord record = new DropUndoRecord();

                record.EpisodeStartIndex = this.EpisodeStartIndex;
                // This assumes the dropped episodes occupy consecutive slots starting at
                // EpisodeStartIndex; for example, start 5 with 3 items gives a finish of 5 + 3 - 1
                // = 7.
                record.EpisodeFinishIndex = this.EpisodeStartIndex + m_dropItems.Count - 1;

                record.ChapterStartIndex = this.ChapterStartIndex;
                record.ChapterFinishIndex = this.ChapterFinishIndex;

                // Copies into the record's own list so that the next ResetEpisodesList cannot
                // change what this record will replay.
                foreach (DropUndoItem item in m_dropItems)
                {
                    record.Items.Add(item);
                }

                m_undoStack.Add(record);

                OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
            }



           
        }
        /// <summary>
        /// Logs an existing episode, and the title and image passed here are what undo writes back.
        /// Calling this after the drop has already changed the episode would make undo restore the
        /// new values.
        /// </summary>
        public void ChangeEpisode(int index, string title, Image image)
        {
            DropUndoItem item = new DropUndoItem();

            item.Index = index; 

            item.Title = title; 

            item.Image = image;

            item.Exists = true; 

            m_dropItems.Add(item);
        }


        /// <summary>
        /// Logs a slot that the drop inserts; undoing the record deletes the episode at this index.
        /// </summary>
        public void AddNewEpisode(int index)
        {
            DropUndoItem item = new DropUndoItem();

            item.Index = index;
            item.Exists = false; 
            item.Delete = true; 

            m_dropItems.Add(item);
        }

        /// <summary>
        /// Returns true if any logged item, whether a change or an insertion, uses this index, so a
        /// caller can avoid logging the same slot twice.
        /// </summary>
        public bool EpisodeAdded(int index)
        {
            bool exists = false; 

            foreach (DropUndoItem item in m_dropItems)
            {
                if (item.Index == index)
                {
                    exists = true; 
                    break; 
                }
            }

            return exists; 
            
        }

        #endregion

        #region Event Triggering Methods
		
		/// <summary>
		/// The null check skips raising when no handler is attached; the constructor attaches one
		/// to each delegate.
		/// </summary>
		private void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if(PreUndoRecordCreatedEvent != null)
				PreUndoRecordCreatedEvent(this, e);
		}
		
		private void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if(PreRedoRecordCreatedEvent != null)
				PreRedoRecordCreatedEvent(this, e);
		}

        private void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if(UndoRecordCreatedEvent != null)
				UndoRecordCreatedEvent(this, e);
		}

		private void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if(RedoRecordCreatedEvent != null)
				RedoRecordCreatedEvent(this, e);
		}

        private void OnPerformUndo(EventArgs e)
        {
            if (PerformUndoEvent != null)
                PerformUndoEvent(this, e);
        }

        private void OnPerformRedo(EventArgs e)
        {
            if (PerformRedoEvent != null)
                PerformRedoEvent(this, e);
        }

        #endregion Event Triggering Methods
        #region Undo/Redo

        public void Undo()
        {
            Undo(false);
        }

        /// <summary>
        /// With useEvent set, this only raises PerformUndo and returns without touching either
        /// stack, leaving the actual undo to whoever handles that event. Otherwise it applies the
        /// newest record and moves its inverse onto the redo stack, and an empty stack is a silent
        /// no-op.
        /// </summary>
        public void Undo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformUndo(System.EventArgs.Empty); 
 
                return;
            }

            int index = m_undoStack.Count;

            if (index < 1)
                return;

            IUndoRecord record = m_undoStack[index - 1];
            // The inverse is obtained before the record is removed, so an exception inside Perform
            // leaves the undo stack unchanged.
            IUndoRecord opposingRecord = record.Perform(this);

            m_redoStack.Add(opposingRecord);
            m_undoStack.RemoveAt(index - 1);

            OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
        }

        public void Redo()
        {
            Redo(false);
        }

        /// <summary>
        /// This mirrors Undo(bool): it takes from the redo stack, pushes the inverse onto the undo
        /// stack, and raises UndoRecordCreated.
        /// </summary>
        public void Redo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformRedo(System.EventArgs.Empty); 

                return;
            }

            int index = m_redoStack.Count;

            if (index < 1)
                return;

            IUndoRecord record = m_redoStack[index - 1];
            IUndoRecord opposingRecord = record.Perform(this);

            m_undoStack.Add(opposingRecord);
            m_redoStack.RemoveAt(index - 1);

            OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
        
        
        }

        /// <summary>
        /// These clear one stack only and raise no event.
        /// </summary>
        public void CleanUndoStack()
        {
            m_undoStack.Clear();
        }

        public void CleanRedoStack()
        {
            m_redoStack.Clear();
        }

        #endregion Undo/Redo
    }
}
