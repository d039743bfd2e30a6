/*
 * Gives a read-only view of a pinboard message, either wrapping a group message or building one
 * from a team message, and adds a lazily loaded author avatar. The ID, group ID, author, date and
 * text properties simply forward to the wrapped message. The first read of Avatar shows a bundled
 * placeholder and, if the author has an avatar name, requests the picture at 50 by 60 through the
 * services, passing this object and the group control's setAvatarImage callback. AvatarReady then
 * decodes the returned stream into the image.
 */
using System;
using System.Linq;
using EvvoVan.Group;
using System.Windows.Media.Imaging;

namespace GARVATRO
{
    public class PinboardMessageView
    {
        /// <summary>
        /// Holds all of the message data. A team message is converted into this group type so that
        /// both sources share the same properties.
        /// </summary>
        private PinboardMessage _intern;
        private System.Windows.Controls.Image _avatar = null;

        public PinboardMessageView(EvvoVan.Group.PinboardMessage pm)
        {
            _intern = pm;
        }

        public PinboardMessageView(EvvoVan.Team.TeamPinboardMessage pm)
        {
            _intern = new EvvoVan.Group.PinboardMessage();
            _intern.Author = new EvvoVan.Group.UserObject();
            _intern.Author.Avatar = pm.Author.Avatar;
            _intern.Author.ID = pm.Author.ID;
            _intern.Author.Name = pm.Author.Name;
            _intern.Author.Username = pm.Author.Username;
            // The team ID is stored as the group ID, so for team messages the GroupID property
            // returns the team's ID.
            _intern.GroupID = pm.TeamID;
            _intern.ID = pm.ID;
            _intern.Message = pm.Message;
            _intern.PublishDate = pm.PublishDate;
        }

        public long ID
        {
            get { return _intern.ID; }
        }

        public long GroupID
        {
            get { return _intern.GroupID; }
        }

        public EvvoVan.Group.UserObject Author
        {
            get { return _intern.Author; }
        }

        public DateTime PublishDate
        {
            get { return _intern.PublishDate; }
        }

        public string Message
        {
            get { return _intern.Message; }
        }

        public System.Windows.Controls.Image Avatar
        {
            get
            {
                if (_avatar == null)
                {
                    // An empty or missing avatar name gets only the placeholder, and no download
                    // is requested.
                    if (Author.Avatar == null || Author.Avatar == "")
                    {
                        _avatar = new System.Windows.Controls.Image();
                        _avatar.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                    }
                    else
                    {
                        // A case-insensitive ".gif" ending selects an AnimatedImage. Any other
                        // ending gets a plain Image.
                        if (Author.Avatar.Substring(Author.Avatar.Length - 4).ToLower() == ".gif")
                        {
                            _avatar = new PELLERIX.Controls.AnimatedImage();
                        }
                        else
                        {
                            _avatar = new System.Windows.Controls.Image();
                        }
                        _avatar.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                        // This object is passed to the services along with the group control's
                        // callback, so the downloaded picture can later arrive through
                        // AvatarReady.
                        GARVATROModel.Instance.DataModel.Services.getAvatar(this, Author.ID, 50, 60, Author.Avatar, new DataModel.AvatarImage(GARVATROModel.Instance.OnlineView.GroupControl.setAvatarImage));
                    }
                    // The display size is capped at 50 wide by 60 high, the same size that was
                    // requested.
                    _avatar.MaxHeight = 60;
                    _avatar.MaxWidth = 50;
                }

                return _avatar;
            }
        }

        /// <summary>
        /// Receives the downloaded avatar bytes. This method disposes the stream, even when
        /// decoding fails, unless an animated GIF bitmap keeps it, so callers must not use it afterwards.
        /// </summary>
        public void AvatarReady(System.IO.MemoryStream ms)
        {
            try
            {
                // Because we are about to treat the stream a second time,
                // reset the position to 0, or else it would look like an empty stream.
                ms.Position = 0;
                if (_avatar is PELLERIX.Controls.AnimatedImage)
                {
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms);
                    (_avatar as PELLERIX.Controls.AnimatedImage).AnimatedBitmap = bmp;
                    (_avatar as PELLERIX.Controls.AnimatedImage).StartAnimate();
                    // The bitmap reads its frames from the stream, so the stream stays open.
                    return;
                }
                else
                {
                    // Exactly one frame is expected. Freezing makes the bitmap read-only and
                    // usable from any thread.
                    WriteableBitmap bmp = new WriteableBitmap(BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single());
                    bmp.Freeze();

                    _avatar.Source = bmp;
                }
            }
            catch (Exception ex)
            {
                // A decoding failure is only traced, and the placeholder image stays in place.
                System.Diagnostics.Trace.WriteLine("GroupControl::AvatarReader: " + ex.Message);
            }
            // Reached for static images and after a caught exception. The animated branch returns
            // before this point.
            ms.Dispose();
        }
    }
}
