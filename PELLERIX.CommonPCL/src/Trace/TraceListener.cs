using System;
using System.IO;
using System.Text;

namespace PELLERIX.Trace
{
	/// <summary>
	/// Listener for System.Diagnostics.Trace that appends everything traced to the PELLERIX trace file
	/// (PELLERIX.Trace.log in the temp folder unless a file is given), flushed after each line.
	/// </summary>
	public class TraceListener : System.Diagnostics.TraceListener
	{
		private readonly object sync = new object();
		private readonly string fileName;
		private StreamWriter writer;

		public TraceListener()
			: this(Path.Combine(Path.GetTempPath(), "PELLERIX.Trace.log"))
		{
		}

		public TraceListener(string fileName)
		{
			this.fileName = fileName;
		}

		public string FileName
		{
			get { return fileName; }
		}

		private StreamWriter Writer
		{
			get
			{
				if (writer == null)
				{
					writer = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
					writer.AutoFlush = true;
				}
				return writer;
			}
		}

		public override void Write(string message)
		{
			lock (sync)
			{
				Writer.Write(message);
			}
		}

		public override void WriteLine(string message)
		{
			lock (sync)
			{
				Writer.WriteLine(message);
			}
		}

		public override void Flush()
		{
			lock (sync)
			{
				if (writer != null) writer.Flush();
			}
		}

		protected override void Dispose(bool disposing)
		{
			lock (sync)
			{
				if (disposing && writer != null)
				{
					writer.Dispose();
					writer = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
