/*
 * Scene node for a strip that creates a StripRenderCore2D for its model and passes MinSize,
 * Orientation, StartPosition, EndPosition and Caption through to it. It keeps no state of its own
 * besides the model. Hit testing never reports a hit.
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
    public class StripSceneNode2D : TextSceneNode2DBase
    {
        private Strip model;

        public StripSceneNode2D(Strip m)
        {
            model = m;
        }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new StripRenderCore2D(model);
        }

        /// <summary>
        /// Returns false with a null result for every point, so the strip is ignored by picking.
        /// </summary>
        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Exposes the core created by CreateShapeRenderCore; the forwarding properties below read
        /// through it and fail if RenderCore is not a StripRenderCore2D.
        /// </summary>
        public StripRenderCore2D StripRenderCore
        {
            get
            {
                return RenderCore as StripRenderCore2D;
            }
        }

        /// <summary>
        /// Stored only on the render core, which decides how it is applied; the model is not
        /// updated here.
        /// </summary>
        public float MinSize
        {
            get
            {
                return StripRenderCore.MinSize;
            }
            set
            {
                StripRenderCore.MinSize = value;
            }
        }

        public Orientation Orientation
        {
            get
            {
                return StripRenderCore.Orientation;
            }
            set
            {
                StripRenderCore.Orientation = value;
            }
        }

        public double StartPosition
        {
            get
            {
                return StripRenderCore.StartPosition;
            }
            set
            {
                StripRenderCore.StartPosition = value;
            }
        }

        public double EndPosition
        {
            get
            {
                return StripRenderCore.EndPosition;
            }
            set
            {
                StripRenderCore.EndPosition = value;
            }
        }

        public string Caption
        {
            get
            {
                return StripRenderCore.Caption;
            }
            set
            {
                StripRenderCore.Caption = value;
            }
        }
    }
}
