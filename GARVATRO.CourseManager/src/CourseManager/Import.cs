/*
 * Turns GPX and FIT files into an ImportFileContent holding tracks, text POIs and route networks,
 * along with an Error code and the filename. importGPX walks the XML with nested XmlReader
 * subtrees. Each wpt becomes an ImportTextPOI and each rte becomes one ImportTrack. Each trk
 * becomes either one ImportTrack with all its segment points concatenated, or an ImportNetwork
 * that keeps its segments apart when its extensions mark it as a route network. importFIT builds a
 * single track from decoded FIT record messages. ImportTrack computes its length, duration,
 * bounding box and height/time availability from its points on every access, with
 * NO_ELEVATION_VALUE as the shared marker for a missing elevation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

using WMGeo;

namespace GARVATRO.CourseManager
{
	public class Import
	{
		public Import()
		{
		}

		/// <summary>
		/// Marker stored in a point's Z when no elevation is known. hasHeightData tests for it by
		/// exact equality, so an ele element that holds exactly this number also counts as missing.
		/// </summary>
		public static double NO_ELEVATION_VALUE = -100000;

		/// <summary>
		/// Parses a GPX file. Any exception during reading or number conversion sets Error to
		/// Failed, but items already added to ret stay in it. The stream is disposed in the finally
		/// block whatever the outcome.
		/// </summary>
		public static ImportFileContent importGPX(String filename) {

			Stream fileStream = Manager.Platform.OpenFileForReading (filename);
			ImportFileContent ret = new ImportFileContent ();
			// A fixed "." decimal separator keeps lat, lon, ele and the double extensions
			// parseable whatever the current culture is; conversions that are not given this
			// provider use the current culture.
			NumberFormatInfo provider = new NumberFormatInfo ();
			provider.NumberDecimalSeparator = ".";
			ret.Error = ImportFileContent.ReadError.None;
			ret.Filename = filename;
			try {
				XmlReader reader = XmlReader.Create (fileStream);

				// If no gpx element exists, the reader ends at EOF with an empty Name, which the
				// next check turns into NoData.
				reader.ReadToFollowing ("gpx");
				if (reader.Name != "gpx") {
					ret.Error = ImportFileContent.ReadError.NoData;
					return ret;
				}

				// Every branch in this loop and in each nested loop must move its reader forward,
				// either through ReadElementContentAsString or through Read; a branch that does
				// neither would spin forever on the same node.
				while (!reader.EOF) {

					if (reader.NodeType == XmlNodeType.Element) {
						if (reader.Name == "wpt") {
							// A missing lon or lat attribute leaves the coordinate at 0.0, and a
							// missing ele child leaves Z at the no-elevation marker.
							double x = 0.0, y = 0.0, z = NO_ELEVATION_VALUE;
							String name = "";
							String cmt = "";
							String desc = "";
							String type = null;
							uint? stroke = null;
							uint? fill = null;
							double? strokeThickness = null;
							double? poiSize = null;
							double? centerX = null;
							double? centerY = null;
							bool? outline = null;
							// Attributes are read from the outer reader while it sits on the wpt
							// element, before the subtree reader is created.
							if (reader.GetAttribute ("lon") != null) {
								x = Convert.ToDouble (reader.GetAttribute ("lon"), provider);
							}
							if (reader.GetAttribute ("lat") != null) {
								y = Convert.ToDouble (reader.GetAttribute ("lat"), provider);
							}
							// The subtree reader covers only this wpt and its descendants, so
							// unknown children are skipped with Read without leaving the waypoint.
							XmlReader poiReader = reader.ReadSubtree (); 
							while (!poiReader.EOF) {
								if (poiReader.NodeType == XmlNodeType.Element) {
									if (poiReader.Name == "ele") {
										z = Convert.ToDouble (poiReader.ReadElementContentAsString (), provider);
									} else if (poiReader.Name == "name") {
										name = poiReader.ReadElementContentAsString ();
									} else if (poiReader.Name == "cmt") {
										cmt = poiReader.ReadElementContentAsString ();
									} else if (poiReader.Name == "desc") {
										desc = poiReader.ReadElementContentAsString ();
									} else if (poiReader.Name == "extensions") {
										XmlReader poiExReader = poiReader.ReadSubtree ();
										while (!poiExReader.EOF) {
											if (poiExReader.NodeType == XmlNodeType.Element) {
												if (poiExReader.Name == "Type") {
													type = poiExReader.ReadElementContentAsString();
												} else if (poiExReader.Name == "CenterX") {
													centerX = Convert.ToDouble(poiExReader.ReadElementContentAsString(), provider);
												} else if (poiExReader.Name == "CenterY") {
													centerY = Convert.ToDouble(poiExReader.ReadElementContentAsString(), provider);
												} else if (poiExReader.Name == "Outline") {
													// Outline is true only for the integer 1; any other
													// integer gives false, and non-integer text throws,
													// which makes the whole import Failed.
													outline = (Convert.ToInt32(poiExReader.ReadElementContentAsString(), provider) == 1);
												} else if (poiExReader.Name == "Stroke") {
													stroke = Convert.ToUInt32(poiExReader.ReadElementContentAsString(), provider);
												} else if (poiExReader.Name == "StrokeThickness") {
													strokeThickness = Convert.ToDouble(poiExReader.ReadElementContentAsString(), provider);
												} else if (poiExReader.Name == "Fill") {
													fill = Convert.ToUInt32 (poiExReader.ReadElementContentAsString (), provider);
												} else if (poiExReader.Name == "POISize") {
													poiSize = Convert.ToDouble(poiExReader.ReadElementContentAsString(), provider);
												} else poiExReader.Read();
											} else poiExReader.Read();
										}
										CourseLoader.CloseReader(poiExReader);
									} else poiReader.Read ();
								} else poiReader.Read ();
							} CourseLoader.CloseReader(poiReader);
							ImportTextPOI p = new ImportTextPOI ();

							// A name of zero or one character is replaced by "WPT"; for example,
							// "A" becomes "WPT", while "AB" is kept.
							if (name.Length > 1) {
								p.Name = name;
							} else {
								p.Name = "WPT";
							}
							p.Position = new Point3D (x, y, z);

							p.Comment = cmt;
							p.Description = desc;

							p.Type = type;


							// Center is set only when both CenterX and CenterY were present; a
							// single one of them is dropped.
							if (centerX != null && centerY != null) {
								p.Center = new Point2D (centerX.Value, centerY.Value);
							}
							p.Fill = fill;
							p.Outline = outline;
							p.POISize = poiSize;
							p.Stroke = stroke;
							p.StrokeThickness = strokeThickness;
							ret.POI.Add (p);
						} else if (reader.Name == "rte") {
							// Each rte gives one ImportTrack, which keeps the name "Route" unless
							// a name element is read.
							ImportTrack tr = new ImportTrack ();
							XmlReader rteReader = reader.ReadSubtree ();
							tr.Name = "Route";
							while (!rteReader.EOF) {
								if (rteReader.NodeType == XmlNodeType.Element) {
									if (rteReader.Name == "name") {
										tr.Name = rteReader.ReadElementContentAsString ();
									} else if (rteReader.Name == "rtept") {
										ImportTrackPoint pt = new ImportTrackPoint ();
										double x = 0.0, y = 0.0, z = NO_ELEVATION_VALUE;
										if (rteReader.GetAttribute ("lon") != null) {
											x = Convert.ToDouble (rteReader.GetAttribute ("lon"), provider);
										}
										if (rteReader.GetAttribute ("lat") != null) {
											y = Convert.ToDouble (rteReader.GetAttribute ("lat"), provider);
										}
										// The rtept subtree is consumed by its own reader, so a
										// name inside a rtept is never seen by rteReader and does
										// not rename the route.
										XmlReader ptReader = rteReader.ReadSubtree ();
										while (!ptReader.EOF) {
											if (ptReader.NodeType == XmlNodeType.Element) {
												if (ptReader.Name == "ele") {
													z = Convert.ToDouble (ptReader.ReadElementContentAsString (), provider);
												} else if (ptReader.Name == "time") {
													// Convert.ToDateTime is called without the dot
													// provider, so the text is parsed under the current
													// culture.
													pt.Time = Convert.ToDateTime (ptReader.ReadElementContentAsString ());
												} else ptReader.Read ();
											} else ptReader.Read ();
										}
										CourseLoader.CloseReader (ptReader);
										pt.Coord = new Point3D (x, y, z);

										tr.Points.Add (pt);
									} else rteReader.Read ();
								} else rteReader.Read ();
							}
							CourseLoader.CloseReader (rteReader);
							ret.Tracks.Add (tr);
						} else if (reader.Name == "trk") {
							// These hold track-level values from trk/extensions; the start and end
							// IDs stay -1 when absent, matching the ImportNetwork defaults.
							bool isRouteNetwork = false;
							uint? strokeColor = null;
							int startID = -1, endID = -1;
							String name = "Track";
							List<ImportTrack> segmentList = new List<ImportTrack>();
							XmlReader trkReader = reader.ReadSubtree();
							// tr is the segment currently being filled. Ranges and Legs from the
							// trk extensions are added to whichever tr exists when they are read,
							// which is the track that the next trkseg fills.
							ImportTrack tr = new ImportTrack ();
							while (!trkReader.EOF) {
								if (trkReader.NodeType == XmlNodeType.Element) {
									if (trkReader.Name == "name") {
										name = trkReader.ReadElementContentAsString();
									} else if (trkReader.Name == "extensions") {
										XmlReader trkEx = trkReader.ReadSubtree ();
										while (!trkEx.EOF) {
											if (trkEx.NodeType == XmlNodeType.Element) {
												if (trkEx.Name == "RouteNetwork") {
													isRouteNetwork = (trkEx.ReadElementContentAsString () == "1");
												} else if (trkEx.Name == "Stroke") {
													strokeColor = Convert.ToUInt32(trkEx.ReadElementContentAsString ());
												} else if (trkEx.Name == "StartPointID") {
													startID = trkEx.ReadElementContentAsInt();
												} else if (trkEx.Name == "EndPointID") {
													endID = trkEx.ReadElementContentAsInt();
												} else if (trkEx.Name == "Ranges") {
													if (!trkEx.IsEmptyElement) {
														XmlReader rgReader = trkEx.ReadSubtree ();
														while (!rgReader.EOF) {
															if (rgReader.NodeType == XmlNodeType.Element) {
																if (rgReader.Name == "Range") {
																	ImportTrack.Bridge bridge = new ImportTrack.Bridge ();
																	// Convert turns a missing attribute, that is a null
																	// string, into 0, so a Range without Start, End,
																	// Type or MarkerColor gets 0 there. This also
																	// replaces the Bridge default type of 1.
																	bridge.beginIndex = Convert.ToUInt32 (rgReader.GetAttribute ("Start"));
																	bridge.endIndex = Convert.ToUInt32 (rgReader.GetAttribute ("End"));
																	bridge.type = Convert.ToInt32 (rgReader.GetAttribute ("Type"));
																	bridge.markerColor = Convert.ToUInt32 (rgReader.GetAttribute ("MarkerColor"));

																	tr.Bridges.Add (bridge);

																	// A Range carries only attributes, so after reading
																	// them one Read steps past it.
																	rgReader.Read ();
																} else rgReader.Read ();
															} else rgReader.Read ();
														}
														CourseLoader.CloseReader (rgReader);
													} else trkEx.Read ();
												} else if (trkEx.Name == "Legs") {
													// An empty <Legs/> has no children, so the reader
													// just steps past it instead of opening a subtree.
													if (!trkEx.IsEmptyElement) {
														XmlReader lgReader = trkEx.ReadSubtree ();
														while (!lgReader.EOF) {
															if (lgReader.NodeType == XmlNodeType.Element) {
																if (lgReader.Name == "Leg") {
																	ImportLeg leg = new ImportLeg ();
																	// A missing Start or Target attribute converts to 0,
																	// while a missing Name stays null.
																	leg.Start = Convert.ToDouble (lgReader.GetAttribute ("Start"), provider);
																	leg.Target = Convert.ToDouble (lgReader.GetAttribute ("Target"), provider);
																	leg.Name = lgReader.GetAttribute ("Name");

																	tr.Legs.Add (leg);
																	lgReader.Read ();
																} else lgReader.Read ();
															} else lgReader.Read ();
														}
														CourseLoader.CloseReader (lgReader);
													} else trkEx.Read ();
												} else trkEx.Read ();
											} else trkEx.Read ();
										}
										CourseLoader.CloseReader (trkEx);
									} else if (trkReader.Name == "trkseg") {
										// Each trkseg fills the current tr with its trkpt points
										// and with its own extensions, such as ID, StartID, EndID,
										// IsRouting, Stroke, Thickness and Ranges. Extensions
										// inside a trkpt stay inside trkptReader, which ignores
										// them.
										XmlReader trksegReader = trkReader.ReadSubtree ();
										while (!trksegReader.EOF) {
											if (trksegReader.NodeType == XmlNodeType.Element) {
												if (trksegReader.Name == "trkpt") {
													ImportTrackPoint pt = new ImportTrackPoint ();
													double x = 0.0, y = 0.0, z = NO_ELEVATION_VALUE;
													if (trksegReader.GetAttribute ("lon") != null) {
														x = Convert.ToDouble (trksegReader.GetAttribute ("lon"), provider);
													}
													if (trksegReader.GetAttribute ("lat") != null) {
														y = Convert.ToDouble (trksegReader.GetAttribute ("lat"), provider);
													}
													XmlReader trkptReader = trksegReader.ReadSubtree ();
													while (!trkptReader.EOF) {
														if (trkptReader.NodeType == XmlNodeType.Element) {
															if (trkptReader.Name == "ele") {
																z = Convert.ToDouble (trkptReader.ReadElementContentAsString (), provider);
															} else if (trkptReader.Name == "time") {
																pt.Time = Convert.ToDateTime (trkptReader.ReadElementContentAsString ());
															} else trkptReader.Read ();
														} else trkptReader.Read ();
													}
													CourseLoader.CloseReader (trkptReader);
													pt.Coord = new Point3D (x, y, z);

													tr.Points.Add (pt);
												} else if (trksegReader.Name == "extensions") {
													XmlReader trkptEx = trksegReader.ReadSubtree ();
													while (!trkptEx.EOF) {
														if (trkptEx.NodeType == XmlNodeType.Element) {
															if (trkptEx.Name == "ID") {
																tr.ID = Convert.ToInt32 (trkptEx.ReadElementContentAsString ());
															} else if (trkptEx.Name == "StartID") {
																tr.StartID = Convert.ToInt32 (trkptEx.ReadElementContentAsString ());
															} else if (trkptEx.Name == "EndID") {
																tr.EndID = Convert.ToInt32 (trkptEx.ReadElementContentAsString ());
															} else if (trkptEx.Name == "IsRouting") {
																tr.IsRouting = (Convert.ToInt32 (trkptEx.ReadElementContentAsString ()) == 1);
															} else if (trkptEx.Name == "Stroke") {
																tr.Stroke = Convert.ToUInt32 (trkptEx.ReadElementContentAsString ());
															} else if (trkptEx.Name == "Thickness") {
																tr.Thickness = Convert.ToDouble (trkptEx.ReadElementContentAsString (), provider);
															} else if (trkptEx.Name == "Ranges") {
																if (!trkptEx.IsEmptyElement) {
																	XmlReader rgReader = trkptEx.ReadSubtree ();
																	while (!rgReader.EOF) {
																		if (rgReader.NodeType == XmlNodeType.Element) {
																			if (rgReader.Name == "Range") {
																				ImportTrack.Bridge bridge = new ImportTrack.Bridge ();
																				bridge.beginIndex = Convert.ToUInt32 (rgReader.GetAttribute ("Start"));
																				bridge.endIndex = Convert.ToUInt32 (rgReader.GetAttribute ("End"));
																				bridge.type = Convert.ToInt32(rgReader.GetAttribute ("Type"));
																				bridge.markerColor = Convert.ToUInt32 (rgReader.GetAttribute ("MarkerColor"));

																				tr.Bridges.Add (bridge);

																				rgReader.Read ();
																			} else rgReader.Read ();
																		} else rgReader.Read ();
																	}
																	CourseLoader.CloseReader (rgReader);
																} else trkptEx.Read ();
															} else trkptEx.Read ();
														} else trkptEx.Read ();
													}
													CourseLoader.CloseReader(trkptEx);
												} else trksegReader.Read ();
											} else trksegReader.Read ();
										}
										CourseLoader.CloseReader (trksegReader);
										// The finished segment is stored, and a fresh ImportTrack
										// takes over for the next trkseg and for any later
										// track-level Ranges or Legs.
										segmentList.Add (tr);
										tr = new ImportTrack ();
									} else trkReader.Read ();
								} else trkReader.Read ();
							}
							CourseLoader.CloseReader (trkReader);

							// RouteNetwork text of exactly "1" keeps the segments separate in a
							// network, with the track-level name, stroke and endpoint IDs; any
							// other value merges them into one track.
							if (isRouteNetwork) {
								ImportNetwork  net = new ImportNetwork ();
								net.Name = name;
								net.Stroke = strokeColor;
								net.StartPointID = startID;
								net.EndPointID = endID;
								net.Segments = segmentList;
								ret.Networks.Add(net);
							} else {
								if (segmentList.Count > 0) {
									// The merge keeps the first segment object with its bridges,
									// legs and extension values and appends later segments' points
									// in order. For example, segments of 10, 5 and 7 points give
									// one track of 22 points whose bridge indices still point into
									// the first 10. A trk without any trkseg adds nothing.
									tr = segmentList [0];
									tr.Name = name;
									for (int i = 1; i < segmentList.Count; i++) {
										for (int j = 0; j < segmentList [i].Points.Count; j++) {
											tr.Points.Add (segmentList [i].Points [j]);
										}
									}
									ret.Tracks.Add (tr);
								}
							}
						} else reader.Read();
					} else reader.Read();
				} CourseLoader.CloseReader (reader);
			} catch (Exception) {
				ret.Error = ImportFileContent.ReadError.Failed;
			}
			finally {fileStream.Dispose ();}
			return ret;
		}

		/// <summary>
		/// Reads the records of a FIT activity as one track (positions in semicircles turned into
		/// degrees, altitude or NO_ELEVATION_VALUE, time). Error as in importGPX: 1, -3 for no
		/// positions, -1 for a file that cannot be read.
		/// </summary>
		public static ImportFileContent importFIT(String filename) {
			// FIT import reports errors through the same ImportFileContent codes and exception
			// handling as importGPX.
			ImportFileContent ret = new ImportFileContent ();
			ret.Error = ImportFileContent.ReadError.None;
			ret.Filename = filename;
			Stream fileStream = Manager.Platform.OpenFileForReading (filename);
			try {
				Dynastream.Fit.Decode decoder = new Dynastream.Fit.Decode ();
				Dynastream.Fit.FitListener listener = new Dynastream.Fit.FitListener ();
				// The decoder pushes each decoded message to the listener, which gathers them; the
				// record messages are read only after decoder.Read returns.
				decoder.MesgEvent += new Dynastream.Fit.MesgEventHandler (listener.OnMesg);
				decoder.Read (fileStream);
				ImportTrack tr = new ImportTrack ();
				// The track is named after the file, without its directory or extension.
				tr.Name = Path.GetFileNameWithoutExtension (filename);
				foreach (Dynastream.Fit.RecordMesg msg in listener.FitMessages.RecordMesgs) {
					// Only records with both fields 0 and 1 are used, which guards the two
					// position getters below; records without a position are skipped.
					if (msg.HasField (0) && msg.HasField (1)) {
						ImportTrackPoint pt = new ImportTrackPoint ();
						double z = msg.HasField (2) ? (double)msg.GetAltitude ().Value : NO_ELEVATION_VALUE;
						// Longitude goes into X and latitude into Y, the same order importGPX
						// uses. For example, a raw value of 11930465 becomes 1.0 degree.
						pt.Coord = new Point3D (msg.GetPositionLong ().Value / 11930465.0, msg.GetPositionLat ().Value / 11930465.0, z);
						if (msg.HasField (253))
							pt.Time = msg.GetTimestamp ().GetDateTime ();
						tr.Points.Add (pt);
					}
				}
				// A FIT file that decodes but has no positioned records reports NoData rather than
				// an empty track.
				if (tr.Points.Count > 0)
					ret.Tracks.Add (tr);
				else
					ret.Error = ImportFileContent.ReadError.NoData;
			} catch (Exception) {
				ret.Error = ImportFileContent.ReadError.Failed;
			}
			finally {fileStream.Dispose ();}
			return ret;
		}
	}

	/// <summary>
	/// The result of a single import: everything read from one file, its name, and an Error code
	/// taken from ReadError.
	/// </summary>
	public class ImportFileContent
	{
		private int error;
		private String _filename;
		private List<ImportTrack> tracks;
		private List<ImportTextPOI> pois;
		private List<ImportNetwork> networks;

		public ImportFileContent() {
			tracks = new List<ImportTrack>();
			pois = new List<ImportTextPOI> ();
			networks = new List<ImportNetwork> ();
		}

		public List<ImportTrack> Tracks {
			get { return tracks; }
		}

		public List<ImportTextPOI> POI {
			get { return pois; }
		}

		public List<ImportNetwork> Networks {
			get { return networks; }
		}

		/// <summary>The values Error holds.</summary>
		public static class ReadError {
			public const int None = 1;
			public const int NoData = -3;
			public const int Failed = -1;
		}

		public int Error {
			get { return error; }
			set { error = value; }
		}

		/// <summary>
		/// Empties only the track and POI lists; Networks, Error and Filename keep their values.
		/// </summary>
		public void clear() {
			tracks.Clear ();
			pois.Clear ();
		}

		public string Filename {
			get { return _filename; }
			set { _filename = value; }
		}
	}

	/// <summary>
	/// A route network read from a GPX trk: its segments stay separate tracks that share the
	/// network's name, stroke and endpoint IDs.
	/// </summary>
	public class ImportNetwork 
	{
		private List<ImportTrack> segments;
		private String name;
		private uint? stroke;
		private int startPointID;
		private int endPointID;

		/// <summary>
		/// An endpoint ID of -1 means none was given, the same default importGPX uses when
		/// StartPointID or EndPointID is missing.
		/// </summary>
		public ImportNetwork() {
			segments = new List<ImportTrack> ();
			endPointID = -1;
			startPointID = -1;
		}

		public String Name {
			get { return name; }
			set { name = value; }
		}

		public uint? Stroke {
			get { return stroke; }
			set { stroke = value; }
		}

		public List<ImportTrack> Segments {
			get { return segments; }
			set { segments = value; }
		}

		public int StartPointID { 
			get { return startPointID; }
			set { startPointID = value; }
		}

		public int EndPointID {
			get { return endPointID; }
			set { endPointID = value; }
		}
	}

	/// <summary>
	/// A waypoint from a GPX wpt. Every value that comes from the extensions is nullable, so null
	/// means the element was absent.
	/// </summary>
	public class ImportTextPOI
	{
		private Point3D position;
		private String name;
		private String comment;
		private String description;
		private String type;
		private Point2D? center;
		private bool? outline;
		private uint? stroke;
		private double? strokeThickness;
		private uint? fill;
		private double? poiSize;

		public ImportTextPOI() {
		}

		public Point3D Position {
			get { return position; }
			set { position = value; }
		}
		public String Name {
			get { return name; }
			set { name = value; }
		}
		public String Comment {
			get { return comment; }
			set { comment = value; }
		}
		public String Description {
			get { return description; }
			set { description = value; }
		}
		public String Type {
			get { return type; }
			set { type = value; }
		}
		public Point2D? Center {
			get { return center; }
			set { center = value; }
		}
		public bool? Outline {
			get { return outline; }
			set { outline = value; }
		}
		public uint? Stroke {
			get { return stroke; }
			set { stroke = value; }
		}
		public double? StrokeThickness {
			get { return strokeThickness; }
			set { strokeThickness = value; }
		}
		public uint? Fill {
			get { return fill; }
			set { fill = value; }
		}
		public double? POISize {
			get { return poiSize; }
			set { poiSize = value; }
		}
	}

	/// <summary>
	/// A named leg from a track's Legs extension, holding the numeric Start and Target attributes
	/// as read, without further interpretation.
	/// </summary>
	public class ImportLeg
	{
		public double Start;
		public double Target;
		public String Name;

		public ImportLeg(){}
	}

	public class ImportTrack
	{
		/// <summary>
		/// A Range from a Ranges extension, given as point indices plus a type and a marker colour.
		/// importGPX overwrites all four fields, so these defaults hold only for Bridges built
		/// elsewhere.
		/// </summary>
		public class Bridge {
			public UInt32 beginIndex;
			public UInt32 endIndex;
			public int type;
			public uint? markerColor;

			public Bridge() {
				beginIndex = 0;
				endIndex = 0;
				type = 1;
			}
		}

		private List<ImportTrackPoint> points;
		private List<Bridge> bridges;
		private List<ImportLeg> legs;
		private String name;
		private uint? stroke;
		private double? thickness;
		private int? id;
		private int? startID;
		private int? endID;
		private bool? isRouting;

		public ImportTrack() {
			points = new List<ImportTrackPoint> ();
			bridges = new List<Bridge> ();
			legs = new List<ImportLeg> ();
		}

		public List<ImportTrackPoint> Points {
			get { return points; }
			set { points = value; }
		}

		public String Name {
			get { return name; }
			set { name = value; }
		}

		public uint? Stroke {
			get { return stroke; }
			set { stroke = value; }
		}

		public double? Thickness {
			get { return thickness; }
			set { thickness = value; }
		}

		public int? ID {
			get { return id; }
			set { id = value; }
		}

		public int? StartID {
			get { return startID; }
			set { startID = value; }
		}

		public int? EndID {
			get { return endID; }
			set { endID = value; }
		}

		public bool? IsRouting {
			get { return isRouting; }
			set { isRouting = value; }
		}

		/// <summary>
		/// Recomputed on every access by projecting all points, so repeated reads on long tracks
		/// repeat that work.
		/// </summary>
		public double Length {
			get { return calcLength (); }
		}

		public bool HasHeightData {
			get { return hasHeightData (); }
		}

		public bool HasTimeData {
			get { return hasTimeDate (); }
		}

		public List<Bridge> Bridges {
			get { return bridges; }
		}

		public List<ImportLeg> Legs {
			get { return legs; }
		}

		public TimeSpan TimeLength {
			get { return calcTimeLength (); }
		} 

		/// <summary>
		/// Empties points and bridges; legs and the scalar properties keep their values.
		/// </summary>
		public void clear()
		{
			points.Clear ();
			bridges.Clear ();
		}

		/// <summary>
		/// Box over X (longitude) and Y (latitude) of all points, grown from the first point. With
		/// no points, the default Box2D is returned.
		/// </summary>
		public Box2D getBBox()
		{
			Box2D box = new Box2D();
			if (points.Count > 0)
			{
				box = new Box2D (new Point2D (points [0].Coord.X, points [0].Coord.Y), new Point2D (points [0].Coord.X, points [0].Coord.Y));


				for (int i = 1; i < points.Count; i++)
				{
					Point2D p = new Point2D (points [i].Coord.X, points [i].Coord.Y);
					box.expand(p);
				}

			}
			return box;
		}

		/// <summary>
		/// Uses the UTM zone of the first point's longitude for every point. For example, X = 13.4
		/// gives (193.4 / 6) = 32.23, truncated to 32, plus 1 = zone 33. The length is the sum of
		/// straight distances between consecutive projected points, ignoring Z.
		/// </summary>
		private double calcLength() {
			if (points.Count <= 1) return 0;
			double length = 0;
			int zone;
			zone = (int)((points [0].Coord.X + 180) / 6) + 1;
			for (int i = 1; i < points.Count; i++) {
				Point2D p1 = CoordConvert.geoToUTM (new Point2D (points [i - 1].Coord.X, points [i - 1].Coord.Y), zone);
				Point2D p2 = CoordConvert.geoToUTM (new Point2D (points [i].Coord.X, points [i].Coord.Y), zone);
				length += (p2 - p1).getNorm ();
			}
			return length;
		}

		/// <summary>
		/// Duration is last time minus first time, computed only when there are more than two
		/// points and every point has a time; otherwise it is zero. For example, times 10:00, 10:05
		/// and 10:20 give 20 minutes. Points in between are not looked at.
		/// </summary>
		private TimeSpan calcTimeLength() {
			TimeSpan ret = TimeSpan.FromSeconds(0.0);
			if (points.Count>2 && hasTimeDate()) {
				DateTime bt = points[points.Count - 1].Time.Value;
				DateTime st = points[0].Time.Value;
				ret = (bt-st);
			} 
			return ret;
		}

		/// <summary>
		/// False for an empty track or if any single point carries the no-elevation marker; true
		/// only when every point has an elevation.
		/// </summary>
		private bool hasHeightData() {
			if (points.Count == 0) return false;
			for (int i = 0; i < points.Count; i++) {
				if (points [i].Coord.Z == Import.NO_ELEVATION_VALUE) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Like hasHeightData: false when empty or when any point lacks a time.
		/// </summary>
		private bool hasTimeDate() {
			if (points.Count == 0) return false;
			for (int i = 0; i < points.Count; i++) {
				if (!points [i].Time.HasValue) {
					return false; 
				}
			}
			return true;
		}
	}
}
