/*
 * Checks UndoRedoManager with the text and picture boxes. Window messages are sent through
 * Win32.SendMessage, so the records come from the controls' own message handling. Attach routes
 * each control's six record and perform events to the matching manager handler; the last two tests
 * use the controls without a manager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Evdador;
using Evdador.Forms;
using Xunit;

namespace Podium.Tests.Forms
{
    public class UndoRedoTests
    {
        /// <summary>Joins a control to the manager the way the program's controllers do.</summary>
        static void Attach(IUndoRedo control, UndoRedoManager manager)
        {
            control.PreUndoRecordCreated += manager.OnPreUndoRecordCreated;
            control.PreRedoRecordCreated += manager.OnPreRedoRecordCreated;
            control.UndoRecordCreated += manager.OnUndoRecordCreated;
            control.RedoRecordCreated += manager.OnRedoRecordCreated;
            control.PerformUndo += manager.OnPerformUndo;
            control.PerformRedo += manager.OnPerformRedo;
        }

        /// <summary>Types the text as the window system would, one WM_CHAR per character.</summary>
        static void Type(Control control, string text)
        {
            foreach (char c in text)
                Win32.SendMessage(control.Handle, (Win32.Message)0x0102, (IntPtr)c, IntPtr.Zero);
        }

        [Fact]
        public void ManagerUndoesAndRedoesTypingAndAnImageInTurn()
        {
            UndoRedoManager manager = new UndoRedoManager();
            using (Form form = new Form())
            using (Bitmap image = new Bitmap(4, 4))
            {
                UndoRedoTextBox textBox = new UndoRedoTextBox();
                UndoRedoPictureBox pictureBox = new UndoRedoPictureBox();
                form.Controls.Add(textBox);
                form.Controls.Add(pictureBox);
                Attach(textBox, manager);
                Attach(pictureBox, manager);

                Type(textBox, "ab");
                pictureBox.Image = image;
                Assert.Equal("ab", textBox.Text);
                // There are three records: one for each typed character and one for the image.
                Assert.Equal(3, manager.UndoStackSize);

                // Undo runs in reverse order, so the image goes before the second character.
                manager.Undo();
                Assert.Null(pictureBox.Image);
                manager.Undo();
                Assert.Equal("a", textBox.Text);

                manager.Redo();
                Assert.Equal("ab", textBox.Text);
                manager.Redo();
                Assert.Same(image, pictureBox.Image);
                // Both redos used up the redo stack.
                Assert.Equal(0, manager.RedoStackSize);
            }
        }

        [Fact]
        public void UndoAfterBackspaceOnASelectionOrAtMaxLengthBringsTheTextBack()
        {
            UndoRedoManager manager = new UndoRedoManager();
            using (Form form = new Form())
            {
                UndoRedoTextBox textBox = new UndoRedoTextBox();
                form.Controls.Add(textBox);
                Attach(textBox, manager);
                textBox.Text = "abcd";

                // a Backspace key press is a WM_KEYDOWN followed by the WM_CHAR that deletes
                textBox.Select(2, 1);
                Win32.SendMessage(textBox.Handle, (Win32.Message)0x0100, (IntPtr)Keys.Back, IntPtr.Zero);
                Type(textBox, "\b");
                Assert.Equal("abd", textBox.Text);
                manager.Undo();
                Assert.Equal("abcd", textBox.Text);

                // The text is already at MaxLength 4; a Backspace at the end must still be
                // recorded so that Undo can bring back the 'd'.
                textBox.MaxLength = 4;
                textBox.Select(4, 0);
                Win32.SendMessage(textBox.Handle, (Win32.Message)0x0100, (IntPtr)Keys.Back, IntPtr.Zero);
                Type(textBox, "\b");
                Assert.Equal("abc", textBox.Text);
                manager.Undo();
                Assert.Equal("abcd", textBox.Text);
            }
        }

        [Fact]
        public void TypingPastMaxLengthIsRefusedAndNotRecorded()
        {
            using (Form form = new Form())
            {
                UndoRedoTextBox textBox = new UndoRedoTextBox();
                form.Controls.Add(textBox);
                textBox.MaxLength = 2;
                int records = 0;
                textBox.UndoRecordCreated += (s, e) => records++;

                Type(textBox, "abc");

                Assert.Equal("ab", textBox.Text);
                // Only the two accepted characters made records; the refused third made none.
                Assert.Equal(2, records);
            }
        }

        [Fact]
        public void KeysPressedAndReleasedInTheBorderedBoxReachEachHandlerOnce()
        {
            using (Form form = new Form())
            {
                // The name is written out in full because System.Windows.Forms also has a TextBox.
                Evdador.Forms.TextBox box = new Evdador.Forms.TextBox();
                form.Controls.Add(box);
                int downs = 0, ups = 0;
                box.KeyDown += (s, e) => downs++;
                box.KeyUp += (s, e) => ups++;

                // The bordered box holds the real edit control as its first child. Keys sent to
                // that child must reach the outer box's KeyDown and KeyUp handlers exactly once
                // each.
                Control inner = box.Controls[0];
                Win32.SendMessage(inner.Handle, Win32.Message.KeyDown, (IntPtr)Keys.A, IntPtr.Zero);
                Win32.SendMessage(inner.Handle, Win32.Message.KeyUp, (IntPtr)Keys.A, IntPtr.Zero);

                Assert.Equal(1, downs);
                Assert.Equal(1, ups);
            }
        }
    }
}
