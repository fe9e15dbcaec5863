/*
 * Holds the time scale of ten million units per second and wraps COM setup for the calling thread.
 * Each Initialise call must be paired with an Uninitialise call on the same thread.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Runtime.InteropServices;

using _GUID = global::System.Int64;

namespace Evdador.DirectShow
{
    public partial class Library
    {
        public static float OneSecondSingle       = 10000000.0f;
        public       const int    OneSecond      =    10000000;

        [DllImport("ole32.dll")]
        private static extern int CoInitialize(IntPtr pvReserved);

        [DllImport("ole32.dll")]
        private static extern void CoUninitialize();

        public unsafe static void Initialise()
        {
            // ThrowExceptionForHR throws only for failure codes, so a success code meaning the
            // thread was already set up passes without error.
            Marshal.ThrowExceptionForHR(CoInitialize(IntPtr.Zero));
        }

        public static void Uninitialise()
        {
            CoUninitialize();
        }

        static void CheckHR(int hr)
        {
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }
}
