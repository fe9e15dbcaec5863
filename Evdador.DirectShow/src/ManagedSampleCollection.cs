/*
 * Wraps a pointer to a native sample collection, reporting its count, running its dBFS step and
 * freeing it on request. Every call checks the pointer first. So after DeleteSampleCollection the
 * count reads 0 and the dBFS call does nothing.
 */
using System;
using Evdador.DirectShow;
using System.Runtime.InteropServices;

using _GUID = global::System.Int64;

namespace Evdador.DirectShow
{
    public partial class ManagedSampleCollection
    {
        public unsafe ManagedSampleCollection(Unmanaged.SampleCollection* pSampleCollection)
        {
            m_pSampleCollection = pSampleCollection;
        }

        // Gets the number of samples in the collection.
        public unsafe UInt32 GetNumberSamples()
        {
            if (m_pSampleCollection != null)
            {
                return (UInt32)(m_pSampleCollection->Count);
            }

            return 0;
        }

        public unsafe void DecibelFullScale()
        {
              if (m_pSampleCollection != null)
            {
                m_pSampleCollection->dBFS();
            }
        }
    
        /// <summary>
        /// Hands out the raw pointer without giving up ownership; the pointer is invalid once
        /// DeleteSampleCollection has run.
        /// </summary>
        public unsafe Unmanaged.SampleCollection* GetUnmanagedSampleCollection()
        {
            return m_pSampleCollection;
        }

        public unsafe void DeleteSampleCollection()
        {
            if (m_pSampleCollection != null)
            {
                // Empties the collection before freeing it, then nulls the field so a second call
                // returns at once instead of deleting twice.
                Unmanaged.SampleCollection* pSampleCollection = m_pSampleCollection;
                pSampleCollection->clear();
                Unmanaged.NativeMemory.Delete(pSampleCollection);
                m_pSampleCollection = null;
            }
        }

        private unsafe Unmanaged.SampleCollection* m_pSampleCollection;
    }
}
