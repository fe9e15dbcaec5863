/*
 * Provides a static Debug facade whose members all forward to one private TraceInternal instance,
 * built with the argument true, so settings made through the properties and output sent through
 * the methods meet in that single object. Every method carries Conditional("DEBUG"), so the
 * compiler removes calls to it, argument expressions included, from any calling code compiled
 * without the DEBUG symbol. The properties carry no such attribute and run in every build. Any
 * ordering or shared-state rules beyond that live inside TraceInternal, not here.
 */
namespace Evdador.Diagnostics
{
	using System.Diagnostics;
	using System.Resources;

	public class Debug
	{
		/// <summary>
		/// The static initializer creates this instance once, before the class is first used. It
		/// belongs to Debug alone, so Trace, which builds its own instance, never sees changes made
		/// here.
		/// </summary>
		private static TraceInternal m_tracer = new TraceInternal(true); 

		// properties

		public static TraceSwitch Switch
		{	
			// The Switch getter and setter, like every property in this class, are not
			// conditional. Setting them costs a call even in builds where all Debug output calls
			// have been removed.
			get { return m_tracer.Switch;	}	
			set { m_tracer.Switch = value; }
		}

		public static bool OutputLevelAsCategory
		{
			// The value is only stored on the shared tracer. Its effect on output written with a
			// TraceLevel is decided inside TraceInternal.
			get { return m_tracer.OutputLevelAsCategory; }
			set { m_tracer.OutputLevelAsCategory = value; }
		}

		[Conditional("DEBUG")]
		public static void Print(string message)
		{
		}

		[Conditional("DEBUG")]
		public static void Print(string format, params object[] args)
		{
		}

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
			// There is no setter, so the collection object cannot be swapped. Callers change
			// output targets by adding or removing listeners on the returned collection.
			get {return m_tracer.Listeners;}	
		}

		// methods

		[Conditional("DEBUG")]
		public static void Assert(bool condition)
		{
			// The condition is evaluated by the caller only in DEBUG builds. Without DEBUG, an
			// expression such as Assert(list.Count > 0) is not run at all, so it must have no side
			// effects the program relies on.
			m_tracer.Assert(condition);
		}

		[Conditional("DEBUG")]
		public static void Assert(bool condition, string message)
		{
			m_tracer.Assert(condition, message);
		}

		[Conditional("DEBUG")]
		public static void Assert(bool condition, string message, 
			string detailMessage)
		{
			m_tracer.Assert(condition, message, detailMessage);
		}

		[Conditional("DEBUG")]
		public static void Close()
		{
			// Close and Flush are also conditional. A non-DEBUG caller that relies on Debug.Flush
			// to push buffered output will find that the call does nothing.
			m_tracer.Close();
		}

		[Conditional("DEBUG")]
		public static void Fail(string message)
		{
			m_tracer.Fail(message);
		}

		[Conditional("DEBUG")]
		public static void Fail(string message, string detailMessage)
		{
			m_tracer.Fail(message, detailMessage);
		}

		[Conditional("DEBUG")]
		public static void Flush()
		{
			m_tracer.Flush();
		}
		
		[Conditional("DEBUG")]
		public static void Indent()
		{
			// Indent and Unindent should be paired by the caller. The level they change is the
			// same one exposed through IndentLevel.
			m_tracer.Indent();
		}

		[Conditional("DEBUG")]
		public static void Unindent()
		{
			m_tracer.Unindent();
		}

		[Conditional("DEBUG")]
		public static void Write(object value)
		{
			// Write(null) binds to the string overload, because string is more specific than
			// object. A boxed value such as Write(5) binds to this object overload.
			m_tracer.Write(value);
		}

		[Conditional("DEBUG")]
		public static void Write(string message)
		{
			m_tracer.Write(message);
		}

		[Conditional("DEBUG")]
		public static void Write(object value, string category)
		{
			m_tracer.Write(value, category);
		}
	
		[Conditional("DEBUG")]
		public static void Write(string message, string category)
		{
			m_tracer.Write(message, category);
		}

		[Conditional("DEBUG")]
		public static void Write(object value, TraceLevel level)
		{
			// The TraceLevel overloads pass the level through unchanged, and the overloads that
			// also take a category pass it along with the level.
			m_tracer.Write(value, level);
		}

		[Conditional("DEBUG")]
		public static void Write(string message, TraceLevel level)
		{
			m_tracer.Write(message, level);
		}

		[Conditional("DEBUG")]
		public static void Write(object value, string category, TraceLevel level)
		{
			m_tracer.Write(value, category, level);
		}

		[Conditional("DEBUG")]
		public static void Write(string message, string category, TraceLevel level)
		{
			m_tracer.Write(message, category, level);
		}
	
		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, object value)
		{
			// The condition goes to the tracer rather than being tested here, so the decision to
			// skip output happens inside TraceInternal. The value argument is still evaluated
			// before the call.
			m_tracer.WriteIf(condition, value);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, string message)
		{
			m_tracer.WriteIf(condition, message);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, object value, string category)
		{
			m_tracer.WriteIf(condition, value, category);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, string message, string category)
		{
			m_tracer.WriteIf(condition, message, category);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, object value, TraceLevel level)
		{
			m_tracer.WriteIf(condition, value, level);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, string message, TraceLevel level)
		{
			m_tracer.WriteIf(condition, message, level);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, object value, string category, TraceLevel level)
		{
			m_tracer.WriteIf(condition, value, category, level);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, string message, string category, TraceLevel level)
		{
			m_tracer.WriteIf(condition, message, category, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLine(object value)
		{
			// The WriteLine overloads mirror Write one for one. Only the method called on the
			// tracer differs.
			m_tracer.WriteLine(value);
		}

		[Conditional("DEBUG")]
		public static void WriteLine(string message)
		{
			m_tracer.WriteLine(message);
		}
	
		[Conditional("DEBUG")]
		public static void WriteLine(object value, string category)
		{
			m_tracer.WriteLine(value, category);
		}

		[Conditional("DEBUG")]
		public static void WriteLine(string message, string category)
		{
			m_tracer.WriteLine(message, category);
		}

		[Conditional("DEBUG")]
		public static void WriteLine(object value, TraceLevel level)
		{
			m_tracer.WriteLine(value, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLine(string message, TraceLevel level)
		{
			m_tracer.WriteLine(message, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLine(object value, string category, TraceLevel level)
		{
			m_tracer.WriteLine(value, category, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLine(string message, string category, TraceLevel level)
		{
			m_tracer.WriteLine(message, category, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, object value)
		{
			// The WriteLineIf overloads follow the same pattern. The condition, value or message,
			// category and level are forwarded in the same order they were received.
			m_tracer.WriteLineIf(condition, value);
		}

		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, string message)
		{
			m_tracer.WriteLineIf(condition, message);
		}
	
		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, object value, string category)
		{
			m_tracer.WriteLineIf(condition, value, category);
		}

		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, string message, string category)
		{
			m_tracer.WriteLineIf(condition, message, category);
		}

		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, object value, TraceLevel level)
		{
			m_tracer.WriteLineIf(condition, value, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, string message, TraceLevel level)
		{
			m_tracer.WriteLineIf(condition, message, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, object value, string category, TraceLevel level)
		{
			m_tracer.WriteLineIf(condition, value, category, level);
		}

		[Conditional("DEBUG")]
		public static void WriteLineIf(bool condition, string message, string category, TraceLevel level)
		{
			m_tracer.WriteLineIf(condition, message, category, level);
		}
	}
}
