/*
 * Wraps an online RaceUser by copying its identity fields, plus a flag saying whether the view is
 * used inside a race. AvatarImage is built lazily: it always starts with a placeholder portrait.
 * When the user has an avatar, the image is requested through the data services, with
 * setAvatarImage as the callback. AvatarReady later swaps the downloaded image into the same Image
 * instance. The size is 25 by 30 in a race and 50 by 60 otherwise.
 */
using InTheHand.Net.Sockets;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using GARVATRO.OnlineClient;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PELLERIX.Controls;
using System.IO;

namespace GARVATRO
{
    /// <summary>
    /// RaceUser with additional properties (Avatar preview)
    /// </summary>
    public class RaceUserView:RaceUser
    {
        private bool _inRace = false;
        private Image _avatar = null;

        public RaceUserView(GARVATRO.OnlineClient.RaceUser ru, bool inRace)
        {
            this.Username = ru.Username;
            this.Avatar = ru.Avatar;
            this.TeamShortName = ru.TeamShortName;
            this.TeamID = ru.TeamID;
            this.id = ru.id;

            _inRace = inRace;
        }

        public Image AvatarImage
        {
            get 
            {
                // Built once; later reads return the same instance, which AvatarReady updates.
                if (_avatar == null)
                {
                    // Users without an avatar only get the placeholder image.
                    if (Avatar == null || Avatar == "")
                    {
                        _avatar = new Image();
                        _avatar.Source = new BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                    }
                    else if (Avatar.Substring(Avatar.Length - 4).ToLower() == ".gif")
                    {
                        _avatar = new AnimatedImage();
                        _avatar.Source = new BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                        // Passes 25 and 30 in a race, or 50 and 60 otherwise: the same pair used
                        // for MaxWidth and MaxHeight below.
                        GARVATROModel.Instance.DataModel.Services.getAvatar(this, (int)id, _inRace ? 25 : 50, _inRace ? 30 : 60, Avatar, GARVATROModel.Instance.OnlineView.GroupControl.setAvatarImage);
                    }
                    else
                    {
                        _avatar = new Image();
                        _avatar.Source = new BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                        GARVATROModel.Instance.DataModel.Services.getAvatar(this, (int)id, _inRace ? 25 : 50, _inRace ? 30 : 60, Avatar, GARVATROModel.Instance.OnlineView.GroupControl.setAvatarImage);
                    }

                    _avatar.MaxHeight = _inRace ? 30 : 60;
                    _avatar.MaxWidth = _inRace ? 25 : 50;
                }
                return _avatar;
            }
        }

        public void AvatarReady(MemoryStream ms)
        {
            try
            {
                // Rewinds the stream so decoding starts at the first byte.
                ms.Position = 0;
                if (_avatar is AnimatedImage)
                {
                    // The bytes are copied into a new stream because ms is disposed at the end of
                    // this method, and a System.Drawing.Bitmap needs its stream to stay open while
                    // it is in use.
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(new MemoryStream(ms.ToArray()));
                    (_avatar as AnimatedImage).AnimatedBitmap = bitmap;
                    (_avatar as AnimatedImage).StartAnimate();
                }
                else
                {
                    // Frames.Single throws if the image has more or fewer than one frame. That
                    // exception, like any decoding failure, is caught and only traced, so the
                    // placeholder stays.
                    BitmapDecoder bitmapDecoder = BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                    WriteableBitmap wb = new WriteableBitmap(bitmapDecoder.Frames.Single());
                    // Freezing makes the bitmap immutable, so it can be shared across threads.
                    wb.Freeze();
                    _avatar.Source = wb;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("RaceUserView::AvatarReader: " + ex.Message);
            }
            // Runs after both success and failure, so this method always disposes the stream it
            // was given.
            ms.Dispose();
        }
    }

}
