/*
 * A colour held as hue (0 to 360 degrees), saturation (0 to 100) and luminance (0 to 100), so
 * shades can be made by moving one part alone. The parts read as whole numbers and each setter
 * clamps to its range; FromColor keeps the exact values and the alpha, so an untouched value gives
 * the same Color back.
 */
using System;
using System.Drawing;

namespace Evdador.Drawing
{
	public struct Hsl
	{
		private double m_hue;
		private double m_saturation;
		private double m_luminance;
		// Held as 255 - alpha, so a default Hsl is opaque black.
		private int m_transparency;

		public Hsl(int hue, int saturation, int luminance)
		{
			m_hue = Clamp(hue, 360);
			m_saturation = Clamp(saturation, 100);
			m_luminance = Clamp(luminance, 100);
			m_transparency = 0;
		}

		public int Hue
		{
			get
			{
				return (int)Math.Round(m_hue);
			}
			set
			{
				m_hue = Clamp(value, 360);
			}
		}

		public int Saturation
		{
			get
			{
				return (int)Math.Round(m_saturation);
			}
			set
			{
				m_saturation = Clamp(value, 100);
			}
		}

		public int Luminance
		{
			get
			{
				return (int)Math.Round(m_luminance);
			}
			set
			{
				m_luminance = Clamp(value, 100);
			}
		}

		public static Hsl FromColor(Color colour)
		{
			Hsl hsl = new Hsl();
			// GetBrightness and GetSaturation are the HSL lightness and saturation (0 to 1).
			hsl.m_hue = colour.GetHue();
			hsl.m_saturation = colour.GetSaturation() * 100.0;
			hsl.m_luminance = colour.GetBrightness() * 100.0;
			hsl.m_transparency = 255 - colour.A;
			return hsl;
		}

		public Color ToColor()
		{
			double s = m_saturation / 100.0;
			double l = m_luminance / 100.0;
			double chroma = (1.0 - Math.Abs(2.0 * l - 1.0)) * s;
			double sector = (m_hue % 360.0) / 60.0;
			double x = chroma * (1.0 - Math.Abs(sector % 2.0 - 1.0));
			double r = 0, g = 0, b = 0;

			switch((int)sector)
			{
				case 0: r = chroma; g = x; break;
				case 1: r = x; g = chroma; break;
				case 2: g = chroma; b = x; break;
				case 3: g = x; b = chroma; break;
				case 4: r = x; b = chroma; break;
				default: r = chroma; b = x; break;
			}

			double m = l - chroma / 2.0;
			return Color.FromArgb(255 - m_transparency, ToByte(r + m), ToByte(g + m), ToByte(b + m));
		}

		public static Color ToColor(Hsl hsl)
		{
			return hsl.ToColor();
		}

		public static explicit operator Color(Hsl hsl)
		{
			return hsl.ToColor();
		}

		public static bool operator ==(Hsl left, Hsl right)
		{
			return left.m_hue == right.m_hue && left.m_saturation == right.m_saturation &&
				left.m_luminance == right.m_luminance && left.m_transparency == right.m_transparency;
		}

		public static bool operator !=(Hsl left, Hsl right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is Hsl && this == (Hsl)obj;
		}

		public override int GetHashCode()
		{
			return m_hue.GetHashCode() ^ m_saturation.GetHashCode() ^ m_luminance.GetHashCode() ^ m_transparency;
		}

		public override string ToString()
		{
			return string.Format("Hsl({0}, {1}, {2})", Hue, Saturation, Luminance);
		}

		private static double Clamp(int value, int maximum)
		{
			return Math.Max(0, Math.Min(maximum, value));
		}

		private static int ToByte(double value)
		{
			return (int)Math.Round(Math.Max(0.0, Math.Min(1.0, value)) * 255.0);
		}
	}
}
