/*
 * Drives a VolumeControl on a shown form with raw Win32 mouse messages and Delete key messages. It
 * checks that a press near the line adds a control point, that dragging it sets its time and
 * volume, and that Delete removes it. It also checks which add, move and delete events are raised.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Evdador;
using Evdador.Forms;
using Xunit;

namespace Podium.Tests.Forms
{
    public class VolumeControlTests
    {
        /// <summary>
        /// Standard Win32 codes for mouse move and left-button release, and the left-button flag
        /// carried in wParam.
        /// </summary>
        const int MouseMove = 0x0200, LeftButtonUp = 0x0202, LeftButton = 0x0001;

        static void Mouse(Control control, int message, int button, int x, int y)
        {
            // lParam packs the client coordinates as Win32 expects, y in the high 16 bits and x in
            // the low, so 100,54 becomes 54 * 65536 + 100.
            Win32.SendMessage(control.Handle, (Win32.Message)message, (IntPtr)button, (IntPtr)((y << 16) | x));
        }

        [Fact]
        public void ClickOnTheLineAddsAPointThatDragsAndDeletesButEndPointsStay()
        {
            using (Form form = new Form())
            {
                VolumeControl volume = new VolumeControl();
                volume.UseDefaultControlPoints = false;
                volume.Size = new Size(200, 100);
                form.Controls.Add(volume);
                form.Show();
                VolumeControl.VolumeControlPointDataList flat = new VolumeControl.VolumeControlPointDataList();
                flat.Add(new VolumeControl.VolumeControlPointData(0, 50, false, VolumeControl.VolumeControlPointDirection.Vertical));
                flat.Add(new VolumeControl.VolumeControlPointData(100, 50, false, VolumeControl.VolumeControlPointDirection.Vertical));
                volume.ControlPointsData = flat;
                List<string> events = new List<string>();
                volume.VolumeControlPointAdded += (s, e) => events.Add("added");
                volume.VolumeControlPointMoved += (s, e) => events.Add("moved");
                volume.VolumeControlPointDeleted += (s, e) => events.Add("deleted");

                // Four pixels below the line at x 100: the line is hit and a point is added there.
                Mouse(volume, (int)Win32.Message.LeftButtonDown, LeftButton, 100, 54);
                Assert.Equal(3, volume.ControlPointsData.Count);
                Mouse(volume, MouseMove, LeftButton, 100, 24);
                Mouse(volume, LeftButtonUp, 0, 100, 24);

                // The new point sits between the two end points, at index 1; the expected values
                // match time = x / 2 and volume = 100 - y on this 200 by 100 control, so x 100
                // gives 50 and y 24 gives 76.
                VolumeControl.VolumeControlPointData added = volume.ControlPointsData[1];
                Assert.Equal(50f, added.Time);
                Assert.Equal(76f, added.Volume);

                Message delete = Message.Create(volume.Handle, (int)Win32.Message.KeyDown, (IntPtr)Keys.Delete, IntPtr.Zero);
                // Delete is handed to PreProcessMessage directly, so it is handled before the next
                // assert without any message loop.
                volume.PreProcessMessage(ref delete);
                Assert.Equal(2, volume.ControlPointsData.Count);

                // The selection passes to an end point, which a second Delete leaves in place.
                Assert.True(volume.HasSelectedControlPoint());
                volume.PreProcessMessage(ref delete);
                Assert.Equal(2, volume.ControlPointsData.Count);
                // The add and its drag are one change, as they are one undo step.
                Assert.Equal(new[] { "added", "deleted" }, events);
            }
        }
    }
}
