/*
 * Part of the waveform builder: a shortcut overload for sample grabber setup and an HRESULT check.
 */
using System.Runtime.InteropServices;

namespace Evdador.DirectShow {
    public partial class WaveformBuilder {
        private static unsafe GrabberCB* ConfigureSampleGrabber(IBaseFilter* sampleGrabberFilter, ManagedSampleCollection samples) {
            // Passes false and 0 for the two remaining arguments of the full overload.
            return ConfigureSampleGrabber(sampleGrabberFilter, samples, false, 0);
        }
        private static void CheckHr(int hr) {
            // Only negative HRESULTs throw; zero and positive success codes return quietly.
            if (hr < 0) {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }
}
