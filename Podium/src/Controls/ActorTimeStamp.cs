/*
 * Records which speaker colour covers which stretch of script playback, as a start and end time in
 * ticks plus a colour index. The script progress tracker builds a list of these and turns the ones
 * with non-zero length into highlights.
 */
#region Using directives


#endregion

namespace Evdador.Podium.Controls
{
	public class ActorTimeStamp
	{
		#region Member Variables
		
		long	m_startTime		= 0;
		long	m_endTime		= 0;
		int		m_actorColourIndex = -1;
		
		#endregion
		
		#region Properties
		
		public long StartTime
		{
			get
			{
				return m_startTime;
			}
			set
			{
				m_startTime = value;
			}
		}
		
		public long EndTime
		{
			get
			{
				return m_endTime;
			}
			set
			{
				m_endTime = value;
			}
		}
		
		public int ActorColourIndex
		{
			get
			{
				return m_actorColourIndex;
			}
			set
			{
				m_actorColourIndex = value;
			}
		}
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// The end time starts equal to the start time, so the stamp has zero length until a later
		/// call sets EndTime. Until then it is skipped when highlights are built.
		/// </summary>
		public ActorTimeStamp( long startTime, int actorColourIndex )
		{
			StartTime			= startTime;
			EndTime				= startTime;
			ActorColourIndex	= actorColourIndex;
		}
		
		public ActorTimeStamp( long startTime, long endTime, int actorColourIndex )
		{
			StartTime			= startTime;
			EndTime				= endTime;
			ActorColourIndex	= actorColourIndex;
		}
		
		#endregion
	}
}
