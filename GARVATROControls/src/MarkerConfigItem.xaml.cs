/*
 * Shows and edits one marker, which has a small image and a 2D image. Each image comes from a file
 * path or from an in-memory bitmap set by a loaded set, a pick or an edit. The bitmap takes
 * priority over the path in the getters, in Save and in every display load. The thumbnail is drawn
 * on load, and the full images only while the open toggle is checked. Picking and editing scale
 * the result to 24×24 or 256×256, and Delete passes the item's own number to the parent through
 * ItemDelete.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace GARVATRO.Controls
{
    public partial class MarkerConfigItem : UserControl
    {
        /// <summary>
        /// Source file paths set by Create; an empty string means no file.
        /// </summary>
        string pathSmall="";
        string path2D="";
        /// <summary>
        /// Images replaced in memory; when set, they override the paths.
        /// </summary>
        System.Drawing.Bitmap newBitmapSmall=null;
        System.Drawing.Bitmap newBitmap2D = null;
        /// <summary>
        /// The 1-based position shown in the label; the parent keeps it equal to the list index
        /// plus one.
        /// </summary>
        int posNum = 0;

        public MarkerConfigItem()
        {
            InitializeComponent();

            Loaded += MarkerConfigItem_Loaded;
        }

        void MarkerConfigItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The thumbnail is drawn when the control loads, after Create has set the path or
            // bitmap.
            loadThumb();
        }

        public int PositionNumber
        {
            get { return posNum; }
            set
            {
                posNum = value;
                lbPosition.Content = String.Format("{0}.", posNum);
            }
        }

        #region Delete event

        public delegate void MarkerConfigItemDeleteHandler(int PositionNumber);
        /// <summary>
        /// Raised with the item's current number; the handler removes the item from its list.
        /// </summary>
        public event MarkerConfigItemDeleteHandler ItemDelete;

        #endregion

        /// <summary>
        /// Builds an item backed by files; the paths are only stored here, and the images are read
        /// when shown or saved.
        /// </summary>
        public static MarkerConfigItem Create(int number, string pSmall, string p2D)
        {
            MarkerConfigItem result = new MarkerConfigItem();
            result.PositionNumber = number;
            result.pathSmall = pSmall;
            result.path2D = p2D;

            return result;
        }

        /// <summary>
        /// Builds an item backed by bitmaps, which it keeps and later shows or saves.
        /// </summary>
        public static MarkerConfigItem Create(int number, System.Drawing.Bitmap bSmall, System.Drawing.Bitmap b2D)
        {
            MarkerConfigItem result = new MarkerConfigItem();
            result.PositionNumber = number;
            result.newBitmapSmall = bSmall;
            result.newBitmap2D = b2D;

            return result;
        }

        /// <summary>
        /// Returns the in-memory bitmap if there is one, else a new bitmap read from pathSmall,
        /// else null; a missing or unreadable file also gives null.
        /// </summary>
        public System.Drawing.Bitmap getSmallBitmap()
        {
            if (newBitmapSmall != null)
                return newBitmapSmall;

            if (pathSmall != "")
                try
                {
                    // Reading the bytes first leaves the file unlocked, so Save can later delete
                    // or move it.
                    return new System.Drawing.Bitmap(new MemoryStream(File.ReadAllBytes(pathSmall)));
                }
                catch (Exception) { }
            
            return null;
        }

        public System.Drawing.Bitmap get2DBitmap()
        {
            if (newBitmap2D != null)
                return newBitmap2D;

            if (path2D != "")
                try
                {
                    return new System.Drawing.Bitmap(new MemoryStream(File.ReadAllBytes(path2D)));
                }
                catch (Exception) 
                { }

            return null;
        }

        /// <summary>
        /// Writes each image to its numbered target. An in-memory bitmap is saved over the target,
        /// the small image as PNG and the 2D image as TIFF. Otherwise, if the target differs from
        /// the source path, the target is deleted and the source file moved there; an empty source
        /// just clears the target. When target and source are equal, nothing changes. The first
        /// failure is traced and ends the save, so a failure on the small image also skips the 2D
        /// image.
        /// </summary>
        public void Save(string pSmall, string p2D)
        {
            try
            {
                if (newBitmapSmall != null)
                    newBitmapSmall.Save(pSmall, System.Drawing.Imaging.ImageFormat.Png);
                else if (pSmall != pathSmall)
                {
                    if (pSmall != "")
                        File.Delete(pSmall);
                    if (pathSmall != "")
                        File.Move(pathSmall, pSmall);
                }
                if (newBitmap2D != null)
                    newBitmap2D.Save(p2D, System.Drawing.Imaging.ImageFormat.Tiff);
                else if (p2D != path2D)
                {
                    if (p2D != "")
                        File.Delete(p2D);
                    if (path2D != "")
                        File.Move(path2D, p2D);
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("MarkerConfigItem::Save: "+exc.Message);
            }
        }

        private void loadThumb()
        {
            try
            {
                if (newBitmapSmall != null)
                {
                    // GetHbitmap creates a GDI handle that the BitmapSource is built from; the
                    // handle is deleted right after, and freezing makes the source usable across
                    // threads.
                    IntPtr h_bitmap = newBitmapSmall.GetHbitmap();
                    BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(h_bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    bs.Freeze();
                    imThumb.Source = bs;
                    PELLERIX.Common.Helper.DeleteObject(h_bitmap);
                }
                else if (pathSmall != "")
                {
                    // The image is read whole from the file when it loads, so it shows the file's
                    // contents then, not later changes, and does not hold the file open for Save.
                    BitmapFrame bi = BitmapFrame.Create(new Uri(pathSmall, UriKind.Absolute), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    imThumb.Source = bi;
                }
            }
            catch (Exception) { }
        }

        private void loadSmall()
        {
            try
            {
                if (newBitmapSmall != null)
                {
                    IntPtr h_bitmap = newBitmapSmall.GetHbitmap();
                    BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(h_bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    bs.Freeze();
                    imSmall.Source = bs;
                    PELLERIX.Common.Helper.DeleteObject(h_bitmap);
                }
                else if (pathSmall != "")
                {
                    BitmapFrame bi = BitmapFrame.Create(new Uri(pathSmall, UriKind.Absolute), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    imSmall.Source = bi;
                }
            }
            catch (Exception) { }
        }

        private void load2D()
        {
            try
            {
                if (newBitmap2D != null)
                {
                    IntPtr h_bitmap = newBitmap2D.GetHbitmap();
                    BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(h_bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    bs.Freeze();
                    im2D.Source = bs;
                    PELLERIX.Common.Helper.DeleteObject(h_bitmap);
                }
                else if (path2D != "")
                {
                    BitmapFrame bi = BitmapFrame.Create(new Uri(path2D, UriKind.Absolute), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    im2D.Source = bi;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Full-size images are loaded only while the toggle is checked and released when it is
        /// unchecked.
        /// </summary>
        private void btOpen_Checked(object sender, RoutedEventArgs e)
        {
            loadSmall();
            load2D();
        }

        private void btOpen_Unchecked(object sender, RoutedEventArgs e)
        {
            imSmall.Source = null;
            im2D.Source = null;
        }

        private void btChangeSmall_Click(object sender, RoutedEventArgs e)
        {
            // Editing needs an existing image; with none, the select button must be used first.
            if (pathSmall != "" || newBitmapSmall != null)
                if (changeMarker(pathSmall,ref newBitmapSmall,24,24))
                {
                    loadSmall();
                    loadThumb();
                }
        }

        private void btSelectSmall_Click(object sender, RoutedEventArgs e)
        {
            if (selectMarker(ref newBitmapSmall, 24, 24))
            {
                loadSmall();
                loadThumb();
            }
        }

        private void btChange2D_Click(object sender, RoutedEventArgs e)
        {
            if (path2D != "" || newBitmap2D != null)
                if (changeMarker(path2D, ref newBitmap2D, 256, 256))
                    load2D();
        }

        private void btSelect2D_Click(object sender, RoutedEventArgs e)
        {
            if (selectMarker(ref newBitmap2D, 256, 256))
                load2D();
        }

        /// <summary>
        /// Lets the user pick an image file. If its size differs from w×h, the image is drawn
        /// stretched into a new 32-bit ARGB bitmap of w×h, so a 48×32 file becomes 24×24 for the
        /// small image. bitmap is replaced only on success; on failure an error is shown and it
        /// keeps its old value.
        /// </summary>
        private bool selectMarker(ref System.Drawing.Bitmap bitmap, int w, int h)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = (string)Application.Current.Resources["FileFilter_Images"];
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    System.Drawing.Bitmap b = new System.Drawing.Bitmap(ofd.FileName);
                    if (b.Width!=w || b.Height!=h)
                    {
                        System.Drawing.Bitmap b1 = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b1);
                        g.DrawImage(b, 0, 0, w, h);
                        b = b1;
                    }

                    bitmap = b;
                }
                catch (Exception ex)
                {
                    MessageBoxControl.ShowError(ex.Message);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the current image to a fixed temp PNG, opens it with the shell's edit verb, and
        /// waits for the editor to exit. It then reads the file back and scales it to w×h in the
        /// same way as selectMarker.
        /// </summary>
        private bool changeMarker(string path, ref System.Drawing.Bitmap bitmap, int w, int h)
        {
            if (path != "" || bitmap!=null)
            {
                try
                {
                    string tmpFile = Path.GetTempPath();
                    tmpFile = Path.Combine(tmpFile, "_GARVATROMarker_.png");
                    // The temp file is deleted first because File.Copy below does not overwrite an
                    // existing file.
                    File.Delete(tmpFile);
                    if (bitmap != null)
                        bitmap.Save(tmpFile, System.Drawing.Imaging.ImageFormat.Png);
                    else if (path != "")
                        File.Copy(path, tmpFile);

                    Process proc = new Process();
                    proc.StartInfo.Verb = "edit";
                    proc.StartInfo.UseShellExecute = true;
                    proc.StartInfo.FileName = tmpFile;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    proc.Start();

                    ControlsModel.Instance.ShowWaiting(true, (string)Application.Current.Resources["Msg_WaitingForApplication"]);
                    // Polls every 100 ms and pumps pending messages between polls, so the window
                    // keeps painting while the external editor runs.
                    while (!proc.WaitForExit(100))
                        System.Windows.Forms.Application.DoEvents();
                    proc.Close();

                    // Read from a copy in memory, so the kept bitmap does not hold the temp file
                    // open and the next edit can delete it.
                    System.Drawing.Bitmap b = new System.Drawing.Bitmap(new MemoryStream(File.ReadAllBytes(tmpFile)));
                    if (b.Width != w || b.Height != h)
                    {
                        System.Drawing.Bitmap b1 = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b1);
                        g.DrawImage(b, 0, 0, w, h);
                        b = b1;
                    }

                    bitmap = b;
                    ControlsModel.Instance.ShowWaiting(false, "");
                }
                catch (Exception ex)
                {
                    MessageBoxControl.ShowError(ex.Message);
                    return false;
                }
                return true;
            }
            return false;
        }

        #region Delete

        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, the click does nothing.
            if (ItemDelete != null)
                ItemDelete(posNum);
        }

        #endregion
    }
}
