using System.Drawing;
using Evdador.Drawing;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Speaker with a display name and colour. The parameterless constructor leaves the name null
	/// and the colour empty.
	/// </summary>
	internal class ScriptActor
	{
		private string m_name;
		private Color m_colour;

		#region Properties

		public string Name
		{
			get
			{
				return m_name;
			}

			set
			{
				m_name = value;
			}
		}
		
		public Color Colour 
		{
			get
			{
				return m_colour;
			}

			set
			{
				m_colour = value;
			}
		}

		/// <summary>
		/// The colour's slot in the active palette, or -1 when the palette does not hold it.
		/// </summary>
		public int ColourIndex
		{
			get
			{
				ColourPalette palette = ColourPalette.ActivePalette;
				return (palette == null) ? -1 : palette.IndexOf(m_colour);
			}
		}


		#endregion
		public ScriptActor()
		{
		}

		public ScriptActor(string name, Color colour)
		{
			m_name = name;
			m_colour = colour;
		}
	}
}
