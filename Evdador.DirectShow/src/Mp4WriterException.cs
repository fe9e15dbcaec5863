/*
 * Exception for an export to MP4 or M4A, which has no writer here, with the usual constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Evdador.DirectShow
{
	[Serializable]
	public class Mp4WriterException : ApplicationException
	{
		protected Mp4WriterException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}

		public Mp4WriterException(string message, Exception innerException) : base (message, innerException)
		{
		}

		public Mp4WriterException(string message) : base (message)
		{
		}

		public Mp4WriterException() : base ()
		{
		}
	}
}
