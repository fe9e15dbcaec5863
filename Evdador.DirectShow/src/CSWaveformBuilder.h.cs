/*
 * Helpers for WaveformBuilder: a shorthand overload that configures a sample grabber to fill a
 * managed sample collection, and a check that throws on failing HRESULTs.
 */
using System.Runtime.InteropServices;
using Evdador.Diagnostics.Utilities;
using Evdador.DirectShow.Unmanaged;

namespace Evdador.DirectShow
{
	public partial class WaveformBuilder
	{
		#region Helpers =======================================================

		private static unsafe SampleGrabberCallback* ConfigureSampleGrabber(IBaseFilter* sampleGrabberFilter, ManagedSampleCollection samples)
		{
			return (ConfigureSampleGrabber(sampleGrabberFilter, samples, false, 0));
		}

		private static void CheckHr(int hr)
		{
			// Negative HRESULTs mean failure; success codes such as S_FALSE pass silently.
			if (hr < 0)
				Marshal.ThrowExceptionForHR(hr);
		}

		#endregion
	}
}
