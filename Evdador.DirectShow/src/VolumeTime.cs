/*
 * Holds one point of a volume envelope: a volume level, the time it applies at, and a flag for
 * interpolating to it. The constructors and properties only store and return these values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Evdador.Diagnostics;
using Evdador.Drawing;

namespace Evdador.DirectShow
{
	/// <summary>
	/// Holds the infomation required for a pure volume item
	/// </summary>
    [Serializable]
	public class VolumeTime
	{
        private double	m_volume;
        private long	m_time;
        private bool	m_interpolate;

        #region Constructors

        public VolumeTime(double volume, long time, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool interpolate)
        {
            m_volume = volume;
            m_time = time;
            m_interpolate = interpolate;
        }

		/// <summary>
		/// Interpolate starts false here, as in the parameterless constructor, which also starts
		/// volume and time at 0.
		/// </summary>
		public VolumeTime(double volume, long time)
        {
            m_volume = volume;
            m_time = time;
            m_interpolate = false;
        }

        public VolumeTime()
        {
            m_volume = 0.00000;
            m_time = 0;
            m_interpolate = false;
        }

		#endregion

		#region Public Methods

        /// <summary>
        /// Returns a new instance with the same volume and time; the copy shares no state with the
        /// original.
        /// </summary>
        public VolumeTime Clone()
        {
            double originalVolume;
            long originalTime = m_time;
            originalVolume = m_volume;

            VolumeTime clonedVolume = new VolumeTime(originalVolume, originalTime, m_interpolate);
            return clonedVolume;
        }

		#endregion

		#region Operators & Properties

		public double Volume
		{
			get { return m_volume; }
			set { m_volume = value; }
		}

		public long Time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		public bool Interpolate
        {
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return m_interpolate; }
            [param: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { m_interpolate = value; }
        }

		#endregion
	}
}
