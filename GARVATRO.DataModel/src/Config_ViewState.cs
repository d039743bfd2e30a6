/*
 * Small value types for saving a view: an integer rectangle, a double-precision point, and
 * ViewState, which combines a rectangle with a window state, an IsSet flag and a monitor index.
 */
using System;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public struct CRect
    {
        public CRect(int x, int y, int w, int h)
        {
            X = x;
            Y = y;
            Width = w;
            Height = h;
        }

        public Int32 X { get; set; }
        public Int32 Y { get; set; }
        public Int32 Width { get; set; }
        public Int32 Height { get; set; }
    }

    public struct CPoint
    {
        /// <summary>
        /// Coordinates here are doubles, unlike CRect, which uses integers.
        /// </summary>
        public CPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Double X { get; set; }
        public Double Y { get; set; }
    }

    public struct ViewState
    {
        public CRect ViewSize { get; set; }

        public CWindowState State { get; set; }

        public Boolean IsSet { get; set; }

        public Int32 MonitorIndex { get; set; }
    }
}
