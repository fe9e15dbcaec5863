/*
 * Tracks how long a script has been playing and which speaker colour was active over each
 * interval. The constructor starts the clock and opens a first stamp at time zero. Each
 * ActorChanged call closes the open stamp at the current playback time and opens a new one, and
 * Stop closes the last stamp. Pause and Resume keep a running total of paused time, so all times
 * count playback only. ToHighlightList then turns the non-empty stamps into Highlight objects.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using Evdador.Diagnostics;
using Evdador.DirectShow;
using Evdador.Drawing;

#endregion

namespace Evdador.Podium.Controls
{
	class ScriptProgress
	{
		#region Member Variables
		
		/// <summary>
		/// Wall-clock start and pause times; m_pauseTicks sums every finished pause, while
		/// m_bPaused marks a pause still in progress.
		/// </summary>
		DateTime	m_startTime		= new DateTime();
		DateTime	m_pauseStartTime= new DateTime();
		long		m_pauseTicks	= 0;
		bool		m_bPaused		= false;
		
		/// <summary>
		/// Stamps are kept in time order: only the last one is open, and every earlier one was
		/// closed when the next was added.
		/// </summary>
		List<ActorTimeStamp>   m_ActorColourList = new List<ActorTimeStamp>();
		
		#endregion
		
		#region Properties
		
		public List<ActorTimeStamp> ScriptProgressList
		{
			get
			{
				return m_ActorColourList;
			}
		}
		
		#endregion
		
		#region Constructors

		public ScriptProgress( ScriptActor actor )
		{
			Trace.WriteLine( " -- Script Progress Start -- ", System.Diagnostics.TraceLevel.Info );
			
			// With no actor the first stamp uses colour index 0, not the palette's no-actor index
			// that ActorChanged uses.
			int startingActorIndex = (actor == null ) ? 0 : actor.ColourIndex;
			
			m_startTime = DateTime.Now;
			m_ActorColourList.Add(new ActorTimeStamp(0, startingActorIndex));
		}

		#endregion

		#region Methods

		#region Playback Control

		public void Pause()
		{
			Trace.WriteLine( " -- Script Progress Pause-- ", System.Diagnostics.TraceLevel.Info );
			m_pauseStartTime	= DateTime.Now;
			m_bPaused			= true;
		}

		public void Resume()
		{
			Trace.WriteLine( " -- Script Progress Resume-- ", System.Diagnostics.TraceLevel.Info );
			// Adds the length of the pause that just ended, so later times skip it. Resume is
			// meant to follow a Pause; otherwise m_pauseStartTime holds an older value.
			TimeSpan ts			= (DateTime.Now - m_pauseStartTime);
			m_pauseTicks		= m_pauseTicks + ts.Ticks;
			m_bPaused			= false;
		}

		public void Stop()
		{
			Trace.WriteLine( " -- Script Progress Stop-- ", System.Diagnostics.TraceLevel.Info );
			// Closes the open stamp at the current playback time without adding a new one, so the
			// final interval gets its real length.
			long time = ActorChangeTime();

			if (m_ActorColourList.Count > 0 )
			{
				ActorTimeStamp lastActor = m_ActorColourList[m_ActorColourList.Count - 1];
				
				if ( lastActor != null )
				{
					  lastActor.EndTime = time;
				}
			}
		}
		#endregion Playback Control

		#region Script Progress
		
		/// <summary>
		/// Returns elapsed ticks minus paused ticks, counting a pause that is still running up to
		/// now.
		/// </summary>
		private long ActorChangeTime()
		{			
			DateTime now = DateTime.Now;
			long pauseTicks = m_pauseTicks;
			if (m_bPaused)
			{
				TimeSpan ts = now - m_pauseStartTime;
				pauseTicks = pauseTicks + ts.Ticks;
			}
			
			// Example: 10 s after start, with a 2 s pause already ended, this gives 100,000,000 -
			// 20,000,000 = 80,000,000 ticks, since one tick is 100 ns.
			return (now - m_startTime ).Ticks - pauseTicks;
		}
		
		public void ActorChanged( ScriptActor actor )
		{
			long time = ActorChangeTime();
			int actorColour = -1;
			
			if (actor != null )
			{		
				actorColour = actor.ColourIndex;
			}
			else
			{
				// With no actor, the colour comes from the active palette's no-actor index when
				// that palette is a ScriptColourPalette. Otherwise the colour stays -1.
				ScriptColourPalette colourPalette = ColourPalette.ActivePalette as ScriptColourPalette;
				if ( colourPalette != null )
				{
					actorColour = colourPalette.NoActorPaletteIndex;
				}
			}
			
			Trace.WriteLine( " -- Script Progress Actor Changed-- ", System.Diagnostics.TraceLevel.Info );
			
			if (m_ActorColourList.Count > 0 )
			{
				ActorTimeStamp lastActor = m_ActorColourList[m_ActorColourList.Count - 1];
				
				if ( lastActor != null )
				{
					  lastActor.EndTime = time;
				}
			}
			
			// The new stamp opens at the same time the previous one was closed, so the intervals
			// are contiguous.
			m_ActorColourList.Add(new ActorTimeStamp(time,actorColour));
		}
		
		
		/// <summary>
		/// Returns null only when the stamp list is empty; otherwise the list may still be empty if
		/// every stamp has zero length.
		/// </summary>
		public List<Highlight> ToHighlightList()
		{
			List<Highlight> highlightList = null;
			
			if ( m_ActorColourList.Count > 0 )
			{
				highlightList = new List<Highlight>(m_ActorColourList.Count);
				
				foreach(ActorTimeStamp actorTimeStamp in m_ActorColourList)
				{
					// Drops zero-length stamps, such as a change and a second change at the same
					// tick, or the last stamp before Stop is called.
					if (actorTimeStamp.EndTime > actorTimeStamp.StartTime)
					{
						highlightList.Add(new Highlight(actorTimeStamp.StartTime, actorTimeStamp.EndTime, actorTimeStamp.ActorColourIndex));
					}
				}
			}
			
			return highlightList;
		}
		#endregion Script Progress
		
		#endregion
	}
}
