/*
 * Draws a course thumbnail centred in the control, and shows a static icon chosen by course type
 * until the thumbnail bytes arrive. Setting Item drops the cached bytes and the decoded image. If
 * a request was pending, it also removes the old item from CourseThumbRenderer, then asks for a
 * redraw. OnRender decodes the held bytes once into a frozen ImageSource. While no bytes are held,
 * it queues the item with onRendererCallback and sets isQueued so the item is queued only once.
 * The callback stores the bytes and invalidates the control, which leads back into OnRender for
 * decoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GARVATRO.Database;
using GARVATRO.CourseManager;
using System.IO;
using System.Windows.Media.Imaging;
using CourseTypes = GARVATRO.Database.Common.CourseType;


namespace GARVATRO.Controls
{
    public class CourseThumbImage : Control
    {
        #region Dependency Properties

        /// <summary>
        /// Clearing both imageSource and image makes the next OnRender decode or request for the
        /// new item. The pending request was made for the old item, so it is removed using
        /// e.OldValue before the flag is reset.
        /// </summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register("Item", typeof(CourseTreeItem), typeof(CourseThumbImage), 
            new PropertyMetadata(null, (o,e) =>
            {
                var c = o as CourseThumbImage;
                c.imageSource = null;
                c.image = null;
                if(c.isQueued)
                {
                    if(e.OldValue != null) CourseThumbRenderer.Remove(e.OldValue as CourseTreeItem);
                    c.isQueued = false;
                }
                c.InvalidateVisual();
            }));

        #endregion


        #region Public Properties

        public CourseTreeItem Item { get { return (CourseTreeItem)GetValue(ItemProperty); } set { SetValue(ItemProperty, value); } }

        #endregion

        #region Public Fields

        /// <summary>
        /// Fallback icons shared by every instance. One left null means nothing is drawn for those
        /// course types while no thumbnail is held.
        /// </summary>
        public static ImageSource worldImage = null;
        public static ImageSource camImage = null;
        public static ImageSource powerImage = null;
        public static ImageSource pulseImage = null;

        #endregion


        #region Private Fields

        /// <summary>
        /// imageSource caches the decoded thumbnail and image holds the encoded bytes from the
        /// renderer callback. Both are reset together when Item changes.
        /// </summary>
        private ImageSource imageSource = null;
        private byte[] image = null;
        /// <summary>
        /// True while a request for the current Item is outstanding, so repeated redraws do not
        /// queue it again.
        /// </summary>
        bool isQueued = false;

        #endregion

        #region Public Methods

        public CourseThumbImage()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// An empty or null result keeps the icon. A result for an item other than the current Item
        /// is ignored. Otherwise isQueued is cleared, so a later render pass will enqueue the item
        /// again if no bytes are held.
        /// </summary>
        void onRendererCallback(CourseTreeItem item,byte[] img)
        {
            if(item != Item) return;
            if(img != null && img.Length > 0)
            {
                image = img;

                InvalidateVisual();
            }
            isQueued = false;
        }


        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }


        /// <summary>
        /// Keeps the pixel size and format but sets 96 DPI on both axes, so DrawImage sizes the
        /// image one unit per pixel. For example, a 200x100 bitmap at 192 DPI would measure 100x50
        /// units, and after conversion it measures 200x100.
        /// </summary>
        public static BitmapSource ConvertBitmapTo96DPI(WriteableBitmap bitmapImage)
        {

            double dpi = 96;
            int width = bitmapImage.PixelWidth;
            int height = bitmapImage.PixelHeight;
            int stride = width * bitmapImage.Format.BitsPerPixel;
            byte[] pixelData = new byte[stride * height];
            bitmapImage.CopyPixels(pixelData, stride, 0);

            return BitmapSource.Create(width, height, dpi, dpi, bitmapImage.Format, null, pixelData, stride);
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            // Any exception while decoding or drawing is swallowed. imageSource then stays null
            // while the bytes stay held, so the next render pass tries decoding again.
            try
            {
                ImageSource image = null;


                if(Item != null)
                {
                    if(this.image != null)
                    {
                        if(imageSource == null)
                        {
                            // Decoding happens only on the first pass after bytes arrive; later
                            // passes reuse imageSource. Frames.Single throws unless the data holds
                            // exactly one frame.
                            MemoryStream ms = new MemoryStream(this.image);

                            WriteableBitmap b = new WriteableBitmap(BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single());


                            if(b.DpiX != 96 ||
                                b.DpiY != 96)
                            {
                                imageSource = ConvertBitmapTo96DPI(b);
                            }
                            else
                            {
                                imageSource = b;
                            }

                            // Freezing makes the bitmap read-only. The stream is disposed only
                            // after the WriteableBitmap has been built from the decoded frame.
                            imageSource.Freeze();
                            ms.Dispose();
                        }
                        image = imageSource;
                    }
                    else
                    {
                        // With no bytes yet, the item is requested once, and the course-type icon
                        // is drawn while the request is pending.
                        if(!isQueued)
                        {
                            CourseThumbRenderer.Enqueue(Item, onRendererCallback);
                            isQueued = true;
                        }

                        var c = Item.Item;
                        // Pulse courses use pulseImage. Fitness, distance, brake, watt, program
                        // and rower courses use powerImage. Height-profile and route-network
                        // courses use camImage when HasRLV is set, otherwise worldImage. Other
                        // types draw nothing.
                        if(c.CourseType == CourseTypes.ctPulse)
                        {
                            if(pulseImage != null) image = pulseImage;
                        }
                        else if(c.CourseType == CourseTypes.ctFitness || c.CourseType == CourseTypes.ctPowerDistance || c.CourseType == CourseTypes.ctSpeedDistance ||
                            c.CourseType == CourseTypes.ctBrakeLevel || c.CourseType == CourseTypes.Watt || c.CourseType == CourseTypes.Program ||
                            c.CourseType == CourseTypes.Rower)
                        {
                            if(powerImage != null)image = powerImage;
                        }
                        else if(c.CourseType == CourseTypes.ctHeightProfile || c.CourseType == CourseTypes.ctRouteNetwork || c.CourseType == CourseTypes.ctHeightProfile2)
                        {
                            if(c.HasRLV)
                            {
                                if(camImage != null) image = camImage;
                            }
                            else
                            {
                                if(worldImage != null)image = worldImage;
                            }
                        }
                    }
                }
                if(image != null)
                {
                    // The image is centred using Width and Height. For example, Width 100 and an
                    // image 60 wide give x = (100 - 60) / 2 = 20.
                    drawingContext.DrawImage(image, new Rect((Width - image.Width) / 2, (Height - image.Height) / 2, image.Width, image.Height));
                }
            }
            catch(Exception)
            {
            }
        }

        #endregion
    }
}
