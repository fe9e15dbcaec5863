/*
 * Exception for media type errors with the four usual constructors, including the protected one
 * that rebuilds the object during deserialisation for the Serializable attribute.
 */
using System;

namespace Evdador.DirectShow
{
	[Serializable]
	public class InvalidMediaTypeException : ApplicationException
	{
		protected InvalidMediaTypeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public InvalidMediaTypeException(string message, Exception inner) : base(message, inner)
		{
		}

		public InvalidMediaTypeException(string message) : base(message)
		{
		}

		public InvalidMediaTypeException() : base()
		{
		}
	}
}
