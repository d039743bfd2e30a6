/*
 * Wraps a group member, copied from either a group member or a team member, and adds a lazily
 * built avatar image for display. The first read of Avatar creates the image with a bundled
 * portrait placeholder. If the user has an avatar name, it also asks the services to fetch that
 * picture at 50 by 60, passing this object and the group control's setAvatarImage callback.
 * AvatarReady then puts the downloaded bytes into the image and disposes the stream.
 */
using System;
using System.Linq;
using EvvoVan.Group;
using System.Windows.Media.Imaging;

namespace GARVATRO
{
    // Wrapper class for profile of the users
    public class GroupMemberView : GroupMember
    {
        /// <summary>
        /// Created on the first Avatar read and reused afterwards, so each member requests its
        /// avatar download at most once.
        /// </summary>
        private System.Windows.Controls.Image _avatar = null;

        public GroupMemberView(EvvoVan.Group.GroupMember gm)
        {
            this.MemberID = gm.MemberID;
            this.User = gm.User;
            this.JoinDate = gm.JoinDate;
            this.MembershipAgreed = gm.MembershipAgreed;
        }

        public GroupMemberView(EvvoVan.Team.TeamMember tm)
        {
            this.MemberID = tm.ID;
            // Only ID, Name, Username and Avatar are copied from the team member's user into a new
            // group UserObject.
            this.User = new EvvoVan.Group.UserObject();
            this.User.ID = tm.User.ID;
            this.User.Name = tm.User.Name;
            this.User.Username = tm.User.Username;
            this.User.Avatar = tm.User.Avatar;
            this.JoinDate = tm.JoinDate;
            this.MembershipAgreed = tm.MembershipAgreed;
        }

        public System.Windows.Controls.Image Avatar
        {
            get
            {
                if (_avatar == null)
                {
                    if (User.Avatar == null || User.Avatar == "")
                    {
                        _avatar = new System.Windows.Controls.Image();
                        _avatar.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                    }
                    else
                    {
                        // The last four characters are compared in lower case. For example,
                        // "me.GIF" becomes ".gif" and gets an AnimatedImage, while "me.png" gets a
                        // plain Image.
                        if (User.Avatar.Substring(User.Avatar.Length - 4).ToLower() == ".gif")
                        {
                            _avatar = new PELLERIX.Controls.AnimatedImage();
                        }
                        else
                        {
                            _avatar = new System.Windows.Controls.Image();
                        }
                        // The placeholder stays visible until AvatarReady replaces it with the
                        // downloaded picture.
                        _avatar.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                        GARVATROModel.Instance.DataModel.Services.getAvatar(this, User.ID, 50, 60, User.Avatar, new DataModel.AvatarImage(GARVATROModel.Instance.OnlineView.GroupControl.setAvatarImage));
                    }
                    // The display size is capped at 50 wide by 60 high, the same size that was
                    // requested from the services.
                    _avatar.MaxHeight = 60;
                    _avatar.MaxWidth = 50;
                }

                return _avatar;
            }
        }
          
        public void AvatarReady(System.IO.MemoryStream ms)
        {
            try
            {
                // Because we are about to treat the stream a second time,
                // reset the position to 0, or else it would look like an empty stream.
                ms.Position = 0;
                if (_avatar is PELLERIX.Controls.AnimatedImage)
                {
                    // The bytes are copied into a new stream with ToArray, so the Bitmap does not
                    // depend on ms, which is disposed at the end of this method.
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(new System.IO.MemoryStream(ms.ToArray()));
                    (_avatar as PELLERIX.Controls.AnimatedImage).AnimatedBitmap = bmp;
                    (_avatar as PELLERIX.Controls.AnimatedImage).StartAnimate();
                }
                else
                {
                    // Single() needs exactly one decoded frame, otherwise it throws and the catch
                    // keeps the placeholder. Freezing makes the bitmap read-only so it can be used
                    // across threads.
                    WriteableBitmap bmp = new WriteableBitmap(BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single());
                    bmp.Freeze();

                    _avatar.Source = bmp;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GroupMemberView::AvatarReader: " + ex.Message);
            }
            // This runs after the try and catch, so the stream is disposed both on success and
            // after a logged failure.
            ms.Dispose();
        }
    }
}
