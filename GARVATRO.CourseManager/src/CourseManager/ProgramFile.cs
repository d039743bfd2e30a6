/*
 * Reads and writes a semicolon-separated text program: key;value header lines, then a column
 * header line starting with StepLength, then one row per ProgramData. Load and Save group the
 * course types the same way to decide which columns a row holds, so the two switches must change
 * together for files to round-trip. Load fills the Header and Data held by the instance, and Save
 * writes them back out. Each catches exceptions from its body, keeps the exception in
 * LastException and returns false.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using static GARVATRO.Database.Common;

namespace GARVATRO.CourseManager
{
    public class ProgramFile
    {
        public const int ProgramVersion = 1;

        ProgramHeader _header = new ProgramHeader();
        /// <summary>
        /// Load adds to these rather than replacing them, so loading two files into one instance
        /// appends the second file's rows after the first's.
        /// </summary>
        List<ProgramData> _data = new List<ProgramData>();
        /// <summary>
        /// Set by a failing Load or Save and not cleared by a later success, so it is only
        /// meaningful right after a false return.
        /// </summary>
        Exception _lastException;

        public ProgramHeader Header { get { return _header; } }
        public List<ProgramData> Data { get { return _data; } }

        public Exception LastException { get { return _lastException; } }


        public bool Load(string filepath)
        {
            StreamReader r = null;

            try
            {
                // Lets the reader detect a byte order mark, falling back to windows-1250, which
                // Save writes.
                r = new StreamReader(Manager.Platform.OpenFileForReading(filepath), CodePagesEncodingProvider.Instance.GetEncoding("windows-1250"), true);

                // False while header lines are read; the column header line, whose first field is
                // StepLength, switches every later line to row parsing.
                bool dataStarted = false;
                
                while (!r.EndOfStream)
                {
                    string line = r.ReadLine();

                    string[] parts = line.Split(';');
                    if (!dataStarted)
                    {
                        // Lines without a ';', such as the title line Save writes first, are
                        // skipped; fields after the second are ignored, so a header value
                        // containing ';' keeps only its text before it.
                        if (parts.Length < 2)
                            continue;
                        string key = parts[0].Trim();
                        string value = parts[1].Trim();

                        int valueInt, tmp;
                        // Keys match case-insensitively; unrecognised keys fall through the switch
                        // and are ignored.
                        switch (key.ToLower())
                        {
                            case "version":
                                valueInt = ProgramVersion;
                                // TryParse writes 0 to its out value on failure, so a non-numeric
                                // Version is stored as 0.
                                int.TryParse(value, out valueInt);
                                _header.Version = valueInt;
                                break;
                            case "name": _header.Name = value; break;
                            case "description1": _header.Description1 = value; break;
                            case "description2": _header.Description2 = value; break;
                            case "virtualfolder": _header.VirtualFolder = value; break;
                            case "coursetype":
                                tmp = 0;
                                // A non-numeric value jumps to the next line and keeps whatever
                                // CourseType the header already held.
                                if (!int.TryParse(value, out tmp))
                                    continue;
                                _header.CourseType = (CourseType)tmp;
                                break;
                            case "includecadence":
                                tmp = 0;
                                if (!int.TryParse(value, out tmp))
                                    continue;
                                // Only exactly 1 turns the flag on, so 2 turns it off; because
                                // Save writes this line only when the flag is true, a missing line
                                // leaves the flag as it was before Load.
                                _header.IncludeCadence = tmp == 1;
                                break;
                            case "includeinclination":
                                tmp = 0;
                                if (!int.TryParse(value, out tmp))
                                    continue;
                                _header.IncludeInclination = tmp == 1;
                                break;
                            // Save writes "StepLength;" even when the course type adds no column
                            // name, so this line splits into at least two fields and reaches this
                            // case.
                            case "steplength":
                                dataStarted = true;
                                break;
                        }
                        continue;
                    }

                    // The column layout depends on CourseType and the include flags, so those
                    // header lines must come before the StepLength line, as Save writes them. Any
                    // unparsable or missing field throws, which ends Load with false while the
                    // rows already added stay in Data.
                    ProgramData data = new ProgramData();
                    // Integers only: a value such as 10.5 throws a FormatException, matching Save,
                    // which writes this column truncated to an int.
                    data.StepLength = System.Convert.ToInt32(parts[0].Trim());
                    switch (Header.CourseType)
                    {
                        case CourseType.ctBrakeLevel:
                        case CourseType.CT_SMART: data.BrakeLevel = System.Convert.ToInt32(parts[1].Trim()); break;
                        case CourseType.ctFitness:
                        case CourseType.ctPowerDistance:
                        case CourseType.ctSport:
                        case CourseType.CT_EXERGAMER_2:
                        case CourseType.CT_EXERGAMER_2_1:
                        case CourseType.CT_EXERGAMER_3:
                            data.Power = System.Convert.ToInt32(parts[1].Trim());
                            // Inclination comes before cadence when both are present: the row
                            // 10;150;3;90 gives Power 150, Inclination 3 and RPM 90, while with
                            // only cadence the row 10;150;90 gives RPM 90.
                            if (Header.IncludeInclination)
                            {
                                data.Inclination = System.Convert.ToInt32(parts[2].Trim());
                                if (Header.IncludeCadence)
                                    data.RPM = System.Convert.ToInt32(parts[3].Trim());
                            }
                            else if (Header.IncludeCadence)
                                data.RPM = System.Convert.ToInt32(parts[2].Trim());
                            
                            break;
                        case CourseType.ctPulse:
                        case CourseType.CT_PULSEGAMER: data.Pulse = System.Convert.ToInt32(parts[1].Trim()); break;
                        case CourseType.ctRunning:
                        case CourseType.ctSpeedDistance:
                        case CourseType.ctWalking:
                        case CourseType.CT_ERGOSTECH:
                        case CourseType.CT_ERGOFIT:
                        case CourseType.CT_ERGOMETER:
                            // Speed is the only decimal column and is parsed with the invariant
                            // culture to match Save's F1 format, so 12.5 reads back as 12.5 under
                            // any machine culture.
                            data.Speed = Convert.ToDouble(parts[1].Trim(), CultureInfo.InvariantCulture);
                            data.Inclination = System.Convert.ToInt32(parts[2].Trim());
                            break;
                    }

                    // Course types not named in the switch still add a row holding only
                    // StepLength.
                    Data.Add(data);
                }

                // A file can parse completely and still return false here when CourseType is
                // ctUnknown; the rows read stay in Data.
                return Header.CourseType != CourseType.ctUnknown;
            }
            catch (Exception e)
            {
                _lastException = e;
                Manager.Platform.TraceWriteLine("ProgramFile::Load: " + e.Message);
            }
            finally
            {
                // Disposing the reader also closes the stream the platform opened.
                if (null != r)
                    r.Dispose();
            }

            return false;
        }

        public bool Save(string filepath)
        {
            StreamWriter w = null;

            try
            {
                // The windows-1250 encoding writes no byte order mark, so Load falls back to this
                // same code page when reading the file.
                w = new StreamWriter(Manager.Platform.OpenFileForWriting(filepath), CodePagesEncodingProvider.Instance.GetEncoding("windows-1250"));
                // Fixed CRLF line endings on every platform.
                w.NewLine = "\r\n";

                w.WriteLine("GARVATRO Program file");
                w.WriteLine("Version;" + Header.Version.ToString());
                w.WriteLine("Name;" + Header.Name);
                w.WriteLine("Description1;" + Header.Description1);
                w.WriteLine("Description2;" + Header.Description2);
                w.WriteLine("VirtualFolder;" + Header.VirtualFolder);
                w.WriteLine("CourseType;" + ((int)Header.CourseType).ToString());
                // In Save, both flags only change the columns of the power-based course types
                // below.
                if (Header.IncludeCadence)
                    w.WriteLine("IncludeCadence;1");
                if (Header.IncludeInclination)
                    w.WriteLine("IncludeInclination;1");

                // Column names follow the same course-type grouping as Load's row switch; Load
                // only checks the first field, so the names after StepLength are informational.
                string header = "StepLength;";
                switch (Header.CourseType)
                {
                    case CourseType.ctBrakeLevel:
                    case CourseType.CT_SMART: header += "BrakeLevel"; break;
                    case CourseType.ctFitness:
                    case CourseType.ctPowerDistance:
                    case CourseType.ctSport:
                    case CourseType.CT_EXERGAMER_2:
                    case CourseType.CT_EXERGAMER_2_1:
                    case CourseType.CT_EXERGAMER_3:
                        header += "Power" + (Header.IncludeInclination ? ";Inclination" : "") + (Header.IncludeCadence ? ";Cadence" : "");
                        break;
                    case CourseType.ctPulse:
                    case CourseType.CT_PULSEGAMER: header += "Pulse"; break;
                    case CourseType.ctRunning:
                    case CourseType.ctSpeedDistance:
                    case CourseType.ctWalking:
                    case CourseType.CT_ERGOSTECH:
                    case CourseType.CT_ERGOFIT:
                    case CourseType.CT_ERGOMETER:
                        header += "Speed;Inclination";
                        break;
                }
                w.WriteLine(header);
                

                // Every value except Speed is cast to int, truncating toward zero, so a Power of
                // 149.9 is saved as 149; Speed keeps one decimal, so 12.36 becomes 12.4.
                foreach (ProgramData data in Data)
                {
                    string dataLine = "";
                    switch (Header.CourseType)
                    {
                        case CourseType.ctBrakeLevel:
                        case CourseType.CT_SMART: dataLine = ((int)data.StepLength).ToString() + ";" + data.BrakeLevel.ToString(); break;
                        case CourseType.ctFitness:
                        case CourseType.ctPowerDistance:
                        case CourseType.ctSport:
                        case CourseType.CT_EXERGAMER_2:
                        case CourseType.CT_EXERGAMER_2_1:
                        case CourseType.CT_EXERGAMER_3:
                            dataLine = ((int)data.StepLength).ToString() + ";" + ((int)data.Power).ToString();
                            if (Header.IncludeInclination)
                                dataLine += ";" + ((int)data.Inclination).ToString();
                            if (Header.IncludeCadence)
                                dataLine += ";" + ((int)data.RPM).ToString();
                            break;
                        case CourseType.ctPulse:
                        case CourseType.CT_PULSEGAMER: dataLine += ((int)data.StepLength).ToString() + ";" + ((int)data.Pulse).ToString(); break;
                        case CourseType.ctRunning:
                        case CourseType.ctSpeedDistance:
                        case CourseType.ctWalking:
                        case CourseType.CT_ERGOSTECH:
                        case CourseType.CT_ERGOFIT:
                        case CourseType.CT_ERGOMETER:
                            dataLine += ((int)data.StepLength).ToString() + ";" + data.Speed.ToString("F1", CultureInfo.InvariantCulture) + ";" + ((int)data.Inclination).ToString();
                            break;
                    }
                    w.WriteLine(dataLine);

                }
                
                // The output is flushed to the stream when the writer is disposed in the finally
                // block.
                return true;
            }
            catch (Exception e)
            {
                _lastException = e;
                Manager.Platform.TraceWriteLine("ProgramFile::Save: " + e.Message);
            }
            finally
            {
                if (null != w)
                    w.Dispose();
            }

            return false;
        }
    }
}
