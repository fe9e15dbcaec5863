/*
 * Stores a time and volume pair as floats that its properties can read but not set. The
 * parameterless constructor zeroes both, and Clone builds a new instance from the current pair.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Evdador.Diagnostics;
using Evdador.Drawing;

namespace Evdador.DirectShow
{
	/// <summary>
	/// Information on track volume
	/// </summary>
    [Serializable]
	public partial class VolumeData : ICloneable
	{
		private float m_time;
		private float m_volume;
		
		public VolumeData()
		{
			m_time = 0;
			m_volume = 0;
		}
		
		public float Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

		public float Volume
        {
            get { return m_volume; }
            set { m_volume = value; }
        }

        public virtual VolumeData Clone()
        {
            VolumeData clonedVolume = new VolumeData(m_time, m_volume);
            return clonedVolume;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
	}
}
