/*
 * Exception type for WAV destination errors. Its constructors only forward to
 * ApplicationException, so behavior matches the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Evdador.DirectShow
{
	/// <summary>
	/// WAVDest filter 异常类
	/// </summary>
	public class WavDestException : ApplicationException
	{
		public WavDestException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}
		/// <summary>
		/// Keeps the causing exception as InnerException, so the original error stays visible to
		/// callers.
		/// </summary>
		public WavDestException(string message, Exception innerException) : base (message, innerException)
		{
		}
		public WavDestException(string message) : base (message)
		{
		}
		public WavDestException() : base () 
		{
		}
	}
}
