/*
 * Provides a static Trace facade with the same shape as Debug, backed by its own private
 * TraceInternal instance built with the argument false. It differs from Debug in two ways. Its
 * methods are conditional on TRACE instead of DEBUG. Its CorrelationManager, UseGlobalLock and the
 * TraceError, TraceInformation and TraceWarning families call System.Diagnostics.Trace directly
 * and do not pass through the private tracer. Output from those families therefore goes wherever
 * System.Diagnostics.Trace sends it, while the other Write-style calls go through TraceInternal.
 */
namespace Evdador.Diagnostics
{
	using System.Diagnostics;
	using System.Resources;

	public class Trace
	{
		/// <summary>
		/// This instance is separate from the one in Debug. Switch, indent and flush settings made
		/// through Trace stay here.
		/// </summary>
		private static TraceInternal m_tracer = new TraceInternal(false); 

		// properties

		public static TraceSwitch Switch
		{
			get { return m_tracer.Switch; }
			set { m_tracer.Switch = value; }
		}

		public static CorrelationManager CorrelationManager
		{
			// The full name System.Diagnostics.Trace is required. Inside namespace
			// Evdador.Diagnostics, the plain name Trace resolves to this class, so dropping the
			// prefix would make the getter call itself.
			get { return System.Diagnostics.Trace.CorrelationManager; }
		}

		public static bool UseGlobalLock
		{
			// This reads and writes the global setting on System.Diagnostics.Trace. Any change
			// affects every user of that class in the process, not just this facade.
			get { return System.Diagnostics.Trace.UseGlobalLock; }
			set {System.Diagnostics.Trace.UseGlobalLock = value;}
		}

		public static bool OutputLevelAsCategory
		{
			get { return m_tracer.OutputLevelAsCategory; }
			set { m_tracer.OutputLevelAsCategory = value; }
		}

		[Conditional("TRACE")]
		public static void TraceError(string message)
		{
			// This family bypasses m_tracer entirely. Switch, OutputLevelAsCategory and the
			// listeners reached through m_tracer play no part in it here.
			System.Diagnostics.Trace.TraceError(message);
		}
	
		[Conditional("TRACE")]
		public static void TraceError(string format, params object[] args)
		{
			// The args array is handed on as-is. The framework call does the formatting, for
			// example TraceError("{0} failed", name).
			System.Diagnostics.Trace.TraceError(format, args);
		}

		[Conditional("TRACE")]
		public static void TraceInformation(string message)
		{
			System.Diagnostics.Trace.TraceInformation(message);
		}

		[Conditional("TRACE")]
		public static void TraceInformation(string format, params object[] args)
		{
			System.Diagnostics.Trace.TraceInformation(format, args);
		}
	
		[Conditional("TRACE")]
		public static void TraceWarning(string message)
		{
			System.Diagnostics.Trace.TraceWarning(message);
		}

		[Conditional("TRACE")]
		public static void TraceWarning(string format, params object[] args)
		{
			System.Diagnostics.Trace.TraceWarning(format, args);
		}

		/// <summary>
		/// This property and the others in this class are not conditional. They run in builds
		/// without TRACE even though the output calls do not.
		/// </summary>
		public static bool AutoFlush
		{
			get {return m_tracer.AutoFlush;}
			set {m_tracer.AutoFlush = value;}
		}

		public static int IndentLevel
		{
			get {return m_tracer.IndentLevel;}
			set {m_tracer.IndentLevel = value;}
		}

		public static int IndentSize
		{
			get {return m_tracer.IndentSize;}
			set {m_tracer.IndentSize = value;}
		}

		public static TraceListenerCollection Listeners
		{	
			// As in Debug, only the collection contents can change, so callers add or remove
			// listeners on the returned object.
			get {return m_tracer.Listeners;}	
		}

		// methods

		[Conditional("TRACE")]
		public static void Assert(bool condition)
		{
			// These asserts are kept whenever TRACE is defined, which is independent of DEBUG. The
			// condition expression is not evaluated in callers compiled without TRACE.
			m_tracer.Assert(condition);
		}

		[Conditional("TRACE")]
		public static void Assert(bool condition, string message)
		{
			m_tracer.Assert(condition, message);
		}

		[Conditional("TRACE")]
		public static void Assert(bool condition, string message, 
			string detailMessage)
		{
			m_tracer.Assert(condition, message, detailMessage);
		}

		[Conditional("TRACE")]
		public static void Close()
		{
			// Close, Fail and Flush are forwarded with no checks here. What happens afterwards is
			// up to TraceInternal and its listeners.
			m_tracer.Close();
		}

		[Conditional("TRACE")]
		public static void Fail(string message)
		{
			m_tracer.Fail(message);
		}

		[Conditional("TRACE")]
		public static void Fail(string message, string detailMessage)
		{
			m_tracer.Fail(message, detailMessage);
		}

		[Conditional("TRACE")]
		public static void Flush()
		{
			m_tracer.Flush();
		}
		
		[Conditional("TRACE")]
		public static void Indent()
		{
			// Calls to Indent and Unindent should be balanced by the caller. They adjust the same
			// level that IndentLevel reads.
			m_tracer.Indent();
		}

		[Conditional("TRACE")]
		public static void Unindent()
		{
			m_tracer.Unindent();
		}

		[Conditional("TRACE")]
		public static void Write(object value)
		{
			// Write(null) resolves to the string overload, because string is more specific than
			// object. Other values bind to the object overload.
			m_tracer.Write(value);
		}

		[Conditional("TRACE")]
		public static void Write(string message)
		{
			m_tracer.Write(message);
		}

		[Conditional("TRACE")]
		public static void Write(object value, string category)
		{
			m_tracer.Write(value, category);
		}
	
		[Conditional("TRACE")]
		public static void Write(string message, string category)
		{
			m_tracer.Write(message, category);
		}

		[Conditional("TRACE")]
		public static void Write(object value, TraceLevel level)
		{
			m_tracer.Write(value, level);
		}

		[Conditional("TRACE")]
		public static void Write(string message, TraceLevel level)
		{
			m_tracer.Write(message, level);
		}

		[Conditional("TRACE")]
		public static void Write(object value, string category, TraceLevel level)
		{
			m_tracer.Write(value, category, level);
		}

		[Conditional("TRACE")]
		public static void Write(string message, string category, TraceLevel level)
		{
			m_tracer.Write(message, category, level);
		}
	
		[Conditional("TRACE")]
		public static void WriteIf(bool condition, object value)
		{
			// The condition is tested inside TraceInternal, not here. The message or value is
			// evaluated at the call site either way.
			m_tracer.WriteIf(condition, value);
		}

		[Conditional("TRACE")]
		public static void WriteIf(bool condition, string message)
		{
			m_tracer.WriteIf(condition, message);
		}

		[Conditional("TRACE")]
		public static void WriteIf(bool condition, object value, string category)
		{
			m_tracer.WriteIf(condition, value, category);
		}

		[Conditional("TRACE")]
		public static void WriteIf(bool condition, string message, string category)
		{
			m_tracer.WriteIf(condition, message, category);
		}

		[Conditional("TRACE")]
		public static void WriteIf(bool condition, object value, TraceLevel level)
		{
			m_tracer.WriteIf(condition, value, level);
		}

		[Conditional("TRACE")]
		public static void WriteIf(bool condition, string message, TraceLevel level)
		{
			m_tracer.WriteIf(condition, message, level);
		}

		[Conditional("TRACE")]
		public static void WriteIf(bool condition, object value, string category, TraceLevel level)
		{
			m_tracer.WriteIf(condition, value, category, level);
		}

		[Conditional("TRACE")]
		public static void WriteIf(bool condition, string message, string category, TraceLevel level)
		{
			m_tracer.WriteIf(condition, message, category, level);
		}

		[Conditional("TRACE")]
		public static void WriteLine(object value)
		{
			// The WriteLine overloads mirror Write, pairing object or string with an optional
			// category and TraceLevel and forwarding them unchanged.
			m_tracer.WriteLine(value);
		}

		[Conditional("TRACE")]
		public static void WriteLine(string message)
		{
			m_tracer.WriteLine(message);
		}
	
		[Conditional("TRACE")]
		public static void WriteLine(object value, string category)
		{
			m_tracer.WriteLine(value, category);
		}

		[Conditional("TRACE")]
		public static void WriteLine(string message, string category)
		{
			m_tracer.WriteLine(message, category);
		}

		[Conditional("TRACE")]
		public static void WriteLine(object value, TraceLevel level)
		{
			m_tracer.WriteLine(value, level);
		}

		[Conditional("TRACE")]
		public static void WriteLine(string message, TraceLevel level)
		{
			m_tracer.WriteLine(message, level);
		}

		[Conditional("TRACE")]
		public static void WriteLine(object value, string category, TraceLevel level)
		{
			m_tracer.WriteLine(value, category, level);
		}

		[Conditional("TRACE")]
		public static void WriteLine(string message, string category, TraceLevel level)
		{
			m_tracer.WriteLine(message, category, level);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, object value)
		{
			// The WriteLineIf overloads forward the condition first, followed by the same argument
			// shapes as WriteLine, and add no logic of their own.
			m_tracer.WriteLineIf(condition, value);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, string message)
		{
			m_tracer.WriteLineIf(condition, message);
		}
	
		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, object value, string category)
		{
			m_tracer.WriteLineIf(condition, value, category);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, string message, string category)
		{
			m_tracer.WriteLineIf(condition, message, category);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, object value, TraceLevel level)
		{
			m_tracer.WriteLineIf(condition, value, level);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, string message, TraceLevel level)
		{
			m_tracer.WriteLineIf(condition, message, level);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, object value, string category, TraceLevel level)
		{
			m_tracer.WriteLineIf(condition, value, category, level);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, string message, string category, TraceLevel level)
		{
			// This is the widest overload. It passes condition, message, category and level to the
			// tracer in that order.
			m_tracer.WriteLineIf(condition, message, category, level);
		}
	}
}
