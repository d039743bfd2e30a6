/*
 * Reads and writes the ERG text format for power programs. Load walks the file line by line and
 * tracks whether it is inside the data section. From the header it keeps only the DESCRIPTION
 * value, and it turns each data line of minutes and watts into an ERGData in seconds with whole
 * watts. Save writes a fixed header and the points back in minutes. Load appends to Data without
 * clearing it first, and both methods store any exception in LastException and trace it instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GARVATRO.CourseManager
{
    /// <summary>
    /// One point of an ERG file: the power from this time on.
    /// </summary>
    public class ERGData
    {
        /// <summary>
        /// Seconds counts from the start of the program, and Watt applies from that time on.
        /// </summary>
        public ERGData(double seconds, int watt)
        {
            Seconds = seconds;
            Watt = watt;
        }

        public double Seconds { get; set; }
        public int Watt { get; set; }
    }

    public class ERGHeader
    {
        public string Description { get; set; } = "";
    }

    /// <summary>
    /// An ERG power program (a [COURSE HEADER] with "MINUTES WATTS", then one "minutes watts" line
    /// per point in [COURSE DATA]). Times are kept in seconds.
    /// </summary>
    public class ERGFile
    {
        ERGHeader _header = new ERGHeader();
        List<ERGData> _data = new List<ERGData>();
        Exception _lastException;

        public ERGHeader Header { get { return _header; } }
        public List<ERGData> Data { get { return _data; } }

        /// <summary>
        /// The exception of the last failed Load or Save.
        /// </summary>
        public Exception LastException { get { return _lastException; } }

        /// <summary>
        /// False on any error or when the file has no points.
        /// </summary>
        public bool Load(string filepath)
        {
            try
            {
                // The true flag lets a byte order mark choose the encoding. Without a mark the
                // reader uses its default UTF-8.
                using (StreamReader r = new StreamReader(Manager.Platform.OpenFileForReading(filepath), true))
                {
                    bool inData = false;
                    while (!r.EndOfStream)
                    {
                        string line = r.ReadLine().Trim();
                        // Every bracketed line switches sections. Only "[COURSE DATA]", in any
                        // case, turns data mode on, so "[END COURSE DATA]" and the header tags
                        // turn it off.
                        if (line.StartsWith("["))
                        {
                            inData = line.ToUpperInvariant() == "[COURSE DATA]";
                            continue;
                        }
                        if (inData)
                        {
                            // Fields are separated by spaces or tabs, and any beyond the second
                            // are ignored. Blank lines give fewer than two parts and are skipped.
                            // For example, "1.5\t200.5" becomes 90 s at 200 W, because Math.Round
                            // rounds halves to even.
                            string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length >= 2)
                            {
                                double minutes = double.Parse(parts[0], CultureInfo.InvariantCulture);
                                double watt = double.Parse(parts[1], CultureInfo.InvariantCulture);
                                _data.Add(new ERGData(minutes * 60.0, (int)Math.Round(watt)));
                            }
                        }
                        else
                        {
                            // Header lines are "key = value". The key is trimmed and compared in
                            // upper case, and any key other than DESCRIPTION is ignored.
                            int eq = line.IndexOf('=');
                            if (eq > 0 && line.Substring(0, eq).Trim().ToUpperInvariant() == "DESCRIPTION")
                                _header.Description = line.Substring(eq + 1).Trim();
                        }
                    }
                }
                // A file that reads without error but has no points returns false and leaves
                // LastException unchanged.
                return _data.Count > 0;
            }
            catch (Exception e)
            {
                _lastException = e;
                Manager.Platform.TraceWriteLine("ERGFile::Load: " + e.Message);
            }
            return false;
        }

        public bool Save(string filepath)
        {
            try
            {
                using (StreamWriter w = new StreamWriter(Manager.Platform.OpenFileForWriting(filepath)))
                {
                    // Lines always end in CRLF, whatever the platform's default line ending.
                    w.NewLine = "\r\n";
                    w.WriteLine("[COURSE HEADER]");
                    w.WriteLine("VERSION = 2");
                    w.WriteLine("UNITS = ENGLISH");
                    w.WriteLine("DESCRIPTION = " + _header.Description);
                    w.WriteLine("FILE NAME = " + Path.GetFileName(filepath));
                    w.WriteLine("MINUTES WATTS");
                    w.WriteLine("[END COURSE HEADER]");
                    w.WriteLine("[COURSE DATA]");
                    // Minutes get at least two and at most six decimals. For example, 90 s is
                    // written as "1.50" and 100 s as "1.666667".
                    foreach (ERGData d in _data)
                        w.WriteLine((d.Seconds / 60.0).ToString("0.00####", CultureInfo.InvariantCulture) + "\t" + d.Watt.ToString(CultureInfo.InvariantCulture));
                    w.WriteLine("[END COURSE DATA]");
                }
                return true;
            }
            catch (Exception e)
            {
                _lastException = e;
                Manager.Platform.TraceWriteLine("ERGFile::Save: " + e.Message);
            }
            return false;
        }
    }
}
