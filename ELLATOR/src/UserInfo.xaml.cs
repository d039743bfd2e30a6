/*
 * Shows the signed-in user's panel with the next races and the avatar, bound to the shared model.
 * Changes reported by the services object drive it. A NextRaces change reloads the race list. An
 * OwnUser change removes the current avatar image and, when the user has an avatar, adds a new
 * one, which the services fill through the setAvatarImage callback. Hyperlinks open through the
 * shell, the advertisement expander stores its state in the configuration, and the sync button
 * starts a sync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using GARVATRO.Database;
using System.Diagnostics;
using GARVATRO.DataModel;


using GARVATRO.Controls;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für UserInfo.xaml
    /// </summary>
    public partial class UserInfo : UserControl
    {
        #region Member
        /// <summary>
        /// Avatar control currently in the grid, or null when no user or avatar is shown.
        /// setAvatarImage fills whichever control is here when it runs.
        /// </summary>
        private System.Windows.Controls.Image avatarImage;
        #endregion

        #region Constructor
        public UserInfo()
        {
            InitializeComponent();
            // The whole model is the data context, so XAML bindings start at GARVATROModel.Instance.
            this.DataContext = GARVATROModel.Instance;

            this.Loaded += new RoutedEventHandler(UserInfo_Loaded);
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += new PropertyChangedEventHandler(Services_PropertyChanged);
        }
        #endregion

        #region Events
        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NextRaces")
            {
                // Clearing ItemsSource first makes the list rebuild even when NextRaces still
                // returns the same collection instance.
                lbNextRaces.ItemsSource = null;
                lbNextRaces.ItemsSource = GARVATROModel.Instance.DataModel.Services.NextRaces;
            }
            else if(e.PropertyName=="OwnUser")
            {
                if (GARVATROModel.Instance.DataModel.Services.OwnUser == null)
                {
                    if (avatarImage != null)
                    {
                        gridUserInfo.Children.Remove(avatarImage);
                        avatarImage = null;
                    }
                }
                else
                {
                    // The previous avatar is removed before a new one is built, so a user change
                    // never leaves two images in the grid.
                    if (avatarImage != null)
                    {
                        gridUserInfo.Children.Remove(avatarImage);
                        avatarImage = null;
                    }
                    if(GARVATROModel.Instance.DataModel.Services.OwnUser.Avatar == null || GARVATROModel.Instance.DataModel.Services.OwnUser.Avatar == "")
                    {
                        gridUserInfo.Children.Remove(avatarImage);
                        avatarImage = null;
                    }
                    else
                    {
            // A .gif extension in any letter case gets an animated image so its frames play; every
            // other extension gets a still image.
            if (GARVATROModel.Instance.DataModel.Services.OwnUser.Avatar.Substring(GARVATROModel.Instance.DataModel.Services.OwnUser.Avatar.Length-4).ToLower() == ".gif" )
            {
                avatarImage = new PELLERIX.Controls.AnimatedImage();
            }
            else
            {
                avatarImage = new Image();
            }

                        // Requests the avatar at up to 100 by 120 pixels. The image is placed in
                        // row 1 right after the request, and its picture arrives through
                        // setAvatarImage.
                        GARVATROModel.Instance.DataModel.Services.getAvatar(this, GARVATROModel.Instance.DataModel.Services.OwnUser.ID, 100, 120,
                            GARVATROModel.Instance.DataModel.Services.OwnUser.Avatar, setAvatarImage);
						avatarImage.MaxHeight = 120;
						avatarImage.MaxWidth = 100;
                        Grid.SetRow(avatarImage, 1);
                        gridUserInfo.Children.Add(avatarImage);
                    }
                }
            }
        }
        /// <summary>
        /// Takes ownership of the stream and disposes it, even when decoding fails; an animated
        /// bitmap keeps the stream open because it reads frames from it later.
        /// </summary>
        public void setAvatarImage(Object User, System.IO.MemoryStream ms)
        {
            try
            {
                ms.Position = 0;
                if (avatarImage is PELLERIX.Controls.AnimatedImage)
                {
                    System.Drawing.Bitmap b = new System.Drawing.Bitmap(ms);
                    (avatarImage as PELLERIX.Controls.AnimatedImage).AnimatedBitmap = b;
                    (avatarImage as PELLERIX.Controls.AnimatedImage).StartAnimate();
                    return;
                }
                else
                {
                    // Exactly one frame is decoded, so an image with several frames throws and is
                    // only traced. WriteableBitmap copies the pixels, so the stream can be
                    // disposed below, and Freeze makes the bitmap read-only.
                    WriteableBitmap b = new WriteableBitmap(BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single());
                    b.Freeze();
                    avatarImage.Source = b;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("UserInfo::setAvatarImage: " + ex.Message);
            }
            ms.Dispose();
        }
        private void UserInfo_Loaded(object sender, RoutedEventArgs e)
        {
            lbNextRaces.ItemsSource = GARVATROModel.Instance.DataModel.Services.NextRaces;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception) { }
            e.Handled = true;
        }

        private void exAd_Expanded(object sender, RoutedEventArgs e)
        {
            // The expander state is kept in the configuration, so the advertisement stays open or
            // closed as the user left it.
            GARVATROModel.Instance.Configuration.ShowAdvertisement = true;
        }

        private void exAd_Collapsed(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.Configuration.ShowAdvertisement = false;
        }

        private void btSyncUser_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btSyncUser_Click_1(object sender, RoutedEventArgs e)
        {
            // Starts a sync through the shared sync manager.
            GARVATROModel.Instance.SyncManager.DoSync();
        }

        #endregion

    }
}
