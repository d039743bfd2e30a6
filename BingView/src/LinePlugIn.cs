/*
 * Draws lines on a MapPoint 3D globe as LineActor objects and lets the mouse pick their points.
 * Primary lines come from point arrays, comma-separated text or GPX tracks, replace earlier ones
 * by index and can be saved back to GPX; secondary lines only accumulate. Activation registers the
 * mouse actions and the Surface binding set. Hovering over a LineActorPoint takes exclusive focus,
 * which adds the MoveControlPoint set so that presses and drags reach SelectPoint and MovePoint.
 * Every actor update is forwarded to the OnUpdated event, which the load methods also raise
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


using Microsoft.MapPoint;

using Microsoft.MapPoint.Rendering3D.Steps.Actors;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.WorldImages;
using Microsoft.MapPoint.Geometry;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Graphics3D;
using Microsoft.MapPoint.Rendering3D.Utility;
using Microsoft.MapPoint.Binding;
using Microsoft.MapPoint.PlugIns;



namespace GARVATRO.BingView
{
    [System.Runtime.InteropServices.GuidAttribute("8910dfd4-61d5-48fb-b964-9402666e3243")]
    public partial class LinePlugIn : PlugIn, IFocus
    {
        /// <summary>
        /// Holds two binding sets. Surface is active while the plug-in is activated; it tracks the
        /// pointer and handles spatial clicks. MoveControlPoint is added only while focus is held;
        /// it routes plain button presses and pointer motion with a button held to the point
        /// actions. Each Action name must match a name passed to RegisterAction in
        /// RegisterInterfaces.
        /// </summary>
        private static string bindingsXmlString =
        @"<?xml version=""1.0"" encoding=""utf-8""?>" + System.Environment.NewLine +
"<Bindings>" + System.Environment.NewLine +
" <BindingSet Name=\"MoveControlPoint\">" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Left\"><Action Name=\"SelectPoint\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Right\"><Action Name=\"SelectPointR\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.X\"><Action Name=\"SurfaceMouse\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Y\"><Action Name=\"SurfaceMouse\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Left+Mouse.X\"><Action Name=\"MovePoint\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Left+Mouse.Y\"><Action Name=\"MovePoint\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Right+Mouse.X\"><Action Name=\"MovePoint\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Right+Mouse.Y\"><Action Name=\"MovePoint\" /></Bind>" + System.Environment.NewLine +
" </BindingSet>" + System.Environment.NewLine +

" <BindingSet Name=\"Surface\">" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.X\"><Action Name=\"SurfaceMouse\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Y\"><Action Name=\"SurfaceMouse\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Left\" Spatial=\"true\"><Action Name=\"SurfaceMouse\" /><Action Name=\"SelectPoint\" /></Bind>" + System.Environment.NewLine +
"  <Bind Event=\"Mouse.Right\" Spatial=\"true\"><Action Name=\"SurfaceMouse\" /><Action Name=\"SelectPointR\" /></Bind>" + System.Environment.NewLine +
" </BindingSet>" + System.Environment.NewLine +
"</Bindings>";

        //*********************
        //** data
        //*********************

        private bool interfacesRegistered;
        /// <summary>
        /// True from a successful exclusive focus request in GetFocus until ReleaseFocus. It guards
        /// both methods, so focus is requested and released at most once per hover.
        /// </summary>
        private bool haveFocus;
        private bool movingPoint;
        /// <summary>
        /// Read only when loadLine creates a primary line, so a change affects lines loaded
        /// afterwards, not existing actors.
        /// </summary>
        private bool useEditPoints;

        /// <summary>
        /// Primary lines, addressed by index in loadLine and getHeightAt2. Index 0 is the line that
        /// the text and GPX loaders replace and that saveGPXFile writes.
        /// </summary>
        private List<LineActor> lineActors;
        /// <summary>
        /// Extra lines added by loadSecondaryLine. They are never replaced by index and are removed
        /// only by ClearSecondary.
        /// </summary>
        private List<LineActor> secondaryLineActors;
        private bool added;

        /// <summary>
        /// Starts at -1.0 in the constructor. It is copied into each actor when the actor is
        /// created and pushed to existing actors by the property setter.
        /// </summary>
        private double maxSegmentVisibility;

        /// <summary>
        /// Copied from hoverPoint when a button press lands on a point, and kept until Clear even
        /// after the pointer moves away.
        /// </summary>
        private LineActorPoint selectedPoint; //selected by key & mouse
        /// <summary>
        /// The point currently under the pointer, or null; SurfaceMouse and FindSelected refresh it
        /// on pointer events.
        /// </summary>
        private LineActorPoint hoverPoint; // selected by just mouse

        private Vector3D selectedOriginalDestination;

        //*************************
        //* events
        //************************
        private void OnLineActorUpdate(object sender, EventArgs e)
        {
			// Re-raises any actor update as the plug-in's own event with the plug-in as sender, so
			// subscribers need not hook each actor.
			raise_OnUpdated(this, new EventArgs());
        }

        public event LinePluginUpdate OnUpdated;

        protected void raise_OnUpdated(Object value0, EventArgs value1)
        {
            // Copying the delegate first means that a handler removed after the null check cannot
            // turn the call into a null invocation.
            LinePluginUpdate tempOnUpdated = OnUpdated;
            if (tempOnUpdated != null)
            {
                tempOnUpdated(value0, value1);
            }
        }

        //******************************
        //* public methods
        //******************************
        public override string Name => "LinePlugIn";

        public bool UseEditPoints
        {
            get
            {
                return useEditPoints;
            }
            set
            {
                useEditPoints = value;
            }
        }

        /// <summary>
        /// Returns the plug-in's own list, not a copy. Adding or removing entries through it
        /// bypasses the host actor registration that loadLine and Clear perform.
        /// </summary>
        public List<LineActor> Actors => lineActors;

        public List<LineActor> SecondaryLineActors => secondaryLineActors;

        public double MaxSegmentVisibility
        {
            get
            {
                return maxSegmentVisibility;
            }
            set
            {
                // Equal values return early, so the actors are touched only on a real change.
                if (maxSegmentVisibility == value)
                {
                    return;
                }
                maxSegmentVisibility = value;
                // Primary and secondary actors both get the new value, so every line shares one
                // threshold.
                foreach (LineActor lineActor in lineActors)
                {
                    lineActor.MaxSegmentVisibility = maxSegmentVisibility;
                }
                foreach (LineActor secondaryActor in secondaryLineActors)
                {
                    secondaryActor.MaxSegmentVisibility = maxSegmentVisibility;
                }
            }
        }

        public LineActorPoint SelectedPoint
        {
            get
            {
                return selectedPoint;
            }
        }

        /// <summary>
        /// Interpolates the altitude at a distance along primary line index, using only points
        /// whose RenderPoint is set. An index outside the list gives NaN. A dist at or beyond the
        /// last rendered point, or a line with no rendered points, gives 0.0.
        /// </summary>
        public double getHeightAt2(int index, double dist)
        {
            if (index < 0 || index >= lineActors.Count)
            {
                return double.NaN;
            }
            double distance = 0.0;
            // double.MinValue marks that no rendered point has been seen yet, so the first
            // rendered point seeds both the previous distance and the previous altitude.
            var previousAltitude = double.MinValue;
            for (var i = 0; i < lineActors[index].Points.Count; i++)
            {
                if (lineActors[index].Points[i].RenderPoint)
                {
                    var distanceFromStart = lineActors[index].Points[i].DistanceFromStart;
                    var altitude = lineActors[index].Points[i].Position.Altitude;
                    if (previousAltitude == double.MinValue)
                    {
                        distance = distanceFromStart;
                        previousAltitude = altitude;
                    }
                    // If the first rendered point already lies beyond dist, distance equals
                    // distanceFromStart and span is zero, so the division yields NaN.
                    if (distanceFromStart > dist)
                    {
                        // The loop stops at the first rendered point whose distance passes dist,
                        // so span is the gap between two neighbouring rendered points. Both
                        // branches give the same linear interpolation. Example: points at 100 m /
                        // 10 m and 200 m / 30 m with dist 150 give 20 m.
                        var span = distanceFromStart - distance;
                        return altitude > previousAltitude
                            ? (altitude - previousAltitude) * (dist - distance) / span + previousAltitude
                            : (previousAltitude - altitude) * (distanceFromStart - dist) / span + altitude;
                    }
                    distance = distanceFromStart;
                    previousAltitude = altitude;
                }
            }
            return 0.0;
        }

        public double getHeightAt(double dist)
        {
            if (lineActors.Count <= 0)
            {
                return double.NaN;
            }
            var distance = 0.0;
            var previousAltitude = double.MinValue;
            for (var i = 0; i < lineActors[0].Points.Count; i++)
            {
                if (lineActors[0].Points[i].RenderPoint)
                {
                    var distanceFromStart = lineActors[0].Points[i].DistanceFromStart;
                    var altitude = lineActors[0].Points[i].Position.Altitude;
                    if (previousAltitude == double.MinValue)
                    {
                        distance = distanceFromStart;
                        previousAltitude = altitude;
                    }
                    if (distanceFromStart > dist)
                    {
                        var span = distanceFromStart - distance;
                        // The assignments to previousAltitude only affect the value being returned; each branch
                        // evaluates to the interpolated height.
                        return (altitude > previousAltitude)
                            ? (previousAltitude = (altitude - previousAltitude) * (dist - distance) / span + previousAltitude)
                            : (previousAltitude = (previousAltitude - altitude) * (distanceFromStart - dist) / span + altitude);
                    }
                    distance = distanceFromStart;
                    previousAltitude = altitude;
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Tears down each primary actor in three steps: the actor's own remove, removal from the
        /// host's actor list, then Dispose if it implements IDisposable. Both point references are
        /// also cleared, since they may belong to the removed actors.
        /// </summary>
        public void Clear()
        {
            for (var i = 0; i < lineActors.Count; i++)
            {
                lineActors[i].remove();
                Host.Actors.Remove(lineActors[i]);
                var disposable = lineActors[i] as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            lineActors.Clear();
            selectedPoint = null;
            hoverPoint = null;
        }
        /// <summary>
        /// Uses the same teardown for secondary lines only; primary lines, the selection and the
        /// hover point are left untouched.
        /// </summary>
        public void ClearSecondary()
        {
            for (var i = 0; i < secondaryLineActors.Count; i++)
            {
                secondaryLineActors[i].remove();
                Host.Actors.Remove(secondaryLineActors[i]);
                var disposable = secondaryLineActors[i] as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            secondaryLineActors.Clear();
        }

        /// <summary>
        /// Builds a new actor for the given slot. An index below the count tears down the old actor
        /// and reuses its slot; any larger index appends. With two lines loaded, index 5 therefore
        /// lands at position 2. A negative index fails at the list indexer.
        /// </summary>
        public void loadLine(int index, Vector3D[] points, bool[] renderPoints, double[] distances, string name)
        {
            if (index < lineActors.Count)
            {
                lineActors[index].remove();
                Host.Actors.Remove(lineActors[index]);
                var disposable = lineActors[index] as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The actor takes the current useEditPoints and maxSegmentVisibility at creation.
            var actor = new LineActor(Host, points, renderPoints, distances, useEditPoints, 2.0, BindingsSource)
            {
                MaxSegmentVisibility = maxSegmentVisibility,
                Name = name
            };
            actor.OnUpdate += OnLineActorUpdate;
            Host.Actors.Add(actor);
            if (index >= lineActors.Count)
                lineActors.Add(actor);
            else
                lineActors[index] = actor;
            // Raises OnUpdated once for the new line itself, with the plug-in as sender rather
            // than the null passed here.
            OnLineActorUpdate(null, null);
        }
        public void loadSecondaryLine(Vector3D[] points)
        {
            // Both colours have alpha 50 of 255, so they are mostly transparent: lineColor is red
            // and progressColor is blue.
            System.Drawing.Color progressColor = System.Drawing.Color.FromArgb(50, 0, 0, 255);
            System.Drawing.Color lineColor = System.Drawing.Color.FromArgb(50, 255, 0, 0);
            // Secondary lines pass no render flags or distances and never use edit points.
            var actor = new LineActor(Host, points, null, null, false, 1.0, lineColor, progressColor, BindingsSource)
            {
                MaxSegmentVisibility = maxSegmentVisibility,
                Name = "SecondaryLine"
            };
            actor.OnUpdate += OnLineActorUpdate;
            Host.Actors.Add(actor);
            secondaryLineActors.Add(actor);
            OnLineActorUpdate(null, null);
        }

        public void loadTXTFile(string filename)
        {
            var elevation = 0.0;

            var reader = File.OpenText(filename);

            // Forces a dot as the decimal separator regardless of the current culture, so files
            // parse the same on every machine.
            var info = new System.Globalization.NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            };
            var list = new List<LatLonAlt>();
            string line;

            do
            {
                line = reader.ReadLine();
                if (line != null)
                {
                    var latitude = Convert.ToDouble(line.Substring(0, line.IndexOf(',')), info);
                    var longitude = Convert.ToDouble(line.Substring(line.IndexOf(',') + 1), info);
                    var latLon = LatLon.CreateUsingDegrees(latitude, longitude);
                    // No altitude is read from the file; each point is placed 5.0 above the host's
                    // surface elevation at its position.
                    elevation = Host.WorldEngine.GetSurfaceElevation(latLon);
                    var item = LatLonAlt.CreateUsingDegrees(latitude, longitude, elevation + 5.0);
                    list.Add(item);
                }
            } while (line != null);
            reader.Close();
            var points = new Vector3D[list.Count];
            for (var i = 0; i < list.Count; i++)
            {
                var vector = list[i];
                points[i] = vector.GetVector();
            }
            loadLine(0, points, null, null, "Line");
        }
        public void loadGPXFile(string filename)
        {
            try
            {
                var info = new System.Globalization.NumberFormatInfo
                {
                    NumberDecimalSeparator = "."
                };


                var document = new XmlDocument();
                // With no resolver, loading does not fetch external resources referenced by the
                // file.
                document.XmlResolver = null;
                document.Load(filename);
                var elementsByTagName = document.DocumentElement.GetElementsByTagName("trk");
                if (elementsByTagName.Count > 0)
                {
                    var element = (XmlElement)elementsByTagName[0];
                    elementsByTagName = element.GetElementsByTagName("name");
                    string name = "";
                    if (elementsByTagName.Count > 0)
                        name = ((XmlElement)elementsByTagName[0]).InnerText;
                    elementsByTagName = element.GetElementsByTagName("trkseg");
                    element = (XmlElement)elementsByTagName[0];
                    var list = new List<LatLonAlt>();
                    for (var i = 0; i < element.ChildNodes.Count; i++)
                    {
                        var trackPoint = element.ChildNodes[i];

                        var latitude = Convert.ToDouble(trackPoint.Attributes["lat"].Value, info);
                        var longitude = Convert.ToDouble(trackPoint.Attributes["lon"].Value, info);

                        var latLon = LatLon.CreateUsingDegrees(latitude, longitude);
                        var elevation = Host.WorldEngine.GetSurfaceElevation(latLon);
                        var item = LatLonAlt.CreateUsingDegrees(latitude, longitude, elevation + 5.0);
                        list.Add(item);
                    }
                    var points = new Vector3D[list.Count];
                    for (var j = 0; j < list.Count; j++)
                    {
                        var vector = list[j];
                        points[j] = vector.GetVector();
                    }
                    loadLine(0, points, null, null, name);
                }
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.Message);
            }
        }
        public void saveGPXFile(string filename)
        {
            try
            {
                if (lineActors.Count > 0 && lineActors[0].Points.Count > 0)
                {
                    var info = new System.Globalization.NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    };

                    XmlDocument doc;
                    XmlAttribute attribute;
                    XmlElement element, gpx, trackSegment, section;

                    // init and version
                    doc = new XmlDocument();
                    // Appended before the gpx root so that the declaration comes first in the
                    // saved file.
                    XmlProcessingInstruction xpi = doc.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                    doc.AppendChild(xpi);

                    gpx = doc.CreateElement("gpx");
                    attribute = doc.CreateAttribute("xmlns");
                    attribute.Value = "http://www.topografix.com/GPX/1/1";
                    gpx.Attributes.Append(attribute);
                    attribute = doc.CreateAttribute("creator");
                    attribute.Value = "GARVATRO";
                    gpx.Attributes.Append(attribute);
                    attribute = doc.CreateAttribute("version");
                    attribute.Value = "1.1";
                    gpx.Attributes.Append(attribute);

                    // metadata
                    section = doc.CreateElement("metadata");

                    element = doc.CreateElement("name");
                    // Name is the plug-in's Name property, so both name elements read LinePlugIn
                    // rather than the loaded track's name.
                    element.AppendChild(doc.CreateTextNode(Name));
                    section.AppendChild(element);

                    element = doc.CreateElement("copyright");
                    attribute = doc.CreateAttribute("author");
                    attribute.Value = "GARVATRO";
                    element.Attributes.Append(attribute);
                    section.AppendChild(element);

                    gpx.AppendChild(section);

                    // path
                    section = doc.CreateElement("trk");

                    element = doc.CreateElement("name");
                    element.AppendChild(doc.CreateTextNode(Name));
                    section.AppendChild(element);

                    trackSegment = doc.CreateElement("trkseg");
                    for (var i = 0; i < lineActors[0].Points.Count; i++)
                    {
                        // Each point's position supplies lat and lon in degrees and its
                        // above-sea-level altitude for ele, all formatted with a dot separator.
                        var latLon = lineActors[0].Points[i].Position;
                        element = doc.CreateElement("trkpt");
                        attribute = doc.CreateAttribute("lat");
                        attribute.Value = latLon.LatitudeDegrees.ToString(info);
                        element.Attributes.Append(attribute);
                        attribute = doc.CreateAttribute("lon");
                        attribute.Value = latLon.LongitudeDegrees.ToString(info);
                        element.Attributes.Append(attribute);

                        var elevation = doc.CreateElement("ele");
                        elevation.AppendChild(doc.CreateTextNode(latLon.AltitudeAboveSeaLevel.ToString(info)));
                        element.AppendChild(elevation);
                        trackSegment.AppendChild(element);
                    }
                    section.AppendChild(trackSegment);

                    gpx.AppendChild(section);

                    doc.AppendChild(gpx);
                    doc.Save(filename);
                }
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.Message);
            }
        }

        //*********************
        //** plugin stuff
        //*********************

        public LinePlugIn(Host host)
            : base(host)
        {
            // initialized stays false only if an initializer throws; in that case the finally block
            // disposes the partially built plug-in.
            var initialized = false;
            try
            {
                useEditPoints = false;

                haveFocus = false;
                movingPoint = false;
                added = false;

                lineActors = new List<LineActor>();
                secondaryLineActors = new List<LineActor>();
                selectedPoint = null;
                hoverPoint = null;
                maxSegmentVisibility = -1.0;

                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Base activation runs first; then the actions and the Surface binding set are registered.
        /// </summary>
        public override void Activate(object activationObject)
        {
            base.Activate(activationObject);
            RegisterInterfaces();
        }
        /// <summary>
        /// Unregistering also releases any focus still held.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            UnregisterInterfaces();
            added = false;
        }
        public override Bindings GetBindings()
        {
            // Built from bindingsXmlString on each call and tied to this plug-in's BindingsSource,
            // so the action names resolve to the ones registered in RegisterInterfaces.
            return new Bindings(Host.BindingsManager.ActionSystem, bindingsXmlString, BindingsSource);
        }

        private void RegisterInterfaces()
        {
            // Clearing earlier registrations first lets Activate run again without registering the
            // same actions twice.
            UnregisterInterfaces();
            Host.BindingsManager.RegisterAction(BindingsSource, "SurfaceMouse", SurfaceMouse);
            Host.BindingsManager.RegisterAction(BindingsSource, "SelectPoint", SelectPoint);
            Host.BindingsManager.RegisterAction(BindingsSource, "SelectPointR", SelectPointR);
            Host.BindingsManager.RegisterAction(BindingsSource, "MovePoint", MovePoint);
            Host.BindingsManager.AddActiveBindingSet(BindingsSource, "Surface");
            interfacesRegistered = true;
        }

        private void UnregisterInterfaces()
        {
            if (haveFocus)
                ReleaseFocus();
            if (interfacesRegistered)
            {
                Host.BindingsManager.UnregisterAction(BindingsSource, "SurfaceMouse");
                Host.BindingsManager.UnregisterAction(BindingsSource, "SelectPoint");
                Host.BindingsManager.UnregisterAction(BindingsSource, "SelectPointR");
                Host.BindingsManager.UnregisterAction(BindingsSource, "MovePoint");
                Host.BindingsManager.RemoveActiveBindingSet(BindingsSource, "Surface");
                interfacesRegistered = false;
            }
        }

        protected override BindingsSource CreateBindingsSource()
        {
            return new LinePlugInBindingsSource(this);
        }

        /// <summary>
        /// Handles pointer motion and spatial clicks. When the event carries a ray intersection,
        /// the hit's tag becomes hoverPoint (null if it is not a LineActorPoint), and the event is
        /// consumed only over a point, which also takes focus. Without an intersection, only an
        /// activating event triggers FindSelected. Otherwise nothing changes, and returning false
        /// lets other handlers see the event.
        /// </summary>
        private bool SurfaceMouse(EventData cause)
        {
            var tag = cause.Tag as Ray3DIntersection;

            if (tag != null)
            {
                var lineActorPoint = tag.Tag as LineActorPoint;
                hoverPoint = lineActorPoint;
                if (lineActorPoint != null)
                {
                    GetFocus();
                    return true;
                }
                ReleaseFocus();
                return false;
            }
            if (cause.Activate)
            {
                FindSelected();
            }
            return false;
        }

        /// <summary>
        /// The left and right buttons share the same handling.
        /// </summary>
        private bool SelectPoint(EventData cause)
        {
            return SelectPointCommon(cause);
        }

        private bool SelectPointR(EventData cause)
        {
            return SelectPointCommon(cause);
        }

        /// <summary>
        /// Returns false when no point is hovered, so the event passes on. A press copies
        /// hoverPoint into selectedPoint. A release clears movingPoint and leaves selectedPoint
        /// set.
        /// </summary>
        private bool SelectPointCommon(EventData cause)
        {
            if (hoverPoint == null)
            {
                ReleaseFocus();
                return false;
            }
            if (cause.Activate)
            {
                movingPoint = true;
                selectedPoint = hoverPoint;
                return true;
            }
            movingPoint = false;
            return true;
        }

        /// <summary>
        /// Looks up the intersections recorded for the previous rendered frame and checks only the
        /// first one. Focus follows the result: it is taken when a point is found and released
        /// otherwise.
        /// </summary>
        private void FindSelected()
        {
            Ray3DIntersection[] intersectionArray;

            hoverPoint = null;
            if (Host.RenderEngine.PreviousSceneState.TryGetData(out Microsoft.MapPoint.Rendering3D.State.PointerIntersectionData data))
            {
                intersectionArray = data.GetIntersections();
                if (intersectionArray.Length > 0 && intersectionArray[0].Tag.GetType().IsAssignableFrom(typeof(LineActorPoint)))
                {
                    var tag = intersectionArray[0].Tag as LineActorPoint;
                    if (tag != null)
                    {
                        hoverPoint = tag;
                    }
                }
            }
            if (hoverPoint != null)
            {
                GetFocus();
            }
            else
            {
                ReleaseFocus();
            }
        }

        private void GetFocus()
        {
            // Requests exclusive focus. When it is granted, the MoveControlPoint set is added so
            // that presses and drags reach the point actions until ReleaseFocus. A refused request
            // leaves haveFocus false, so the next hover tries again.
            if (!haveFocus && Host.BindingsManager.RequestFocus(this, exclusive: true))
            {
                Host.BindingsManager.AddFocusBindingSet(this, BindingsSource, "MoveControlPoint");
                haveFocus = true;
            }
        }

        private void ReleaseFocus()
        {
            if (haveFocus)
            {
                // The focus binding set is cleared before focus is handed back.
                Host.BindingsManager.ClearFocusBindingSet(this);
                Host.BindingsManager.ReleaseFocus(this);
                haveFocus = false;
            }
        }

        //lose focus, don't release for us to regains
        public virtual bool LoseFocus()
        {
            // Goes through the same guarded path as ReleaseFocus, so calling it without focus does
            // nothing; it always reports true.
            ReleaseFocus();
            return true;
        }
    }
}
