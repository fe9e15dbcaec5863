using System;
using System.Drawing;

namespace Evdador.DirectShow
{
	[Serializable()]
	public class Highlight
	{
		private long m_StartTime;
		private long m_EndTime;
		// ---------------------------------------------------------------
		// New Colours for additional outline
		System.Drawing.Color	m_Colour;
		System.Drawing.Color	m_SecondColour;
		// ---------------------------------------------------------------
		// Constructor
		public Highlight(long startTime,long endTime,System.Drawing.Color colour)
		{
			m_StartTime = startTime;
			m_EndTime = endTime;
			System.Drawing.Color	tempColour = colour;
			this.Colour			= tempColour;
		}
		// Constructor
		public Highlight()
		{
		}
		//--------------------------------------------------------------------------------------------
		public Highlight Clone()
		{
			// Clone the colour
			System.Drawing.Color tempColour = this.m_Colour;
			
			// Rebuilding via the constructor recomputes SecondColour from the colour.
			return new Highlight(this.m_StartTime,this.m_EndTime,tempColour);
		}
		//--------------------------------------------------------------------------------------------
		// Highlight start time
		public long StartTime
		{
			get
			{
				return this.m_StartTime;
			}
			set
			{
				this.m_StartTime = value;
			}
		}
		//--------------------------------------------------------------------------------------------
		// Highlight end time
		public long EndTime
		{
			get
			{
				return this.m_EndTime;
			}
			set
			{
				this.m_EndTime = value;
			}
		}
		//--------------------------------------------------------------------------------------------
		// Highlight colour
		public System.Drawing.Color Colour
		{
			get
			{
				// Return a copy of the colour
				System.Drawing.Color tempColour = this.m_Colour;
				return tempColour;
			}
			set
			{
				// SecondColour follows every change of Colour and has no setter of its own.
				this.m_Colour = value; 
				// Set the lighter highlight colour
				// Check
				if(value!=System.Drawing.Color.Empty)
				{

					HSL hslColour;
					System.Drawing.Color tempColour = value;
					hslColour = Module.ColourToHSL(tempColour);
					// Moves lightness half way towards 240, e.g. 120 becomes 180, so the second
					// colour is always the same or lighter on a 0-240 scale.
					hslColour.Light = ((240.0-hslColour.Light)*0.5)+hslColour.Light;
					System.Drawing.Color secondColour
						= Module.HSLToColour(hslColour);
					// Set the new colour
					this.m_SecondColour = secondColour;
				}
				else
				{
					// Short cut for empty colours
					this.m_SecondColour = this.m_Colour;
				}
			}
		}

		public System.Drawing.Color SecondColour
		{
			get
			{
				// Return a copy of the second colour
				System.Drawing.Color tempColour = this.m_SecondColour;
				return tempColour;
			}
		}

        public long Duration
        {
            get 
            {
                // Get the time interval between the start and end times
                // and return it as the duration
                return (m_EndTime - m_StartTime);
            }
        }
	}
}
