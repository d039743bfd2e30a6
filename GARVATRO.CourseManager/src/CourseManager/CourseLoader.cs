/*
 * Turns a Course into an XML document and back, and wraps the platform's native compression and
 * CDATA coders. The public load and save methods open a file through Manager.Platform or take an
 * XML string, then hand the root element to loadCourse or take the document from saveCourse. Both
 * directions use the same element and attribute names, and every number goes through the invariant
 * culture, so a saved file reads back to the same values. Load and save errors are caught, traced
 * and reported as null or false, so callers never see an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using GARVATRO.RLV;
using WMGeo;
using static GARVATRO.Database.Common;

namespace GARVATRO.CourseManager
{
	/// <summary>
	/// Course files (XML) and the compression of the platform. The Course class itself reads and
	/// writes no files.
	/// </summary>
	public static class CourseLoader
	{
		/// <summary>
		/// Numbers and timestamps are always written and parsed with the invariant culture, so a
		/// file saved under one locale (a decimal comma, say) reads back the same under another.
		/// </summary>
		private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// The native call returns a buffer and the count of valid bytes in it, and the array is
		/// resized to exactly that count.
		/// </summary>
		public static byte[] zip(byte[] data)
		{
			int len;
			byte[] res = Manager.NativeImplementation.zip(data, out len);
			Array.Resize(ref res, len);
			return res;
		}

		/// <summary>
		/// Same pattern as zip: the native result is resized to the length reported in len.
		/// </summary>
		public static byte[] unzip(byte[] data)
		{
			int len;
			byte[] res = Manager.NativeImplementation.unzip(data, out len);
			Array.Resize(ref res, len);
			return res;
		}

		/// <summary>
		/// Compressed binary data as the text of an XML element.
		/// </summary>
		public static string writeZippedCDATA(MemoryStream stream)
		{
			// ToArray takes the whole stream contents whatever its current Position, and the
			// native result is turned into text one byte per character as ASCII.
			return Encoding.ASCII.GetString(Manager.NativeImplementation.writezippedCDATA(stream.ToArray()));
		}

		public static MemoryStream readZippedCDATA(string text)
		{
			// Reverse of writeZippedCDATA: the text's ASCII bytes go to the native decoder, and
			// the result comes back as a new stream positioned at its start.
			return new MemoryStream(Manager.NativeImplementation.readzippedCDATA(Encoding.ASCII.GetBytes(text)));
		}

		/// <summary>
		/// Closing a subtree reader moves its parent reader to the end of the subtree.
		/// </summary>
		public static void CloseReader(XmlReader reader)
		{
			reader.Dispose();
		}

		/// <summary>
		/// The course in the file, or null if it cannot be read.
		/// </summary>
		public static Course loadPath(string filename)
		{
			// Any failure is caught here: opening the file, malformed XML, or a bad attribute
			// value thrown by the parse helpers in loadCourse. It is traced and turned into null.
			try
			{
				using (Stream s = Manager.Platform.OpenFileForReading(filename))
				{
					Course c = loadCourse(XDocument.Load(s).Root);
					// The XML holds no file name, so the path just read is stored on the course.
					c.Filename = filename;
					return c;
				}
			}
			catch (Exception ex)
			{
				Manager.Platform.TraceWriteLine("CourseLoader::loadPath (" + filename + "): " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Returns true only if the document was written and the stream disposed without an
		/// exception. Otherwise the error is traced and false is returned.
		/// </summary>
		public static bool savePath(Course course, string filename)
		{
			try
			{
				using (Stream s = Manager.Platform.OpenFileForWriting(filename))
				{
					saveCourse(course).Save(s);
				}
				return true;
			}
			catch (Exception ex)
			{
				Manager.Platform.TraceWriteLine("CourseLoader::savePath (" + filename + "): " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// The course in the XML text, or null; source names the text's origin in the trace.
		/// </summary>
		public static Course loadPathFromXMLString(string xml, string source)
		{
			try
			{
				// Like loadPath, but Filename stays unset, because the text has no file.
				return loadCourse(XDocument.Parse(xml).Root);
			}
			catch (Exception ex)
			{
				Manager.Platform.TraceWriteLine("CourseLoader::loadPathFromXMLString " + source + ": " + ex.Message);
			}
			return null;
		}

		public static string savePathToXMLString(Course course)
		{
			// XDocument.ToString gives the formatted element tree without an XML declaration.
			return saveCourse(course).ToString();
		}

		#region writing

		private static XDocument saveCourse(Course c)
		{
			XElement e = new XElement("Course",
				new XAttribute("FileVersion", c.FileVersion),
				new XAttribute("ID", c.ID),
				new XAttribute("GUID", c.GUID),
				new XAttribute("Type", (int)c.CourseType),
				new XAttribute("Name", c.getName(0) ?? ""),
				new XAttribute("Comment1", c.getComment1(0)),
				new XAttribute("Comment2", c.getComment2(0)),
				new XAttribute("VirtualDirectory", c.getVirtualDirectory(0)),
				new XAttribute("URLToVideo", c.GetURLToVideo(0) ?? ""),
				new XAttribute("Country", c.Country ?? ""),
				new XAttribute("NoEnd", c.NoEnd),
				new XAttribute("WithTargetPulse", c.WithTargetPulse),
				new XAttribute("TargetPulse", c.TargetPulse),
				new XAttribute("FixTargetPulse", c.FixTargetPulse),
				new XAttribute("PulseFreeStep", c.PulseFreeStep),
				new XAttribute("Customizable", c.Customizable),
				new XAttribute("MaxPulse", c.MaxPulse),
				new XAttribute("NoMap", c.NoMap),
				new XAttribute("FTPTrainingType", c.FTPTrainingType),
				new XAttribute("IsIPNTest", c.IsIPNTest),
				new XAttribute("IsIPNCourse", c.IsIPNCourse),
				new XAttribute("MinRPM", c.MinRPM),
				new XAttribute("MaxRPM", c.MaxRPM),
				new XAttribute("HRCStartPower", c.HRCStartPower),
				new XAttribute("SlotIndex", c.SlotIndex),
				new XAttribute("IsDeviceCourse", c.IsDeviceCourse),
				new XAttribute("IsUserDeviceCourse", c.IsUserDeviceCourse),
				new XAttribute("WarmUpStages", c.WarmUpStages),
				new XAttribute("CoolDownStages", c.CoolDownStages),
				new XAttribute("TotalStages", c.TotalStages),
				new XAttribute("ScaledStages", c.ScaledStages),
				new XAttribute("StartPointID", c.StartPointID),
				new XAttribute("EndPointID", c.EndPointID));

			// One Lang element per entry. loadCourse reads the ID back as a ushort language
			// number.
			foreach (CourseLangStrings s in c.LangStrings)
			{
				e.Add(new XElement("Lang", new XAttribute("ID", s.Language), new XAttribute("Name", s.Name ?? ""),
					new XAttribute("Comment1", s.Comment1), new XAttribute("Comment2", s.Comment2 ?? ""),
					new XAttribute("VirtualDirectory", s.VirtualDirectory ?? ""), new XAttribute("URLToVideo", s.URLToVideo ?? "")));
			}
			foreach (CourseLabel l in c.Labels)
			{
				// Positions go through D so they round-trip exactly. The colours are written as
				// plain unsigned integers and read back through Dbl, then cast to uint.
				e.Add(new XElement("Label", new XAttribute("Name", l.Name ?? ""), new XAttribute("X", D(l.Position.X)), new XAttribute("Y", D(l.Position.Y)),
					new XAttribute("AsSign", l.AsSign), new XAttribute("Background", l.BackgroundColor),
					new XAttribute("Foreground", l.ForegroundColor), new XAttribute("Border", l.BorderColor)));
			}
			foreach (CourseLeg l in c.Legs)
			{
				e.Add(new XElement("Leg", new XAttribute("Name", l.Name ?? ""), new XAttribute("Start", D(l.StartDistance)), new XAttribute("Target", D(l.TargetDistance))));
			}
			foreach (CourseImage i in c.Images)
			{
				// URL is written only when set. Binary content goes into the element text as
				// Base64. The loader treats empty text as "no content", so a null Content and an
				// empty array both come back as null.
				XElement ie = new XElement("Image", new XAttribute("Type", i.Type ?? ""), new XAttribute("Width", i.Width), new XAttribute("Height", i.Height));
				if (i.ContentURL != null) ie.Add(new XAttribute("URL", i.ContentURL));
				if (i.Content != null) ie.Value = Convert.ToBase64String(i.Content);
				e.Add(ie);
			}
			// The Points element is always written, even for a course with no points. Alternatives
			// follow as one element each, in list order, so their order survives a round trip.
			e.Add(savePoints("Points", c.Points));
			foreach (List<CoursePoint> alternative in c.AlternatePoints)
			{
				e.Add(savePoints("Alternative", alternative));
			}
			foreach (CourseRoutePoint p in c.RoutePoints)
			{
				e.Add(new XElement("RoutePoint", new XAttribute("ID", p.ID), new XAttribute("Lon", D(p.GeoPosition.X)),
					new XAttribute("Lat", D(p.GeoPosition.Y)), new XAttribute("Height", D(p.Height))));
			}
			foreach (CourseSegment s in c.RouteSegments)
			{
				XElement se = savePoints("Segment", s.Points);
				// The ID attributes are added to the element savePoints built, so a Segment
				// carries both the P children and its own IDs.
				se.Add(new XAttribute("ID", s.ID), new XAttribute("StartID", s.StartID), new XAttribute("EndID", s.EndID));
				e.Add(se);
			}
			// The RLV element appears only for courses that have RLV data. loadCourse leaves
			// RLVCourse unset when the element is missing.
			if (c.RLVCourse != null)
			{
				e.Add(saveRLV(c.RLVCourse));
			}
			return new XDocument(e);
		}

		/// <summary>
		/// Each point becomes a P element that carries only the values its Has/Set flags mark as
		/// present. loadPoints therefore sets a value only when its attribute exists. RangeType,
		/// MinRPM and MaxRPM of 0 and BridgeMode bridge_out are left out because they are exactly
		/// the defaults loadPoints falls back to.
		/// </summary>
		private static XElement savePoints(string name, List<CoursePoint> points)
		{
			XElement e = new XElement(name);
			foreach (CoursePoint p in points)
			{
				XElement pe = new XElement("P");
				if (p.HasPosition) pe.Add(new XAttribute("Lon", D(p.GeoPosition.X)), new XAttribute("Lat", D(p.GeoPosition.Y)));
				if (p.HasHeight) pe.Add(new XAttribute("Height", D(p.Height)));
				// The "o" format keeps the DateTime Kind (a trailing Z for UTC, an offset for
				// local), which the RoundtripKind parse in loadPoints restores.
				if (p.HasDateTime) pe.Add(new XAttribute("Time", p.Timestamp.ToString("o", inv)));
				// Stored as total seconds. For example, 1 min 30.5 s is written as "90.5" and read
				// back with TimeSpan.FromSeconds.
				if (p.HasTimeFromStart) pe.Add(new XAttribute("TimeFromStart", D(p.TimeFromStart.TotalSeconds)));
				if (p.HasInclination) pe.Add(new XAttribute("Inclination", D(p.Inclination)));
				if (p.HasSpeed) pe.Add(new XAttribute("Speed", D(p.Speed)));
				if (p.HasPulse) pe.Add(new XAttribute("Pulse", D(p.Pulse)));
				if (p.HasWatt) pe.Add(new XAttribute("Watt", D(p.Watt)));
				if (p.HasRPM) pe.Add(new XAttribute("RPM", D(p.RPM)));
				if (p.HasBrakeLevel) pe.Add(new XAttribute("BrakeLevel", p.BrakeLevel));
				if (p.StepLengthSet) pe.Add(new XAttribute("StepLength", D(p.StepLength)));
				if (p.CourseDistanceSet) pe.Add(new XAttribute("CourseDistance", D(p.CourseDistance)));
				if (p.RangeType != 0) pe.Add(new XAttribute("RangeType", p.RangeType));
				if (p.MinRPM != 0) pe.Add(new XAttribute("MinRPM", p.MinRPM));
				if (p.MaxRPM != 0) pe.Add(new XAttribute("MaxRPM", p.MaxRPM));
				if (p.BridgeMode != BridgeMode.bridge_out) pe.Add(new XAttribute("BridgeMode", (int)p.BridgeMode));
				if (p.HasLink) pe.Add(new XAttribute("Link", p.Link));
				e.Add(pe);
			}
			return e;
		}

		/// <summary>
		/// Null arrays write no children. loadRLV always makes empty arrays in their place. Each
		/// InfoBox text becomes a Text child keyed by its integer language number.
		/// </summary>
		private static XElement saveRLV(RLVCourse r)
		{
			XElement e = new XElement("RLV", new XAttribute("VideoFileName", r.VideoFileName ?? ""), new XAttribute("FrameRate", D(r.FrameRate)),
				new XAttribute("OriginalRunWeight", D(r.OriginalRunWeight)), new XAttribute("FrameOffset", r.FrameOffset));
			if (r.FrameToDistanceMapping != null)
			{
				foreach (FrameToDistance f in r.FrameToDistanceMapping)
				{
					e.Add(new XElement("Frame", new XAttribute("Number", f.FrameNumber), new XAttribute("DistancePerFrame", D(f.DistancePerFrame)), new XAttribute("Distance", D(f.Distance))));
				}
			}
			if (r.InfoBoxes != null)
			{
				foreach (InformationBox b in r.InfoBoxes)
				{
					XElement be = new XElement("InfoBox", new XAttribute("Frame", b.Frame), new XAttribute("Command", b.Command), new XAttribute("Distance", D(b.Distance)));
					if (b.Text != null)
					{
						foreach (KeyValuePair<int, string> t in b.Text)
						{
							be.Add(new XElement("Text", new XAttribute("Lang", t.Key), t.Value));
						}
					}
					e.Add(be);
				}
			}
			if (r.SegmentInfos != null)
			{
				foreach (SegmentInfo s in r.SegmentInfos)
				{
					e.Add(new XElement("SegmentInfo", new XAttribute("Start", D(s.Start)), new XAttribute("End", D(s.End)),
						new XAttribute("StartDistance", D(s.StartDistance)), new XAttribute("EndDistance", D(s.EndDistance)),
						new XAttribute("Name", s.SegmentName ?? ""), new XAttribute("TextFile", s.TextFile ?? "")));
				}
			}
			return e;
		}

		/// <summary>
		/// The "R" round-trip format guarantees double.Parse gives back the identical value. For
		/// example, 1234.5 is written as "1234.5", never "1.234,5".
		/// </summary>
		private static string D(double v)
		{
			return v.ToString("R", inv);
		}

		#endregion

		#region reading

		/// <summary>
		/// Missing attributes fall back to the freshly constructed Course's own values, so files
		/// without newer attributes keep those defaults. Any value that fails to parse throws out
		/// of here, and the public callers turn that into null.
		/// </summary>
		private static Course loadCourse(XElement e)
		{
			Course c = new Course();
			c.FileVersion = I(e, "FileVersion", c.FileVersion);
			// A missing ID reads as 0, and a missing GUID as Guid.Empty, which saveCourse in
			// Manager replaces with a new GUID on the next save.
			c.ID = e.Attribute("ID") != null ? long.Parse(e.Attribute("ID").Value, inv) : 0;
			c.GUID = e.Attribute("GUID") != null ? Guid.Parse(e.Attribute("GUID").Value) : Guid.Empty;
			c.CourseType = (CourseType)I(e, "Type", (int)c.CourseType);
			// S returns "" for a missing attribute, so these strings are never null after loading.
			c.Name = S(e, "Name");
			c.Comment1 = S(e, "Comment1");
			c.Comment2 = S(e, "Comment2");
			c.VirtualDirectory = S(e, "VirtualDirectory");
			c.URLToVideo = S(e, "URLToVideo");
			c.Country = S(e, "Country");
			c.NoEnd = B(e, "NoEnd", c.NoEnd);
			c.WithTargetPulse = B(e, "WithTargetPulse", c.WithTargetPulse);
			c.TargetPulse = I(e, "TargetPulse", c.TargetPulse);
			c.FixTargetPulse = B(e, "FixTargetPulse", c.FixTargetPulse);
			c.PulseFreeStep = B(e, "PulseFreeStep", c.PulseFreeStep);
			c.Customizable = B(e, "Customizable", c.Customizable);
			c.MaxPulse = B(e, "MaxPulse", c.MaxPulse);
			c.NoMap = B(e, "NoMap", c.NoMap);
			c.FTPTrainingType = I(e, "FTPTrainingType", c.FTPTrainingType);
			c.IsIPNTest = B(e, "IsIPNTest", c.IsIPNTest);
			c.IsIPNCourse = B(e, "IsIPNCourse", c.IsIPNCourse);
			c.MinRPM = I(e, "MinRPM", c.MinRPM);
			c.MaxRPM = I(e, "MaxRPM", c.MaxRPM);
			c.HRCStartPower = I(e, "HRCStartPower", c.HRCStartPower);
			c.SlotIndex = I(e, "SlotIndex", c.SlotIndex);
			c.IsDeviceCourse = B(e, "IsDeviceCourse", c.IsDeviceCourse);
			c.IsUserDeviceCourse = B(e, "IsUserDeviceCourse", c.IsUserDeviceCourse);
			c.WarmUpStages = I(e, "WarmUpStages", c.WarmUpStages);
			c.CoolDownStages = I(e, "CoolDownStages", c.CoolDownStages);
			c.TotalStages = I(e, "TotalStages", c.TotalStages);
			c.ScaledStages = I(e, "ScaledStages", c.ScaledStages);
			c.StartPointID = I(e, "StartPointID", c.StartPointID);
			c.EndPointID = I(e, "EndPointID", c.EndPointID);

			foreach (XElement x in e.Elements("Lang"))
			{
				CourseLangStrings s = new CourseLangStrings();
				s.Language = (ushort)I(x, "ID", 0);
				s.Name = S(x, "Name");
				s.Comment1 = S(x, "Comment1");
				s.Comment2 = S(x, "Comment2");
				s.VirtualDirectory = S(x, "VirtualDirectory");
				s.URLToVideo = S(x, "URLToVideo");
				c.LangStrings.Add(s);
			}
			foreach (XElement x in e.Elements("Label"))
			{
				CourseLabel l = new CourseLabel();
				l.Name = S(x, "Name");
				// A missing X or Y gives 0. The colours are parsed as doubles and cast to uint,
				// with the label's current colours as the default when an attribute is missing.
				l.Position = new Point2D(Dbl(x, "X", 0), Dbl(x, "Y", 0));
				l.AsSign = B(x, "AsSign", l.AsSign);
				l.BackgroundColor = (uint)Dbl(x, "Background", l.BackgroundColor);
				l.ForegroundColor = (uint)Dbl(x, "Foreground", l.ForegroundColor);
				l.BorderColor = (uint)Dbl(x, "Border", l.BorderColor);
				c.addLabel(l);
			}
			foreach (XElement x in e.Elements("Leg"))
			{
				CourseLeg l = new CourseLeg();
				l.Name = S(x, "Name");
				l.StartDistance = Dbl(x, "Start", l.StartDistance);
				l.TargetDistance = Dbl(x, "Target", l.TargetDistance);
				c.AddLeg(l);
			}
			foreach (XElement x in e.Elements("Image"))
			{
				CourseImage i = new CourseImage();
				i.Type = S(x, "Type");
				i.Width = I(x, "Width", 0);
				i.Height = I(x, "Height", 0);
				if (x.Attribute("URL") != null) i.ContentURL = x.Attribute("URL").Value;
				// Empty element text means the image had no inline content.
				if (x.Value != "") i.Content = Convert.FromBase64String(x.Value);
				c.Images.Add(i);
			}
			// Only the first Points element is read, and its points go through addPoint one at a
			// time. Alternatives and segments are added to their lists directly.
			XElement pts = e.Element("Points");
			if (pts != null)
			{
				foreach (CoursePoint p in loadPoints(pts))
				{
					c.addPoint(p);
				}
			}
			foreach (XElement x in e.Elements("Alternative"))
			{
				c.AlternatePoints.Add(loadPoints(x));
			}
			foreach (XElement x in e.Elements("RoutePoint"))
			{
				CourseRoutePoint p = new CourseRoutePoint();
				p.ID = I(x, "ID", 0);
				p.GeoPosition = new Point2D(Dbl(x, "Lon", 0), Dbl(x, "Lat", 0));
				p.Height = Dbl(x, "Height", 0);
				c.RoutePoints.Add(p);
			}
			foreach (XElement x in e.Elements("Segment"))
			{
				CourseSegment s = new CourseSegment();
				s.ID = I(x, "ID", 0);
				s.StartID = I(x, "StartID", 0);
				s.EndID = I(x, "EndID", 0);
				s.Points.AddRange(loadPoints(x));
				c.RouteSegments.Add(s);
			}
			XElement rlv = e.Element("RLV");
			if (rlv != null)
			{
				c.RLVCourse = loadRLV(rlv);
			}
			return c;
		}

		/// <summary>
		/// Only P children are read. Each optional value is set only when its attribute exists,
		/// which leaves the point's Has flag as the point itself sets it. Lat is read only when Lon
		/// is present and becomes 0 if it is missing. RangeType, MinRPM, MaxRPM and BridgeMode are
		/// always assigned, with 0 and bridge_out as the fallbacks that savePoints omits.
		/// </summary>
		private static List<CoursePoint> loadPoints(XElement e)
		{
			List<CoursePoint> res = new List<CoursePoint>();
			foreach (XElement x in e.Elements("P"))
			{
				CoursePoint p = new CoursePoint();
				if (x.Attribute("Lon") != null) p.GeoPosition = new Point2D(Dbl(x, "Lon", 0), Dbl(x, "Lat", 0));
				if (x.Attribute("Height") != null) p.Height = Dbl(x, "Height", 0);
				if (x.Attribute("Time") != null) p.Timestamp = DateTime.Parse(x.Attribute("Time").Value, inv, DateTimeStyles.RoundtripKind);
				if (x.Attribute("TimeFromStart") != null) p.TimeFromStart = TimeSpan.FromSeconds(Dbl(x, "TimeFromStart", 0));
				if (x.Attribute("Inclination") != null) p.Inclination = Dbl(x, "Inclination", 0);
				if (x.Attribute("Speed") != null) p.Speed = Dbl(x, "Speed", 0);
				if (x.Attribute("Pulse") != null) p.Pulse = Dbl(x, "Pulse", 0);
				if (x.Attribute("Watt") != null) p.Watt = Dbl(x, "Watt", 0);
				if (x.Attribute("RPM") != null) p.RPM = Dbl(x, "RPM", 0);
				if (x.Attribute("BrakeLevel") != null) p.BrakeLevel = I(x, "BrakeLevel", 0);
				if (x.Attribute("StepLength") != null) p.StepLength = Dbl(x, "StepLength", 0);
				if (x.Attribute("CourseDistance") != null) p.CourseDistance = Dbl(x, "CourseDistance", 0);
				p.RangeType = I(x, "RangeType", 0);
				p.MinRPM = I(x, "MinRPM", 0);
				p.MaxRPM = I(x, "MaxRPM", 0);
				p.BridgeMode = (BridgeMode)I(x, "BridgeMode", (int)BridgeMode.bridge_out);
				if (x.Attribute("Link") != null) p.Link = x.Attribute("Link").Value;
				res.Add(p);
			}
			return res;
		}

		/// <summary>
		/// The three arrays are always non-null after loading, empty when there are no children,
		/// and Valid is set to true whatever was read. A missing InfoBox Frame or Distance reads as
		/// -1.
		/// </summary>
		private static RLVCourse loadRLV(XElement e)
		{
			RLVCourse r = new RLVCourse();
			r.VideoFileName = S(e, "VideoFileName");
			r.FrameRate = (float)Dbl(e, "FrameRate", 0);
			r.OriginalRunWeight = (float)Dbl(e, "OriginalRunWeight", 0);
			r.FrameOffset = I(e, "FrameOffset", 0);
			List<FrameToDistance> frames = new List<FrameToDistance>();
			foreach (XElement x in e.Elements("Frame"))
			{
				FrameToDistance f;
				// FrameToDistance and InformationBox are used here as value-type locals declared
				// without new, so every field has to be assigned before the value can be added.
				f.FrameNumber = (uint)Dbl(x, "Number", 0);
				f.DistancePerFrame = (float)Dbl(x, "DistancePerFrame", 0);
				f.Distance = (float)Dbl(x, "Distance", 0);
				frames.Add(f);
			}
			r.FrameToDistanceMapping = frames.ToArray();
			List<InformationBox> boxes = new List<InformationBox>();
			foreach (XElement x in e.Elements("InfoBox"))
			{
				InformationBox b;
				b.Frame = I(x, "Frame", -1);
				b.Command = I(x, "Command", 0);
				b.Distance = (float)Dbl(x, "Distance", -1);
				b.Text = new Dictionary<int, string>();
				foreach (XElement t in x.Elements("Text"))
				{
					// If two Text children share a Lang value, the later one wins.
					b.Text[I(t, "Lang", 0)] = t.Value;
				}
				boxes.Add(b);
			}
			r.InfoBoxes = boxes.ToArray();
			List<SegmentInfo> segments = new List<SegmentInfo>();
			foreach (XElement x in e.Elements("SegmentInfo"))
			{
				SegmentInfo s = new SegmentInfo();
				s.Start = (float)Dbl(x, "Start", 0);
				s.End = (float)Dbl(x, "End", 0);
				s.StartDistance = (float)Dbl(x, "StartDistance", 0);
				s.EndDistance = (float)Dbl(x, "EndDistance", 0);
				s.SegmentName = S(x, "Name");
				s.TextFile = S(x, "TextFile");
				segments.Add(s);
			}
			r.SegmentInfos = segments.ToArray();
			r.Valid = true;
			return r;
		}

		/// <summary>
		/// Missing attributes give "", never null.
		/// </summary>
		private static string S(XElement e, string name)
		{
			XAttribute a = e.Attribute(name);
			return a != null ? a.Value : "";
		}

		/// <summary>
		/// A malformed number throws FormatException, which aborts the whole load rather than
		/// falling back to def.
		/// </summary>
		private static double Dbl(XElement e, string name, double def)
		{
			XAttribute a = e.Attribute(name);
			return a != null ? double.Parse(a.Value, inv) : def;
		}

		/// <summary>
		/// int.Parse rejects fractional text such as "1.5". Values that may carry decimals are read
		/// with Dbl and cast instead.
		/// </summary>
		private static int I(XElement e, string name, int def)
		{
			XAttribute a = e.Attribute(name);
			return a != null ? int.Parse(a.Value, inv) : def;
		}

		/// <summary>
		/// bool.Parse accepts "true" or "false" in any case, but not "1" or "0".
		/// </summary>
		private static bool B(XElement e, string name, bool def)
		{
			XAttribute a = e.Attribute(name);
			return a != null ? bool.Parse(a.Value) : def;
		}

		#endregion
	}
}
