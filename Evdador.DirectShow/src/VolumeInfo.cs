using System;
using System.Collections;

// Volume time structure
namespace Evdador.DirectShow
{
	/// <summary>
	/// Plain time/volume pair used as a point in a volume list; Time is an absolute timeline time,
	/// unlike the 0-100 percentage in VolumeData.
	/// </summary>
	[Serializable]
	internal class VolumeTime
	{
		private double m_Volume = 0;
		private long m_Time = 0;
		private bool m_bInterpolate = false;
		//---- Constructor ----
		public VolumeTime(double volume, long time, bool bInterpolate)
		{
			// Interpolate is set to true only for points that mark a volume change to be ramped
			// towards during playback.
			m_Volume = volume;
			m_Time = time;
			m_bInterpolate = bInterpolate;
		}
		// Constructor
		public VolumeTime(double volume,long time)
		{
			// Points built with this constructor never request interpolation.
			m_Volume = volume;
			m_Time = time;
			m_bInterpolate = false;
		}
		// ------------- Object Properties ----------------
		public double Volume
		{
			get 
			{
				return m_Volume;
			}
			set
			{
				m_Volume = value;
			}
		}
		// -------------------------------------------------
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

		// --------------- Public Properties ----------------
		public bool Interpolate
		{
			get
			{
				return m_bInterpolate;
			}
			set
			{
				m_bInterpolate = value;
			}
		}
		// ---------------------------------------------------
	}

	/// <summary>
	/// Carries a pasted or stitched piece of volume envelope: Volumes holds VolumeData with 0-100
	/// percentage times, scaled by VolumeTracksDuration when inserted.
	/// </summary>
	public class VolumeInfo
	{
		// List of VolumeTime objects ( or objects derived from VolumeTime )
		// to determine how the volume changes over the duration of an asset
		private ArrayList m_pVolumes;
		// Selection in an asset to which to apply the volume changes
		private TimelineTimes m_pSelectionTimes;
		// Duration of the asset to which to apply the volume changes
		private long m_timelineDuration;
		// Duration of the volume changes ( volume track duration )
		private long m_tracksDuration;
		// Constructor
		public VolumeInfo()
		{

		}
		// ------------------ Public Properties --------------------
		public ArrayList Volumes
		{
			get
			{
				return m_pVolumes;
			}
			set
			{
				m_pVolumes = value;
			}
		}
		// ---------------------------------------------------------
		public long TimelineDuration
		{
			get
			{
				return m_timelineDuration;
			}
			set
			{
				m_timelineDuration = value;
			}
		}
		// ---------------------------------------------------------
		public TimelineTimes SelectionTimes
		{
			get
			{
				return m_pSelectionTimes;
			}
			set
			{
				m_pSelectionTimes = value;
			}
		}
		// ---------------------------------------------------------
		// Selection start time on the asset's timeline
		public long TimelineSelectionStart
		{
			set
			{
				// Check the selection times object
				if(SelectionTimes!=null)
				{
					// With no SelectionTimes object the value is dropped silently and the getter
					// keeps returning 0.
					SelectionTimes.Start = value;
				}
			}
			get
			{
				// Check the selection times object
				if(SelectionTimes!=null)
				{
					return SelectionTimes.Start;
				}
				return 0;
			}
		}
		// ---------------------------------------------------------
		// Selection end time on the asset's timeline
		public long TimelineSelectionEnd
		{
			set
			{
				// Check the selection times object
				if(SelectionTimes!=null)
				{
					// Dropped silently when SelectionTimes is null, same as the start setter.
					SelectionTimes.End = value;
				}
			}
			get
			{
				// Check the selection times object
				if(SelectionTimes!=null)
				{
					return SelectionTimes.End;
				}
				return 0;
			}
		}
		// ---------------------------------------------------------
		// The duration, in 100 nanosecond units
		public long VolumeTracksDuration
		{
			get
			{
				return m_tracksDuration;
			}
			set
			{
				m_tracksDuration = value;
			}
		}
		// ---------------------------------------------------------
		// The master volume for the timeline setting ( in %)
		// ranging from 0 to 100
		public int MasterVolume
		{
			get
			{
				return m_MasterVolume;
			}
			set
			{
				// Not range checked; consumers multiply by 0.01, so 100 leaves volumes unchanged.
				m_MasterVolume = value;
			}
		}
		// ---------------------------------------------------------
		private int m_MasterVolume = 0;
		// ---------------------------------------------------------
	}
}
