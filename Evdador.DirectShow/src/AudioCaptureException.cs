/*
 * Exception type for audio capture errors. Each constructor hands its arguments unchanged to
 * ApplicationException, so it adds no fields or behavior of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Evdador.DirectShow
{
	/// <summary>
	/// AudioCaptureException 的摘要说明。
	/// </summary>
	public class AudioCaptureException : ApplicationException
	{
		/// <summary>
		/// Rebuilds an instance from serialized data; the base class restores the message and inner
		/// exception.
		/// </summary>
		public AudioCaptureException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}
		public AudioCaptureException(string message, Exception innerException) : base (message, innerException)
		{
		}
		public AudioCaptureException(string message) : base (message)
		{
		}
		public AudioCaptureException() : base () 
		{
		}
	}
}
