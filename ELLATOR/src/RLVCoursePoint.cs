/*
 * Holds one raw point of a course, with its position, height, distance, time and speed values, and
 * batches its change notifications. Each setter stores a new value only if it differs, then queues
 * the property name, plus any derived name such as DistanceKM for Distance, instead of notifying
 * at once. A caller must poll checkUpdate, which raises the queued notifications only after no
 * further change has arrived for half a second. The km properties and the 3D coordinate are
 * computed from the metre and 2D fields and write through to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WMGeo;
using GARVATRO.DataModel;
using PELLERIX.Trace;
using System.Windows.Threading;
using System.Windows;
using PELLERIX.Common;

namespace GARVATRO
{
    /// <summary>
    /// Observable Klasse für einen Poitn im Kurs (Rohdaten, keine Verlaufsinformation)
    /// </summary>
    public class RLVCoursePoint : PropertyNotifyBase
    {
        private int _index;
        private Point2D _coord;
        private double _distance;
        private double _segmentLength;
        private double _height;
        private double _smoothHeight;
        private double _slope;
        private DateTime _timeStamp;
        private TimeSpan _timeFromStart;
        private bool _timeFromStartChanged;
        private TimeSpan _segmentTimeSpan;
        private int _frameNumber;
        private double _speed;
        private bool _speedIsLow;
        /// <summary>
        /// Set by every queued change and cleared only when checkUpdate flushes the queue.
        /// </summary>
        private bool dirty = false;
        private bool _isRefPoint;

        /// <summary>
        /// Time of the most recent queued change, in DateTime ticks of 100 ns; each change restarts
        /// the wait in checkUpdate.
        /// </summary>
        private long lastChange = 0;
        /// <summary>
        /// Adds each name at most once, so a property changed several times before a flush is
        /// reported once; every call also pushes the flush further out.
        /// </summary>
        private void propertyChanged(string name)
        {
            if (!changedProperties.Contains(name))
                changedProperties.Add(name);

            dirty = true;
            lastChange = DateTime.Now.Ticks;
        }

        /// <summary>
        /// checkt ob Änderungen anstehen, wenn ja, werden Changed events gefeuert, aber erst nach Ablauf
        /// der Restriction
        /// </summary>
        public void checkUpdate()
        {
            if (dirty)
            {
                // 5,000,000 ticks is 0.5 s: a point changed at t=0 and again at t=0.3 s flushes on
                // the first call after t=0.8 s, not before.
                long min_life = 5000000;
                if (DateTime.Now.Ticks - lastChange > min_life)
                {
                    dirty = false;
                    // All queued names are raised in the order they were first queued, then the
                    // list is emptied; if checkUpdate is never polled, the events never fire.
                    foreach (string prop in changedProperties)
                        OnPropertyChanged(prop, false);
                    changedProperties.Clear();
                }
            }
        }


        /// <summary>
        /// Pending property names, without duplicates, waiting for checkUpdate.
        /// </summary>
        private List<string> changedProperties = new List<string>();

        public RLVCoursePoint()
        { 
        }

        /// <summary>
        /// Position im Kurs
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    propertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Position
        /// </summary>
        public Point2D Coord
        {
            get { return _coord; }
            set
            {
                // Compares only X and Y, so assigning an equal coordinate queues nothing; a change
                // also queues Coord3D, because that property is built from Coord.
                if (_coord.X != value.X || _coord.Y != value.Y)
                {
                    _coord = value;
                    propertyChanged("Coord");
                    propertyChanged("Coord3D");
                }
            }
        }

        /// <summary>
        /// 3d Position
        /// </summary>
        public Point3D Coord3D
        {
            get
            {
                // Built on each read from Coord and Height, so it has no field of its own.
                return new Point3D(Coord.X, Coord.Y, Height);
            }
            set
            {
                // Goes through the Coord and Height setters, so only the parts that really differ
                // are queued; Coord3D itself is queued only when X or Y changes, not when only Z
                // does.
                Coord = new Point2D(value.X, value.Y);
                Height = value.Z;
            }
        }

        /// <summary>
        /// Verlaufsdistanz vom Start in m
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            set
            {
                if (_distance != value)
                {
                    _distance = value;
                    propertyChanged("Distance");
                    // DistanceKM has no field and is derived from Distance, so its name is queued
                    // here as well.
                    propertyChanged("DistanceKM");
                }	
            }
        }

        /// <summary>
        /// Verlaufsdistanz vom Start in km
        /// </summary>
        public double DistanceKM
        {
            get { return Distance/1000.0; }
            // Example: setting DistanceKM to 1.5 stores Distance as 1500 m and queues both names.
            set { Distance = value*1000.0; }
        }

        /// <summary>
        /// Länge zum Nächsten Punkt in m
        /// </summary>
        public double SegmentLength
        {
            get { return _segmentLength; }
            set
            {
                if (_segmentLength != value)
                {
                    _segmentLength = value;
                    propertyChanged("SegmentLength");
                    propertyChanged("SegmentLengthKM");
                }
            }
        }

        /// <summary>
        /// Länge zum Nächsten Punkt in km
        /// </summary>
        public double SegmentLengthKM
        {
            get { return SegmentLength / 1000.0; }
            set { SegmentLength = value * 1000.0; }
        }

        /// <summary>
        /// Höhe
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    propertyChanged("Height");
                    // Every new raw height overwrites the smoothed height with the same value, so
                    // any smoothing must be applied after Height is set or it is lost.
                    SmoothHeight = _height;
                }
            }
        }

        /// <summary>
        /// Geglättete Höhe (Anzeigezwecke)
        /// </summary>
        public double SmoothHeight
        {
            get { return _smoothHeight;  }
            set
            {
                if (_smoothHeight != value)
                {
                    _smoothHeight = value;
                    propertyChanged("SmoothHeight");
                }
            }
        }

        /// <summary>
        /// Neigung im Segment
        /// </summary>
        public double Slope
        {
            get { return _slope; }
            set
            {
                if (_slope != value)
                {
                    _slope = value;
                    propertyChanged("Slope");
                }
            }
        }

        /// <summary>
        /// ZeitStempel
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set
            {
                if (_timeStamp != value)
                {
                    _timeStamp = value;
                    propertyChanged("TimeStamp");
                }
            }
        }

        /// <summary>
        /// setzt die TimeFrameStamp ohne property changed event
        /// </summary>
		public void setTimeFromStartRaw( TimeSpan ts )
        {
			// Writes the field directly: nothing is queued, the point is not marked dirty, and the
			// changed flag is cleared.
			_timeFromStart = ts;
			_timeFromStartChanged = false;
		}

		/// <summary>
		/// True after the TimeFromStart setter has changed the value; only setTimeFromStartRaw
		/// resets it, and checkUpdate does not.
		/// </summary>
		public bool TimeFromStartChanged 
        { 
			get { return _timeFromStartChanged; } 
		}

        /// <summary>
        /// ZeitStempel vom Start
        /// </summary>
        public TimeSpan TimeFromStart
        {
            get { return _timeFromStart; }
            set
            {
                if (_timeFromStart != value)
                {
                    _timeFromStart = value;
                    _timeFromStartChanged = true;
                    propertyChanged("TimeFromStart");
                }
            }
        }

        /// <summary>
        /// Zeit zum nächsten Punkt
        /// </summary>
        public TimeSpan SegmentTimeSpan
        {
            get { return _segmentTimeSpan; }
            set
            {
                if (_segmentTimeSpan != value)
                {
					_segmentTimeSpan = value;
                    propertyChanged("SegmentTimeSpan");
                }
            }
        }

        public int FrameNumber
        {
            get { return _frameNumber; }
            set
            {
                if (_frameNumber != value)
                {
                    _frameNumber = value;
                    propertyChanged("FrameNumber");
                }
            }
        }

        public double Speed
        {
            get { return _speed; }
            set
            {
                if (_speed != value)
                {
                    _speed = value;
                    propertyChanged("Speed");
                }
            }
        }

        /// <summary>
        /// Geschwindigkeit zu gering (Speicherhilfe)
        /// </summary>
        public bool SpeedToLow
        {
            get { return _speedIsLow; }
            set
            {
                if (_speedIsLow != value)
                {
                    _speedIsLow = value;
                    propertyChanged("SpeedToLow");
                }
            }
        }

        /// <summary>
        /// Ist dieser Punkt ein Ref Punkt
        /// </summary>
        public bool IsRefPoint 
        {
            get { return _isRefPoint; }
            set
            {
                if (_isRefPoint != value)
                {
                    _isRefPoint = value;
                    propertyChanged("IsRefPoint");
                }
            }
        }
    }


}
