using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Evdador.DirectShow
{
	/// <summary>
	/// Holds hue, saturation and lightness values; no range is enforced here.
	/// </summary>
	internal class HSL
	{
		private double m_Hue;
		private double m_Sat;
		private double m_Light;
		//------------
		public HSL(double hue, double sat, double light)
		{
			m_Hue = hue;
			m_Sat = sat;
			m_Light = light;
		}
		// Constructor
		public HSL()
		{
		}
		public double Hue
		{
			get 
			{
				return m_Hue;
			}
			set
			{
				m_Hue = value;
			}
		}
		public double Sat
		{
			get 
			{
				return m_Sat;
			}
			set
			{
				m_Sat = value;
			}
		}
		public double Light
		{
			get 
			{
				return m_Light;
			}
			set
			{
				m_Light = value;
			}
		}

	}
}

namespace Evdador.DirectShow
{
	[Serializable()]
	public class HighlightPath
	{
		// Graphics Path for highlight
		public GraphicsPath m_pPath;
		// The colour of the Highlight in Editor ...
		public System.Drawing.Color	m_Colour;
		// Constructor
		public HighlightPath(GraphicsPath pPath,Color Colour)
		{
			// The path is stored by reference; Clone copies it.
			m_pPath		= pPath;
			m_Colour	= Colour;
		}
		// -------------------------------------------------------------------------------------------
		public HighlightPath Clone()
		{
			// Clone the colour
			System.Drawing.Color tempColour = this.m_Colour;
			
			// Clone throws if m_pPath is null.
			return new HighlightPath((GraphicsPath)this.m_pPath.Clone(),tempColour);
		}
	}
}

namespace Evdador.DirectShow
{
	[Serializable()]
	public class HighlightInfo
	{
		// The TimelineSelectionTimes that define where the highlight is
		// required on the timeline
		private TimelineTimes m_pTimelineSelectionTimes;
		// The highlight durations
		private long m_highlightTracksDuration;
		// Highlights
		private ArrayList m_pHighlights;
		// Duration of the timeline
		private long m_TimelineDuration;
		// --------------------------------------------------------------
		// Constructor
		public HighlightInfo()
		{
			// Don't do anything
		}
		// --------------------------------------------------------------
		// This method is used to setup the timeline parameters for the
		// highlight info object
		public void TrackTimelineStartEnd(TimelineTimes pTimelineTimes)
		{
			// The TimelineTimes object is shared by reference, so later changes through this
			// object alter the caller's copy.
			m_pTimelineSelectionTimes = pTimelineTimes;
		}
		// --------------------------------------------------------------
		// Timeline duration
		public long TimelineDuration
		{
			get
			{
				return m_TimelineDuration;
			}
			set
			{
				m_TimelineDuration = value;
			}
		}
		
		public long HighlightTracksDuration
		{
			get
			{
				return m_highlightTracksDuration;
			}
			set
			{
				m_highlightTracksDuration = value;
			}
		}

		public ArrayList Highlights
		{
			get
			{
				return m_pHighlights;
			}
			set
			{
				m_pHighlights = value;
			}
		}
		// --------------------------------------------------------------
		// Selection start time on timeline
		public long TimelineSelectionStart
		{
			set
			{
				// Check the selection timing object
				if(TimelineSelectionTimes!=null)
				{
					// Ignored when no selection times object is set; the getter then returns 0.
					TimelineSelectionTimes.Start = value;
				}
			}
			get
			{
				// Check the selection timing object
				if(TimelineSelectionTimes!=null)
				{
					return TimelineSelectionTimes.Start;
				}
				return 0;
			}
		}
		// --------------------------------------------------------------
		// Selection end time on timeline
		public long TimelineSelectionEnd
		{
			set
			{
				// Check the selection timing object
				if(TimelineSelectionTimes!=null)
				{
					TimelineSelectionTimes.End = value;
				}
			}
			get
			{
				// Check the selection timing object
				if(TimelineSelectionTimes!=null)
				{
					return TimelineSelectionTimes.End;
				}
				return 0;
			}
		}
		// --------------------------------------------------------------	


		public TimelineTimes TimelineSelectionTimes
		{
			get
			{
				return m_pTimelineSelectionTimes;
			}
			set
			{
				m_pTimelineSelectionTimes = value;
			}
		}
	}
}
