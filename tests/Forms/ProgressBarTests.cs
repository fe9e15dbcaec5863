/*
 * Checks the program's ProgressBar: stepping clamps at the maximum, and setting the orientation
 * swaps width and height only when it changes.
 */
using System.Collections.Generic;
using Evdador.Forms;
using Xunit;

namespace Podium.Tests.Forms
{
    public class ProgressBarTests
    {
        [Fact]
        public void StepsAndStopsAtTheMaximum()
        {
            using (ProgressBar bar = new ProgressBar())
            {
                bar.Maximum = 100;
                bar.Step = 30;
                List<int> values = new List<int>();
                bar.ValueChanged += (s, e) => values.Add(bar.Value);

                for (int i = 0; i < 5; i++)
                    bar.PerformStep();

                // The fourth step would give 120 and is clamped to 100. The fifth entry shows
                // ValueChanged is still raised when the value stays at 100.
                Assert.Equal(new[] { 30, 60, 90, 100, 100 }, values);
            }
        }

        [Fact]
        public void OnlyAChangeOfOrientationTurnsTheBar()
        {
            using (ProgressBar bar = new ProgressBar())
            {
                bar.Size = new System.Drawing.Size(200, 20);
                // Setting Horizontal here must leave the size alone; switching to Vertical swaps
                // width and height.
                bar.Orientation = ProgressBar.OrientationType.Horizontal;
                Assert.Equal(new System.Drawing.Size(200, 20), bar.Size);
                bar.Orientation = ProgressBar.OrientationType.Vertical;
                Assert.Equal(new System.Drawing.Size(20, 200), bar.Size);
            }
        }
    }
}
