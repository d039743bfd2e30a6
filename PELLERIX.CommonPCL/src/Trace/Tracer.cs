using System;
using System.Text;
using PELLERIX.CommonPCL;

namespace PELLERIX.Trace
{
	/// <summary>
	/// Verbosity of a message written to a channel.
	/// </summary>
	public enum Category
	{
		lowest,
		Info
	}

	/// <summary>
	/// Application wide tracer. Messages are formatted with time, level, category and channel and
	/// written to System.Diagnostics.Trace, where the registered listeners (e.g. PELLERIX.Trace.TraceListener) pick them up.
	/// </summary>
	public static class Tracer
	{
		private static readonly object sync = new object();

		public static void Fail(string msg, string detail = "")
		{
			Output(null, 0, "FAIL", msg, detail, true);
		}

		public static void Error(string msg, string detail = "")
		{
			Output(null, 0, "ERROR", msg, detail, true);
		}

		public static void Warning(string msg, string detail = "")
		{
			Output(null, 0, "WARNING", msg, detail, true);
		}

		public static void Information(string msg, string detail = "")
		{
			Output(null, 0, "INFO", msg, detail, true);
		}

		public static void WriteLine(string msg, string detail = "", TracerCategory category = TracerCategory.Monitor)
		{
			Output(null, 0, category.ToString(), msg, detail, true);
		}

		public static void Write(string msg, TracerCategory category = TracerCategory.Monitor)
		{
			Output(null, 0, category.ToString(), msg, "", false);
		}

		/// <summary>
		/// Formats one message. A line starts with the time, the level and the channel name;
		/// a Write without line end is continued by the next message.
		/// </summary>
		internal static string Format(string channel, int indent, string level, string msg, string detail)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(DateTime.Now.ToString("HH:mm:ss.fff"));
			sb.Append(" [").Append(level).Append(']');
			if (!string.IsNullOrEmpty(channel))
			{
				sb.Append(" [").Append(channel).Append(']');
			}
			sb.Append(' ');
			sb.Append(' ', indent);
			sb.Append(msg);
			if (!string.IsNullOrEmpty(detail))
			{
				sb.Append(" - ").Append(detail);
			}
			return sb.ToString();
		}

		internal static void Output(string channel, int indent, string level, string msg, string detail, bool newLine)
		{
			string text = Format(channel, indent, level, msg, detail);
			lock (sync)
			{
				if (newLine)
				{
					System.Diagnostics.Trace.WriteLine(text);
				}
				else
				{
					System.Diagnostics.Trace.Write(text);
				}
			}
		}
	}

	/// <summary>
	/// A named trace channel: every message carries the channel name and the channel's indentation.
	/// </summary>
	public class TraceChannel : ITraceChannel
	{
		private readonly string _name;

		public TraceChannel(string name)
		{
			_name = name;
			IndentSize = 4;
		}

		public string Name
		{
			get { return _name; }
		}

		public int IndentSize { get; set; }

		public int IndentLevel { get; set; }

		private int Indent
		{
			get { return Math.Max(0, IndentSize * IndentLevel); }
		}

		public void Fail(string msg, string detail = "")
		{
			Tracer.Output(_name, Indent, "FAIL", msg, detail, true);
		}

		public void Error(string msg, string detail = "")
		{
			Tracer.Output(_name, Indent, "ERROR", msg, detail, true);
		}

		public void Warning(string msg, string detail = "")
		{
			Tracer.Output(_name, Indent, "WARNING", msg, detail, true);
		}

		public void Information(string msg, string detail = "")
		{
			Tracer.Output(_name, Indent, "INFO", msg, detail, true);
		}

		public void Write(string msg, TracerCategory category = TracerCategory.Monitor)
		{
			Tracer.Output(_name, Indent, category.ToString(), msg, "", false);
		}

		public void Write(string msg, Category category)
		{
			Tracer.Output(_name, Indent, category.ToString(), msg, "", false);
		}

		public void WriteLine(string msg, string detail = "", TracerCategory category = TracerCategory.Monitor)
		{
			Tracer.Output(_name, Indent, category.ToString(), msg, detail, true);
		}
	}
}
