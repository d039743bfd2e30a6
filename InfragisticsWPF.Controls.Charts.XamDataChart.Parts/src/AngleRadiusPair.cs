/*
 * Groups an integer index with an angle and a radius in three settable properties that have no
 * validation or logic.
 */
using System;

namespace Infragistics.Controls.Charts
{
    internal class AngleRadiusPair
    {
        public int Index
        {
            get;
            set;
        }

        public double Angle
        {
            get;
            set;
        }

        public double Radius
        {
            get;
            set;
        }
    }
}
