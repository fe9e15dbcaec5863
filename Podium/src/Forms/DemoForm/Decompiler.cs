/*
 * Loads a byte array from the Information property of a type named Podcasting inside the module
 * Podium.Podcasting.dll, then reads a start time and a demonstration period from fixed offsets in
 * it. The constructor finds the bytes and sums the first two; GetStartTime and
 * GetDemonstrationPeriod first compare that sum with a 16-bit value stored at offset 510 and throw
 * InvalidOperationException on a mismatch. Values that have been read are cached in fields that
 * use -1 to mean "not read yet".
 */
using System;
using System.Reflection;

namespace Evdador.Podium.Forms.DemoForm
{
    internal class Decompiler
    {
        /// <summary>
        /// A stored value of exactly -1 cannot be told apart from "not read", so it is read again
        /// on every call.
        /// </summary>
        private long m_cachedStartTime = -1;
        private int m_cachedDemonstrationPeriod = -1;
        private Assembly m_assembly;
        private byte[] m_information;
        private short m_cachedChecksum = -1;
        private short m_calculatedChecksum;

        public Assembly Assembly
        {
            get
            {
                return m_assembly;
            }
        }

        public byte[] Information
        {
            get
            {
                return m_information;
            }
        }

        private short CalculatedChecksum
        {
            get
            {
                return m_calculatedChecksum;
            }
        }

        /// <summary>
        /// Every module, type and method is scanned, so if several match, the last one invoked
        /// wins; the type needs a public parameterless constructor for CreateInstance.
        /// </summary>
        public Decompiler(Assembly assembly)
        {
            m_assembly = assembly;
            Module[] modules = Assembly.GetModules();
            foreach (Module m in modules)
            {
                if (m.Name == "Podium.Podcasting.dll")
                {
                    Type[] types = m.GetTypes();
                    foreach (Type t in types)
                    {
                        if (t.Name == "Podcasting")
                        {
                            MethodInfo[] methodInfos = t.GetMethods();
                            foreach (MethodInfo methodInfo in methodInfos)
                            {
                                if (methodInfo.Name == "get_Information")
                                {
                                    object instance = Activator.CreateInstance(t);
                                    object result = methodInfo.Invoke(instance, null);
                                    m_information = (byte[])result;
                                }
                            }
                        }
                    }
                }
            }
            // No match leaves m_information null, so construction fails here instead of later.
            if (m_information == null)
            {
                throw new ArgumentException(Sr.GetString(""), "assembly");
            }
            CalculateChecksum();
        }

        /// <summary>
        /// Adds bytes 0 and 1 into a short; for example, bytes 3 and 5 give 8. An array shorter
        /// than two bytes throws IndexOutOfRangeException.
        /// </summary>
        private void CalculateChecksum()
        {
            ValidatePreChecksum();
            m_calculatedChecksum = 0;
            const int endLoop = 2;
            for (int i = 0; i < endLoop; i++)
            {

                m_calculatedChecksum += Information[i];
            }
            // Fills m_cachedChecksum so that Validate compares against the stored value, not -1.
            GetChecksum();
        }

        private void ValidatePreChecksum()
        {
            if (Information == null)
            {
                throw new InvalidOperationException();
            }
        }

        private void Validate()
        {
            ValidatePreChecksum();
            if (CalculatedChecksum != m_cachedChecksum)
            {
                throw new InvalidOperationException();
            }
        }

        public DateTime GetStartTime()
        {
            Validate();
            if (m_cachedStartTime == -1)
            {
                // Reads eight bytes at offset 87 in the machine's byte order, so the array needs
                // at least 95 bytes.
                m_cachedStartTime = BitConverter.ToInt64(Information, 87);
            }
            return DateTime.FromBinary(m_cachedStartTime);
        }

        public int GetDemonstrationPeriod()
        {
            Validate();
            if (m_cachedDemonstrationPeriod == -1)
            {
                m_cachedDemonstrationPeriod = BitConverter.ToInt32(Information, 345);
            }
            return m_cachedDemonstrationPeriod;
        }


        private short GetChecksum()
        {
            ValidatePreChecksum();
            if (m_cachedChecksum == -1)
            {
                // Reads two bytes at offset 510, so the array needs at least 512 bytes.
                m_cachedChecksum = BitConverter.ToInt16(Information, 510);
            }
            return m_cachedChecksum;
        }
    }
}
