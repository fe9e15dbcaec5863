/*
 * Exception type for media type errors. All four constructors forward straight to
 * ApplicationException and add no state.
 */
using System;
using System.Runtime.Serialization;

namespace Evdador.DirectShow
{
	/// <summary>
	/// 当一个输出没有复合媒体类型需求时抛出。
	/// </summary>
	[Serializable()]
	public class InvalidMediaTypeException : System.ApplicationException
	{
		/// <summary>
		/// Being protected, it is reached by derived types and by reflection-based deserialization,
		/// which the Serializable attribute enables.
		/// </summary>
		protected InvalidMediaTypeException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}

		public InvalidMediaTypeException(string message, Exception inner) : base (message, inner)
		{
		}
		public InvalidMediaTypeException(string message) : base (message)
		{
		}
		public InvalidMediaTypeException() : base()
		{
		}
	}
}
