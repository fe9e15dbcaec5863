/*
 * Checks the Hsl type against fixed colours. It converts HSL to Color and back, then checks that
 * luminance changes clamp at black and white and that a changed copy leaves the original alone.
 */
using System.Drawing;
using Evdador.Drawing;
using Xunit;

namespace Podium.Tests.Bottom
{
    public class HslTests
    {
        [Theory]
        [InlineData(0, 100, 50, 255, 0, 0)]
        [InlineData(120, 100, 25, 0, 128, 0)]
        [InlineData(240, 100, 50, 0, 0, 255)]
        [InlineData(300, 100, 75, 255, 128, 255)]
        public void ColoursGoThroughHslAndBack(int h, int s, int l, int r, int g, int b)
        {
            Color colour = Color.FromArgb(r, g, b);

            // The HSL value must give the exact RGB. For hue 120, saturation 100 and luminance 25,
            // the top channel is 0.25 × 2 × 255 = 127.5, which the test expects as green 128.
            Assert.Equal(colour, new Hsl(h, s, l).ToColor());
            Hsl hsl = Hsl.FromColor(colour);
            Assert.Equal(new[] { h, s, l }, new[] { hsl.Hue, hsl.Saturation, hsl.Luminance });
            // Only the channel values are compared through ToArgb, so any name carried by the cast
            // Color plays no part.
            Assert.Equal(colour.ToArgb(), ((Color)hsl).ToArgb());
        }

        [Fact]
        public void ShadesClampAndKeepTheHue()
        {
            // Two dark steps of 30 from luminance 40 stop at black.
            Hsl hsl = Hsl.FromColor(Color.FromArgb(40, 80, 200));
            hsl.Luminance -= 60;
            // The setter clamps rather than going negative: 40 − 60 ends at 0, not −20.
            Assert.Equal(0, hsl.Luminance);
            Assert.Equal(Color.Black.ToArgb(), hsl.ToColor().ToArgb());

            hsl = Hsl.FromColor(Color.Firebrick);
            hsl.Luminance += 100;
            // Raising luminance by 100 from any start clamps at the top, which must come out as
            // pure white.
            Assert.Equal(Color.White.ToArgb(), Hsl.ToColor(hsl).ToArgb());

            // A changed copy differs from the original and the hue stays put.
            Hsl teal = Hsl.FromColor(Color.Teal);
            // The assertions below only hold if this assignment gives lighter a copy of its own,
            // so changing lighter leaves teal as FromColor made it.
            Hsl lighter = teal;
            lighter.Luminance += 20;
            Assert.True(lighter != teal);
            Assert.True(Hsl.FromColor(Color.Teal) == teal);
            Assert.Equal(teal.Hue, Hsl.FromColor(lighter.ToColor()).Hue);
        }
    }
}
