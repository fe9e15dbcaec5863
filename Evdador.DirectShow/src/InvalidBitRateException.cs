/*
 * Exception type that carries only a message about a bit rate.
 */
using System;

namespace Evdador.DirectShow
{
    public class InvalidBitRateException : Exception
    {
        public InvalidBitRateException(String pMessage)
            : base(pMessage)
        {
        }
    }
}
