/*
 * Scene node for one position marker on a chart. Caption, position, orientation, offsets and the
 * related series live in a PositionMarkerRenderCore2D. The node itself keeps only the marker image
 * stream. Setting the stream, or attaching to a render host, raises a flag. The next Update then
 * decodes the stream through WIC into a Direct2D bitmap and hands it to the render core, or hands
 * it null when there is no stream.
 */
using System.IO;
using SharpDX;
using SharpDX.WIC;
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart;

public class PositionMarkerSceneNode2D : TextSceneNode2DBase
{
    PositionMarker model;

    public PositionMarkerSceneNode2D(PositionMarker m) { model = m; }

    protected override ShapeRenderCore2DBase CreateShapeRenderCore()
    {
        return new PositionMarkerRenderCore2D(model);
    }

    protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
    {
        hitResult = null;
        return false;
    }

    private PositionMarkerRenderCore2D MarkerRenderCore { get { return RenderCore as PositionMarkerRenderCore2D; } }

    /// <summary>
    /// 相关图形；
    /// </summary>
    public Series RelativeSeries
    {
        get { return MarkerRenderCore.RelativeSeries; }
        set { MarkerRenderCore.RelativeSeries = value; }
    }
    public Orientation Orientation
    {
        get { return MarkerRenderCore.Orientation; }
        set { MarkerRenderCore.Orientation = value; }
    }

    /// <summary>
    /// 位置；
    /// </summary>
    public double Position
    {
        get { return MarkerRenderCore.Position; }
        set { MarkerRenderCore.Position = value; }
    }

    /// <summary>
    /// 标识说明；
    /// </summary>
    public string Caption
    {
        get { return MarkerRenderCore.Caption; }
        set { MarkerRenderCore.Caption = value; }
    }
    /// <summary>
    /// 图标
    /// </summary>
    public Stream MarkerImageStream
    {
        get { return markerImageStream; }
        // The flag is raised only when SetAffectsMeasure reports that the stored stream changed.
        // Assigning the same stream again therefore does not trigger a second decode.
        set
        {
            if (SetAffectsMeasure(ref markerImageStream, value))
            {
                bitmapChanged = true;
            }
        }
    }

    /// <summary>
    /// 将 绘制的Marker 图标 偏移多少 像素 在XYZ 各方向上
    /// </summary>
    public float XOffset
    {
        get { return MarkerRenderCore.XOffset; }
        set { MarkerRenderCore.XOffset = value; }
    }
    /// <summary>
    /// 将 绘制的Marker 图标 偏移多少 像素 在XYZ 各方向上
    /// </summary>
    public float YOffset
    {
        get { return MarkerRenderCore.YOffset; }
        set { MarkerRenderCore.YOffset = value; }
    }

    private Stream markerImageStream;

    /// <summary>
    /// True when the bitmap in the render core no longer matches the stream. It starts true so the
    /// first Update loads the image.
    /// </summary>
    protected bool bitmapChanged { get; private set; } = true;

    /// <summary>
    /// A new host may bring new device resources, and bitmaps belong to a device context, so
    /// attaching forces the image to be decoded again.
    /// </summary>
    protected override bool OnAttach(IRenderHost host)
    {
        if (base.OnAttach(host))
        {
            bitmapChanged = true;
            return true;
        }
        return false;
    }

    protected virtual SharpDX.Direct2D1.Bitmap OnLoadImage(RenderContext2D context, Stream stream)
    {
        // The stream is rewound before decoding because the same stream is read again each time
        // the bitmap is reloaded, for example after a re-attach. This requires a seekable stream.
        stream.Position = 0;
        using (var bitmapDecoder = new BitmapDecoder(context.DeviceResources.WICImgFactory, stream, DecodeOptions.CacheOnLoad))
        using (var frameDecode = bitmapDecoder.GetFrame(0))
        using (var formatConverter = new FormatConverter(context.DeviceResources.WICImgFactory))
        {
            // Decodes only the first frame and converts it to 32-bit premultiplied BGRA before a
            // Direct2D bitmap is made from it. The decoder, frame and converter are disposed by
            // the using blocks, but the returned bitmap is not.
            formatConverter.Initialize(frameDecode, SharpDX.WIC.PixelFormat.Format32bppPBGRA);
            return SharpDX.Direct2D1.Bitmap1.FromWicBitmap(context.DeviceContext, formatConverter);
        }
    }

    public override void Update(RenderContext2D context)
    {
        base.Update(context);
        if (bitmapChanged)
        {
            // Decoding waits until Update, where a RenderContext2D with device resources is
            // available. A null stream clears the marker bitmap instead of loading one.
            MarkerRenderCore.MarkerBitmap = MarkerImageStream == null ? null : OnLoadImage(context, MarkerImageStream);
            bitmapChanged = false;
        }
    }
}
