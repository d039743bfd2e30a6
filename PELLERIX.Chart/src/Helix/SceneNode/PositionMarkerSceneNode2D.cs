/*
 * Scene node for a position marker that creates a PositionMarkerRenderCore2D for its model and
 * forwards RelativeSeries, Orientation, Position, Caption and the offsets straight to that core.
 * The marker image is the one piece the node holds itself. Construction, attaching to a render
 * host, or setting a different MarkerImageStream marks the bitmap as stale. The next Update then
 * decodes the stream into a Direct2D bitmap and gives it to the core. Hit testing never reports a
 * hit.
 */
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using SharpDX;
using System.IO;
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
    public class PositionMarkerSceneNode2D : TextSceneNode2DBase
    {
        private PositionMarker model;

        /// <summary>
        /// Starts true so the first Update after construction loads the image.
        /// </summary>
        protected bool bitmapChanged { get; private set; } = true;

        public PositionMarkerSceneNode2D(PositionMarker m)
        {
            model = m;
        }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new PositionMarkerRenderCore2D(model);
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Every forwarding property reads through this cast, so they depend on
        /// CreateShapeRenderCore having produced a PositionMarkerRenderCore2D.
        /// </summary>
        private PositionMarkerRenderCore2D MarkerRenderCore
        {
            get
            {
                return RenderCore as PositionMarkerRenderCore2D;
            }
        }

        public Series RelativeSeries
        {
            get
            {
                return MarkerRenderCore.RelativeSeries;
            }
            set
            {
                MarkerRenderCore.RelativeSeries = value;
            }
        }
        
        public Orientation Orientation
        {
            get
            {
                return MarkerRenderCore.Orientation;
            }
            set
            {
                MarkerRenderCore.Orientation = value;
            }
        }

        public double Position
        {
            get
            {
                return MarkerRenderCore.Position;
            }
            set
            {
                MarkerRenderCore.Position = value;
            }
        }

        public string Caption
        {
            get
            {
                return MarkerRenderCore.Caption;
            }
            set
            {
                MarkerRenderCore.Caption = value;
            }
        }

        private Stream markerImageStream;
        public Stream MarkerImageStream
        {
            get
            {
                return markerImageStream;
            }
            set
            {
                // Only a different stream marks the bitmap for reload; decoding waits for Update,
                // where a device context is available.
                if (SetAffectsMeasure(ref markerImageStream, value))
                {
                    bitmapChanged = true;
                }
            }
        }

        public float XOffset
        {
            get
            {
                return MarkerRenderCore.XOffset;
            }
            set
            {
                MarkerRenderCore.XOffset = value;
            }
        }

        public float YOffset
        {
            get
            {
                return MarkerRenderCore.YOffset;
            }
            set
            {
                MarkerRenderCore.YOffset = value;
            }
        }

        protected override bool OnAttach(IRenderHost host)
        {
            if (base.OnAttach(host))
            {
                // A fresh attach forces the image to be decoded again on the next Update against
                // the host's device resources.
                bitmapChanged = true;
                return true;
            }
            return false;
        }

        protected virtual Bitmap OnLoadImage(RenderContext2D context, Stream stream)
        {
            // Rewinding lets the same stream be decoded on every reload; the stream must support
            // seeking.
            stream.Position = 0;

            // Only the first frame is used, converted to 32-bit premultiplied BGRA before the
            // Direct2D bitmap is created; the decoder, frame and converter are disposed when the
            // block ends.
            using (var decoder = new BitmapDecoder(context.DeviceResources.WICImgFactory, stream, DecodeOptions.CacheOnLoad))
            using (var frame = decoder.GetFrame(0))
            using (var converter = new FormatConverter(context.DeviceResources.WICImgFactory))
            {
                converter.Initialize(frame, PixelFormat.Format32bppPBGRA);
                return Bitmap1.FromWicBitmap(context.DeviceContext, converter);
            }
        }

        public override void Update(RenderContext2D context)
        {
            base.Update(context);
            if (bitmapChanged)
            {
                // A null stream clears the core's bitmap; the flag is reset after either branch,
                // so decoding runs once per change.
                MarkerRenderCore.MarkerBitmap = MarkerImageStream == null ? null : OnLoadImage(context, MarkerImageStream);
                bitmapChanged = false;
            }
        }
    }
}
