/*
 * Shows a popup list of episodes, each with an image checkbox for its publish flag, and keeps its
 * own undo and redo stacks for changes to those flags. OnAddItems builds one row per episode from
 * the episode controller. A click on any checkbox makes UpdateEpisodes compare every visible
 * checkbox with the controller, write the differences and push one SetToPublishEpisodeUndoRecord
 * holding the old flags. Undo and Redo take the top record from one stack, perform it and push the
 * record it returns onto the other stack. Every undo and redo event is routed to the application's
 * UndoRedoManager, whose pre-event handlers can cancel a new record.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Media;
using Evdador.Podium.Controller;
using Evdador.Podium.Properties;
using Evdador.Xml;
using System.Collections.Generic;

namespace Evdador.Podium.Controls
{
    internal class EpisodePopupMenu : PopupMenu, IUndoRedo
    {
        /// <summary>
        /// One episode's entry: its index in the episode controller and the publish flag it had
        /// before the change.
        /// </summary>
        private class PublishEpisodeRecord
        {
            private int m_index;
            private bool m_setToPublish;

            public int Index
            {
                get { return m_index; }
                set { m_index = value; }
            }

            public bool SetToPublish
            {
                get { return m_setToPublish; }
                set { m_setToPublish = value; }
            }
        }

        /// <summary>
        /// A group of publish changes that are undone or redone together. Perform uses only the
        /// recorded indexes. For each one it inverts the controller's current flag and returns a
        /// new record of the flags as read before the inversion, so performing the returned record
        /// flips them back.
        /// </summary>
        private class SetToPublishEpisodeUndoRecord : IUndoRecord
        {
            private List<PublishEpisodeRecord> m_recordList;

            public List<PublishEpisodeRecord> RecordList
            {
                get { return m_recordList; }
                set
                {
                    // Copies each entry into a new list, so later changes to the caller's list or
                    // its entries don't alter this record.
                    m_recordList = new List<PublishEpisodeRecord>();
                    for (int i = 0; i < value.Count; i++)
                    {
                        PublishEpisodeRecord record = new PublishEpisodeRecord();
                        record.Index = value[i].Index;
                        record.SetToPublish = value[i].SetToPublish;
                        m_recordList.Add(record);
                    }
                }
            }

            public IUndoRecord Perform(IUndoRedo control)
            {
                SetToPublishEpisodeUndoRecord record = new SetToPublishEpisodeUndoRecord();
                // Sets the field directly rather than through the copying setter, since this list
                // is built fresh here.
                record.m_recordList = new List<PublishEpisodeRecord>();
                for (int i = 0; i < m_recordList.Count; i++)
                {
                    int index = m_recordList[i].Index;
                    bool setToPublish = ApplicationController.Instance.EpisodeController.GetPublish(index);

                    PublishEpisodeRecord r = new PublishEpisodeRecord();
                    if (r != null)
                    {
                        r.Index = index;
                        r.SetToPublish = setToPublish;
                        record.m_recordList.Add(r);
                    }

                    // Example: index 0, currently true, is recorded as true and set to false.
                    // Performing the returned record then reads false, records false and sets it
                    // to true again.
                    ApplicationController.Instance.EpisodeController.SetPublish(index, !setToPublish);
                }

                return record;
            }
        }

        private List<IUndoRecord> m_undoStack;
        private List<IUndoRecord> m_redoStack;
        private Image m_checkBoxImage;

        public EpisodePopupMenu()
        {
            m_undoStack = new List<IUndoRecord>();
            m_redoStack = new List<IUndoRecord>();

            // Hooks each event to the single UndoRedoManager reached through
            // ApplicationController.Instance. Without these handlers the events reach nobody and
            // the pre-events are never cancelled.
            PreUndoRecordCreated +=
                new PreUndoRedoRecordCreatedEventHandler(
                    ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            PreRedoRecordCreated +=
                new PreUndoRedoRecordCreatedEventHandler(
                    ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            UndoRecordCreated +=
                new UndoRedoRecordCreatedEventHandler(
                    ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            RedoRecordCreated +=
                new UndoRedoRecordCreatedEventHandler(
                    ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);

            PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
            PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);
        }

        protected override void OnAddItems()
        {
            EpisodePopupMenuItem item;

            // Counts up alongside i, so each item's Object is its episode index.
            int index = 0;
            // Loaded once and shared by every row and every rebuild rather than once per episode.
            Image image = GetCheckBoxImage();

            for (int i = 0; i < ApplicationController.Instance.EpisodeController.Count; i++)
            {
                item = new EpisodePopupMenuItem();
                item.RefreshColours();

                string title = ApplicationController.Instance.EpisodeController.GetTitle(i);
                bool set = ApplicationController.Instance.EpisodeController.GetPublish(i);
                bool published = ApplicationController.Instance.EpisodeController.GetPublished(i);

                if (!string.IsNullOrEmpty(title))
                {
                    item.Text = title;
                }
                else
                {
                    // Episodes with a null or empty title are shown under the localized untitled
                    // text.
                    item.Text = Sr.GetString("untitled");
                }
                item.Object = index++;
                item.Control.Width = 200;

                ImageCheckBox checkBox = (ImageCheckBox)item.Control.Controls["checkBox"];
                checkBox.ImageButton.ImagePadding = 4;
                checkBox.ImageButton.NormalImage = image;
                checkBox.Checked = set;
                // Every row shares one handler, which ignores the sender and rescans all rows.
                checkBox.Click += CheckBox_Click;

                // A published episode gets a hidden checkbox and toolbar colours. UpdateEpisodes
                // skips hidden checkboxes, so this menu never changes that episode's flag.
                if (published)
                {
                    checkBox.CheckBoxVisible = false;
                    checkBox.ImageButton.BackColor = ApplicationColours.Instance.ToolStripLight;
                    checkBox.ImageButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
                    checkBox.ImageButton.HoverBackColor = ApplicationColours.Instance.ToolStripLight;
                    checkBox.ImageButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripNormal;
                    checkBox.ImageButton.PressedBackColor = ApplicationColours.Instance.ToolStripLight;
                    checkBox.ImageButton.PressedBackColor2 = ApplicationColours.Instance.ToolStripNormal;
                }
                else
                {
                    checkBox.ImageButton.BackColor = ApplicationColours.Instance.PublishAvailableLight;
                    checkBox.ImageButton.BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
                    checkBox.ImageButton.HoverBackColor = ApplicationColours.Instance.PublishAvailableLightLight;
                    checkBox.ImageButton.HoverBackColor2 = ApplicationColours.Instance.PublishAvailableLight;
                }

                Items.Add(item);
            }
        }

        private void CheckBox_Click(object sender, EventArgs e)
        {
            // Applies and records the change before RefreshUI, so the rest of the interface
            // redraws from the updated controller.
            UpdateEpisodes();
            ApplicationController.Instance.RefreshUI();
        }

        /// <summary>
        /// Decodes the PublishSmall resource on first use and caches it until Dispose. The
        /// MemoryStream is left open because Image.FromStream needs its stream for as long as the
        /// image is used.
        /// </summary>
        private Image GetCheckBoxImage()
        {
            if (m_checkBoxImage == null)
            {
                MemoryStream stream = new MemoryStream(Resources.PublishSmall);
                m_checkBoxImage = Image.FromStream(stream);
            }
            return m_checkBoxImage;
        }

        /// <summary>
        /// Treats each row's position as its episode index, which holds while Items stays in the
        /// order OnAddItems added them. Only rows whose checkbox disagrees with the controller are
        /// written. One click usually yields a single entry, but any other mismatched rows join the
        /// same undo step. Example: episode 2 is unpublished and unchecked and the user checks it;
        /// the entry stores index 2 with false, then SetPublish(2, true) runs.
        /// </summary>
        private void UpdateEpisodes()
        {
            EpisodePopupMenuItem item = null;
            ImageCheckBox checkBox = null;

            //setup a list to add the individual entries to, this will then be added to the undo stack
            List<PublishEpisodeRecord> recordList = new List<PublishEpisodeRecord>();

            for (int i = 0; i < Items.Count; i++)
            {
                item = (EpisodePopupMenuItem)Items[i];
                checkBox = (ImageCheckBox)item.Control.Controls["checkBox"];

                // If the checkbox is not visible, then don't change it
                if (checkBox.CheckBoxVisible)
                {
                    bool setToPublish = ApplicationController.Instance.EpisodeController.GetPublish(i);

                    if (setToPublish != checkBox.Checked)
                    {
                        if (recordList != null)
                        {
                            //record the change
                            PublishEpisodeRecord record = new PublishEpisodeRecord();
                            if (record != null)
                            {
                                record.Index = i;
                                record.SetToPublish = setToPublish;
                                recordList.Add(record);
                            }
                        }

                        //make the change
                        ApplicationController.Instance.EpisodeController.SetPublish(i, checkBox.Checked);
                    }
                }
            }

            //add all individual episode changes to the undo stack
            if (recordList != null && recordList.Count > 0)
            {
                // If a handler sets Cancel, the flags stay changed but no undo record is kept.
                PreUndoRedoRecordCreatedEventArgs pre = new PreUndoRedoRecordCreatedEventArgs(true);

                OnPreUndoRecordCreated((pre));
                if (!pre.Cancel)
                {
                    SetToPublishEpisodeUndoRecord undo = new SetToPublishEpisodeUndoRecord();
                    undo.RecordList = recordList;
                    // The redo stack is not touched here.
                    m_undoStack.Add(undo);
                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }
            }
        }

        // Begin Undo/Redo

        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;

        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

        public event EventHandler PerformUndo;
        public event EventHandler PerformRedo;

        /// <summary>
        /// Each On method raises its event only when a handler is attached.
        /// </summary>
        protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreUndoRecordCreated != null)
            {
                PreUndoRecordCreated(this, e);
            }
        }

        protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreRedoRecordCreated != null)
            {
                PreRedoRecordCreated(this, e);
            }
        }

        protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
        {
            if (UndoRecordCreated != null)
            {
                UndoRecordCreated(this, e);
            }
        }

        protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
        {
            if (RedoRecordCreated != null)
            {
                RedoRecordCreated(this, e);
            }
        }

        protected virtual void OnPerformUndo(EventArgs e)
        {
            if (PerformUndo != null)
            {
                PerformUndo(this, e);
            }
        }
        protected virtual void OnPerformRedo(EventArgs e)
        {
            if (PerformRedo != null)
            {
                PerformRedo(this, e);
            }
        }

        /// <summary>
        /// Empties only this menu's redo list; the undo list is left as is.
        /// </summary>
        public void CleanRedoStack()
        {
            m_redoStack.Clear();
        }

        public void CleanUndoStack()
        {
            m_undoStack.Clear();
        }

        /// <summary>
        /// With useEvent true nothing is performed here; only PerformRedo is raised. Otherwise the
        /// top redo record is performed before the pre-event is raised.
        /// </summary>
        public void Redo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformRedo(EventArgs.Empty);
                return;
            }

            int count = m_redoStack.Count;
            if (count < 1)
            {
                return;
            }

            IUndoRecord redo = m_redoStack[count - 1];

            IUndoRecord undo = redo.Perform(this);

            PreUndoRedoRecordCreatedEventArgs pre = new PreUndoRedoRecordCreatedEventArgs(false);

            OnPreUndoRecordCreated((pre));
            // A cancel arrives after the flags have already been flipped, so the else branch
            // performs the returned undo record to flip them back, and the redo record stays on
            // top.
            if (!pre.Cancel)
            {
                m_undoStack.Add(undo);
                m_redoStack.RemoveAt(count - 1);
                OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
            }
            else
            {
                undo.Perform(this);
            }
        }

        /// <summary>
        /// The parameterless forms act directly and never raise PerformRedo or PerformUndo.
        /// </summary>
        public void Redo()
        {
            this.Redo(false);
        }

        /// <summary>
        /// Unlike Redo, Undo raises no pre-event and cannot be cancelled, so the record always
        /// moves to the redo stack.
        /// </summary>
        public void Undo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformUndo(EventArgs.Empty);
                return;
            }

            int count = m_undoStack.Count;
            if (count < 1)
            {
                return;
            }

            IUndoRecord undo = m_undoStack[count - 1];

            // The returned record holds the flags as they were just before this undo, so
            // performing it later redoes the change.
            IUndoRecord redo = undo.Perform(this);

            m_redoStack.Add(redo);
            m_undoStack.RemoveAt(count - 1);
            OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
        }

        public void Undo()
        {
            this.Undo(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposed after the items, whose buttons show it.
            if (disposing && m_checkBoxImage != null)
            {
                m_checkBoxImage.Dispose();
                // Cleared so that a second Dispose call skips it.
                m_checkBoxImage = null;
            }
        }

        // End Undo/Redo
    }
}
