// Stand-in for the 2D render core the DX chart is built on: conversions from WPF values to their
// Direct2D / DirectWrite counterparts.
using SharpDX;
using SharpDX.Direct2D1;
using Media = System.Windows.Media;

namespace PELLERIX.Chart.DX
{
    public static class Media3DExtension
    {
        public static Color4 ToColor4(this Media.Color color)
        {
            return new Color4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }

        public static Vector2 ToVector2(this System.Windows.Point point)
        {
            return new Vector2((float)point.X, (float)point.Y);
        }
    }

    public static class BrushExtensions
    {
        /// <summary>
        /// A solid brush becomes a Direct2D solid brush of the same colour and opacity; other
        /// brushes have no counterpart here and give null.
        /// </summary>
        public static Brush ToD2DBrush(this Media.Brush brush, DeviceContext context)
        {
            var solid = brush as Media.SolidColorBrush;
            if (solid == null)
                return null;
            return new SolidColorBrush(context, solid.Color.ToColor4(), new BrushProperties() { Opacity = (float)solid.Opacity, Transform = Matrix3x2.Identity });
        }
    }
}

namespace PELLERIX.Chart.DX.Extensions
{
    using PELLERIX.Chart.DX.Model.Scene2D;
    using DW = SharpDX.DirectWrite;

    public static class D2DConverters
    {
        public static Orientation ToD2DOrientation(this System.Windows.Controls.Orientation orientation)
        {
            return orientation == System.Windows.Controls.Orientation.Vertical ? Orientation.Vertical : Orientation.Horizontal;
        }

        public static DW.FontWeight ToDXFontWeight(this System.Windows.FontWeight weight)
        {
            return (DW.FontWeight)weight.ToOpenTypeWeight();
        }

        public static DW.FontStyle ToDXFontStyle(this System.Windows.FontStyle style)
        {
            if (style == System.Windows.FontStyles.Italic)
                return DW.FontStyle.Italic;
            if (style == System.Windows.FontStyles.Oblique)
                return DW.FontStyle.Oblique;
            return DW.FontStyle.Normal;
        }

        public static DW.TextAlignment ToD2DTextAlignment(this System.Windows.TextAlignment alignment)
        {
            switch (alignment)
            {
                case System.Windows.TextAlignment.Right: return DW.TextAlignment.Trailing;
                case System.Windows.TextAlignment.Center: return DW.TextAlignment.Center;
                case System.Windows.TextAlignment.Justify: return DW.TextAlignment.Justified;
                default: return DW.TextAlignment.Leading;
            }
        }

        public static DW.FlowDirection ToD2DFlowDir(this System.Windows.FlowDirection direction)
        {
            return direction == System.Windows.FlowDirection.RightToLeft ? DW.FlowDirection.RightToLeft : DW.FlowDirection.LeftToRight;
        }
    }
}
