/*
 * Scene node for a range marker that creates a RangeMarkerRenderCore2D for its model and passes
 * Orientation, StartPosition, EndPosition and Caption through to it. It keeps no state of its own
 * besides the model. Hit testing never reports a hit, so the marker takes no part in picking.
 */
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using SharpDX;
using System.Windows;
using PELLERIX.Chart.Helix.RenderCore;
using Bitmap = SharpDX.Direct2D1.Bitmap;
using BitmapDecoder = SharpDX.WIC.BitmapDecoder;
using BitmapFrameDecode = SharpDX.WIC.BitmapFrameDecode;
using BitmapSource = SharpDX.WIC.BitmapSource;
using FormatConverter = SharpDX.WIC.FormatConverter;
using PixelFormat = SharpDX.WIC.PixelFormat;
using DecodeOptions = SharpDX.WIC.DecodeOptions;
using Bitmap1 = SharpDX.Direct2D1.Bitmap1;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using FontWeight = SharpDX.DirectWrite.FontWeight;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;
using FlowDirection = SharpDX.DirectWrite.FlowDirection;
using Orientation = HelixToolkit.Wpf.SharpDX.Model.Scene2D.Orientation;

namespace PELLERIX.Chart.Helix.SceneNode
{
    public class RangeMarkerSceneNode2D : TextSceneNode2DBase
    {
        private RangeMarker model;

        public RangeMarkerSceneNode2D(RangeMarker m)
        {
            model = m;
        }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new RangeMarkerRenderCore2D(model);
        }

        /// <summary>
        /// Returns false with a null result for every point.
        /// </summary>
        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Exposes the core created by CreateShapeRenderCore; the forwarding properties below read
        /// through it and fail if RenderCore is not a RangeMarkerRenderCore2D.
        /// </summary>
        public RangeMarkerRenderCore2D RangeRenderCore
        {
            get
            {
                return RenderCore as RangeMarkerRenderCore2D;
            }
        }

        /// <summary>
        /// Setting this or the following properties changes only the render core; the model passed
        /// to the constructor is not touched here.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return RangeRenderCore.Orientation;
            }
            set
            {
                RangeRenderCore.Orientation = value;
            }
        }

        public double StartPosition
        {
            get
            {
                return RangeRenderCore.StartPosition;
            }
            set
            {
                RangeRenderCore.StartPosition = value;
            }
        }

        public double EndPosition
        {
            get
            {
                return RangeRenderCore.EndPosition;
            }
            set
            {
                RangeRenderCore.EndPosition = value;
            }
        }
        
        public string Caption
        {
            get
            {
                return RangeRenderCore.Caption;
            }
            set
            {
                RangeRenderCore.Caption = value;
            }
        }
    }
}
