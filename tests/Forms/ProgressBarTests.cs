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

                Assert.Equal(new[] { 30, 60, 90, 100, 100 }, values);
            }
        }
    }
}
