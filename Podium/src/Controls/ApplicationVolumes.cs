/*
 * Keeps the one master volume the whole application plays at, as a percentage (100 leaves every
 * track as mixed), and raises VolumeChanged when it takes a new value. The mixing desk reads it
 * for every playback and the sound panel rebuilds its mix on a change.
 */
using System;

namespace Evdador.Podium.Controls
{
	internal class ApplicationVolumes
	{
		private static ApplicationVolumes m_instance;

		private int m_masterVolume = 100;

		public event EventHandler VolumeChanged;

		public static ApplicationVolumes Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new ApplicationVolumes();
				}
				return m_instance;
			}
		}

		private ApplicationVolumes()
		{
		}

		/// <summary>
		/// Assigning the current value raises nothing.
		/// </summary>
		public int MasterVolume
		{
			get { return m_masterVolume; }
			set
			{
				if (m_masterVolume != value)
				{
					m_masterVolume = value;

					if (VolumeChanged != null)
					{
						VolumeChanged(this, EventArgs.Empty);
					}
				}
			}
		}
	}
}
