using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PELLERIX.Common;

namespace GARVATRO
{
    /// <summary>A course point for the 3D fence: its position and its distance from the start (m).</summary>
    public class PolyLineMesh3DPoint
    {
        public PolyLineMesh3DPoint(WMGeo.Point3D position, double distance)
        {
            Position = position;
            Distance = distance;
        }

        public WMGeo.Point3D Position { get; set; }
        public double Distance { get; set; }
    }

    /// <summary>
    /// A vertical fence of the given height along a polyline, as mesh positions and triangle
    /// indices to bind to a MeshGeometry3D. The fence starts at CameraDistance: setting it drops
    /// the part already passed.
    /// </summary>
    public class PolyLineMesh3D : PropertyNotifyBase
    {
        private List<PolyLineMesh3DPoint> _line;
        private double _height;
        private double _cameraDistance;

        public PolyLineMesh3D(List<PolyLineMesh3DPoint> line, double height)
        {
            _line = line;
            _height = height;
            build();
        }

        public Point3DCollection Points { get; private set; }
        public Int32Collection TriangleIndices { get; private set; }

        public double CameraDistance
        {
            get { return _cameraDistance; }
            set
            {
                _cameraDistance = value;
                build();
                OnPropertyChanged("Points", false);
                OnPropertyChanged("TriangleIndices", false);
            }
        }

        private void build()
        {
            Point3DCollection points = new Point3DCollection();
            Int32Collection indices = new Int32Collection();
            foreach (PolyLineMesh3DPoint p in _line)
            {
                if (p.Distance < _cameraDistance)
                    continue;
                // two vertices per point (ground, top); each step adds a quad of two triangles
                if (points.Count > 0)
                {
                    int i = points.Count;
                    indices.Add(i - 2); indices.Add(i); indices.Add(i + 1);
                    indices.Add(i - 2); indices.Add(i + 1); indices.Add(i - 1);
                }
                points.Add(new Point3D(p.Position.X, p.Position.Y, p.Position.Z));
                points.Add(new Point3D(p.Position.X, p.Position.Y, p.Position.Z + _height));
            }
            Points = points;
            TriangleIndices = indices;
        }
    }
}
