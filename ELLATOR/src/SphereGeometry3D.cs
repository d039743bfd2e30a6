using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace GARVATRO
{
    /// <summary>
    /// A sphere around the origin as a WPF mesh (the base of WorldPlanet, the globe of the logo):
    /// Separators rings of latitude and longitude, Radius its size.
    /// </summary>
    public class SphereGeometry3D
    {
        private double _radius = 1.0;
        private int _separators = 10;

        public double Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public int Separators
        {
            get { return _separators; }
            set { _separators = value; }
        }

        /// <summary>
        /// The mesh for the current Radius and Separators, with texture coordinates for a map
        /// (u along the longitude, v from the north pole down).
        /// </summary>
        public MeshGeometry3D Data
        {
            get
            {
                MeshGeometry3D mesh = new MeshGeometry3D();
                int n = _separators;
                for (int lat = 0; lat <= n; lat++)
                {
                    double theta = Math.PI * lat / n;
                    for (int lon = 0; lon <= n; lon++)
                    {
                        double phi = 2.0 * Math.PI * lon / n;
                        Vector3D normal = new Vector3D(Math.Sin(theta) * Math.Sin(phi), Math.Cos(theta), Math.Sin(theta) * Math.Cos(phi));
                        mesh.Positions.Add((Point3D)(normal * _radius));
                        mesh.Normals.Add(normal);
                        mesh.TextureCoordinates.Add(new Point((double)lon / n, (double)lat / n));
                    }
                }
                for (int lat = 0; lat < n; lat++)
                {
                    for (int lon = 0; lon < n; lon++)
                    {
                        int a = lat * (n + 1) + lon;
                        int b = a + n + 1;
                        mesh.TriangleIndices.Add(a);
                        mesh.TriangleIndices.Add(b);
                        mesh.TriangleIndices.Add(a + 1);
                        mesh.TriangleIndices.Add(a + 1);
                        mesh.TriangleIndices.Add(b);
                        mesh.TriangleIndices.Add(b + 1);
                    }
                }
                return mesh;
            }
        }
    }
}
