/*
 * Shows a System.Drawing bitmap in a WPF Image by copying its current frame into a frozen
 * BitmapSource. For animated bitmaps, ImageAnimator reports frame changes on its own thread. Each
 * report is queued to the dispatcher, which advances the frame and copies it again. The _animating
 * flag keeps the handler registered at most once, and replacing the bitmap or unloading the
 * control unregisters it first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PELLERIX.Controls
{
    /// <summary>
    /// An Image that plays an animated System.Drawing bitmap (GIF avatars, smilies). Setting
    /// AnimatedBitmap shows its first frame; StartAnimate plays the frames at the GIF's own timing
    /// until the control is unloaded. A still bitmap is simply shown.
    /// </summary>
    public class AnimatedImage : System.Windows.Controls.Image
    {
        private Bitmap _bitmap;
        private bool _animating;

        public AnimatedImage()
        {
            Unloaded += (s, e) => StopAnimate();
        }

        public Bitmap AnimatedBitmap
        {
            get { return _bitmap; }
            set
            {
                // Stops before the field changes, so ImageAnimator.StopAnimate receives the bitmap
                // the handler was registered for.
                StopAnimate();
                _bitmap = value;
                showFrame();
            }
        }

        public void StartAnimate()
        {
            // A single-frame bitmap keeps the frame the setter already showed.
            if (_bitmap == null || _animating || !ImageAnimator.CanAnimate(_bitmap))
                return;
            _animating = true;
            ImageAnimator.Animate(_bitmap, frameChanged);
        }

        private void StopAnimate()
        {
            if (!_animating)
                return;
            _animating = false;
            ImageAnimator.StopAnimate(_bitmap, frameChanged);
        }

        private void frameChanged(object sender, EventArgs e)
        {
            // called on the animator's thread
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The queued call can run after StopAnimate or after a bitmap change, so the state
                // is checked again on the UI thread.
                if (!_animating || _bitmap == null)
                    return;
                ImageAnimator.UpdateFrames(_bitmap);
                showFrame();
            }));
        }

        private void showFrame()
        {
            Source = _bitmap == null ? null : toSource(_bitmap);
        }

        private static BitmapSource toSource(Bitmap bmp)
        {
            Rectangle rc = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData data = bmp.LockBits(rc, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // Bgra32 matches the in-memory byte order of 32bpp ARGB. For example, a 40x30
                // frame has stride 160 and a 4800-byte buffer.
                BitmapSource src = BitmapSource.Create(bmp.Width, bmp.Height, 96, 96, PixelFormats.Bgra32, null,
                    data.Scan0, data.Stride * bmp.Height, data.Stride);
                src.Freeze();
                return src;
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
    }
}
