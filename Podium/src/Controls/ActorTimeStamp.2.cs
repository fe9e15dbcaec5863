/*
 * Holds a time value paired with an actor's colour. The constructor goes through the property
 * setters, which store both values as given.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
	#region DrawMarker

	public class ActorTimeStamp
	{
		long m_Time;
		Color m_ActorColour;

		#region Properties
		public long Time
		{
			get
			{
				return m_Time;
			}
			set
			{
				m_Time = value;
			}
		}
		
		public Color ActorColour
		{
			get
			{
				return m_ActorColour;
			}
			set
			{
				m_ActorColour = value;
			}
		}

		#endregion

		public ActorTimeStamp(long time, Color actorColour)
		{
			Time = time;
			ActorColour = actorColour;
		}
	}

	#endregion
}
