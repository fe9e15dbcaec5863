/*
 * Exception for a missing or failing audio encoder or decoder, such as the MP3 or FLAC encoder program, with the usual constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Evdador.DirectShow
{
	[Serializable]
	public class CodecException : ApplicationException
	{
		protected CodecException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}

		public CodecException(string message, Exception innerException) : base (message, innerException)
		{
		}

		public CodecException(string message) : base (message)
		{
		}

		public CodecException() : base ()
		{
		}
	}
}
