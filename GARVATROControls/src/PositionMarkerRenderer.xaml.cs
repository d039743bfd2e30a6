/*
 * Builds small position-marker graphics: a number drawn over an optional avatar inside a border,
 * produced as a live control, a GDI+ bitmap, a PNG stream, a WPF Image or a frozen BitmapSource,
 * plus a text-sign bitmap. Each static renderer follows the same path: it may return a
 * user-supplied file from a per-device "UserDesign" folder, may reuse a per-size cached bitmap,
 * and otherwise builds a throwaway instance of this control, lays it out off-screen and captures
 * it through CreateBitmapFromVisual. The team-colour list and the eight size caches are static and
 * shared by all callers; the colour list is filled lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using GARVATRO.DataModel;



namespace GARVATRO.Controls
{
    public partial class PositionMarkerRenderer : System.Windows.Controls.UserControl
    {
        public static List<long> TeamIndizes = new List<long>();
        /// <summary>
        /// Palette used for team borders, indexed by position number minus one with wrap-around; it
        /// is empty until InitTeamColors runs, and every renderer checks Count == 0 before indexing
        /// it.
        /// </summary>
        public static List<Color> TeamColors = new List<Color>();
        /// <summary>
        /// Bitmap caches for markers that are not the own driver, one dictionary per edge size (24,
        /// 30, 36, 48), keyed only by the marker number; they are written by RenderMarkerImage2 and
        /// RenderMarkerBitmapSource and live for the whole process.
        /// </summary>
        public static Dictionary<int, BitmapSource> ImageCache24 = new Dictionary<int, BitmapSource>();
        public static Dictionary<int, BitmapSource> ImageCache30 = new Dictionary<int, BitmapSource>();
        public static Dictionary<int, BitmapSource> ImageCache36 = new Dictionary<int, BitmapSource>();
        public static Dictionary<int, BitmapSource> ImageCache48 = new Dictionary<int, BitmapSource>();
        /// <summary>
        /// Same per-size caches for markers rendered with ownDriver set, kept apart so an
        /// own-driver border never replaces the normal one for the same number.
        /// </summary>
        public static Dictionary<int, BitmapSource> ImageOwnCache24 = new Dictionary<int, BitmapSource>();
        public static Dictionary<int, BitmapSource> ImageOwnCache30 = new Dictionary<int, BitmapSource>();
        public static Dictionary<int, BitmapSource> ImageOwnCache36 = new Dictionary<int, BitmapSource>();
        public static Dictionary<int, BitmapSource> ImageOwnCache48 = new Dictionary<int, BitmapSource>();

        /// <summary>
        /// Backing value for Number; it is kept in step with the text of tbNumber2 only through the
        /// property setter.
        /// </summary>
        private int number;

        public PositionMarkerRenderer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writing the property also rewrites the displayed text, so the marker shows the new
        /// number without another render call.
        /// </summary>
        public int Number
        {
            get { return number; }
            set
            {
                number = value;
                tbNumber2.Text = number.ToString();
            }
        }

        /// <summary>
        /// Makes the avatar visible again before assigning the source, which reverses the collapse
        /// that InitAsVisual applies when it is given no image.
        /// </summary>
        public void SetImage(ImageSource img)
        {
            imAvatar.Visibility = Visibility.Visible;
            imAvatar.Source = img;
        }


        /// <summary>
        /// Converts hue, saturation and brightness (each expected in 0..1) to an opaque RGB colour
        /// using the six-sector HSB model; values outside that range can yield channels above 255,
        /// and Convert.ToByte throws OverflowException for those.
        /// </summary>
        public static Color HSBtoRGB(float hue, float saturation, float brightness)
        {
            int r;
            int g;
            int b;
            if (saturation == 0)
            {
                // Without saturation the colour is a grey of the given brightness; for example,
                // brightness 0.5 gives 0.5*255+0.5 = 128 on all three channels.
                r = g = b = (int)(brightness * 255.0f + 0.5f);
            }
            else
            {
                // Keeps only the fractional part of hue and scales it to 0..6, so the integer part
                // picks one of six sectors and f is the position inside that sector; hue 1.25
                // behaves like 0.25.
                float h = (hue - (float)Math.Floor(hue)) * 6.0f;
                float f = h - (float)Math.Floor(h);
                // p, q and t are the falling and rising channel levels for the sector; for
                // example, hue 0.5, saturation 1 and brightness 1 give h = 3, f = 0, p = 0, q = 1,
                // t = 0, so case 3 yields (0, 255, 255).
                float p = brightness * (1.0f - saturation);
                float q = brightness * (1.0f - saturation * f);
                float t = brightness * (1.0f - (saturation * (1.0f - f)));

                switch ((int)h)
                {
                    case 0:
                        r = (int)(brightness * 255.0f + 0.5f);
                        g = (int)(t * 255.0f + 0.5f);
                        b = (int)(p * 255.0f + 0.5f);
                        break;
                    case 1:
                        r = (int)(q * 255.0f + 0.5f);
                        g = (int)(brightness * 255.0f + 0.5f);
                        b = (int)(p * 255.0f + 0.5f);
                        break;
                    case 2:
                        r = (int)(p * 255.0f + 0.5f);
                        g = (int)(brightness * 255.0f + 0.5f);
                        b = (int)(t * 255.0f + 0.5f);
                        break;
                    case 3:
                        r = (int)(p * 255.0f + 0.5f);
                        g = (int)(q * 255.0f + 0.5f);
                        b = (int)(brightness * 255.0f + 0.5f);
                        break;
                    case 4:
                        r = (int)(t * 255.0f + 0.5f);
                        g = (int)(p * 255.0f + 0.5f);
                        b = (int)(brightness * 255.0f + 0.5f);
                        break;
                    case 5:
                        r = (int)(brightness * 255.0f + 0.5f);
                        g = (int)(p * 255.0f + 0.5f);
                        b = (int)(q * 255.0f + 0.5f);
                        break;
                    default:
                        r = g = b = 0;
                        break;
                }
            }
            // The "+ 0.5f" applied before each int cast rounds to the nearest value rather than
            // truncating; alpha is always 255.
            return Color.FromArgb(Convert.ToByte(255), Convert.ToByte(r), Convert.ToByte(g), Convert.ToByte(b));
        }
        /// <summary>
        /// Captures a visual into a frozen bitmap of the requested logical size; the pixel size is
        /// scaled by dpi/96, so width 48 at 96 dpi gives 48 pixels and at 192 dpi gives 96. Any
        /// exception during capture leads to a null return.
        /// </summary>
        public static BitmapSource CreateBitmapFromVisual(Visual target, double dpiX, double dpiY, double width, double height)
        {
            if (target == null)
                return null;

            // Позволяет захватить ограниченную область : x/y/width/height
            /* * Могут быть случаи, когда нам нужно захватить не весь контейнер элемента, 
             * * но, возможно, просто некую часть. RenderTargetBitmap может быть инициализирован
             * * плюс несколько x / y, например (0,0, 100,100) */
            try
            {
                // The capture area always starts at (0,0), so only the top-left width x height
                // region of the target is taken.
                Rect bounds = new Rect(0, 0, width, height);
                //дефолтное качество 96 точек на дюйм (dpi) . Этого вполне достаточно для экрана
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)(bounds.Width * dpiX / 96.0), (int)(bounds.Height * dpiY / 96.0), dpiX, dpiY, PixelFormats.Pbgra32);
                // The target is painted through a VisualBrush into a separate DrawingVisual, so
                // the target's own offset within its parent does not shift the captured image.
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    VisualBrush vb = new VisualBrush(target);
                    dc.DrawRectangle(vb, null, new Rect(new Point(), bounds.Size));
                }
                rtb.Render(dv);
                // Freezing makes the bitmap immutable and usable from threads other than the one
                // that created it, which the shared caches depend on.
                rtb.Freeze();
                return rtb;
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the palette from fixed #AARRGGBB strings, 44 entries in all; clearing first
        /// means a repeated call replaces the list rather than appending duplicates.
        /// </summary>
        public static void InitTeamColors()
        {
            TeamColors.Clear();
            List<string> ttcolors = new List<string>() {
                "#FFFF0000" , "#FF001AFF" , "#FFFFE600" , "#FF80FF00" , "#FF00B2FF" , "#FF808080" , "#FFFF00E5" , "#FFFFFFFF" , "#FF12B2B2" , "#FFCCFF00" ,
                "#FF000000" , "#FFFF4D00" , "#FFD3D3D3" , "#FFB2A212" , "#FFB21272" , "#FF1222B2" , "#FF12B222" , "#FFB24212" , "#FF00FFFF" , "#FFFF9900" ,
                "#FF33FF00" , "#FF00FFB2" , "#FF0066FF" , "#FF8000FF" , "#FFCC00FF" , "#FFFF0099" , "#FFB21212" , "#FFB27212" , "#FF92B212" , "#FF62B212" ,
                "#FF12B252" , "#FF12B282" , "#FF1282B2" , "#FF1252B2" , "#FF3212B2" , "#FF6212B2" , "#FF9212B2" , "#FFB212A2" , "#FFB21242" , "#FF00FF19" ,
                "#FF00FF66" , "#FF3300FF" , "#FFFF004D" , "#FF32B212"
            };

            foreach (var c in ttcolors)
                TeamColors.Add((Color)ColorConverter.ConvertFromString(c));

        }

        /// <summary>
        /// Renders the avatar with a number
        /// </summary>
        public void InitAsVisual(int number, int width, int height, BitmapSource image, bool blackFont, bool ownDriver, long teamID, GARVATRO.Device.Common.DeviceType devType)
        {
            int colornr = number - 1;
            if (TeamColors.Count == 0)
                InitTeamColors();

            renderGrid2.Visibility = Visibility.Visible;
            if (image == null)
            {
                imAvatar.Visibility = Visibility.Collapsed;
            }
            else
            {
                imAvatar.Source = image;
            }
            if (ownDriver && teamID < 0)
            {
                // A resource reference is resolved from the resources in scope and follows later
                // changes to them, unlike a brush assigned directly; it applies only to the own
                // driver when it has no team.
                border.SetResourceReference(Border.BorderBrushProperty, "OwnOuterBorderBrush");
            }
            // A positive teamID overrides any own-driver border, because this assignment runs
            // after the resource reference.
            if (teamID > 0)
            {
                border.BorderBrush = new SolidColorBrush(TeamColors[colornr % TeamColors.Count]);
            }
            if (blackFont)
            {
                // Dark text gets a white outline so the number stays readable on dark avatars.
                tbNumber2.Stroke = Brushes.White;
            }

            Width = width;
            Height = height;
            tbNumber2.Text = number.ToString();

            // The inner grid is laid out for a 256 x 256 design and scaled down; width 48 gives a
            // factor of 48/256 = 0.1875.
            double factor_x = (double)width / 256.0;
            double factor_y = (double)height / 256.0;

            renderGrid2.LayoutTransform = new ScaleTransform(factor_x, factor_y);
            // Explicit Measure and Arrange give the grid a real layout, which lets it be captured
            // even when it is not hosted in a window.
            renderGrid2.Measure(new Size((double)width, (double)height));
            renderGrid2.Arrange(new Rect(new Size((double)width, (double)height)));


        }

        /// <summary>
        /// Renders the avatar with a number
        /// </summary>
        public static System.Drawing.Bitmap RenderMarkerBitmap2(int number, int width, int height, BitmapSource image, bool blackFont, bool ownDriver, long teamID, GARVATRO.Device.Common.DeviceType devType)
        {
            int colornr = number - 1;


            // Chooses the user-design folder: Treadmill or Rower subfolders need both the matching
            // device type and its own config flag, and any other case falls back to the base
            // UserDesign folder when the general flag is set. A treadmill with only the general
            // flag set therefore reads from the base folder.
            bool userdesign = false;
            String userDesignPath = Path.Combine(GARVATRO.DataModel.GARVATRODataModel.Instance.DataFolder, "UserDesign\\");
            if (devType == GARVATRO.Device.Common.DeviceType.dtLaufband && GARVATRO.DataModel.Config.Instance.UserDesignTreadmill)
            {
                userdesign = true;
                userDesignPath = Path.Combine(userDesignPath, "Treadmill");
            }
            else if (devType == GARVATRO.Device.Common.DeviceType.dtRuderGeraet && GARVATRO.DataModel.Config.Instance.UserDesignRower)
            {
                userdesign = true;
                userDesignPath = Path.Combine(userDesignPath, "Rower");
            }
            else if (GARVATRO.DataModel.Config.Instance.UserDesign)
            {
                userdesign = true;
            }
            if (userdesign)
            {
                try{
                    string path = "";
                    // Small markers use a PNG and larger ones a TIFF; for example, number 7 at
                    // width 48 looks for "position7.png", and at width 64 for "position7_2d.tif".
                    // A missing file, or any error while checking or loading it, falls through to
                    // normal rendering.
                    if (width < 64)
                        path = Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + ".png");
                    else
                        path = Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + "_2d.tif");

                    FileInfo f = new FileInfo(path);
                    if (f.Exists)
                    {
                        return new System.Drawing.Bitmap(path);
                    }
                 }catch(Exception ex)
                 {
                 }    
            }

            if (TeamColors.Count == 0)
                InitTeamColors();

            // A fresh control instance is built for every render, so its state never leaks between
            // markers; the setup below repeats the rules of InitAsVisual.
            PositionMarkerRenderer r = new PositionMarkerRenderer();
            r.renderGrid2.Visibility = Visibility.Visible;
            if (image == null)
            {
                r.imAvatar.Visibility = Visibility.Collapsed;
            }
            else
            {
                r.imAvatar.Source = image;
            }
            if (ownDriver && teamID < 0)
            {
                r.border.SetResourceReference(Border.BorderBrushProperty, "OwnOuterBorderBrush");
            }
            if (teamID > 0)
            {
                r.border.BorderBrush = new SolidColorBrush(TeamColors[colornr % TeamColors.Count]);
            }
            if (blackFont)
            {
                r.tbNumber2.Stroke = Brushes.White;
            }

            r.Width = width;
            r.Height = height;
            r.tbNumber2.Text = number.ToString();

            double factor_x = (double)width / 256.0;
            double factor_y = (double)height / 256.0;

            r.renderGrid2.LayoutTransform = new ScaleTransform(factor_x, factor_y);
            r.renderGrid2.Measure(new Size((double)width, (double)height));
            r.renderGrid2.Arrange(new Rect(new Size((double)width, (double)height)));



            MemoryStream ms = new MemoryStream();



            // Starts as a blank bitmap of the requested size, so a failure in the encode/decode
            // block returns an empty image rather than null.
            System.Drawing.Bitmap convertedbm = new System.Drawing.Bitmap(width, height);
            try
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(CreateBitmapFromVisual(r.renderGrid2, 96.0, 96.0, width, height)));
                encoder.Save(ms);
                ms.Position = 0;

                // A GDI+ bitmap built from a stream needs that stream for its whole lifetime, so
                // it is copied into an independent bitmap before the MemoryStream is disposed.
                using (System.Drawing.Bitmap decoded = new System.Drawing.Bitmap(ms))
                    convertedbm = new System.Drawing.Bitmap(decoded);
            }
            catch (Exception ex)
            {
            }
            ms.Dispose();

            return convertedbm;
        }

        /// <summary>
        /// Renders the avatar with a number
        /// </summary>
        public static Stream RenderMarkerStream(int number, int width, int height, BitmapSource image, bool blackFont, bool ownDriver, long teamID, GARVATRO.Device.Common.DeviceType devType)
        {
            int colornr = number - 1;


            bool userdesign = false;
            String userDesignPath = Path.Combine(GARVATRO.DataModel.GARVATRODataModel.Instance.DataFolder, "UserDesign\\");
            if (devType == GARVATRO.Device.Common.DeviceType.dtLaufband && GARVATRO.DataModel.Config.Instance.UserDesignTreadmill)
            {
                userdesign = true;
                userDesignPath = Path.Combine(userDesignPath, "Treadmill");
            }
            else if (devType == GARVATRO.Device.Common.DeviceType.dtRuderGeraet && GARVATRO.DataModel.Config.Instance.UserDesignRower)
            {
                userdesign = true;
                userDesignPath = Path.Combine(userDesignPath, "Rower");
            }
            else if (GARVATRO.DataModel.Config.Instance.UserDesign)
            {
                userdesign = true;
            }
            if (userdesign)
            {
                try
                {
                    string path = "";
                    if (width < 64)
                        path = Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + ".png");
                    else
                        path = Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + "_2d.tif");

                    FileInfo f = new FileInfo(path);
                    if (f.Exists)
                    {
                        // The file is read completely into memory, so no file handle stays open
                        // through the returned stream.
                        return new MemoryStream(File.ReadAllBytes(path));
                    }
                }
                catch (Exception ex)
                {
                }
            }

            if (TeamColors.Count == 0)
                InitTeamColors();

            PositionMarkerRenderer r = new PositionMarkerRenderer();
            r.renderGrid2.Visibility = Visibility.Visible;
            if (image == null)
            {
                r.imAvatar.Visibility = Visibility.Collapsed;
            }
            else
            {
                r.imAvatar.Source = image;
            }
            if (ownDriver && teamID < 0)
            {
                r.border.SetResourceReference(Border.BorderBrushProperty, "OwnOuterBorderBrush");
            }
            if (teamID > 0)
            {
                r.border.BorderBrush = new SolidColorBrush(TeamColors[colornr % TeamColors.Count]);
            }
            if (blackFont)
            {
                r.tbNumber2.Stroke = Brushes.White;
            }

            r.Width = width;
            r.Height = height;
            r.tbNumber2.Text = number.ToString();

            double factor_x = (double)width / 256.0;
            double factor_y = (double)height / 256.0;

            r.renderGrid2.LayoutTransform = new ScaleTransform(factor_x, factor_y);
            r.renderGrid2.Measure(new Size((double)width, (double)height));
            r.renderGrid2.Arrange(new Rect(new Size((double)width, (double)height)));


            // If rendering or encoding fails, the stream is still returned, possibly empty or only
            // partly written, and its position is not reset in that case.
            MemoryStream ms = new MemoryStream();
            try
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(CreateBitmapFromVisual(r.renderGrid2, 96.0, 96.0, width, height)));
                encoder.Save(ms);
                ms.Position = 0;
            }
            catch (Exception ex)
            {
            }
            return ms;
        }


        /// <summary>
        /// Renders the avatar with a number
        /// </summary>
        public static System.Windows.Controls.Image RenderMarkerImage2(int number, int width, int height, BitmapSource image, bool blackFont, bool ownDriver, long teamID, GARVATRO.Device.Common.DeviceType devType)
        {
            int colornr = number - 1;

            bool userdesign = false;
            String userDesignPath = Path.Combine(GARVATRO.DataModel.GARVATRODataModel.Instance.DataFolder, "UserDesign\\");
            if (devType == GARVATRO.Device.Common.DeviceType.dtLaufband && GARVATRO.DataModel.Config.Instance.UserDesignTreadmill)
            {
                userdesign = true;
                // Appending with a trailing backslash reaches the same folder as the Path.Combine
                // form used by the other renderers.
                userDesignPath += "Treadmill\\";
            }
            else if (devType == GARVATRO.Device.Common.DeviceType.dtRuderGeraet && GARVATRO.DataModel.Config.Instance.UserDesignRower)
            {
                userdesign = true;
                userDesignPath += "Rower\\";
            }
            else if (GARVATRO.DataModel.Config.Instance.UserDesign)
            {
                userdesign = true;
            }
            if (userdesign)
            {
                try
                {
                    string path = "";
                    if (width < 128)
                        path = System.IO.Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + ".png");
                    else
                        path = System.IO.Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + "_2d.tif");

                    FileInfo f = new FileInfo(path);
                    if (f.Exists)
                    {
                        Image returnV1 = new Image();
                        // The absolute file URI is loaded by BitmapImage; the Image is sized to
                        // the request whatever the file's own pixel size is.
                        returnV1.Source = new BitmapImage(new Uri(path, UriKind.Absolute));
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                }catch(Exception ex)
                { }
            }

            // A cached bitmap is reused when either dimension matches a cached size, and the
            // lookup key is only the number, so avatar, team, font and device arguments do not
            // affect which cached bitmap comes back. The returned Image is still sized to the
            // requested width and height.
            if (width == 24 || height == 24)
            {
                if (ownDriver) {
                    if (ImageOwnCache24.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageOwnCache24[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                } else
                {
                    if (ImageCache24.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageCache24[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                }
            }

            if (width == 30 || height == 30)
            {
                if (ownDriver)
                {
                    if (ImageOwnCache30.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageOwnCache30[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                }
                else
                {
                    if (ImageCache30.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageCache30[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                }
            }

            if (width == 36 || height == 36)
            {
                if (ownDriver)
                {
                    if (ImageOwnCache36.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageOwnCache36[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                }
                else
                {
                    if (ImageCache36.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageCache36[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                }
            }
            if (width == 48 || height == 48)
            {
                if (ownDriver)
                {
                    if (ImageOwnCache48.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageOwnCache48[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1;
                    }
                }
                else
                {
                    if (ImageCache48.ContainsKey(number))
                    {
                        Image returnV1 = new Image();
                        returnV1.Source = ImageCache48[number];
                        returnV1.Width = width;
                        returnV1.Height = height;
                        return returnV1; 
                    }
                }
            }

            // This point is reached only on a cache miss or for sizes other than 24, 30, 36 and
            // 48; the palette is filled here because a user-design file or a cache hit never needs
            // it.
            if (TeamColors.Count == 0)
                InitTeamColors();

            PositionMarkerRenderer r = new PositionMarkerRenderer();
            r.renderGrid2.Visibility = Visibility.Visible;
            if (image == null)
            {
                r.imAvatar.Visibility = Visibility.Collapsed;
            }
            else
            {
                r.imAvatar.Source = image;
            }
            if (ownDriver && teamID < 0)
            {
                r.border.SetResourceReference(Border.BorderBrushProperty, "OwnOuterBorderBrush");
            }
            if (teamID > 0)
            {
                r.border.BorderBrush = new SolidColorBrush(TeamColors[colornr % TeamColors.Count]);
            }
            if (blackFont)
            {
                r.tbNumber2.Stroke = Brushes.White;
            }

            r.Width = width;
            r.Height = height;
            r.tbNumber2.Text = number.ToString();

            double factor_x = (double)width / 256.0;
            double factor_y = (double)height / 256.0;

            r.renderGrid2.LayoutTransform = new ScaleTransform(factor_x, factor_y);
            r.renderGrid2.Measure(new Size((double)width, (double)height));
            r.renderGrid2.Arrange(new Rect(new Size((double)width, (double)height)));

            Image cg = new Image();

            // The capture is copied into a WriteableBitmap and frozen, which gives a standalone,
            // thread-shareable bitmap to store in the static cache.
            BitmapSource img = new WriteableBitmap(BitmapFrame.Create(CreateBitmapFromVisual(r.renderGrid2, 96.0, 96.0, width, height)));
            img.Freeze();

            // Storing requires both dimensions to equal the size, so only square 24, 30, 36 or 48
            // renders enter a cache; storing with the indexer replaces an existing entry instead
            // of throwing on a duplicate key.
            if (ownDriver)
            {
                if (width == 24 && height == 24)
                {
                    ImageOwnCache24[number] = img;
                }
                if (width == 30 && height == 30)
                {
                    ImageOwnCache30[number] = img;
                }
                if (width == 36 && height == 36)
                {
                    ImageOwnCache36[number] = img;
                }
                if (width == 48 && height == 48)
                {
                    ImageOwnCache48[number] = img;
                }
            }
            else
            {
                if (width == 24 && height == 24)
                {
                    ImageCache24[number] = img;
                }
                if (width == 30 && height == 30)
                {
                    ImageCache30[number] = img;
                }
                if (width == 36 && height == 36)
                {
                    ImageCache36[number] = img;
                }
                if (width == 48 && height == 48)
                {
                    ImageCache48[number] = img;
                }
            }

            cg.Source = img;
            cg.Width = width;
            cg.Height = height;
            return cg;
        }



        /// <summary>
        /// Renders the avatar with a number
        /// </summary>
        public static BitmapSource RenderMarkerBitmapSource(int number, int width, int height, BitmapSource image, bool blackFont, bool ownDriver, long teamID, GARVATRO.Device.Common.DeviceType devType)
        {
            int colornr = number - 1;

            bool userdesign = false;
            String userDesignPath = Path.Combine(GARVATRO.DataModel.GARVATRODataModel.Instance.DataFolder, "UserDesign\\");
            if (devType == GARVATRO.Device.Common.DeviceType.dtLaufband && GARVATRO.DataModel.Config.Instance.UserDesignTreadmill)
            {
                userdesign = true;
                userDesignPath = Path.Combine(userDesignPath, "Treadmill");
            }
            else if (devType == GARVATRO.Device.Common.DeviceType.dtRuderGeraet && GARVATRO.DataModel.Config.Instance.UserDesignRower)
            {
                userdesign = true;
                userDesignPath = Path.Combine(userDesignPath, "Rower");
            }
            else if (GARVATRO.DataModel.Config.Instance.UserDesign)
            {
                userdesign = true;
            }
            if (userdesign)
            {
                try{
                    string path = "";
                    if (width < 128)
                        path = Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + ".png");
                    else
                        path = Path.Combine(userDesignPath, "position" + ((colornr + 1).ToString()) + "_2d.tif");

                    FileInfo f = new FileInfo(path);
                    if (f.Exists)
                    {
                        // Freezing the loaded file image lets it be shared across threads,
                        // matching the frozen bitmaps that the cache path returns.
                        BitmapImage image1 = new BitmapImage(new Uri(path, UriKind.Absolute));
                        image1.Freeze();
                        return image1;
                    }

                }catch(Exception ex)
                { }
            }


            // Cache hits return the shared frozen instance directly; callers cannot change it,
            // because it is frozen.
            if (width == 24 || height == 24)
            {
                if (ownDriver)
                {
                    if (ImageOwnCache24.ContainsKey(number))
                    {
                        return ImageOwnCache24[number];
                    }
                }
                else
                {
                    if (ImageCache24.ContainsKey(number))
                    {
                        return ImageCache24[number];
                    }
                }
            }

            if (width == 30 || height == 30)
            {
                if (ownDriver)
                {
                    if (ImageOwnCache30.ContainsKey(number))
                    {
                        return ImageOwnCache30[number];
                    }
                }
                else
                {
                    if (ImageCache30.ContainsKey(number))
                    {
                        return ImageCache30[number];
                    }
                }
            }
            if (width == 36 || height == 36)
            {
                if (ownDriver)
                {
                    if (ImageOwnCache36.ContainsKey(number))
                    {
                        return ImageOwnCache36[number];
                    }
                }
                else
                {
                    if (ImageCache36.ContainsKey(number))
                    {
                        return ImageCache36[number];
                    }
                }
            }
            if (width == 48 || height == 48)
            {
                if (ownDriver)
                {
                    if (ImageOwnCache48.ContainsKey(number))
                    {
                        return ImageOwnCache48[number];
                    }
                }
                else
                {
                    if (ImageCache48.ContainsKey(number))
                    {
                        return ImageCache48[number];
                    }
                }
            }

            if (TeamColors.Count == 0)
                InitTeamColors();

            PositionMarkerRenderer r = new PositionMarkerRenderer();
            r.renderGrid2.Visibility = Visibility.Visible;
            if (image == null)
            {
                r.imAvatar.Visibility = Visibility.Collapsed;
            }
            else
            {
                r.imAvatar.Source = image;
            }
            if (ownDriver && teamID < 0)
            {
                r.border.SetResourceReference(Border.BorderBrushProperty, "OwnOuterBorderBrush");
            }
            if (teamID > 0)
            {
                r.border.BorderBrush = new SolidColorBrush(TeamColors[colornr % TeamColors.Count]);
            }
            if (blackFont)
            {
                r.tbNumber2.Stroke = Brushes.White;
            }

            r.Width = width;
            r.Height = height;
            r.tbNumber2.Text = number.ToString();

            double factor_x = (double)width / 256.0;
            double factor_y = (double)height / 256.0;

            r.renderGrid2.LayoutTransform = new ScaleTransform(factor_x, factor_y);
            r.renderGrid2.Measure(new Size((double)width, (double)height));
            r.renderGrid2.Arrange(new Rect(new Size((double)width, (double)height)));


            // The render must finish before the caches are written; only fully frozen bitmaps are
            // ever stored.
            BitmapSource img = new WriteableBitmap(BitmapFrame.Create(CreateBitmapFromVisual(r.renderGrid2, 96.0, 96.0, width, height)));
            img.Freeze();

            if (ownDriver)
            {
                if (width == 24 && height == 24)
                {
                    ImageOwnCache24[number] = img;
                }
                if (width == 30 && height == 30)
                {
                    ImageOwnCache30[number] = img;
                }
                if (width == 36 && height == 36)
                {
                    ImageOwnCache36[number] = img;
                }
                if (width == 48 && height == 48)
                {
                    ImageOwnCache48[number] = img;
                }
            }
            else
            {
                if (width == 24 && height == 24)
                {
                    ImageCache24[number] = img;
                }
                if (width == 30 && height == 30)
                {
                    ImageCache30[number] = img;
                }
                if (width == 36 && height == 36)
                {
                    ImageCache36[number] = img;
                }
                if (width == 48 && height == 48)
                {
                    ImageCache48[number] = img;
                }
            }
            return img;
        }

        /// <summary>
        /// Renders a text sign to a GDI+ bitmap: a bordered box with coloured text when backGround
        /// is set, otherwise white outlined text with no box. The three colours are read with
        /// .Value only on the background path, so they must be non-null there; any exception,
        /// including a null colour on that path, ends in a null return.
        /// </summary>
        public static System.Drawing.Bitmap RenderText(string text, double fontsize, bool backGround,
                    Color? signForegroundColor, Color? signBackgroundColor, Color? signBorderColor)
        {
            try { 
            FrameworkElement tb = null;
            if (backGround)
            {
                // The 2-pixel border and 4/2 padding are added to the measured size, so the bitmap
                // includes the frame around the text.
                tb = new Border() { Background = new SolidColorBrush(signBackgroundColor.Value), BorderBrush = new SolidColorBrush(signBorderColor.Value), BorderThickness = new Thickness(2), Padding = new Thickness(4, 2, 4, 2) };

                System.Windows.Controls.TextBlock tb1 = new TextBlock();
                tb1.Text = text;
                tb1.TextWrapping = TextWrapping.Wrap;
                tb1.Foreground = new SolidColorBrush(signForegroundColor.Value);
                tb1.FontSize = fontsize;
                tb1.FontWeight = FontWeights.Bold;
                tb1.TextAlignment = TextAlignment.Center;
                ((Border)tb).Child = tb1;
                
            }
            else
            {
                // Without a background the text uses an outlined text block with a white fill and
                // a 1-pixel stroke; the colour arguments are ignored on this path.
                tb = new PELLERIX.Controls.OutlinedTextBlock();
                ((PELLERIX.Controls.OutlinedTextBlock)tb).Text = text;
                ((PELLERIX.Controls.OutlinedTextBlock)tb).TextWrapping = TextWrapping.Wrap;
                ((PELLERIX.Controls.OutlinedTextBlock)tb).Fill = Brushes.White;
                ((PELLERIX.Controls.OutlinedTextBlock)tb).StrokeThickness = 1;
                ((PELLERIX.Controls.OutlinedTextBlock)tb).FontWeight = FontWeights.Bold;
                ((PELLERIX.Controls.OutlinedTextBlock)tb).FontSize = fontsize;
                ((PELLERIX.Controls.OutlinedTextBlock)tb).TextAlignment = TextAlignment.Center;

            }

            // Measuring against 1024 x 1024 gives wrapping text a maximum width of 1024 to wrap
            // at.
            System.Windows.Size infinitySize = new System.Windows.Size(1024, 1024);
            tb.Measure(infinitySize);
            // Rounds the measured size up to a multiple of 4: a desired width of 37.2 gives 37.2/4
            // + 0.5 = 9.8, which rounds to 10, so the width becomes 40; a width of exactly 40
            // gives 10.5, which Math.Round (to even) makes 10, so the width stays 40.
            Rect r = new Rect(0, 0, ((int)Math.Round(tb.DesiredSize.Width / 4.0 + 0.5) * 4), ((int)Math.Round(tb.DesiredSize.Height / 4.0 + 0.5) * 4));
            tb.Arrange(r);

            MemoryStream ms = new MemoryStream();

            var encoder = new PngBitmapEncoder();
            // The capture uses the rounded size, so the bitmap can be slightly larger than the
            // text, with transparent margins.
            encoder.Frames.Add(BitmapFrame.Create(CreateBitmapFromVisual(tb, 96.0, 96.0, r.Width, r.Height)));
            encoder.Save(ms);
            ms.Position = 0;

            System.Drawing.Bitmap convertedbm;
            // The decoded bitmap is copied so the MemoryStream can be disposed without
            // invalidating the returned image.
            using (System.Drawing.Bitmap decoded = new System.Drawing.Bitmap(ms))
                convertedbm = new System.Drawing.Bitmap(decoded);
            ms.Dispose();

            return convertedbm;
            }
            catch (Exception ex)
            {
            }
            return null;
        }
    }
}
