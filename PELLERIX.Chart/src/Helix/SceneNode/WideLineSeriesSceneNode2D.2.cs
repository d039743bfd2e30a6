/*
 * Scene node for a wide line series that creates a WideLineSeriesRenderCore2D bound to its model,
 * inherits the text properties of TextSceneNode2DBase, and never reports a hit.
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
    public class WideLineSeriesSceneNode2D : TextSceneNode2DBase
    {
        private WideLineSeries model;

        public WideLineSeriesSceneNode2D(WideLineSeries m)
        {
            model = m;
        }

        /// <summary>
        /// Called by the base node to obtain its core; the model given to the constructor is passed
        /// through so the core renders that series.
        /// </summary>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new WideLineSeriesRenderCore2D(model);
        }

        /// <summary>
        /// Returns false with a null result for every point, so the series is ignored by picking.
        /// </summary>
        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        private WideLineSeriesRenderCore2D LineRenderCore
        {
            get
            {
                return RenderCore as WideLineSeriesRenderCore2D;
            }
        }
    }
}
