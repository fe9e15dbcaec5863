/*
 * Keeps a horizontal row of chapter tiles, an optional backing tile and a scroll bar in step with
 * a pair of indexes stored for each tile, and records every selection, add, delete, move and title
 * edit as an undo step. Every child that enters Controls passes through OnControlAdded, which
 * gives a chapter tile the next Index and PositionIndex and hooks its mouse and key handlers.
 * Removal passes through OnControlRemoved, which records the deletion and closes the gap in
 * positions. Layout is always rebuilt from the dictionary sorted by PositionIndex, in a Left or
 * Centre variant, and a drag reuses that order to open a gap and remember the drop slot in
 * ChapterSpacePositionIndex. Undo records replay their inverse with CreateUndoRecords switched
 * off, so replaying never pushes a record of its own, and nested tiles write committed titles back
 * through the container so that title edits also reach the undo stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Evdador.DirectShow;
using Evdador.Forms;
using Evdador.Media;
using Evdador.Podium.Controller;
using Evdador.Network;

namespace Evdador.Podium.Controls
{
    [System.ComponentModel.Designer(typeof(ChapterContainer.ChapterContainerParentControlDesigner))]
    internal partial class ChapterContainer : Evdador.Forms.UserControl, IPodiumUndoRedo, Evdador.Forms.IUndoRedo
    {
        #region Public Events

        /// <summary>
        /// Signature for ChapterMoved; the arguments carry the moved tile's position before and
        /// after the move.
        /// </summary>
        public delegate void ChapterMovedEventHandler(object sender, ChapterMovedEventArgs e);

        /// <summary>
        /// Raised at the end of every MoveChapter that changes a position, unless
        /// m_enableChapterMovedEvent is false, which InsertChapter uses to hide its internal move
        /// from listeners.
        /// </summary>
        public event ChapterMovedEventHandler ChapterMoved;

        #endregion Public Events

        #region Protected Events

        /// <summary>
        /// Before notifying listeners, remaps the stored selection and the stored previous
        /// selection when either pointed at the moved tile, so the same tile stays selected at its
        /// new position. Only these two values are remapped, and the remapping runs even when the
        /// event itself is suppressed. Example: with position 0 selected, moving that tile to 2
        /// leaves SelectedChapter at 2.
        /// </summary>
        protected virtual void OnChapterMoved(ChapterMovedEventArgs e)
        {
            if (e.OldPosition == SelectedChapter)
            {
                m_selectedChapterPositionIndex = e.NewPosition;
            }
            if(e.OldPosition == m_previousSelectedChapterPositionIndex)
            {
                m_previousSelectedChapterPositionIndex = e.NewPosition;
            }
            // A subscriber and the enable flag are both needed; the flag is only cleared around
            // the move inside InsertChapter.
            if (ChapterMoved != null && m_enableChapterMovedEvent)
            {
                ChapterMoved(this, e);
            }
        }

        #endregion Protected Events

        #region Constructors

        /// <summary>
        /// InitializeComponent runs first and adds the scroll bar, so OnControlAdded sees the
        /// HScrollBar before any chapter tile and counts it apart from the chapters.
        /// </summary>
        public ChapterContainer()
        {
            InitializeComponent();
            // Double buffering keeps repainting smooth while tiles are repositioned on every mouse
            // move of a drag.
            this.DoubleBuffered = true;
            // Returns at once unless DefaultChapterCount is at least one when this runs.
            CreateDefaultChapters();

            ApplicationController.Instance.EnabledToolTip.SetToolTip(m_scrollBar, Sr.GetString("ScrollBarHorizontal_ToolTip")); 
            // Entering the scroll bar by keyboard shows its tooltip straight away rather than
            // waiting for a hover.
            m_scrollBar.Enter += new EventHandler(m_scrollBar_Enter);
        }

        /// <summary>
        /// Forces the scroll bar tooltip only while the bar is enabled; the arrange methods enable
        /// it only when the tiles overflow the available width.
        /// </summary>
        void m_scrollBar_Enter(object sender, EventArgs e)
        {
            HScrollBar scrollBar = sender as HScrollBar;
            if (scrollBar != null)
            {                       
                if (scrollBar.Enabled)
                {
                    ApplicationController.Instance.EnabledToolTip.ForceShow(scrollBar);
                }
            }
        }
        #endregion Constructors

        #region Controls

        /// <summary>
        /// Re-exposes the base collection under a protected accessor. Chapter tiles, the backing
        /// tile and the scroll bar all live in this one collection, and the child-count checks in
        /// the arrange methods rely on it holding nothing else.
        /// </summary>
        protected new Control.ControlCollection Controls
        {
            get
            {
                return base.Controls;
            }
        }

        #endregion Controls

        #region Properties

        /// <summary>
        /// Left packs tiles from the left edge of the available area; Centre centres them as a
        /// group when they fit and packs them from the left with scrolling when they do not.
        /// </summary>
        public enum AlignmentStyle
        {
            Left,
            Centre
        }

        /// <summary>
        /// Setting the alignment only stores it; the tiles move to the new layout on the next
        /// ArrangeChapters call.
        /// </summary>
        public ChapterContainer.AlignmentStyle Alignment
        {
            get
            {
                return m_alignment;
            }
            set
            {
                m_alignment = value;
            }
        }

        /// <summary>
        /// Drop slot found during a drag: the position the dragged tile would take if released now,
        /// or -1 when no slot is pending. Chapter_MouseUp and CancelDrag set it back to -1.
        /// </summary>
        [Browsable(false)]
        protected int ChapterSpacePositionIndex
        {
            get
            {
                return m_chapterSpacePositionIndex;
            }
            set
            {
                m_chapterSpacePositionIndex = value;
            }
        }

        /// <summary>
        /// Number of empty tiles CreateDefaultChapters adds; it only has an effect when it is at
        /// least one at the moment that method runs.
        /// </summary>
        [
        Browsable(true),
        DefaultValue(1),
        Description("Determines the default number of chapters in the control"),
        Category("Appearance")
        ]
        public int DefaultChapterCount
        {
            get
            {
                return m_defaultChapterCount;
            }
            set
            {
                m_defaultChapterCount = value;
            }
        }

        /// <summary>
        /// Maps each chapter tile, never the backing tile, to its Index and PositionIndex. Its keys
        /// must match the chapter tiles in Controls, and the arrange methods throw when the counts
        /// differ.
        /// </summary>
        [Browsable(false)]
        protected Dictionary<ChapterControl, ChapterControlIndexes> ChaptersIndexesDictionary
        {
            get
            {
                return m_chapterIndexesList;
            }
            set
            {
                m_chapterIndexesList = value;
            }
        }

        #endregion Properties

        #region SelectedChapter Properties

        /// <summary>
        /// Raised when the selected position actually changes, except when the change came through
        /// SelectedChapterNoEvent.
        /// </summary>
        public event EventHandler SelectedChapterChanged;

        /// <summary>
        /// Position index of the selected tile, with -1 selecting the backing tile. The setter runs
        /// OnSelectedChapterChanged while m_previousSelectedChapterPositionIndex still holds the
        /// old value, so the change can be detected and recorded for undo; only afterwards is the
        /// previous value brought up to date. Setting the same value again repaints borders but
        /// records nothing.
        /// </summary>
        public int SelectedChapter
        {
            get
            {
                return m_selectedChapterPositionIndex;
            }
            set
            {
                m_selectedChapterPositionIndex = value;
                OnSelectedChapterChanged(EventArgs.Empty);
                m_previousSelectedChapterPositionIndex = m_selectedChapterPositionIndex;
            }
        }

        /// <summary>
        /// Selects a position without raising SelectedChapterChanged and then restores the flag's
        /// old value. The selection undo record is still made, because only the event is gated by
        /// the flag. The chapters are loaded again through here, the tiles then perhaps showing
        /// others, so the tile last clicked is forgotten.
        /// </summary>
        public int SelectedChapterNoEvent
        {
            set
            {
                m_previousSelectedChapter = null;
                bool oldVal = m_enableSelectedChapterChangedEvent;
                m_enableSelectedChapterChangedEvent = false;
                SelectedChapter = value;
                m_enableSelectedChapterChangedEvent = oldVal;
            }
        }

        #endregion SelectedChapter Properties

        #region Protected Methods

        /// <summary>
        /// Draws a dashed border on the selected tile and a solid one on every other tile, the
        /// backing tile included. A position with no tile selects nothing, so every border turns
        /// solid. When the position differs from the previous one, a selection undo record holding
        /// the previous position is pushed before the event is raised.
        /// </summary>
        protected virtual void OnSelectedChapterChanged(EventArgs e)
        {
            ChapterControl selectedChapter = null;
            // -1 stands for the backing tile only when one exists; without it, the lookup below
            // finds no tile for -1.
            if (SelectedChapter == -1 && m_backingChapter != null)
            {
                selectedChapter = m_backingChapter;
                selectedChapter.BorderDashStyle = DashStyle.Dash;
            }
            else
            {
                selectedChapter = GetChapterControlFromPositionIndex(SelectedChapter);
            }

            // Clears the backing tile's dash whenever it is not the selected one, because the loop
            // below only visits chapter tiles.
            if (m_backingChapter != null && selectedChapter != m_backingChapter)
            {
                m_backingChapter.BorderDashStyle = DashStyle.Solid;
            }

            foreach (var keyValuePair in ChaptersIndexesDictionary)
            {
                if (keyValuePair.Key == selectedChapter)
                {
                    selectedChapter.BorderDashStyle = DashStyle.Dash;
                }
                else
                {
                    keyValuePair.Key.BorderDashStyle = DashStyle.Solid;
                }
            }


            // Comparing with the previous position keeps repeated clicks on the same tile from
            // stacking identical selection records.
            if (m_previousSelectedChapterPositionIndex != SelectedChapter)
            {
                CreateSelectChapterUndoRecord(m_previousSelectedChapterPositionIndex);
                if (SelectedChapterChanged != null && m_enableSelectedChapterChangedEvent)
                {
                    SelectedChapterChanged(this, e);
                }
            }
        }
        
        #endregion Protected Methods

        #region Private Fields

        /// <summary>
        /// Cleared only while InsertChapter moves a fresh tile into place, so listeners see the
        /// insert as an add rather than a move.
        /// </summary>
        private bool m_enableChapterMovedEvent = true;
        
        private ChapterContainer.AlignmentStyle m_alignment = ChapterContainer.AlignmentStyle.Centre;
        /// <summary>
        /// -1 means no drop slot is pending.
        /// </summary>
        private int m_chapterSpacePositionIndex = -1;

        /// <summary>
        /// Entries are added in OnControlAdded and removed in OnControlRemoved; layout, selection
        /// and undo all read positions from here.
        /// </summary>
        private Dictionary<ChapterControl, ChapterControlIndexes> m_chapterIndexesList = new Dictionary<ChapterControl, ChapterControlIndexes>();

        private int m_defaultChapterCount;
        #endregion Private Fields
        #region Private Events

        /// <summary>
        /// Set once the designer's HScrollBar arrives, so only the first scroll bar is accepted in
        /// OnControlAdded.
        /// </summary>
        private bool m_scrollBarCreated = false;
        /// <summary>
        /// True while a backing tile is present; OnControlRemoved clears it together with
        /// m_backingChapter.
        /// </summary>
        private bool m_backingChapterCreated = false;
        private BackingChapter m_backingChapter = null;
        /// <summary>
        /// While true, ArrangeChapters returns without touching any tile, which lets several tiles
        /// be added with a single layout pass at the end.
        /// </summary>
        private bool m_arrangeSuspended;
        /// <summary>
        /// Tile that received the last mouse-up; a second mouse-up on the same tile without a drop
        /// toggles its title editor.
        /// </summary>
        private ChapterControl m_previousSelectedChapter = null;
        /// <summary>
        /// Position selected before the current change; starting at -1 makes the first selection of
        /// a chapter count as a change and be recorded.
        /// </summary>
        private int m_previousSelectedChapterPositionIndex = -1;
        /// <summary>
        /// Starts at 0, so the first chapter counts as selected before any click.
        /// </summary>
        private int m_selectedChapterPositionIndex;
        private bool m_enableSelectedChapterChangedEvent = true;
        #endregion Private Events
        #region Protected Methods

        /// <summary>
        /// Same 400 by 150 size that InitializeComponent sets, which the default layout numbers in
        /// the arrange methods follow.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(400, 150);
            }
        }

        /// <summary>
        /// A click on the container's empty area closes the selected tile's title editor, which
        /// commits a changed title through HideTitleTextBox.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // -1 is the backing tile, which is skipped here.
            if (SelectedChapter != -1)
            {
                ChapterControl selectedChapter = GetChapterControlFromPositionIndex(SelectedChapter);
                if (selectedChapter != null)
                {
                    selectedChapter.HideTitleTextBox();
                }
            }
        }

        /// <summary>
        /// Every child passes through here. The first HScrollBar becomes the scroll bar; the first
        /// BackingChapter becomes m_backingChapter and gets only mouse-down, key and enter
        /// handlers, since it cannot be dragged; a later BackingChapter is taken out of Controls
        /// again. Any other child must be a ChapterControl or an InvalidCastException is thrown. A
        /// chapter tile is given indexes after the current highest ones and the row is re-laid.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (m_scrollBarCreated == false && e.Control is HScrollBar)
            {
                m_scrollBarCreated = true;
            }
            else
            {
                // BackingChapter derives from ChapterControl, so it has to be tested first or it
                // would be handled as an ordinary chapter.
                if (e.Control is BackingChapter)
                {
                    if (m_backingChapterCreated == false)
                    {
                        m_backingChapter = e.Control as BackingChapter;
                        m_backingChapterCreated = true;
                        e.Control.MouseDown += new MouseEventHandler(Chapter_MouseDown);
                        e.Control.KeyDown += new KeyEventHandler(Control_KeyDown);
                        e.Control.Enter += new EventHandler(Control_Enter);
                    }
                    else
                    {
                        Controls.Remove(e.Control);
                    }
                }
                else
                {
                    if (e.Control is ChapterControl == false)
                    {
                        throw new InvalidCastException(Sr.GetString("ChapterContainer_AddControl_InvalidChapter"));
                    }
                    else
                    {
                        // Starting the maxima at -1 gives the first tile Index 0 and PositionIndex
                        // 0. Example: existing Index values 0, 1 and 4 with positions 0, 1 and 2
                        // give the new tile Index 5 and PositionIndex 3, so the tile is appended
                        // at the right end.
                        int indexInitialValue = 0;
                        int positionIndexInitialValue = 0;
                        int indexMax = -1;
                        int positionIndexMax = -1;

                        foreach (var keyValuePair in ChaptersIndexesDictionary)
                        {
                            indexMax = Math.Max(indexMax, keyValuePair.Value.Index);
                            positionIndexMax = Math.Max(positionIndexMax, keyValuePair.Value.PositionIndex);
                        }

                        indexInitialValue = indexMax + 1;
                        positionIndexInitialValue = positionIndexMax + 1;

                        // Chapter tiles get the full set of drag handlers; the backing tile above
                        // has no move or up handler.
                        e.Control.MouseDown += new MouseEventHandler(Chapter_MouseDown);
                        e.Control.MouseMove += new MouseEventHandler(Chapter_MouseMove);
                        e.Control.MouseUp += new MouseEventHandler(Chapter_MouseUp);
                        e.Control.KeyDown += new KeyEventHandler(Control_KeyDown);
                        e.Control.Enter += new EventHandler(Control_Enter);
                        e.Control.Leave += new EventHandler(Control_Leave);

                        // The entry has to be in the dictionary before ArrangeChapters, whose
                        // count check compares it with the number of child controls.
                        ChaptersIndexesDictionary.Add(e.Control as ChapterControl, new ChapterControlIndexes(indexInitialValue, positionIndexInitialValue));

                        // Does nothing while arrangement is suspended, which is how
                        // CreateDefaultChapters and InsertChapter add tiles in a batch.
                        ArrangeChapters();
                    }
                }
            }
        }

        /// <summary>
        /// On leaving a tile, restores its plain tooltip built from its one-based position,
        /// replacing the longer text forced on enter.
        /// </summary>
        private void Control_Leave(object sender, EventArgs e)
        {
            if (sender is ChapterControl)
            {
                ChapterControl chapter = sender as ChapterControl;
                int positionIndex = GetChapterPositionIndex(chapter);
                string toolTip = Sr.GetString("ChapterControl_ToolTip", new object[] { positionIndex + 1 });

                ApplicationController.Instance.EnabledToolTip.SetToolTip(chapter, toolTip); ;
            }
        }

        /// <summary>
        /// Shows a tooltip at once when focus arrives, so keyboard users see it without hovering. A
        /// chapter tile gets its one-based position followed by the rename shortcut text; the
        /// backing tile gets its own text. Disabled controls get no tooltip.
        /// </summary>
        void Control_Enter(object sender, EventArgs e)
        {
            Control control = sender as Control;
            if (control != null)
            {
                if (control.Enabled)
                {
                    string toolTip = "";
                    // Tested before ChapterControl because the backing tile is also a
                    // ChapterControl.
                    BackingChapter backingChapter = sender as BackingChapter;
                    if (backingChapter != null)
                    {
                        toolTip = Sr.GetString("BackingChapterControl_ToolTip");
                    }
                    else if (sender is ChapterControl)
                    {
                        ChapterControl chapter = sender as ChapterControl;
                        int positionIndex = GetChapterPositionIndex(chapter);
                        toolTip = Sr.GetString("ChapterControl_ToolTip", new object[] { positionIndex + 1 });

                        toolTip += ", " + Sr.GetString("ChapterControl_RenameShortcut");
                    }
                    ApplicationController.Instance.EnabledToolTip.ForceShow(toolTip, control);
                }

            }
        }

        /// <summary>
        /// F2 toggles the title editor on chapter tiles only. Return selects the focused tile,
        /// using -1 for the backing tile, which also records a selection undo step when the
        /// position changes. Other senders are ignored.
        /// </summary>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            ChapterControl chapter = sender as ChapterControl;
            if (chapter != null)
            {
                if (e.KeyCode == Keys.F2)
                {
                    if (chapter != m_backingChapter)
                    {
                        ToggleChapterTitleTextBox(chapter);
                    }
                }
                else if (e.KeyCode == Keys.Return)
                {
                    if (chapter != m_backingChapter)
                    {
                        ChapterControlIndexes indexes = GetChapterIndexes(chapter);
                        SelectedChapter = indexes.PositionIndex;
                    }
                    else
                    {
                        SelectedChapter = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Removing the backing tile only clears its fields and re-lays the row. Removing a chapter
        /// tile records a delete undo step with its position and title before the entry is dropped,
        /// then renumbers the remaining positions from 0 with OrderChapters so no gap is left.
        /// Index values keep their old numbers.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            BackingChapter backingChapter = e.Control as BackingChapter;
            if (backingChapter != null)
            {
                if (backingChapter == m_backingChapter)
                {
                    m_backingChapter = null;
                    m_backingChapterCreated = false;
                }
                OrderChapters();
                ArrangeChapters();
            }
            else
            {
                ChapterControl chapter = e.Control as ChapterControl;
                if (chapter != null)
                {
                    // Has to be read before the dictionary entry is removed below.
                    ChapterControlIndexes indexes = GetChapterIndexes(chapter);

                    CreateDeleteChapterUndoRecord(indexes.PositionIndex, chapter.Text);

                    ChaptersIndexesDictionary.Remove(chapter);
                    OrderChapters();
                    ArrangeChapters();
                }
            }
        }

        /// <summary>
        /// Re-lays the tiles for the new size before the base class raises SizeChanged.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            ArrangeChapters();
            ArrangeChapters();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Handles keys before the focused child sees them. Escape during a drag abandons the drop
        /// and puts every tile back in its recorded place. Alt+Left and Alt+Right, with or without
        /// Ctrl, move the selected chapter one slot and are reported as handled whether or not a
        /// move happened; anything else goes to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool result = false;

            // 0x100 is WM_KEYDOWN; keys pressed with Alt arrive as WM_SYSKEYDOWN, 0x104, which is
            // why the move shortcuts sit in the other branch.
            if (msg.Msg == 0x100) //WM_KEYDOWN
            {
                switch (keyData)
                {
                    case Keys.Escape:
                        if (Drag.Dragging == true)
                        {
                            CancelDrag();
                            // CancelDrag only resets the drag state; this arrange moves the
                            // dragged tile back from wherever the mouse left it.
                            ArrangeChapters();
                            result = true;
                        }
                        break;
                }
            }
            else if (msg.Msg == 0x104) //WM_SYSKEYDOWN
            {
                int selectedChapter = this.SelectedChapter;
                // For -1 no chapter tile is found, and the range checks below keep the moves from
                // running.
                ChapterControl chapter = GetChapterControlFromPositionIndex(selectedChapter);
                switch (keyData)
                {
                    case Keys.Left | Keys.Alt | Keys.Control:
                    case Keys.Left | Keys.Alt:
                        if (chapter != m_backingChapter)
                        {
                            // Example: with 4 chapters, Alt+Left moves position 2 to 1 but does
                            // nothing at position 0.
                            if (selectedChapter > 0 && selectedChapter < this.ChaptersCount)
                            {
                                MoveChapter(chapter, selectedChapter - 1);
                            }
                        }
                        result = true;
                        break;
                    case Keys.Right | Keys.Alt | Keys.Control:
                    case Keys.Right | Keys.Alt:
                        if (chapter != m_backingChapter)
                        {
                            // Example: with 4 chapters, Alt+Right moves position 2 to 3 but does
                            // nothing at position 3.
                            if (selectedChapter > -1 && selectedChapter < this.ChaptersCount - 1)
                            {
                                MoveChapter(chapter, selectedChapter + 1);
                            }
                        }
                        result = true;
                        break;
                }
            }
            return result || base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// One drag state shared by all tiles; a left press on a draggable tile starts it, and
        /// mouse-up or Escape clears it.
        /// </summary>
        private readonly DraggingInformation m_drag = new DraggingInformation();

        #region Selected Chapter TextBox editing

        /// <summary>
        /// With the selected tile's title editor open, the answer is whether text is selected in
        /// it; with the editor closed, it is whether there is more than one chapter. False when no
        /// chapter tile sits at the selected position, which includes -1 for the backing tile.
        /// </summary>
        public bool CanCut
        {
            get
            {
                bool canCut = false;

                int selectedChapter = this.SelectedChapter;
                ChapterControl chapter = this.GetChapterControlFromPositionIndex(selectedChapter);
                if (chapter != null)
                {
                    if (chapter.TitleTextBoxVisible == true)
                    {
                        if (chapter.TitleTextBoxHasSelection)
                        {
                            canCut = true;
                        }
                    }
                    else
                    {
                        canCut = ChaptersCount > 1;
                    }
                }

                return canCut;
            }
        }

        /// <summary>
        /// True for a closed editor, or for an open editor with selected text; false when no
        /// chapter tile is selected.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                bool canCopy = false;
                
                int selectedChapter = this.SelectedChapter;
                ChapterControl chapter = this.GetChapterControlFromPositionIndex(selectedChapter);
                if (chapter != null)
                {
                    if (chapter.TitleTextBoxVisible == true)
                    {
                        if (chapter.TitleTextBoxHasSelection)
                        {
                            canCopy = true;
                        }
                    }
                    else
                    {
                        canCopy = true;
                    }
                }
                
                return canCopy;
            }
        }

        /// <summary>
        /// Paste is offered only while the clipboard reports text and the selected tile's title
        /// editor is open.
        /// </summary>
        public bool CanPaste
        {
            get
            {
                bool canPaste = false;

                if (ClipboardManager.ContainsText == true)
                {
                    int selectedChapter = this.SelectedChapter;
                    ChapterControl chapter = this.GetChapterControlFromPositionIndex(selectedChapter);
                    if (chapter != null)
                    {
                        if (chapter.TitleTextBoxVisible == true)
                        {
                            canPaste = true;
                        }
                    }
                }
                
                return canPaste;
            }
        }

        /// <summary>
        /// Cuts the selected text of the open editor to the clipboard and reports whether anything
        /// was cut; with the editor closed there is no selection, so it returns false.
        /// </summary>
        public bool Cut()
        {
            bool result = false;

            int selectedChapter = this.SelectedChapter;
            ChapterControl chapter = this.GetChapterControlFromPositionIndex(selectedChapter);
            if (chapter != null)
            {
                if (chapter.TitleTextBoxHasSelection)
                {
                    chapter.TitleTextBoxCut();
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Same as Cut, but the selected text stays in the editor.
        /// </summary>
        public bool Copy()
        {
            bool result = false;

            int selectedChapter = this.SelectedChapter;
            ChapterControl chapter = this.GetChapterControlFromPositionIndex(selectedChapter);
            if (chapter != null)
            {
                if (chapter.TitleTextBoxHasSelection)
                {
                    chapter.TitleTextBoxCopy();
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Pastes into the open title editor only when the clipboard holds non-empty text;
        /// TitleTextBoxPaste does nothing while the editor is closed.
        /// </summary>
        public void Paste()
        {
            string text = GetClipboardText();
            if (string.IsNullOrEmpty(text) == false)
            {
                int selectedChapter = this.SelectedChapter;
                ChapterControl chapter = this.GetChapterControlFromPositionIndex(selectedChapter);
                if (chapter != null)
                {
                    chapter.TitleTextBoxPaste();
                }
            }
        }

        /// <summary>
        /// Returns the text form of the clipboard data, or an empty string when there is no data
        /// object or no text in it.
        /// </summary>
        private string GetClipboardText()
        {
            string text = "";

            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject != null)
            {
                object data = dataObject.GetData(DataFormats.Text);
                if (data != null)
                {
                    text = data.ToString();
                }
            }

            return text;
        }

        /// <summary>
        /// True only while a chapter tile at the selected position has its title editor open.
        /// </summary>
        public bool SelectedChapterTitleTextBoxIsVisible()
        {
            bool result = false;

            int selectedChapter = this.SelectedChapter;
            ChapterControl chapter = this.GetChapterControlFromPositionIndex(selectedChapter);
            if (chapter != null)
            {
                if (chapter.TitleTextBoxVisible == true)
                {
                    result = true;
                }
            }

            return result;
        }

        #endregion Selected Chapter TextBox editing

        /// <summary>
        /// Closes every tile's title editor in dictionary order, committing each changed title
        /// through SetChapterText and so recording an edit step per changed tile.
        /// </summary>
        public void HideTitleTextBox()
        {
            ChapterControlIndexesList chapters = GetChapterIndexesList();
            foreach (var kvp in chapters)
            {
                kvp.Key.HideTitleTextBox();
            }
        }

        /// <summary>
        /// Colours each tile by whether its chapter has sounds. HasSounds takes no chapter
        /// argument, so the loop moves ChapterController's position to each chapter in turn, and to
        /// -1 for the backing tile, then moves it back to where it started; without the final move
        /// the controller would be left on the last chapter checked.
        /// </summary>
        public void UpdateChapterColours()
        {
            // Sorted by position so that list index and controller position agree inside the loop.
            ChapterControlIndexesList indexes = GetChapterIndexesList(ChapterSortOrder.PositionIndex);
            int count = indexes.Count;
            int currentChapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;
            for(int positionIndex = 0; positionIndex < count; positionIndex++)
            {
                ApplicationController.Instance.ChapterController.MovePosition(positionIndex);
                if (ApplicationController.Instance.SoundController.HasSounds())
                {
                    indexes[positionIndex].Key.BackColor = ApplicationColours.Instance.PublishCompletedLight;
                    indexes[positionIndex].Key.BackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
                }
                else
                {
                    indexes[positionIndex].Key.BackColor = ApplicationColours.Instance.PublishAvailableLight;
                    indexes[positionIndex].Key.BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
                }
            }

            if (m_backingChapter != null)
            {
                ApplicationController.Instance.ChapterController.MovePosition(-1);
                if (ApplicationController.Instance.SoundController.HasSounds())
                {
                    m_backingChapter.BackColor = ApplicationColours.Instance.PublishCompletedLight;
                    m_backingChapter.BackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
                }
                else
                {
                    m_backingChapter.BackColor = ApplicationColours.Instance.PublishAvailableLight;
                    m_backingChapter.BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
                }
            }

            ApplicationController.Instance.ChapterController.MovePosition(currentChapterIndex);
        }

        #region Arrangement

        /// <summary>
        /// Reports whether SuspendArrangeChapters is in effect.
        /// </summary>
        public bool ArrangeSuspended
        {
            get
            {
                return m_arrangeSuspended;
            }
        }

        /// <summary>
        /// Suspensions do not nest: one ResumeArrangeChapters ends any number of them, which is why
        /// InsertChapter only suspends and resumes when arrangement was not already suspended.
        /// </summary>
        public void SuspendArrangeChapters()
        {
            m_arrangeSuspended = true;
        }

        public void ResumeArrangeChapters()
        {
            ResumeArrangeChapters(true);
        }

        /// <summary>
        /// Pass false to lift the suspension without re-laying the tiles now.
        /// </summary>
        public void ResumeArrangeChapters(bool arrange)
        {
            m_arrangeSuspended = false;
            if (arrange)
            {
                ArrangeChapters();
            }
        }

        /// <summary>
        /// Puts the backing tile in the band between the chapter row and the scroll bar, starting
        /// at startPos and chapterWidth wide. Example with the default 400 by 150 size, padding 6
        /// and a 17 pixel scroll bar without padding: the height above the bar is 150 - 12 - 17 =
        /// 121 and the chapter row is 83 high, so the band is 38 high less the tile's vertical
        /// margins, and its top is 6 + its top margin + 83.
        /// </summary>
        public void ArrangeBackingChapter(int startPos, int chapterWidth)
        {
            if (m_backingChapter != null)
            {
                int scrollBarHeight = m_scrollBar.Height + m_scrollBar.Padding.Vertical;
                int availableHeight = this.Height - this.Padding.Vertical - scrollBarHeight;
                Rectangle availableArea = GetAvailableArea();

                m_backingChapter.Visible = true;
                m_backingChapter.Size = new Size(chapterWidth, availableHeight - availableArea.Height - m_backingChapter.Margin.Vertical);
                m_backingChapter.Location = new Point(startPos, availableArea.Top + m_backingChapter.Margin.Top + availableArea.Height);
            }
        }

        /// <summary>
        /// Re-lays the tiles at the scroll bar's current value.
        /// </summary>
        public void ArrangeChapters()
        {
            ArrangeChapters(m_scrollBar.Value);
        }
        /// <summary>
        /// Dispatches on Alignment and treats any other value as Centre; returns without touching
        /// any tile while arrangement is suspended.
        /// </summary>
        private void ArrangeChapters(int scrollValue)
        {
            if (ArrangeSuspended)
            {
                return;
            }

            switch (this.Alignment)
            {
                case AlignmentStyle.Centre:
                    ArrangeChapters_Centre(scrollValue);
                    break;
                case AlignmentStyle.Left:
                    ArrangeChapters_Left(scrollValue);
                    break;
                default:
                    ArrangeChapters_Centre(scrollValue);
                    break;
            }
        }

        /// <summary>
        /// Packs tiles from the left edge of the available area shifted by scrollValue, sizes each
        /// to the default chapter size less its margins and refreshes each tooltip with its
        /// one-based position. When the packed width plus the last right margin and the right
        /// padding fits, the scroll bar is disabled; otherwise its Maximum becomes the overflow in
        /// pixels.
        /// </summary>
        private void ArrangeChapters_Left(int scrollValue)
        {
            int childCount = this.Controls.Count;
            if (m_scrollBar != null)
            {
                childCount--;
            }
            if (m_backingChapter != null)
            {
                childCount--;
            }
            // The dictionary and the child list have to describe the same tiles; a mismatch throws
            // instead of laying out part of the row.
            if (this.ChaptersIndexesDictionary.Count != childCount)
            {
                throw new InvalidOperationException(Sr.GetString("ChapterContainer_ArrangeChapters_InvalidIndexesCount"));
            }
            if (childCount == 0)
            {
                if (m_scrollBar != null)
                {
                    m_scrollBar.Enabled = false;
                }
                return;
            }

            Rectangle availableArea = GetAvailableArea();
            Size defaultSize = GetDefaultChapterSize();

            int chapterWidths = 0;
            ChapterControlIndexesList chapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);
            int startPosition = availableArea.Left - scrollValue;
            ChapterControl lastChapterControl = null;

            foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in chapters)
            {
                ChapterControl chapter = pair.Key;
                chapter.Size = new Size(defaultSize.Width - chapter.Margin.Horizontal, defaultSize.Height - chapter.Margin.Vertical);
                chapter.Location = new Point(startPosition + chapter.Margin.Left, availableArea.Top + chapter.Margin.Top);
                chapter.Visible = true;

                startPosition += chapter.Margin.Left + chapter.Width + chapter.Margin.Right;
                chapterWidths += chapter.Margin.Left + chapter.Width + chapter.Margin.Right;

                string toolTip = Sr.GetString("ChapterControl_ToolTip", new object[] { pair.Value.PositionIndex + 1 });
                ApplicationController.Instance.EnabledToolTip.SetToolTip(chapter, toolTip);

                lastChapterControl = chapter;
            }

            // Overflow beyond the available width, counting the last tile's right margin and the
            // container's right padding. Example: 4 tiles of 124 including margins of 3 in a 388
            // wide area with padding 6 give 496 - 388 + 3 + 6 = 117.
            int extraWidths = (chapterWidths - availableArea.Width) + lastChapterControl.Margin.Right + this.Padding.Right;
            if (extraWidths < 0)
            {
                m_scrollBar.Enabled = false;
            }
            else
            {
                m_scrollBar.Maximum = extraWidths;
                m_scrollBar.Enabled = true;
            }

            // The backing tile starts where the first chapter's slot starts, at the same scroll
            // offset as the row.
            ArrangeBackingChapter(availableArea.Left - scrollValue, startPosition - availableArea.Left + scrollValue);
        }

        /// <summary>
        /// Sizes every tile and sums their widths first, because centring needs the total before
        /// any tile is placed; a second pass places them. When the row fits, it is centred in the
        /// available area and the scroll bar is disabled; otherwise it is packed from the left,
        /// shifted by scrollValue, and the scroll bar's Maximum is set to the overflow. Tab order
        /// then follows position, with the backing tile last.
        /// </summary>
        private void ArrangeChapters_Centre(int scrollValue)
        {
            int childCount = this.Controls.Count;
            if (m_scrollBar != null)
            {
                childCount--;
            }
            // The backing tile is a child with no dictionary entry, so it is left out of the
            // count.
            if (m_backingChapter != null)
            {
                childCount--;
            }
            if (this.ChaptersIndexesDictionary.Count != childCount)
            {
                throw new InvalidOperationException(Sr.GetString("ChapterContainer_ArrangeChapters_InvalidIndexesCount"));
            }
            // With no chapter tiles there is nothing to size or centre, and the scroll bar is
            // disabled.
            if (childCount == 0)
            {
                if (m_scrollBar != null)
                {
                    m_scrollBar.Enabled = false;
                }
                return;
            }

            Rectangle availableArea = GetAvailableArea();
            Size defaultSize = GetDefaultChapterSize();

            int chapterWidths = 0;
            ChapterControlIndexesList chapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);
            int startPosition = availableArea.Left - scrollValue;
            ChapterControl lastChapterControl = null;

            foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in chapters)
            {
                ChapterControl chapter = pair.Key;
                // Example with the default size, padding 6, a 17 pixel scroll bar and margins of
                // 3: the available area is 388 by 83 and the default chapter size 124 by 83, so
                // each tile becomes 118 by 77 and adds 124 to the sum.
                chapter.Size = new Size(defaultSize.Width - chapter.Margin.Horizontal, defaultSize.Height - chapter.Margin.Vertical);
                chapterWidths += chapter.Margin.Horizontal + chapter.Width;

                string toolTip = Sr.GetString("ChapterControl_ToolTip", new object[] { pair.Value.PositionIndex + 1 });
                ApplicationController.Instance.EnabledToolTip.SetToolTip(chapter, toolTip);

                lastChapterControl = chapter;
            }

            int extraWidths = (chapterWidths - availableArea.Width) + lastChapterControl.Margin.Right + this.Padding.Right;
            // Zero overflow counts as needing the scroll bar, the same test as the Left variant
            // uses.
            bool scrollRequired = extraWidths >= 0;
            if (scrollRequired == false)
            {
                // Example: two tiles summing 248 in an area from 6 to 394 start at 6 + 194 - 124 =
                // 76, so after their left margins of 3 the tiles land at 79 and 203.
                startPosition = availableArea.Left + (int)Math.Round(availableArea.Width / 2f);
                startPosition = startPosition - (int)Math.Round(chapterWidths / 2f);
            }

            // Saved before the placing loop advances startPosition, so the backing tile lines up
            // with the first chapter.
            int backingStartPosition = startPosition;
            foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in chapters)
            {
                ChapterControl chapter = pair.Key;
                chapter.Location = new Point(startPosition + chapter.Margin.Left, availableArea.Top + chapter.Margin.Top);
                chapter.Visible = true;
                startPosition += chapter.Margin.Left + chapter.Width + chapter.Margin.Right;
            }

            if (scrollRequired)
            {
                m_scrollBar.Maximum = extraWidths;
                m_scrollBar.Enabled = true;
            }
            else
            {
                m_scrollBar.Enabled = false;
            }

            ArrangeBackingChapter(backingStartPosition, chapterWidths);

            // Tab order is rebuilt from positions on every layout, so keyboard focus walks the
            // tiles in the order they are shown.
            foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in chapters)
            {
                pair.Key.TabIndex = pair.Value.PositionIndex;
            }
            // The backing tile follows every chapter in tab order.
            if (BackingChapterCreated)
            {
                m_backingChapter.TabIndex = ChaptersCount;
            }
        }

        /// <summary>
        /// Adds DefaultChapterCount empty tiles with arrangement suspended, so the row is laid out
        /// once at the end rather than after each add. Does nothing when the count is below one.
        /// </summary>
        private void CreateDefaultChapters()
        {
            if (this.DefaultChapterCount < 1)
            {
                return;
            }

            SuspendArrangeChapters();
            for (int i = 0; i < this.DefaultChapterCount; i++)
            {
                var chapter = new ChapterControl();
                this.Controls.Add(chapter);
            }

            ResumeArrangeChapters();
        }

        
        //Ensure only a maximum of 75% of the height is used for the actual chapters component.
        //The rest might not be available due to the scrollbar or other reasons and we don't
        //want shrink the width or height of the component...
        private Rectangle GetAvailableArea()
        {
            // Example with the default height 150, padding 6 and a 17 pixel scroll bar without
            // padding: 150 * 0.75 is 112.5, which Math.Round takes to the even 112, so the area is
            // 112 - 12 - 17 = 83 high, 400 - 12 = 388 wide and starts at (6, 6).
            int maxHeight = (int)Math.Round(this.Height * 0.75f);
            int scrollbarHeight = 0;
            if (m_scrollBar != null)
            {
                scrollbarHeight = m_scrollBar.Height + m_scrollBar.Padding.Vertical;
            }
            return new Rectangle(this.Padding.Left, this.Padding.Top, this.Width - this.Padding.Horizontal, (maxHeight - this.Padding.Vertical) - scrollbarHeight);
        }

        /// <summary>
        /// Tiles are one and a half times as wide as they are high. Example: a height of 83 gives
        /// 124.5, which Math.Round takes to the even 124.
        /// </summary>
        private Size GetDefaultChapterSize()
        {
            Rectangle available = GetAvailableArea();
            return new Size((int)Math.Round(available.Height * 1.5), available.Height);
        }

        #endregion Arrangement

        #region Chapter Index Dictionary Helpers
        #region Value Retrieval

        /// <summary>
        /// Returns the tile's Index, or -1 when the tile has no entry, as with the backing tile.
        /// </summary>
        private int GetChapterIndex(ChapterControl chapter)
        {
            ChapterControlIndexes indexes = null;
            if (this.ChaptersIndexesDictionary.TryGetValue(chapter, out indexes))
            {
                return indexes.Index;
            }
            return -1;
        }

        /// <summary>
        /// Returns the tile's display position, or -1 for a tile without an entry such as the
        /// backing tile.
        /// </summary>
        private int GetChapterPositionIndex(ChapterControl chapter)
        {
            ChapterControlIndexes indexes = null;
            if (this.ChaptersIndexesDictionary.TryGetValue(chapter, out indexes))
            {
                return indexes.PositionIndex;
            }
            return -1;
        }
        /// <summary>
        /// Rejects negative positions before handing over to MoveChapter, which reorders, lays out,
        /// records the undo step and raises ChapterMoved.
        /// </summary>
        private void SetChapterPositionIndex(ChapterControl chapter, int newPositionIndex)
        {
            if (newPositionIndex < 0)
            {
                throw new ArgumentOutOfRangeException("positionIndex");
            }

            MoveChapter(chapter, newPositionIndex);
        }

        /// <summary>
        /// Linear search by Index; returns null when no tile has it.
        /// </summary>
        private ChapterControl GetChapterControlFromIndex(int index)
        {
            foreach (var keyValuePair in this.ChaptersIndexesDictionary)
            {
                if (keyValuePair.Value.Index == index)
                {
                    return keyValuePair.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by PositionIndex; returns null when nothing matches, including for -1,
        /// since the backing tile has no entry.
        /// </summary>
        private ChapterControl GetChapterControlFromPositionIndex(int positionIndex)
        {
            foreach (var keyValuePair in this.ChaptersIndexesDictionary)
            {
                if (keyValuePair.Value.PositionIndex == positionIndex)
                {
                    return keyValuePair.Key;
                }
            }
            return null;
        }



        /// <summary>
        /// Slot of the tile in the Controls order, which BringToFront changes during a drag;
        /// passing false makes GetChildIndex return -1 rather than throw for a control outside the
        /// collection.
        /// </summary>
        private int GetChapterChildIndex(ChapterControl chapter)
        {
            return this.Controls.GetChildIndex(chapter, false);
        }

        /// <summary>
        /// Returns null for a tile with no entry, so callers that read a property straight away
        /// need a tile that is known to be in the dictionary.
        /// </summary>
        private ChapterControlIndexes GetChapterIndexes(ChapterControl chapter)
        {
            ChapterControlIndexes indexes = null;
            this.ChaptersIndexesDictionary.TryGetValue(chapter, out indexes);
            return indexes;
        }

        #endregion Value Retrieval

        #region Ordered list retrieval
        /// <summary>
        /// Copies the entries into a new list in dictionary order, so the result can be looped over
        /// even if the dictionary changes meanwhile.
        /// </summary>
        private ChapterControlIndexesList GetChapterIndexesList()
        {
            return this.GetChapterIndexesList(ChapterSortOrder.None);
        }

        /// <summary>
        /// Builds a new list by insertion: each entry goes before the first listed entry it sorts
        /// below, so entries that compare equal keep dictionary order. Example for PositionIndex
        /// with entries at 2, 0 and 1: [2], then 0 goes before 2 giving [0, 2], then 1 goes before
        /// 2 giving [0, 1, 2]. Each call costs time proportional to the square of the chapter
        /// count.
        /// </summary>
        private ChapterControlIndexesList GetChapterIndexesList(ChapterSortOrder sortOrder)
        {
            ChapterControlIndexesList result = null;

            if (sortOrder == ChapterSortOrder.None)
            {
                result = new ChapterControlIndexesList(this.ChaptersIndexesDictionary.Count);

                foreach (var kvp in this.ChaptersIndexesDictionary)
                {
                    result.Add(kvp);
                }
            }
            else
            {
                result = new ChapterControlIndexesList(this.ChaptersIndexesDictionary.Count);

                foreach (var kvp in this.ChaptersIndexesDictionary)
                {
                    int index = 0;
                    foreach (var value in result)
                    {
                        if (sortOrder == ChapterSortOrder.Index)
                        {
                            if (kvp.Value.Index < value.Value.Index)
                            {
                                break;
                            }
                        }
                        else if (sortOrder == ChapterSortOrder.PositionIndex)
                        {
                            if (kvp.Value.PositionIndex < value.Value.PositionIndex)
                            {
                                break;
                            }
                        }
                        else if (sortOrder == ChapterSortOrder.ChildIndex)
                        {
                            // ChildIndex follows the order in Controls, not the order on screen.
                            int kvpChildIndex = Controls.GetChildIndex(kvp.Key);
                            int valueChildIndex = Controls.GetChildIndex(value.Key);
                            if (kvpChildIndex < valueChildIndex)
                            {
                                break;
                            }
                        }
                        else if (sortOrder == ChapterSortOrder.LeftToRight)
                        {
                            if (kvp.Key.Left < value.Key.Left)
                            {
                                break;
                            }
                        }
                        else if (sortOrder == ChapterSortOrder.RightToLeft)
                        {
                            // RightToLeft still sorts ascending, but by right edges instead of
                            // left edges.
                            if (kvp.Key.Right < value.Key.Right)
                            {
                                break;
                            }
                        }

                        index++;
                    }
                    result.Insert(index, kvp);
                }
            }
            return result;
        }
        #endregion Ordered list retrieval
        #endregion Chapter Index Dictionary Helpers

        #region Public Methods

        /// <summary>
        /// Looks the title up by display position; positions outside 0 to count - 1 throw
        /// ArgumentOutOfRangeException, so -1 never reaches the backing tile.
        /// </summary>
        public string GetChapterText(int positionIndex)
        {
            ChapterControlIndexesList orderedChapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);

            if (positionIndex < 0 || positionIndex >= orderedChapters.Count)
            {
                throw new ArgumentOutOfRangeException("positionIndex");
            }

            return orderedChapters[positionIndex].Key.Text;
        }

        /// <summary>
        /// Sets a title by display position and then records the previous title for undo. The
        /// record is made whenever undo records are enabled, whether or not the title actually
        /// differs; HideTitleTextBox calls in only on a real change.
        /// </summary>
        public void SetChapterText(int positionIndex, string text)
        {
            ChapterControlIndexesList orderedChapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);

            if (positionIndex < 0 || positionIndex >= orderedChapters.Count)
            {
                throw new ArgumentOutOfRangeException("positionIndex");
            }

            KeyValuePair<ChapterControl, ChapterControlIndexes> pair = orderedChapters[positionIndex];

            // The old title has to be read before the assignment; EditChapterTextUndoRecord writes
            // it back.
            string previousText = pair.Key.Text; 
            pair.Key.Text = text;
            CreateEditChapterTextUndoRecord(positionIndex, previousText);
        }

        /// <summary>
        /// Resolves the tile's position first; a tile with no entry yields -1, which the public
        /// overload rejects.
        /// </summary>
        protected void SetChapterText(ChapterControl chapter, string text)
        {
            int positionIndex = this.GetChapterPositionIndex(chapter);

            SetChapterText(positionIndex, text);
        }
        #endregion Public Methods

        /// <summary>
        /// Uses e.NewValue because the scroll bar only updates its Value after the Scroll handlers
        /// have run, so the layout follows the thumb to where it is going.
        /// </summary>
        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            ArrangeChapters(e.NewValue);
        }

        /// <summary>
        /// Immutable arguments for ChapterMoved holding the position before and after the move.
        /// </summary>
        public class ChapterMovedEventArgs : EventArgs
        {
            private int m_oldPosition;
            private int m_newPosition;

            public int OldPosition
            {
                get
                {
                    return m_oldPosition;
                }
            }
            public int NewPosition
            {
                get
                {
                    return m_newPosition;
                }
            }

            public ChapterMovedEventArgs(int oldPosition, int newPosition)
            {
                m_oldPosition = oldPosition;
                m_newPosition = newPosition;
            }
        }

        /// <summary>
        /// Builds a new snapshot on every call, in display order, so changing the returned list
        /// changes nothing in the control. Each Chapter holds the tile's Index, PositionIndex and
        /// title at that moment; the sort makes each call cost time proportional to the square of
        /// the chapter count.
        /// </summary>
        public ChapterList Chapters
        {
            get
            {
                ChapterControlIndexesList orderedChapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);

                ChapterList result = new ChapterList(orderedChapters.Count);

                foreach (var keyValuePair in orderedChapters)
                {
                    Chapter chapter = new Chapter(keyValuePair.Value.Index, keyValuePair.Value.PositionIndex, keyValuePair.Key.Text);
                    result.Add(chapter);
                }
                
                
                return result;
            }
        }

        /// <summary>
        /// Counts chapter tiles only; the backing tile and the scroll bar are not included.
        /// </summary>
        public int ChaptersCount
        {
            get
            {
                return ChaptersIndexesDictionary.Count;
            }
        }

        /// <summary>
        /// Set when a BackingChapter is accepted in OnControlAdded and cleared when it is removed,
        /// so it tracks ContainsBackingChapter.
        /// </summary>
        public bool BackingChapterCreated
        {
            get
            {
                return m_backingChapterCreated;
            }
        }

        /// <summary>
        /// Returns a snapshot of the chapter at the given display position; positions outside 0 to
        /// ChaptersCount - 1 throw.
        /// </summary>
        public Chapter this[int index]
        {
            get
            {
                ChapterControlIndexesList orderedChapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);

                if (index < 0 || index >= orderedChapters.Count)
                {
                    throw new ArgumentOutOfRangeException();
                }

                KeyValuePair<ChapterControl, ChapterControlIndexes> pair = orderedChapters[index];
                return new Chapter(pair.Value.Index, pair.Value.PositionIndex, pair.Key.Text);
            }
        }

        #region Chapter Add / Delete / Move

        /// <summary>
        /// Appends a chapter at the right end and discards its indexes.
        /// </summary>
        public void AddChapter(string text)
        {
            int index;
            AddChapter(text, out index);
        }

        public void AddChapter(string text, out int index)
        {
            int positionIndex;
            AddChapter(text, out index, out positionIndex);
        }

        /// <summary>
        /// Adding the tile to Controls runs OnControlAdded, which gives it the next indexes and
        /// re-lays the row; the indexes are read back afterwards. An add undo record is then made
        /// for its position at the end of the row.
        /// </summary>
        public void AddChapter(string text, out int index, out int positionIndex)
        {
            ChapterControl chapter = new ChapterControl();
            chapter.Text = text;
            this.Controls.Add(chapter);

            ChapterControlIndexes indexes = GetChapterIndexes(chapter);
            index = indexes.Index;
            positionIndex = indexes.PositionIndex;

            CreateAddChapterUndoRecord(positionIndex, text, false);
        }

        /// <summary>
        /// True while m_backingChapter is set.
        /// </summary>
        public bool ContainsBackingChapter
        {
            get
            {
                bool result = false;
                if (m_backingChapter != null)
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Removing the tile runs OnControlRemoved, which clears the backing fields and re-lays the
        /// row; nothing happens when there is no backing tile.
        /// </summary>
        public void DeleteBackingChapter()
        {
            if (m_backingChapter != null)
            {
                this.Controls.Remove(m_backingChapter);
            }
        }

        /// <summary>
        /// Adding runs OnControlAdded, which keeps the tile as the backing tile only when none
        /// exists yet.
        /// </summary>
        public void AddBackingChapter(string text)
        {
            BackingChapter backingChapter = new BackingChapter();
            backingChapter.Text = text;
            this.Controls.Add(backingChapter);
        }

        /// <summary>
        /// Deletes the tile whose Index matches. The title editor is closed first, which commits a
        /// changed title. The loop stops straight after the removal because OnControlRemoved
        /// removes the entry from the dictionary being enumerated, and moving on would make the
        /// enumerator throw.
        /// </summary>
        public void DeleteChapter(int index)
        {
            foreach (var keyValuePair in this.ChaptersIndexesDictionary)
            {
                if (keyValuePair.Value.Index == index)
                {
                    keyValuePair.Key.HideTitleTextBox();
                    this.Controls.Remove(keyValuePair.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// Deletes by display position, with -1 meaning the backing tile. The removal runs
        /// OnControlRemoved, which records the delete and renumbers positions, and the loop breaks
        /// at once for the same enumerator reason as in DeleteChapter.
        /// </summary>
        public void DeleteChapterAtPosition(int positionIndex)
        {
            if (positionIndex == -1)
            {
                DeleteBackingChapter();
                return;
            }

            foreach (var keyValuePair in this.ChaptersIndexesDictionary)
            {
                if (keyValuePair.Value.PositionIndex == positionIndex)
                {
                    this.Controls.Remove(keyValuePair.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// Inserts with no backing flag and discards the new Index.
        /// </summary>
        public void InsertChapter(string text, int positionIndex)
        {
            int index;
            InsertChapter(text, positionIndex, false, out index);
        }

        /// <summary>
        /// backingChapterCreated only reaches the add undo record, which on undo also deletes the
        /// backing chapter in the controller.
        /// </summary>
        public void InsertChapter(string text, int positionIndex, bool backingChapterCreated)
        {
            int index;
            InsertChapter(text, positionIndex, backingChapterCreated, out index);
        }

        /// <summary>
        /// Adds the tile at the right end, then moves it to positionIndex, so the chapters from
        /// that position on shift one place right. Arrangement is suspended over both steps, the
        /// ChapterMoved event and undo records are off during the move, and each flag is only
        /// touched when it was on, so a caller's own setting survives. One add record for
        /// positionIndex follows. Example: inserting X at 1 into A0 B1 C2 gives A0 X1 B2 C3.
        /// </summary>
        public void InsertChapter(string text, int positionIndex, bool backingChapterCreated, out int index)
        {
            ChapterControl chapter = new ChapterControl();
            chapter.Text = text;

            bool arrangeSuspendedOld = ArrangeSuspended;
            if (arrangeSuspendedOld == false)
            {
                SuspendArrangeChapters();
            }

            this.Controls.Add(chapter);

            ChapterControlIndexes indexes = GetChapterIndexes(chapter);
            index = indexes.Index;

            bool enableChapterMovedEventOld = m_enableChapterMovedEvent;
            if (enableChapterMovedEventOld)
            {
                m_enableChapterMovedEvent = false;
            }
            bool createUndoRecordsOld = CreateUndoRecords;
            if (createUndoRecordsOld)
            {
                CreateUndoRecords = false;
            }

            // The new tile sits at the last position here; the move shifts the tiles between the
            // target and the end one place to the right.
            MoveChapter(indexes.PositionIndex, positionIndex);

            if (createUndoRecordsOld)
            {
                CreateUndoRecords = true;
            }
            if (enableChapterMovedEventOld)
            {
                m_enableChapterMovedEvent = true;
            }

            if (arrangeSuspendedOld == false)
            {
                ResumeArrangeChapters(true);
            }

            // Uses the target position rather than the temporary end position, so undoing deletes
            // the tile where it is shown.
            CreateAddChapterUndoRecord(positionIndex, text, backingChapterCreated);
        }

        /// <summary>
        /// Moves whichever tile is at currentPositionIndex; with no tile there, the private
        /// overload throws ArgumentNullException.
        /// </summary>
        public void MoveChapter(int currentPositionIndex, int newPositionIndex)
        {
            ChapterControl chapter = GetChapterControlFromPositionIndex(currentPositionIndex);
            MoveChapter(chapter, newPositionIndex);
        }

        /// <summary>
        /// Reorders by walking the tiles in position order, starting from the end the tile moves
        /// away from. After the moved tile is passed, each tile's position steps back toward the
        /// vacated slot until the tile at the target has stepped, then the moved tile takes the
        /// target. Example: moving A from 0 to 2 in A0 B1 C2 D3 gives B0 C1 A2 D3; moving D from 3
        /// to 1 walks backwards and gives A0 D1 B2 C3. A move to the current position only re-lays
        /// the row.
        /// </summary>
        private void MoveChapter(ChapterControl chapter, int newPositionIndex)
        {
            if (chapter == null)
            {
                throw new ArgumentNullException("chapter");
            }
            if (newPositionIndex < 0)
            {
                throw new ArgumentOutOfRangeException("newPositionIndex");
            }

            int oldPositionIndex = GetChapterIndexes(chapter).PositionIndex;

            ChapterDragDirection direction = ChapterDragDirection.None;
            if (newPositionIndex > oldPositionIndex)
            {
                direction = ChapterDragDirection.LeftToRight;
            }
            else if (newPositionIndex < oldPositionIndex)
            {
                direction = ChapterDragDirection.RightToLeft;
            }
            else
            {
                ArrangeChapters();
                return;
            }

            ChapterControlIndexesList chapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);
            int count = chapters.Count;

            int step;
            int start;
            int end;
            if (direction == ChapterDragDirection.LeftToRight)
            {
                step = 1;
                start = 0;
                end = count;
            }
            else
            {
                step = -1;
                start = count - 1;
                end = -1;
            }

            bool chapterFound = false;
            for (int i = start; i != end; i += step)
            {
                KeyValuePair<ChapterControl, ChapterControlIndexes> pair = chapters[i];
                if (chapterFound == false && pair.Value.PositionIndex == oldPositionIndex)
                {
                    chapterFound = true;
                }
                else if (chapterFound)
                {
                    int positionIndex = pair.Value.PositionIndex;
                    pair.Key.Invalidate();
                    pair.Value.PositionIndex = positionIndex - step;
                    if (positionIndex == newPositionIndex)
                    {
                        break;
                    }
                }
            }

            chapter.Invalidate();
            ChapterControlIndexes indexes = GetChapterIndexes(chapter);
            indexes.PositionIndex = newPositionIndex;

            // Re-lays first, so the tile's new bounds are known before the visibility check below.
            ArrangeChapters();

            // When the moved tile lies past the container's left or right edge, the scroll value
            // is shifted by the overshoot and the row re-laid, bringing the tile back into view.
            if (chapter.Left < 0)
            {
                m_scrollBar.Value += chapter.Left;
                ArrangeChapters();
            }
            else if (chapter.Right > this.Width)
            {
                m_scrollBar.Value += chapter.Right - this.Width;
                ArrangeChapters();
            }

            // The record keeps the original positions, so undoing calls MoveChapter with them
            // swapped.
            CreateMoveChapterUndoRecord(oldPositionIndex, newPositionIndex);
            OnChapterMoved(new ChapterMovedEventArgs(oldPositionIndex, newPositionIndex));
        }

        /// <summary>
        /// Renumbers positions to 0 through count - 1 in their current order, closing gaps left by
        /// removals. Example: positions 0, 2 and 3 become 0, 1 and 2.
        /// </summary>
        private void OrderChapters()
        {
            ChapterControlIndexesList chapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);
            int count = chapters.Count;
            for (int positionIndex = 0; positionIndex < count; positionIndex++)
            {
                chapters[positionIndex].Value.PositionIndex = positionIndex;
            }
        }

        #endregion Chapter Add / Delete / Move

        #region ChapterControl Types
        /// <summary>
        /// Direction of a drag or move along the row; None means no horizontal change.
        /// </summary>
        protected enum ChapterDragDirection
        {
            None,
            LeftToRight,
            RightToLeft
        }

        /// <summary>
        /// Drag state. Location keeps the negated grab offset in X and the tile's fixed top in Y,
        /// so adding the client cursor X to Location.X keeps the tile under the same point of the
        /// mouse. PreviousLocation holds the last screen cursor position, which Direction compares
        /// with. (-1, -1) marks both as unset.
        /// </summary>
        protected class DraggingInformation
        {
            public DraggingInformation()
            {
                // Starts in the stopped state with both points at (-1, -1).
                StopDrag();
            }

            private bool m_dragging;
            public bool Dragging
            {
                get
                {
                    return m_dragging;
                }
                set
                {
                    m_dragging = value;
                }
            }

            private Point m_location;
            public Point Location
            {
                get
                {
                    return m_location;
                }
                set
                {
                    m_location = value;
                }
            }

            private Point m_previousLocation;
            public Point PreviousLocation
            {
                get
                {
                    return m_previousLocation;
                }
                set
                {
                    m_previousLocation = value;
                }
            }

            /// <summary>
            /// Compares the current screen cursor X with PreviousLocation: smaller gives
            /// RightToLeft, larger gives LeftToRight, and equal or unset gives None. Always None
            /// while no drag is running.
            /// </summary>
            public ChapterDragDirection Direction
            {
                get
                {
                    ChapterDragDirection result = ChapterDragDirection.None;
                    if (Dragging == true)
                    {
                        Point current = Cursor.Position;
                        if (PreviousLocation.X != -1 || PreviousLocation.Y != -1)
                        {
                            if (PreviousLocation.X > current.X)
                            {
                                result = ChapterDragDirection.RightToLeft;
                            }
                            else if (PreviousLocation.X < current.X)
                            {
                                result = ChapterDragDirection.LeftToRight;
                            }
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// Starts a drag at the given location, with no previous location yet.
            /// </summary>
            public void StartDrag(Point location)
            {
                this.Dragging = true;
                this.Location = location;
                this.PreviousLocation = new Point(-1, -1);
            }

            /// <summary>
            /// Called after each mouse move with the screen cursor position, so Direction only
            /// measures the latest step.
            /// </summary>
            public void UpdateDrag(Point location)
            {
                this.PreviousLocation = location;
            }

            public void StopDrag()
            {
                this.Dragging = false;
                this.Location = new Point(-1, -1);
                this.PreviousLocation = new Point(-1, -1);
            }
        }


        /// <summary>
        /// Index identifies a tile by when it was added and stays fixed through moves;
        /// PositionIndex is its place in the row counted from 0 at the left, and is what moves,
        /// selection and layout use.
        /// </summary>
        protected class ChapterControlIndexes
        {
            public ChapterControlIndexes() : this(0, 0) { }
            public ChapterControlIndexes(int index, int positionIndex)
            {
                this.Index = index;
                this.PositionIndex = positionIndex;
            }

            private int m_index;
            public int Index
            {
                get
                {
                    return m_index;
                }
                set
                {
                    m_index = value;
                }
            }

            private int m_positionIndex;
            public int PositionIndex
            {
                get
                {
                    return m_positionIndex;
                }
                set
                {
                    m_positionIndex = value;
                }
            }
        }

        /// <summary>
        /// List of tile and index pairs, the form in which sorted views of the dictionary are
        /// returned.
        /// </summary>
        protected class ChapterControlIndexesList : List<KeyValuePair<ChapterControl, ChapterControlIndexes>>
        {
            public ChapterControlIndexesList() : base() { }

            public ChapterControlIndexesList(IEnumerable<KeyValuePair<ChapterControl, ChapterControlIndexes>> collection)
                : base(collection)
            {
            }

            public ChapterControlIndexesList(int capacity)
                : base(capacity)
            {
            }
        }

        /// <summary>
        /// Sort keys for GetChapterIndexesList; None keeps dictionary order.
        /// </summary>
        private enum ChapterSortOrder
        {
            None,
            Index,
            PositionIndex,
            ChildIndex,
            LeftToRight,
            RightToLeft
        }
        #endregion ChapterControl Types
        #region Chapter Drag
        protected DraggingInformation Drag
        {
            get
            {
                return m_drag;
            }
        }

        /// <summary>
        /// Only chapter tiles can be dragged, and only when there are at least two of them.
        /// </summary>
        protected bool CanDragChapter(ChapterControl chapter)
        {
            if (chapter != m_backingChapter)
            {
                int chapterCount = this.ChaptersIndexesDictionary.Count;
                if (chapterCount > 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On a left press, starts a drag when the tile can be dragged, then selects the tile,
        /// using -1 for the backing tile. Selecting records a selection undo step when the position
        /// changes.
        /// </summary>
        void Chapter_MouseDown(object sender, MouseEventArgs e)
        {
            ChapterControl chapter = sender as ChapterControl;
            if (chapter != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (CanDragChapter(chapter) == true)
                    {
                        // -e.X is the negated press point inside the tile, which keeps the tile's
                        // offset from the cursor; Top fixes the vertical position for the whole
                        // drag.
                        Drag.StartDrag(new Point(-e.X, chapter.Top));
                        // Brings the tile to the top of the z-order so it paints over the tiles it
                        // passes.
                        chapter.BringToFront();
                        // Confines the cursor to the chapter row, converted to screen coordinates,
                        // until Chapter_MouseUp or CancelDrag releases it.
                        Cursor.Clip = RectangleToScreen(GetAvailableArea());
                        this.Invalidate(true);
                    }

                    if (chapter != m_backingChapter)
                    {
                        ChapterControlIndexes indexes = GetChapterIndexes(chapter);
                        this.SelectedChapter = indexes.PositionIndex;
                    }
                    else
                    {
                        this.SelectedChapter = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the dragged tile with the cursor along a fixed row. If the cursor moved
        /// horizontally since the last event, the other tiles are re-laid around a gap and the drop
        /// slot is updated. If it did not, but the tile hangs past an edge of the area and
        /// scrolling is possible, the row scrolls a step toward that edge. Each call ends by
        /// storing the cursor for the next direction check.
        /// </summary>
        void Chapter_MouseMove(object sender, MouseEventArgs e)
        {
            ChapterControl chapter = sender as ChapterControl;
            if (chapter != null)
            {
                if (Drag.Dragging == true)
                {
                    Evdador.Diagnostics.Trace.WriteLine("Chapter{" + chapter.Text + "}_MouseMove", TraceLevel.Verbose);
                    Point location = new Point();
                    Point cursorLocation = PointToClient(Control.MousePosition);
                    // X follows the client cursor and Y stays at the row top saved on mouse-down.
                    location = new Point(cursorLocation.X, Drag.Location.Y);
                    // Adds the negated grab offset. Example: a press 40 pixels into the tile with
                    // the cursor now at client X 300 puts the tile's left edge at 260.
                    location.Offset(Drag.Location.X, 0);

                    chapter.Location = location;
                    if (Drag.Direction != ChapterDragDirection.None)
                    {
                        //Suspend layout while we are dragging...
                        SuspendLayout();

                        //Hide the title text box while we are dragging...
                        if (chapter.TitleTextBoxVisible == true)
                        {
                            chapter.HideTitleTextBox();
                        }

                        ArrangeChaptersDuringDrag(chapter, Drag.Direction);
                        ResumeLayout();
                    }
                    else
                    {
                        // Reached only when the cursor has not moved horizontally, so holding the
                        // tile past an edge scrolls a step on each mouse move event.
                        if (m_scrollBar.Enabled == true)
                        {
                            //if dragged off to the right
                            Rectangle availableArea = GetAvailableArea();
                            if (chapter.Right > availableArea.Right)
                            {
                                if (m_scrollBar.Value != m_scrollBar.Maximum)
                                {
                                    //Calculate how far along the chapter is being dragged off...
                                    float ratioInside = (float)(chapter.Right - availableArea.Right) / (float)(chapter.Right - chapter.Left);

                                    // The step grows with the overhang, up to 10 pixels. Example:
                                    // a 118 pixel tile with 59 pixels past the right edge gives a
                                    // ratio of 0.5 and a step of 5.
                                    int scrollAmount = (int)Math.Round(10.0f * ratioInside);
                                    //adjust the scrollAmount to fix at the maximum...
                                    if (m_scrollBar.Value + scrollAmount > m_scrollBar.Maximum)
                                    {
                                        scrollAmount = m_scrollBar.Maximum - m_scrollBar.Value;
                                    }
                                    m_scrollBar.Value = m_scrollBar.Value + scrollAmount;
                                    // Re-lays the other tiles at the new scroll value with
                                    // RightToLeft, so the drop slot is worked out by that
                                    // direction's rule.
                                    ArrangeChaptersDuringDrag(chapter, ChapterDragDirection.RightToLeft);
                                }
                            }
                            //dragged off to the left
                            else if (chapter.Left < availableArea.Left)
                            {
                                if (m_scrollBar.Value != m_scrollBar.Minimum)
                                {
                                    //Calculate how far along the chapter is being dragged off...
                                    float ratioInside = (float)(availableArea.Left - chapter.Left) / (float)(chapter.Right - chapter.Left);

                                    int scrollAmount = (int)Math.Round(10.0f * ratioInside);
                                    scrollAmount = -scrollAmount;
                                    //adjust the scrollAmount to fix at the minimum...
                                    if (m_scrollBar.Value + scrollAmount < m_scrollBar.Minimum)
                                    {
                                        scrollAmount = -(m_scrollBar.Minimum + m_scrollBar.Value);
                                    }
                                    m_scrollBar.Value = m_scrollBar.Value + scrollAmount;
                                    ArrangeChaptersDuringDrag(chapter, ChapterDragDirection.LeftToRight);
                                }
                            }
                        }
                    }
                    // Stores the screen cursor position for the next Direction check.
                    Drag.UpdateDrag(Cursor.Position);
                }
            }
        }

        /// <summary>
        /// Ends a drag and moves the tile to the slot found during the drag, if any. A release with
        /// no drop slot, or a plain click, toggles the title editor, but only when this tile also
        /// got the previous mouse-up, so a first click selects and a second one on the same tile
        /// opens or closes the editor.
        /// </summary>
        void Chapter_MouseUp(object sender, MouseEventArgs e)
        {
            ChapterControl chapter = sender as ChapterControl;
            if (chapter != null)
            {
                bool ToggleChapterText = false;
                if (Drag.Dragging == true)
                {
                    Drag.StopDrag();
                    // Releases the cursor confinement set on mouse-down.
                    Cursor.Clip = Rectangle.Empty;

                    int index = ChapterSpacePositionIndex;
                    Evdador.Diagnostics.Trace.WriteLine("Chapter{" + chapter.Text + "}_MouseUp, ChapterSpacePositionIndex = " + index, TraceLevel.Verbose);
                    if (index != -1)
                    {
                        // Cleared before the move, so a later release without a gap cannot reuse
                        // this slot.
                        ChapterSpacePositionIndex = -1;
                        // Goes through MoveChapter, which records the undo step and raises
                        // ChapterMoved; a drop in the tile's own slot only re-lays the row.
                        SetChapterPositionIndex(chapter, index);
                    }
                    else
                    {
                        ToggleChapterText = true;
                    }
                }
                else
                {
                    ToggleChapterText = true;
                }

                if (ToggleChapterText == true)
                {
                    if (m_previousSelectedChapter == chapter)
                    {
                        ToggleChapterTitleTextBox(chapter);
                    }
                }
                m_previousSelectedChapter = chapter;
            }
        }
        #endregion Chapter Drag

        #region Chapter Title
        /// <summary>
        /// Opens the title editor only when the row holds exactly one chapter, at position 0.
        /// </summary>
        public void FocusInitalChapterTitle()
        {
            if (this.ChaptersIndexesDictionary.Count == 1)
            {
                FocusChapterTitle(0);
            }
        }

        /// <summary>
        /// Opens the title editor at the given position only while that tile still carries the
        /// DefaultChapterName text, so tiles that were already named are left alone. Positions
        /// without a tile are ignored.
        /// </summary>
        public void FocusChapterTitle(int intChapterIndex)
        {
            ChapterControl chapter = this.GetChapterControlFromPositionIndex(intChapterIndex);
            if (chapter != null)
            {
                if (chapter.Text == Sr.GetString("DefaultChapterName"))
                {
                    chapter.ShowTitleTextBox();
                }
            }
        }

        /// <summary>
        /// Opening fills the editor from the title and selects all of it; closing commits a changed
        /// title.
        /// </summary>
        private void ToggleChapterTitleTextBox(ChapterControl chapter)
        {
            if (chapter.TitleTextBoxVisible == true)
            {
                chapter.HideTitleTextBox();
            }
            else
            {
                chapter.ShowTitleTextBox();
            }
        }
        #endregion Chapter Title

        /// <summary>
        /// Resets the drag, forgets any drop slot and releases the cursor without moving any tile;
        /// the caller re-lays the row afterwards.
        /// </summary>
        private void CancelDrag()
        {
            Drag.StopDrag();
            ChapterSpacePositionIndex = -1;
            Cursor.Clip = Rectangle.Empty;
        }

        /// <summary>
        /// Picks the drag layout that matches Alignment; other values use Centre.
        /// </summary>
        private void ArrangeChaptersDuringDrag(ChapterControl selectedChapter, ChapterDragDirection direction)
        {
            switch (this.Alignment)
            {
                case AlignmentStyle.Centre:
                    ArrangeChaptersDuringDrag_Centre(selectedChapter, direction);
                    break;
                case AlignmentStyle.Left:
                    ArrangeChaptersDuringDrag_Left(selectedChapter, direction);
                    break;
                default:
                    ArrangeChaptersDuringDrag_Centre(selectedChapter, direction);
                    break;
            }
        }

        /// <summary>
        /// Re-lays every tile except the dragged one from the left edge, opening a gap one dragged
        /// tile wide before the first tile the dragged tile has crossed halfway, and stores the
        /// position it would take in ChapterSpacePositionIndex. When no gap opens, the slot is the
        /// last position.
        /// </summary>
        private void ArrangeChaptersDuringDrag_Left(ChapterControl selectedChapter, ChapterDragDirection direction)
        {
            int childCount = this.Controls.Count;
            if (m_scrollBar != null)
            {
                childCount--;
            }
            if (m_backingChapter != null)
            {
                childCount--;
            }
            if (this.ChaptersIndexesDictionary.Count != childCount)
            {
                throw new InvalidOperationException("ChapterContainer_Controls_InvalidIndexesCount");
            }

            Rectangle availableArea = GetAvailableArea();

            ChapterControlIndexesList chapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);

            int startPosition = availableArea.Left - m_scrollBar.Value;


            int controlCount = chapters.Count;
            bool availableSpaceFound = false;
            for (int chapterIndex = 0; chapterIndex < controlCount; chapterIndex++)
            {
                bool beginning = false;
                KeyValuePair<ChapterControl, ChapterControlIndexes> previousChapter;
                if (chapterIndex - 1 >= 0)
                {
                    if (chapters[(chapterIndex - 1)].Key != selectedChapter)
                    {
                        previousChapter = chapters[chapterIndex - 1];
                    }
                    else
                    {
                        beginning = true;
                        previousChapter = new KeyValuePair<ChapterControl, ChapterControlIndexes>(null, null);
                    }
                }
                else
                {
                    beginning = true;
                    previousChapter = new KeyValuePair<ChapterControl, ChapterControlIndexes>(null, null);
                }
                ChapterControl previousChapterControl = previousChapter.Key;

                KeyValuePair<ChapterControl, ChapterControlIndexes> currentChapter = chapters[chapterIndex];
                ChapterControl currentChapterControl = currentChapter.Key;
                if (currentChapterControl != selectedChapter)
                {
                    // Moving left: the gap opens before the first other tile whose midpoint lies
                    // right of the dragged tile's left edge.
                    if (availableSpaceFound == false && direction == ChapterDragDirection.RightToLeft &&
                        selectedChapter.Left < (currentChapterControl.Left + (currentChapterControl.Width / 2f)))
                    {
                        // The gap is the dragged tile's width plus its horizontal margins, so the
                        // spacing stays the same once the tile drops into it.
                        startPosition += currentChapterControl.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
                        currentChapterControl.Left = startPosition;
                        startPosition += currentChapterControl.Width + currentChapterControl.Margin.Right;

                        // When the tile just before this one is the dragged tile, its old slot
                        // comes first, so the slot is one lower. Example: A0 B1 C2 with B nudged
                        // left but not past A's midpoint opens the gap before C, giving 2 - 1 = 1,
                        // so B stays where it was.
                        ChapterSpacePositionIndex = GetChapterIndexes(currentChapterControl).PositionIndex;
                        if (beginning)
                        {
                            if (ChapterSpacePositionIndex != 0)
                            {
                                ChapterSpacePositionIndex = ChapterSpacePositionIndex - 1;
                            }
                        }
                        else
                        {
                            if (previousChapterControl == null)
                            {
                                ChapterSpacePositionIndex = 0;
                            }
                        }

                        availableSpaceFound = true;
                    }
                    else if (availableSpaceFound == false && direction == ChapterDragDirection.LeftToRight &&
                        selectedChapter.Right < (currentChapterControl.Left + (currentChapterControl.Width / 2f)))
                    {
                        startPosition += currentChapterControl.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
                        currentChapterControl.Left = startPosition;
                        startPosition += currentChapterControl.Width + currentChapterControl.Margin.Right;

                        // Moving right: the gap opens before the first tile whose midpoint lies
                        // right of the dragged tile's right edge, and the slot is one lower
                        // because the dragged tile's old slot before it falls away. Example: A0 B1
                        // C2 D3 with A dragged past B's midpoint but not C's gives 2 - 1 = 1, and
                        // the drop yields B0 A1 C2 D3.
                        ChapterSpacePositionIndex = GetChapterIndexes(currentChapterControl).PositionIndex - 1;
                        if (previousChapterControl == null && chapterIndex == 0)
                        {
                            ChapterSpacePositionIndex = 0;
                        }

                        availableSpaceFound = true;
                    }
                    else
                    {
                        startPosition += currentChapterControl.Margin.Left;
                        currentChapterControl.Left = startPosition;
                        startPosition += currentChapterControl.Width + currentChapterControl.Margin.Right;
                    }
                }
            }

            // No tile qualified, so the dragged tile goes to the end.
            if (availableSpaceFound == false)
            {
                ChapterSpacePositionIndex = chapters.Count - 1;
            }
        }

        /// <summary>
        /// Uses the same gap rules as the Left variant, but first sums the widths of all tiles, the
        /// dragged one included, and centres the row when it fits, so the tiles around the gap keep
        /// the places ArrangeChapters_Centre gives them. Leaves ChapterSpacePositionIndex at the
        /// drop slot, or at the last position when no gap opens.
        /// </summary>
        private void ArrangeChaptersDuringDrag_Centre(ChapterControl selectedChapter, ChapterDragDirection direction)
        {
            int childCount = this.Controls.Count;
            if (m_scrollBar != null)
            {
                childCount--;
            }
            if (m_backingChapter != null)
            {
                childCount--;
            }
            if (this.ChaptersIndexesDictionary.Count != childCount)
            {
                throw new InvalidOperationException("ChapterContainer_Controls_InvalidIndexesCount");
            }

            Rectangle availableArea = GetAvailableArea();

            int chapterWidths = 0;
            ChapterControlIndexesList chapters = GetChapterIndexesList(ChapterSortOrder.PositionIndex);

            int startPosition = availableArea.Left - m_scrollBar.Value;


            // Default pair that the loop below replaces whenever there is at least one tile.
            KeyValuePair<ChapterControl, ChapterControlIndexes> lastChapter = new KeyValuePair<ChapterControl,ChapterControlIndexes>();
            
            int controlCount = chapters.Count;
            foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in chapters)
            {
                ChapterControl lastChapterControl = pair.Key;
                chapterWidths += lastChapterControl.Margin.Horizontal + lastChapterControl.Width;
                lastChapter = pair;
            }
            // Same overflow test as ArrangeChapters_Centre, so both layouts centre under the same
            // condition.
            int extraWidths = (chapterWidths - availableArea.Width) + lastChapter.Key.Margin.Right + this.Padding.Right;
            if (extraWidths < 0)
            {
                startPosition = availableArea.Left + (int)Math.Round(availableArea.Width / 2f);
                startPosition = startPosition - (int)Math.Round(chapterWidths / 2f);
            }

            bool availableSpaceFound = false;
            // Becomes true once the loop passes the dragged tile, which the LeftToRight branch
            // uses to tell whether the dragged tile lies before the gap.
            bool selectedChapterPassed = false;
            for (int chapterIndex = 0; chapterIndex < controlCount; chapterIndex++)
            {
                bool beginning = false;
                
                KeyValuePair<ChapterControl, ChapterControlIndexes> previousChapter;
                if (chapterIndex - 1 >= 0)
                {
                    if (chapters[(chapterIndex - 1)].Key != selectedChapter)
                    {
                        previousChapter = chapters[chapterIndex - 1];
                    }
                    else
                    {
                        beginning = true;
                        previousChapter = new KeyValuePair<ChapterControl, ChapterControlIndexes>(null, null);
                    }
                }
                else
                {
                    beginning = true;
                    previousChapter = new KeyValuePair<ChapterControl, ChapterControlIndexes>(null, null);
                }
                ChapterControl previousChapterControl = previousChapter.Key;

                KeyValuePair<ChapterControl, ChapterControlIndexes> currentChapter = chapters[chapterIndex];
                ChapterControl currentChapterControl = currentChapter.Key;
                if (currentChapterControl != selectedChapter)
                {
                    if (availableSpaceFound == false && direction == ChapterDragDirection.RightToLeft &&
                        selectedChapter.Left < (currentChapterControl.Left + (currentChapterControl.Width / 2f)))
                    {
                        startPosition += currentChapterControl.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
                        currentChapterControl.Left = startPosition;
                        startPosition += currentChapterControl.Width + currentChapterControl.Margin.Right;

                        ChapterSpacePositionIndex = GetChapterIndexes(currentChapterControl).PositionIndex;
                        if (beginning)
                        {
                            if (ChapterSpacePositionIndex != 0)
                            {
                                ChapterSpacePositionIndex = ChapterSpacePositionIndex - 1;
                            }
                        }
                        else
                        {
                            if (previousChapterControl == null)
                            {
                                ChapterSpacePositionIndex = 0;
                            }
                        }

                        availableSpaceFound = true;
                    }
                    else if (availableSpaceFound == false && direction == ChapterDragDirection.LeftToRight &&
                        selectedChapter.Right < (currentChapterControl.Left + (currentChapterControl.Width / 2f)))
                    {
                        startPosition += currentChapterControl.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
                        currentChapterControl.Left = startPosition;
                        startPosition += currentChapterControl.Width + currentChapterControl.Margin.Right;

                        int chapterPositionIndex = GetChapterIndexes(currentChapterControl).PositionIndex;
                        // Position 0 gives no lower slot here; the check below sets 0 when the
                        // dragged tile has not yet been passed.
                        if (chapterPositionIndex > 0)
                        {
                            ChapterSpacePositionIndex = chapterPositionIndex - 1;
                        }
                        if (previousChapterControl == null)
                        {
                            if (selectedChapterPassed == false)
                            {
                                ChapterSpacePositionIndex = 0;
                            }
                        }

                        availableSpaceFound = true;
                    }
                    else
                    {
                        startPosition += currentChapterControl.Margin.Left;
                        currentChapterControl.Left = startPosition;
                        startPosition += currentChapterControl.Width + currentChapterControl.Margin.Right;
                    }
                }
                else
                {
                    selectedChapterPassed = true;
                }
            }

            if (availableSpaceFound == false)
            {
                ChapterSpacePositionIndex = chapters.Count - 1;
            }
            // Traces the chosen slot after every drag layout.
            Evdador.Diagnostics.Trace.WriteLine("ArrangeChaptersDuringDrag, ChapterSpacePositionIndex =" + ChapterSpacePositionIndex);
        }
        /// <summary>
        /// Centres the scroll on the selected position; when that is -1 the middle of the range is
        /// used.
        /// </summary>
        public void ScrollSelectedChapterToCentre()
        {
            ScrollToCentre(this.SelectedChapter);
        }
        /// <summary>
        /// Scrolls to the middle of the range.
        /// </summary>
        public void ScrollToCentre()
        {
            ScrollToCentre(-1);
        }
        /// <summary>
        /// Sets the scroll value in proportion to the chapter's place along the row, then re-lays
        /// it. Does nothing while the scroll bar is disabled or a drag is running, and throws for
        /// any position outside 0 to count - 1 other than -1. Example: 5 chapters, position 2 and a
        /// range of 117 give a ratio of 0.5 and 58.5, which Math.Round takes to the even 58.
        /// </summary>
        public void ScrollToCentre(int chapter)
        {
            if (m_scrollBar.Enabled)
            {
                if (Drag.Dragging == false)
                {
                    int chapterCount = ChaptersCount;

                    if (chapter != -1)
                    {
                        if (chapter < 0 || chapter >= chapterCount)
                        {
                            throw new ArgumentOutOfRangeException("chapter");
                        }
                    }

                    int range = m_scrollBar.Maximum - m_scrollBar.Minimum;

                    float ratio = 0.0f;
                    if (chapter == -1)
                    //backing chapter
                    {
                        ratio = 0.5f;
                    }
                    else
                    {
                        ratio = (float)chapter / (float)(chapterCount - 1);
                    }

                    int value = (int)Math.Round(range * ratio) + m_scrollBar.Minimum;

                    m_scrollBar.Value = value;
                    ArrangeChapters();
                }
            }
        }
        #endregion Public Methods

        #region IPodiumUndoRedo Members

        /// <summary>
        /// True when any record on the undo stack does more than change the selection; selection
        /// records alone leave the project as it was.
        /// </summary>
        public virtual bool UndoRecordsChangeProject()
        {
            bool result = false;
            foreach (IUndoRecord record in m_undoStack)
            {
                if (record is SelectChapterUndoRecord == false)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same test over the redo stack.
        /// </summary>
        public virtual bool RedoRecordsChangeProject()
        {
            bool result = false;
            foreach (IUndoRecord record in m_redoStack)
            {
                if (record is SelectChapterUndoRecord == false)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Looks only at the top of the undo stack; false when it is empty.
        /// </summary>
        public virtual bool LastUndoRecordChangesProject()
        {
            bool result = false;
            if (m_undoStack.Count > 0)
            {
                IUndoRecord rec = m_undoStack.Peek();
                result = (rec is SelectChapterUndoRecord == false);
            }
            return result;
        }

        /// <summary>
        /// Looks only at the top of the redo stack; false when it is empty.
        /// </summary>
        public virtual bool LastRedoRecordChangesProject()
        {
            bool result = false;
            if (m_redoStack.Count > 0)
            {
                IUndoRecord rec = m_redoStack.Peek();
                result = (rec is SelectChapterUndoRecord == false);
            }
            return result;
        }

        /// <summary>
        /// Raised by Redo(true) and Undo(true) in place of acting on the stacks.
        /// </summary>
        public event EventHandler PerformRedo;
        public event EventHandler PerformUndo;

        /// <summary>
        /// Raised before a fresh record is pushed; setting Cancel on the arguments keeps the record
        /// off the stack.
        /// </summary>
        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;

        /// <summary>
        /// Raised after a record has been pushed onto the undo or redo stack.
        /// </summary>
        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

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



        #region NestedTypes
        /// <summary>
        /// Undoes an add: deletes the chapter at PositionIndex and returns a
        /// DeleteChapterUndoRecord that can put it back, carrying the title and the composition,
        /// actors and lines current in the controllers.
        /// </summary>
        private class AddChapterUndoRecord : IUndoRecord
        {
            private int m_index = -1;
            private int m_positionIndex = -1;
            private string m_text;
            private bool m_createdWithBackingChapter;

            public int Index
            {
                get
                {
                    return m_index;
                }
                set
                {
                    m_index = value;
                }
            }
            public int PositionIndex
            {
                get
                {
                    return m_positionIndex;
                }
                set
                {
                    m_positionIndex = value;
                }
            }
            public string Text
            {
                get
                {
                    return m_text;
                }
                set
                {
                    m_text = value;
                }
            }

            public bool CreatedWithBackingChapter
            {
                get
                {
                    return m_createdWithBackingChapter;
                }
                set
                {
                    m_createdWithBackingChapter = value;
                }
            }

            /// <summary>
            /// Builds the inverse record before deleting, so it holds the data that is about to go.
            /// </summary>
            public Evdador.Forms.IUndoRecord Perform(Evdador.Forms.IUndoRedo control)
            {
                ChapterContainer chapterContainer = control as ChapterContainer;

                DeleteChapterUndoRecord record = new DeleteChapterUndoRecord();
                record.Index = this.Index;
                record.PositionIndex = this.PositionIndex;
                record.Text = this.Text;
                record.CompositionData = ApplicationController.Instance.SoundController.CompositionData;
                record.Actors = ApplicationController.Instance.ScriptController.GetActors();
                record.Lines = ApplicationController.Instance.ScriptController.GetLines();
                // Carries the backing flag over so that redoing restores the backing chapter as
                // well.
                record.BackingChapterRemoved = this.CreatedWithBackingChapter;

                ApplicationController.Instance.ChapterController.SyncData(); //sync data so that any changes to the current ChapterController are saved...
                // Undo records are off while the tile is deleted, or OnControlRemoved would push a
                // delete record while an undo step is being replayed.
                bool createUndoRecordsOld = chapterContainer.CreateUndoRecords;
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = false;
                }
                
                chapterContainer.DeleteChapterAtPosition(PositionIndex);
                
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = true;
                }

                if (CreatedWithBackingChapter)
                {
                    ApplicationController.Instance.ChapterController.DeleteBackingChapter();
                }
                // Removes the chapter data at the same position, then moves the controller to the
                // chapter before it, which is -1 for the first chapter.
                ApplicationController.Instance.ChapterController.Delete(PositionIndex);
                ApplicationController.Instance.ChapterController.MovePosition(PositionIndex - 1);

                ApplicationController.Instance.ChapterController.SyncUserInterface(); //synch the UI to the new data (this will make any selections in the UI affect the data...)

                // For the first chapter this passes -1, which centres the scroll range.
                chapterContainer.ScrollToCentre(PositionIndex - 1);

                return record;
            }
        }
        
        /// <summary>
        /// Undoes a delete: reinserts the tile and its chapter data at PositionIndex, restores the
        /// saved composition, actors and lines, and returns an AddChapterUndoRecord that deletes it
        /// again.
        /// </summary>
        private class DeleteChapterUndoRecord : IUndoRecord
        {
            private int m_index = -1;
            private int m_positionIndex = -1;
            private string m_text;
            private CompositionData m_compositionData;
            private List<string> m_actors;
            private List<KeyValuePair<int, string>> m_lines;
            private bool m_backingChapterRemoved;

            public int Index
            {
                get
                {
                    return m_index;
                }
                set
                {
                    m_index = value;
                }
            }
            public int PositionIndex
            {
                get
                {
                    return m_positionIndex;
                }
                set
                {
                    m_positionIndex = value;
                }
            }
            public string Text
            {
                get
                {
                    return m_text;
                }
                set
                {
                    m_text = value;
                }
            }
            public CompositionData CompositionData
            {
                get
                {
                    return m_compositionData;
                }
                set
                {
                    m_compositionData = value;
                }
            }
            public List<string> Actors
            {
                get
                {
                    return m_actors;
                }
                set
                {
                    m_actors = value;
                }
            }
            public List<KeyValuePair<int, string>> Lines
            {
                get
                {
                    return m_lines;
                }
                set
                {
                    m_lines = value;
                }
            }

            public bool BackingChapterRemoved
            {
                get
                {
                    return m_backingChapterRemoved;
                }
                set
                {
                    m_backingChapterRemoved = value;
                }
            }

            /// <summary>
            /// Builds the inverse add record first, then reinserts with undo records off so
            /// InsertChapter pushes nothing.
            /// </summary>
            public Evdador.Forms.IUndoRecord Perform(Evdador.Forms.IUndoRedo control)
            {
                ChapterContainer chapterContainer = control as ChapterContainer;

                AddChapterUndoRecord record = new AddChapterUndoRecord();
                record.Index = this.Index;
                record.PositionIndex = this.PositionIndex;
                record.Text = this.Text;
                record.CreatedWithBackingChapter = this.BackingChapterRemoved;

                bool createUndoRecordsOld = chapterContainer.CreateUndoRecords;
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = false;
                }
                // InsertChapter shifts the existing tiles from PositionIndex on one place to the
                // right.
                chapterContainer.InsertChapter(this.Text, this.PositionIndex);
                
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = true;
                }

                if (BackingChapterRemoved ==  true)
                {
                    ApplicationController.Instance.EpisodeController.InsertBackingChapter();
                }
                ApplicationController.Instance.EpisodeController.InsertNewChapter(this.PositionIndex);
                // The controller is moved to the new chapter first; the composition, actors and
                // lines set after it take no position argument.
                ApplicationController.Instance.ChapterController.MovePosition(this.PositionIndex);
                ApplicationController.Instance.ChapterController.SyncData();
                ApplicationController.Instance.ChapterController.SetMediaCompositionData(this.CompositionData);
                ApplicationController.Instance.ScriptController.SetActors(this.Actors);
                ApplicationController.Instance.ScriptController.SetLines(this.Lines);

                ApplicationController.Instance.ChapterController.SyncUserInterface();

                chapterContainer.ScrollToCentre(PositionIndex);

                return record;
            }
        }

        /// <summary>
        /// Undoes a selection: selects the stored position again and returns a record of the
        /// selection it replaced.
        /// </summary>
        private class SelectChapterUndoRecord : IUndoRecord
        {
            private int m_positionIndex = -1;
            public int PositionIndex
            {
                get
                {
                    return m_positionIndex;
                }
                set
                {
                    m_positionIndex = value;
                }
            }


            public Evdador.Forms.IUndoRecord Perform(Evdador.Forms.IUndoRedo control)
            {
                ChapterContainer chapterContainer = control as ChapterContainer;

                SelectChapterUndoRecord record = new SelectChapterUndoRecord();
                record.PositionIndex = chapterContainer.SelectedChapter;

                // With records off, setting SelectedChapter still raises its event but pushes no
                // selection record.
                bool createUndoRecordsOld = chapterContainer.CreateUndoRecords;
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = false;
                }

                chapterContainer.SelectedChapter = PositionIndex;

                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = true;
                }
                return record;
            }
        }
        
        /// <summary>
        /// Undoes a move by moving the tile from NewPositionIndex back to OldPositionIndex; the
        /// returned record swaps the two, so performing it moves the tile forward again.
        /// </summary>
        private class MoveChapterUndoRecord : IUndoRecord
        {
            private int m_oldPositionIndex;
            private int m_newPositionIndex;

            public int OldPositionIndex
            {
                get
                {
                    return m_oldPositionIndex;
                }
                set
                {
                    m_oldPositionIndex = value;
                }
            }
            public int NewPositionIndex
            {
                get
                {
                    return m_newPositionIndex;
                }
                set
                {
                    m_newPositionIndex = value;
                }
            }

            public Evdador.Forms.IUndoRecord Perform(Evdador.Forms.IUndoRedo control)
            {
                ChapterContainer chapterContainer = control as ChapterContainer;

                MoveChapterUndoRecord record = new MoveChapterUndoRecord();
                record.OldPositionIndex = this.NewPositionIndex;
                record.NewPositionIndex = this.OldPositionIndex;

                bool createUndoRecordsOld = chapterContainer.CreateUndoRecords;
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = false;
                }

                // MoveChapter still raises ChapterMoved, so listeners follow undone moves too.
                chapterContainer.MoveChapter(NewPositionIndex, OldPositionIndex);

                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = true;
                }
                return record;
            }
        }

        /// <summary>
        /// Undoes a title edit: keeps the current title in the inverse record, then writes
        /// PreviousText back at the same position.
        /// </summary>
        private class EditChapterTextUndoRecord : IUndoRecord
        {
            private int m_positionIndex;
            public int PositionIndex
            {
                get
                {
                    return m_positionIndex;
                }
                set
                {
                    m_positionIndex = value;
                }
            }

            private string m_previousText;
            public string PreviousText
            {
                get
                {
                    return m_previousText;
                }
                set
                {
                    m_previousText = value;
                }
            }


            public Evdador.Forms.IUndoRecord Perform(Evdador.Forms.IUndoRedo control)
            {
                ChapterContainer chapterContainer = control as ChapterContainer;

                // Reads through the Chapters snapshot, which throws for a position that no longer
                // exists.
                ChapterContainer.Chapter chapter = chapterContainer.Chapters[this.PositionIndex];

                EditChapterTextUndoRecord record = new EditChapterTextUndoRecord();
                record.PositionIndex = this.PositionIndex;
                record.PreviousText = chapter.Text;

                bool createUndoRecordsOld = chapterContainer.CreateUndoRecords;
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = false;
                }
                chapterContainer.SetChapterText(this.PositionIndex, this.PreviousText);
                
                if (createUndoRecordsOld)
                {
                    chapterContainer.CreateUndoRecords = true;
                }

                return record;
            }
        }

        #endregion NestedTypes

        /// <summary>
        /// The top of each stack is the most recent step; each Perform returns its inverse, which
        /// moves to the other stack.
        /// </summary>
        private Stack<IUndoRecord> m_undoStack = new Stack<IUndoRecord>();
        private Stack<IUndoRecord> m_redoStack = new Stack<IUndoRecord>();

        #region Methods
        /// <summary>
        /// Clears only the redo stack.
        /// </summary>
        public void CleanRedoStack()
        {
            this.m_redoStack.Clear();
        }

        /// <summary>
        /// Clears only the undo stack.
        /// </summary>
        public void CleanUndoStack()
        {
            this.m_undoStack.Clear();
        }

        /// <summary>
        /// With useEvent, only raises PerformRedo and leaves the stacks alone. Otherwise performs
        /// the top redo record, pushes the inverse it returns onto the undo stack and then pops the
        /// redo record. Does nothing on an empty stack.
        /// </summary>
        public void Redo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformRedo(EventArgs.Empty);
            }
            else
            {
                int redoRecordsCount = this.m_redoStack.Count;
                if (redoRecordsCount >= 1)
                {
                    // Popped only after Perform returns, so a Perform that throws leaves the
                    // record on the stack.
                    IUndoRecord first = m_redoStack.Peek();
                    IUndoRecord undoRecord = first.Perform(this);
                    m_undoStack.Push(undoRecord);
                    m_redoStack.Pop();

                    // Passes false, while the Create methods that push fresh records pass true.
                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
                }
            }
        }

        public void Redo()
        {
            Redo(false);
        }

        /// <summary>
        /// Mirror of Redo: performs the top undo record, pushes its inverse onto the redo stack and
        /// pops the undo record only after Perform returns.
        /// </summary>
        public void Undo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformUndo(EventArgs.Empty);
            }
            else
            {
                int undoRecordsCount = this.m_undoStack.Count;
                if (undoRecordsCount >= 1)
                {
                    IUndoRecord first = m_undoStack.Peek();
                    IUndoRecord redoRecord = first.Perform(this);
                    m_redoStack.Push(redoRecord);
                    m_undoStack.Pop();

                    OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
                }
            }
        }

        public void Undo()
        {
            Undo(false);
        }
        #endregion Methods

        #region CreateUndoRecords Methods
        /// <summary>
        /// Every Create method follows the same steps: skip when CreateUndoRecords is off, let
        /// PreUndoRecordCreated cancel, push, then raise UndoRecordCreated. The add record stores
        /// the position, title and backing flag; its Index stays at -1.
        /// </summary>
        private void CreateAddChapterUndoRecord(int positionIndex, string text, bool backingChapterCreated)
        {
            if (CreateUndoRecords)
            {
                var e = new PreUndoRedoRecordCreatedEventArgs(true);
                OnPreUndoRecordCreated(e);
                if (e.Cancel == false)
                {
                    AddChapterUndoRecord undoRecord = new AddChapterUndoRecord();
                    undoRecord.PositionIndex = positionIndex;
                    undoRecord.Text = text;
                    undoRecord.CreatedWithBackingChapter = backingChapterCreated;
                    
                    m_undoStack.Push(undoRecord);

                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }
            }
        }

        /// <summary>
        /// Captures the composition, actors and lines current in the controllers when the delete
        /// happens, so undoing can restore them; BackingChapterRemoved stays false here.
        /// </summary>
        private void CreateDeleteChapterUndoRecord(int positionIndex, string text)
        {
            
            if (CreateUndoRecords)
            {
                var e = new PreUndoRedoRecordCreatedEventArgs(true);
                OnPreUndoRecordCreated(e);
                if (e.Cancel == false)
                {
                    DeleteChapterUndoRecord undoRecord = new DeleteChapterUndoRecord();
                    undoRecord.PositionIndex = positionIndex;
                    undoRecord.Text = text;
                    undoRecord.CompositionData = ApplicationController.Instance.SoundController.CompositionData;
                    undoRecord.Actors = ApplicationController.Instance.ScriptController.GetActors();
                    undoRecord.Lines = ApplicationController.Instance.ScriptController.GetLines();

                    m_undoStack.Push(undoRecord);

                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }
            }
        }

        /// <summary>
        /// Stores the position selected before the change, so undoing returns to it.
        /// </summary>
        private void CreateSelectChapterUndoRecord(int previousPositionIndex)
        {
            
            if (CreateUndoRecords)
            {
                var e = new PreUndoRedoRecordCreatedEventArgs(true);
                OnPreUndoRecordCreated(e);
                if (e.Cancel == false)
                {
                    SelectChapterUndoRecord undoRecord = new SelectChapterUndoRecord();
                    undoRecord.PositionIndex = previousPositionIndex;

                    m_undoStack.Push(undoRecord);

                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }
            }
        }

        /// <summary>
        /// Stores both positions; undoing moves the tile from the new position back to the old one.
        /// </summary>
        private void CreateMoveChapterUndoRecord(int oldPositionIndex, int newPositionIndex)
        {
            
            if (CreateUndoRecords)
            {
                var e = new PreUndoRedoRecordCreatedEventArgs(true);
                OnPreUndoRecordCreated(e);
                if (e.Cancel == false)
                {
                    MoveChapterUndoRecord undoRecord = new MoveChapterUndoRecord();
                    undoRecord.OldPositionIndex = oldPositionIndex;
                    undoRecord.NewPositionIndex = newPositionIndex;

                    m_undoStack.Push(undoRecord);

                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }
            }
        }

        /// <summary>
        /// Stores the title from before the edit; undoing writes it back at the same position.
        /// </summary>
        private void CreateEditChapterTextUndoRecord(int positionIndex, string previousText)
        {
            
            if (CreateUndoRecords)
            {
                var e = new PreUndoRedoRecordCreatedEventArgs(true);
                OnPreUndoRecordCreated(e);
                if (e.Cancel == false)
                {
                    ChapterContainer.EditChapterTextUndoRecord undoRecord = new ChapterContainer.EditChapterTextUndoRecord();
                    undoRecord.PositionIndex = positionIndex;
                    undoRecord.PreviousText = previousText;

                    m_undoStack.Push(undoRecord);

                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }
            }
        }
        #endregion CreateUndoRecords Methods

        /// <summary>
        /// When false, none of the Create methods push records. Each record's Perform turns it off
        /// while replaying and back on afterwards, only if it was on.
        /// </summary>
        public bool CreateUndoRecords
        {
            get
            {
                return m_createUndoRecords;
            }
            set
            {
                m_createUndoRecords = value;
            }
        }

        private bool m_createUndoRecords = true;
        #endregion IPodiumUndoRedo Members
        #region Children

        /// <summary>
        /// At design time only chapter tiles can be dropped into the container.
        /// </summary>
        private class ChapterContainerParentControlDesigner : ParentControlDesigner
        {
            public override bool CanParent(Control control)
            {
                if (control is ChapterControl)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A gradient tile that draws its title centred and edits it in a hidden text box laid over
        /// its middle. The editor opens with ShowTitleTextBox, commits on Return, on losing focus
        /// or through HideTitleTextBox, and discards on Escape. A commit goes through the parent
        /// container's SetChapterText, so the tile has to sit in a ChapterContainer.
        /// </summary>
        [System.ComponentModel.Designer(typeof(ChapterControl.ChapterControlDesigner))]
        protected class ChapterControl : GradientUserControl
        {
            private NoBeepTextBox chapterTitleTextBox;
            private string m_previousTitle;

            #region Visibility

            /// <summary>
            /// Whether the title editor is open; the editing members below check it first.
            /// </summary>
            public bool TitleTextBoxVisible
            {
                get
                {
                    return chapterTitleTextBox.Visible;
                }
            }

            /// <summary>
            /// True only with the editor open and at least one character selected.
            /// </summary>
            public bool TitleTextBoxHasSelection
            {
                get
                {
                    if (TitleTextBoxVisible == true)
                    {
                        if (chapterTitleTextBox.SelectionLength > 0)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            #endregion Visibility

            #region Text Operations

            /// <summary>
            /// Does nothing while the editor is closed; the same holds for copy and paste below.
            /// </summary>
            public void TitleTextBoxCut()
            {
                if (TitleTextBoxVisible == true)
                {
                    chapterTitleTextBox.Cut();
                }
            }
            public void TitleTextBoxCopy()
            {
                if (TitleTextBoxVisible == true)
                {
                    chapterTitleTextBox.Copy();
                }
            }
            public void TitleTextBoxPaste()
            {
                if (TitleTextBoxVisible == true)
                {
                    chapterTitleTextBox.Paste();
                }
            }
            #endregion Text Operations
            /// <summary>
            /// Raised when the editor's selection length changes, as seen on key up and mouse move.
            /// </summary>
            public new event EventHandler TitleTextBoxSelectionChanged;

            /// <summary>
            /// Selection length seen at the last check.
            /// </summary>
            private int m_oldSelectionLength;
            /// <summary>
            /// Builds the hidden editor and hooks its events, then subscribes to application
            /// colour, user-interface sync and font events so the tile follows those settings.
            /// InitialiseVisualStyle leaves the tile invisible until the container lays it out.
            /// </summary>
            public ChapterControl()
            {
                this.SuspendLayout();
                //
                //chapterControlTitleTextbox
                //
                this.chapterTitleTextBox = new NoBeepTextBox();
                // OnLayout replaces this location and size on every layout.
                this.chapterTitleTextBox.Location = new System.Drawing.Point(6, 56);
                this.chapterTitleTextBox.Name = "chapterTitleTextBox";
                this.chapterTitleTextBox.Size = new System.Drawing.Size(132, 27);
                this.chapterTitleTextBox.TabIndex = 0;
                this.chapterTitleTextBox.Visible = false;
                this.chapterTitleTextBox.Leave += new System.EventHandler(chapterTitleTextBox_Leave);
                this.chapterTitleTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(chapterTitleTextBox_KeyDown);
                this.chapterTitleTextBox.KeyUp += new KeyEventHandler(chapterTitleTextBox_KeyUp);
                this.chapterTitleTextBox.MouseMove += new MouseEventHandler(chapterTitleTextBox_MouseMove);
                this.chapterTitleTextBox.VisibleChanged += new EventHandler(chapterTitleTextBox_VisibleChanged);
                this.Controls.Add(this.chapterTitleTextBox);

                ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
                ApplicationController.Instance.ChapterController.SynchroniseUserInterface += new EventHandler(ChapterController_SynchroniseUserInterface);
                
                InitialiseVisualStyle();
                this.ResumeLayout(false);
                this.PerformLayout();
                ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
                chapterTitleTextBox.TabStop = true;

                ApplicationController.Instance.EnabledToolTip.SetToolTip(chapterTitleTextBox, Sr.GetString("ChapterControl_ChapterTitle_ToolTip")); 
                chapterTitleTextBox.Enter += new EventHandler(chapterTitleTextBox_Enter);
            }

            /// <summary>
            /// Shows the editor's tooltip at once on focus, through the disabled tooltip when the
            /// editor is disabled.
            /// </summary>
            void chapterTitleTextBox_Enter(object sender, EventArgs e)
            {
                NoBeepTextBox textBox = sender as NoBeepTextBox;
                if (textBox != null)
                {
                    if (textBox.Enabled == true)
                    {
                        ApplicationController.Instance.EnabledToolTip.ForceShow(textBox);
                    }
                    else
                    {
                        ApplicationController.Instance.DisabledToolTip.ForceShow(textBox);
                    }
                }
            }


            /// <summary>
            /// TextBox has no selection-changed event, so the selection is checked again after each
            /// key release and mouse move.
            /// </summary>
            private void chapterTitleTextBox_KeyUp(object sender, KeyEventArgs e)
            {
                CheckSelectionChanged();
            }

            private void chapterTitleTextBox_MouseMove(object sender, MouseEventArgs e)
            {
                CheckSelectionChanged();
            }

            private void chapterTitleTextBox_VisibleChanged(object sender, EventArgs e)
            {
                ApplicationController.Instance.RefreshUI();
            }

            /// <summary>
            /// Reports only a change in length, so moving a selection of the same length is not
            /// reported; the stored length is updated on every call.
            /// </summary>
            private void CheckSelectionChanged()
            {
                if (m_oldSelectionLength != chapterTitleTextBox.SelectionLength)
                {
                    this.OnTitleTextBoxSelectionChanged(EventArgs.Empty);
                }
                m_oldSelectionLength = chapterTitleTextBox.SelectionLength;
            }

            protected virtual void OnTitleTextBoxSelectionChanged(EventArgs e)
            {
                ApplicationController.Instance.RefreshUI();
                if (TitleTextBoxSelectionChanged != null)
                {
                    TitleTextBoxSelectionChanged(this, e);
                }
            }

            /// <summary>
            /// Sets the application font on both the tile and its editor.
            /// </summary>
            private void ApplicationFonts_FontChanged(object sender, EventArgs e)
            {
                Font = ApplicationFonts.Instance.Font;
                chapterTitleTextBox.Font = Font;
            }

            private void DetachApplicationHandlers()
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
                ApplicationController.Instance.ChapterController.SynchroniseUserInterface -= new EventHandler(ChapterController_SynchroniseUserInterface);
                ApplicationFonts.Instance.FontChanged -= new EventHandler(ApplicationFonts_FontChanged);
            }

            protected override void OnParentChanged(EventArgs e)
            {
                base.OnParentChanged(e);
                DetachApplicationHandlers();
                if (this.Parent != null)
                {
                    ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
                    ApplicationController.Instance.ChapterController.SynchroniseUserInterface += new EventHandler(ChapterController_SynchroniseUserInterface);
                    ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    DetachApplicationHandlers();
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Sets the default gradient, border and font; the tile starts invisible until
            /// ArrangeChapters gives it a place and makes it visible.
            /// </summary>
            protected virtual void InitialiseVisualStyle()
            {
                this.DoubleBuffered = true;
                this.SetStyle(ControlStyles.ResizeRedraw, true);

                this.BackColor = ApplicationColours.Instance.PublishAvailableLight;
                this.BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
                this.BorderColor = ApplicationColours.Instance.BorderNormal;

                this.BorderWidth = 5.0f;
                this.Font = ApplicationFonts.Instance.Font;

                this.LinearGradientMode = LinearGradientMode.Vertical;
                this.Visible = false;
            }


            private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
            {
                OnApplicationColoursChanged(e);
            }

            /// <summary>
            /// Sends each kind of colour change to its own hook; only the border hook acts here,
            /// and the others are left for subclasses.
            /// </summary>
            protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
            {
                if (e.ApplicationChanged == true)
                {
                    OnUpdateApplicationColours();
                }

                if (e.ToolStripChanged == true)
                {
                    OnUpdateToolStripColours();
                }

                if (e.BorderChanged == true)
                {
                    OnUpdateBorderColours();
                }
            }

            protected virtual void OnUpdateApplicationColours()
            {

            }

            protected virtual void OnUpdateToolStripColours()
            {

            }

            protected virtual void OnUpdateBorderColours()
            {
                this.BorderColor = ApplicationColours.Instance.BorderNormal;
            }

            /// <summary>
            /// Stretches the editor across the tile inside its padding and margins and centres it
            /// vertically. Example: a tile 77 high with a 27 high editor puts the editor's top at
            /// 38 - 13 = 25.
            /// </summary>
            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);

                chapterTitleTextBox.Left = this.Padding.Left + chapterTitleTextBox.Margin.Left;
                chapterTitleTextBox.Width = this.Width - this.Padding.Horizontal - chapterTitleTextBox.Margin.Horizontal;
                chapterTitleTextBox.Top = this.Height / 2 - chapterTitleTextBox.Height / 2;
            }

            /// <summary>
            /// The blend is rebuilt before each paint, so the gradient always uses the current
            /// BackColor and BackColor2.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
                CreateColorBlend();
                base.OnPaintBackground(e);
            }

            /// <summary>
            /// Draws the title centred on one line, ending in an ellipsis when it does not fit, and
            /// only while the editor is closed, since the open editor shows the text.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                CreateColorBlend();
                base.OnPaint(e);

                if (chapterTitleTextBox.Visible == false)
                {
                    using (StringFormat format = new StringFormat())
                    {
                        format.Alignment = StringAlignment.Center;
                        format.FormatFlags = StringFormatFlags.NoWrap;
                        format.LineAlignment = StringAlignment.Center;
                        format.Trimming = StringTrimming.EllipsisCharacter;
                        using (SolidBrush b = new SolidBrush(ForeColor))
                        {
                            e.Graphics.DrawString(this.Text, Font, b, this.ClientRectangle, format);
                        }
                    }
                }
            }

            /// <summary>
            /// Repaints so the drawn title follows the new text.
            /// </summary>
            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                this.Invalidate();
            }

            /// <summary>
            /// BackColor at the top edge blends into BackColor2 by the middle, and BackColor2 holds
            /// from there to the bottom; with the vertical gradient mode set in
            /// InitialiseVisualStyle the blend runs top to bottom.
            /// </summary>
            protected void CreateColorBlend()
            {
                Color[] colours =
                {
                    this.BackColor,
                    BackColor2,
                    BackColor2
                };

                float[] positions =
                {
                    0.0f,
                    0.5f,
                    1.0f
                };

                ColorBlend blend = new ColorBlend();
                blend.Colors = colours;
                blend.Positions = positions;
                this.GradientInterpolation = blend;
            }

            /// <summary>
            /// While the editor is open, a sync replaces its text with the tile's current title,
            /// dropping anything typed but not committed.
            /// </summary>
            private void ChapterController_SynchroniseUserInterface(object sender, EventArgs e)
            {
                if (chapterTitleTextBox.Visible == true)
                {
                    chapterTitleTextBox.Text = this.Text;
                }
            }

            /// <summary>
            /// Losing focus commits the edit.
            /// </summary>
            private void chapterTitleTextBox_Leave(object sender, EventArgs e)
            {
                this.HideTitleTextBox();
            }

            /// <summary>
            /// Escape discards and Return commits; both are marked handled so the key goes no
            /// further.
            /// </summary>
            private void chapterTitleTextBox_KeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    CancelTitleTextBox();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Return)
                {
                    HideTitleTextBox();
                    e.Handled = true;
                }
            }
            /// <summary>
            /// Does nothing when already open; otherwise fills the editor with the title, selects
            /// all of it and gives it focus.
            /// </summary>
            public void ShowTitleTextBox()
            {
                if (TitleTextBoxVisible == false)
                {
                    chapterTitleTextBox.Text = this.Text;
                    chapterTitleTextBox.SelectAll();
                    chapterTitleTextBox.Visible = true;
                    chapterTitleTextBox.Focus();
                }
            }

            /// <summary>
            /// Commits the edit: a changed title is written through the parent's SetChapterText,
            /// which records an edit step, and the editor closes. While the application is undoing,
            /// the text is discarded instead, so no new edit record is made during the undo.
            /// </summary>
            public void HideTitleTextBox()
            {
                if (ApplicationController.Instance.Undoing)
                {
                    CancelTitleTextBox();                    
                    return;
                }
                if (TitleTextBoxVisible == true)
                {
                    if (this.Text != chapterTitleTextBox.Text)
                    {
                        m_previousTitle = this.Text;
                        ChapterContainer parent = this.Parent as ChapterContainer;
                        parent.SetChapterText(this, chapterTitleTextBox.Text);
                        Invalidate();
                    }
                    chapterTitleTextBox.Visible = false;
                }
            }

            /// <summary>
            /// Closes the editor without writing its text back.
            /// </summary>
            public void CancelTitleTextBox()
            {
                if (TitleTextBoxVisible == true)
                {
                    chapterTitleTextBox.Visible = false;
                }
            }

            /// <summary>
            /// At design time a tile can only be placed inside a ChapterContainer.
            /// </summary>
            private class ChapterControlDesigner : ControlDesigner
            {
                public override bool CanBeParentedTo(IDesigner parentDesigner)
                {
                    if (parentDesigner.Component is ChapterContainer)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Marks the backing tile by type; OnControlAdded and the handlers tell it apart from
        /// chapter tiles by type tests and by comparing with m_backingChapter.
        /// </summary>
        protected class BackingChapter : ChapterControl
        {
        }

        /// <summary>
        /// Read-only snapshot of one chapter: its Index, display PositionIndex and title at the
        /// time it was taken.
        /// </summary>
        public class Chapter
        {
            private int m_index;
            public int Index
            {
                get
                {
                    return m_index;
                }
            }

            private int m_positionIndex;
            public int PositionIndex
            {
                get
                {
                    return m_positionIndex;
                }
            }

            private string m_text;
            public string Text
            {
                get
                {
                    return m_text;
                }
            }

            public Chapter(int index, int positionIndex, string text)
            {
                m_index = index;
                m_positionIndex = positionIndex;
                m_text = text;
            }
        }

        /// <summary>
        /// List of chapter snapshots, as returned by the Chapters property in display order.
        /// </summary>
        public class ChapterList : List<Chapter>
        {
            public ChapterList() : base() { }

            public ChapterList(IEnumerable<Chapter> collection)
                : base(collection)
            {
            }

            public ChapterList(int capacity)
                : base(capacity)
            {
            }
        }
        #endregion Children
    }
}
