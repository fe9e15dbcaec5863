/*
 * Keeps a process-wide registry of palettes keyed by string, where the first palette added becomes
 * active until SetActivePalette picks another registered key. Each palette stores colours in a
 * list addressed by index, reads black for -1 or past the end, and pads with empty colours when
 * written beyond its length.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Evdador.Drawing
{
	public class ColourPalette
	{
		private static Dictionary<string, ColourPalette> m_palettes = new Dictionary<string, ColourPalette>();

		private static ColourPalette m_activePalette;

		/// <summary>
		/// Dictionary.Add throws on a duplicate key; only the first successful add sets the active
		/// palette, and later adds leave it unchanged.
		/// </summary>
		public static void AddPalette(string key, ColourPalette palette)
		{
			m_palettes.Add(key, palette);

			if(m_palettes.Count == 1)
			{
				m_activePalette = palette;
			}
		}

		/// <summary>
		/// Returns null rather than throwing for an unknown key, which SetActivePalette relies on.
		/// </summary>
		public static ColourPalette GetPalette(string key)
		{
			ColourPalette retPalette = null;

			m_palettes.TryGetValue(key, out retPalette);

			return retPalette;
		}

		public static ColourPalette ActivePalette
		{
			get
			{
				// Null until the first AddPalette call.
				return m_activePalette;
			}
		}

		public static void SetActivePalette(string key)
		{
			ColourPalette tempPalette = GetPalette(key);

			if(tempPalette != null)
			{
				m_activePalette = tempPalette;
			}
			else
			{
				throw new ArgumentOutOfRangeException("No palette with key matching 'key'.");
			}
		}

		public static string[] GetPaletteList()
		{
			List<string> retList = new List<string>();

			foreach(KeyValuePair<string, ColourPalette> item in m_palettes)
			{
				retList.Add(item.Key);
			} 

			return retList.ToArray();
		}

		private List<Color> m_colourList;
		private int m_highlightShift;

		public ColourPalette()
		{
			m_colourList = new List<Color>();
			m_highlightShift = 0;
		}

		public int HighlightShift
		{
			get
			{
				return m_highlightShift;
			}
			set
			{
				m_highlightShift = value;
			}
		}

		/// <summary>
		/// Reading index 5 on a three-colour palette returns black; writing index 5 first appends
		/// Color.Empty at indexes 3 and 4.
		/// </summary>
		public Color this [int index]
		{
			get
			{
				Color retColor = Color.Black;

				if(index != -1 && m_colourList.Count > index)
				{
					retColor = m_colourList[index];
				}

				return retColor;
			}
			set
			{
				// We need to check the index of this color in the event something becomes empty.
				// If it does, any empty colors will need to be placed in the list first to push this result
				// to the right index.
				while(m_colourList.Count <= index)
				{
					m_colourList.Add(Color.Empty);
				}

				m_colourList[index] = value;
			}
		}

		public Color[] ToArray()
		{
			return m_colourList.ToArray();
		}

		/// <summary>
		/// A missing colour gives -1, which the indexer getter reads back as black.
		/// </summary>
		public int IndexOf(Color colour)
		{
			return m_colourList.IndexOf(colour);
		}
	}
}
