/*
 * A palette for script text: besides its colours it records which index holds the colour of a
 * line with no actor and where each of the six actors' colours begins.
 */

namespace Evdador.Drawing
{
	public class ScriptColourPalette : ColourPalette
	{
		private int m_noActorPaletteIndex;
		private int m_actor1PaletteIndex;
		private int m_actor2PaletteIndex;
		private int m_actor3PaletteIndex;
		private int m_actor4PaletteIndex;
		private int m_actor5PaletteIndex;
		private int m_actor6PaletteIndex;

		public int NoActorPaletteIndex
		{
			get { return m_noActorPaletteIndex; }
			set { m_noActorPaletteIndex = value; }
		}

		public int Actor1PaletteIndex
		{
			get { return m_actor1PaletteIndex; }
			set { m_actor1PaletteIndex = value; }
		}

		public int Actor2PaletteIndex
		{
			get { return m_actor2PaletteIndex; }
			set { m_actor2PaletteIndex = value; }
		}

		public int Actor3PaletteIndex
		{
			get { return m_actor3PaletteIndex; }
			set { m_actor3PaletteIndex = value; }
		}

		public int Actor4PaletteIndex
		{
			get { return m_actor4PaletteIndex; }
			set { m_actor4PaletteIndex = value; }
		}

		public int Actor5PaletteIndex
		{
			get { return m_actor5PaletteIndex; }
			set { m_actor5PaletteIndex = value; }
		}

		public int Actor6PaletteIndex
		{
			get { return m_actor6PaletteIndex; }
			set { m_actor6PaletteIndex = value; }
		}
	}
}
