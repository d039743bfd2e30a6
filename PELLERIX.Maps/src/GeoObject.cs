using System;
using System.ComponentModel;
using System.Windows.Media;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// Base of everything the 2D map shows. Positions are geographic (X = longitude, Y = latitude,
    /// Z = height in metres); distances are measured in the UTM zone of the object. The look
    /// (Stroke, Fill) stays null until set: the map then draws its defaults, so the geometry can be
    /// used without any drawing types.
    /// </summary>
    public abstract class GeoObject : INotifyPropertyChanged
    {
        private string _name = "";
        private bool _visible = true;
        // the brushes are kept as object, so the geometry (copies, snapshots) runs without the
        // drawing assemblies; only the Stroke and Fill accessors touch them
        private object _stroke;
        private object _fill;
        private double _strokeThickness;

        protected GeoObject()
        {
            BoundingBox = new Box2D();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the geometry or the look changes, so a map showing it redraws.</summary>
        internal event EventHandler Changed;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public int ID { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; OnPropertyChanged("Visible"); }
        }

        public Brush Stroke
        {
            get { return (Brush)_stroke; }
            set { _stroke = value; OnPropertyChanged("Stroke"); }
        }

        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set { _strokeThickness = value; OnPropertyChanged("StrokeThickness"); }
        }

        public Brush Fill
        {
            get { return (Brush)_fill; }
            set { _fill = value; OnPropertyChanged("Fill"); }
        }

        /// <summary>Geographic box of the object (X = longitude, Y = latitude).</summary>
        public Box2D BoundingBox { get; protected set; }

        public virtual bool IsLine
        {
            get { return false; }
        }

        public abstract void calculateBoundingBox();

        /// <summary>A copy of the object's state, kept by the map's undo.</summary>
        internal abstract GeoObject createSnapshot();

        /// <summary>Takes back the state of a snapshot made by createSnapshot.</summary>
        internal abstract void restoreSnapshot(GeoObject snapshot);

        protected void copyBase(GeoObject from)
        {
            _name = from._name;
            ID = from.ID;
            _visible = from._visible;
            copyLook(from);
        }

        /// <summary>Takes over Stroke, Fill and StrokeThickness.</summary>
        protected void copyLook(GeoObject from)
        {
            _stroke = from._stroke;
            _fill = from._fill;
            _strokeThickness = from._strokeThickness;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
            OnChanged();
        }

        protected internal void OnChanged()
        {
            EventHandler h = Changed;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
