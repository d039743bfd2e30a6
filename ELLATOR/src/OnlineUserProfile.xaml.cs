/*
 * A WPF user control that lets the signed-in user edit their online profile inside a blocking
 * modal loop. ShowControl resets the fields, asks Services to load the profile and then waits in a
 * nested dispatcher frame. The frame ends when a close, abort, save or load-failure path sets
 * frame.Continue to false. Services_PropertyChanged binds the loaded profile and fetches its
 * avatar, with setAvatarImage as the callback. The avatar buttons only set shared fields
 * (avatarData, newAvatar, clearAvatar, takeAvatar), and btCreate_Click applies them when the user
 * saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PELLERIX.Controls;
using System.Diagnostics;
using PELLERIX.CommonPCL;
using EvvoVan.User;
using Microsoft.Win32;
using System.IO;
   


namespace GARVATRO
{
    public partial class OnlineUserProfile : UserControl
    {
        /// <summary>
        /// The nested frame ShowControl waits in; it is non-null only while the dialog is shown,
        /// and setting Continue to false ends the wait.
        /// </summary>
        private System.Windows.Threading.DispatcherFrame frame;

        private Image avatarImage;
        /// <summary>
        /// Path of a file chosen in btSelectAvatar_Click; on save it is uploaded when non-empty and
        /// clearAvatar is false.
        /// </summary>
        private string newAvatar="";
        /// <summary>
        /// Set by the delete button and cleared by choosing a file, so whichever of those two
        /// actions came last decides what happens on save.
        /// </summary>
        private bool clearAvatar = false;
        /// <summary>
        /// Raw bytes of the avatar now shown, whether downloaded or read from a chosen file; null
        /// after delete or a profile reload.
        /// </summary>
        private byte[] avatarData;
        /// <summary>
        /// Asks the save step to copy avatarData into the local user record; it only becomes true
        /// while avatarData is non-null.
        /// </summary>
        private bool takeAvatar = false;
        /// <summary>
        /// The loaded profile, edited through data binding; while it is null, saving skips every
        /// update and only closes the dialog.
        /// </summary>
        private UserProfileObject profile;

        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public OnlineUserProfile()
        {
            // The cast assumes Services derives from PropertyNotifyBase; the subscription lets
            // profile load results reach this control.
            InitializeComponent();

            ((PropertyNotifyBase)GARVATROModel.Instance.DataModel.Services).PropertyChanged += Services_PropertyChanged;
        }

        /// <summary>
        /// The template must supply PART_CloseButton and PART_Caption, since both are used right
        /// after lookup; the caption text comes from the resource lookup.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_OnlineUserProfile");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Closing through the template button ends the modal wait without saving anything.
        /// </summary>
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
                frame.Continue = false;
        }

       


        /// <summary>
        /// Three cases follow once UserProfile changes: no profile and not loading means failure
        /// (error shown, dialog closed); a profile and not loading means bind it; still loading
        /// means do nothing yet.
        /// </summary>
        private void Services_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // This if has no braces, so the whole if/else below is its body and other property
                // names are ignored.
                if (e.PropertyName == "UserProfile")

                    if ((GARVATROModel.Instance.DataModel.Services.UserProfile == null) && (! GARVATROModel.Instance.DataModel.Services.UserProfileLoading))
                    {
                        GARVATROModel.Instance.ShowWaiting(false);
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_UserProfileErrorLoadingProfile"]);

                        if (frame != null)
                            frame.Continue = false;
                    }
                    else if (! GARVATROModel.Instance.DataModel.Services.UserProfileLoading)
                    {
                        GARVATROModel.Instance.ShowWaiting(false);
                        if (GARVATROModel.Instance.DataModel.Services.UserProfile != null)
                        {
                            this.DataContext = GARVATROModel.Instance.DataModel.Services.UserProfile;
                            profile = GARVATROModel.Instance.DataModel.Services.UserProfile;

                            // Removing the previous image keeps a reload from stacking a second
                            // image in gridAvatar, and resets the avatar state that belonged to
                            // it.
                            if (avatarImage != null)
                            {
                                gridAvatar.Children.Remove(avatarImage);
                                avatarImage = null;
                                avatarData= null;
                                takeAvatar = false;
                            }

                            if (GARVATROModel.Instance.DataModel.Services.UserProfile.Avatar != null &&
                                GARVATROModel.Instance.DataModel.Services.UserProfile.Avatar != "")
                            {
                                // The last four characters pick the image type, e.g. "me.GIF"
                                // gives ".gif" and an AnimatedImage; a name shorter than four
                                // characters throws here and is only traced by the catch below.
                                if (GARVATROModel.Instance.DataModel.Services.UserProfile.Avatar.Substring(GARVATROModel.Instance.DataModel.Services.UserProfile.Avatar.Length - 4).ToLower() == ".gif")
                                    avatarImage = new AnimatedImage();
                                else
                                    avatarImage = new Image();
                                // avatarImage is created before this request because
                                // setAvatarImage checks its type to choose a decoder.
                                GARVATROModel.Instance.DataModel.Services.getAvatar(this, GARVATROModel.Instance.DataModel.Services.OwnUser.ID, 0, 0,
                                    GARVATROModel.Instance.DataModel.Services.UserProfile.Avatar, this.setAvatarImage);

                                avatarImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                avatarImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                avatarImage.Stretch = System.Windows.Media.Stretch.Uniform;
                                gridAvatar.Children.Add(avatarImage);

                            }

                        }
                    }



            }
            catch (Exception excp)
            {
                // Failures are only traced; the dialog stays open in whatever state it reached.
                Trace.WriteLine("Exception: " + excp.Message + "\r\nStack: " + excp.StackTrace);
            }
        }


        /// <summary>
        /// Copies the whole stream into avatarData, then decodes it into avatarImage. GIFs go
        /// through System.Drawing for animation; other formats use the WPF decoder. The stream is
        /// disposed on both success and failure.
        /// </summary>
        public void setAvatarImage(object User, System.IO.MemoryStream ms)
        {
            try
            {
                // Rewinding is needed because a caller that just wrote the stream leaves its
                // position at the end.
                ms.Position = 0;

                avatarData = new byte[ms.Length];
                ms.Read(avatarData, 0, (int)ms.Length);
                ms.Position = 0;

                if (avatarImage is AnimatedImage)
                {
                    // The Bitmap gets its own stream over avatarData, since GDI+ bitmaps need
                    // their source stream kept open and ms is disposed below.
                    System.Drawing.Bitmap img = new System.Drawing.Bitmap(new System.IO.MemoryStream(avatarData));
                    (avatarImage as AnimatedImage).AnimatedBitmap = img;
                    (avatarImage as AnimatedImage).StartAnimate();
                }
                else
                {
                    // With BitmapCacheOption.None the decoder reads from ms lazily, which is why
                    // the pixels are copied out before ms is disposed.
                    System.Windows.Media.Imaging.BitmapDecoder dec = System.Windows.Media.Imaging.BitmapDecoder.Create(ms, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.None);


                    // WriteableBitmap copies the decoded pixels, so disposing ms does not affect
                    // the shown image; Single() throws for images with more than one frame, which
                    // lands in the catch.
                    System.Windows.Media.Imaging.WriteableBitmap wbm = new System.Windows.Media.Imaging.WriteableBitmap(dec.Frames.Single());
                    wbm.Freeze();

                    avatarImage.Source = wbm;
                }
            }
            catch (Exception excp)
            {
                Trace.WriteLine("UserInfo::setAvatarImage: " + excp.Message);
            }
            // Runs on every path, so callers hand ownership of ms to this method.
            ms.Dispose();

        }

        

        /// <summary>
        /// Blocks until the dialog is closed. Pending input is cleared first so nothing from the
        /// previous showing carries over. The modal overlay and waiting indicator are then shown
        /// and the profile load is started.
        /// </summary>
        public void ShowControl()
        {
            this.DataContext = null;
            pbOldPassword.Password = "";
            pbNewPassword.Password = "";
            pbRepeatNewPassword.Password = "";
            newAvatar = "";
            clearAvatar = false;
            takeAvatar = false;
            avatarData = null;
            profile = null;



            GARVATROModel.Instance.showModal(this, false);
            GARVATROModel.Instance.ShowWaiting(true);
            GARVATROModel.Instance.DataModel.Services.loadUserProfile(GARVATROModel.Instance.DataModel.Services.UserID);

            // PushFrame returns only after frame.Continue becomes false; passing true also lets
            // the frame end if the dispatcher shuts down.
            frame = new System.Windows.Threading.DispatcherFrame(true);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            // Cleared so that later events after the dialog closes find no frame to stop.
            frame = null;

            GARVATROModel.Instance.removeModal(this, false);
            GARVATROModel.Instance.ShowWaiting(false);

        }

        /// <summary>
        /// Saves in a fixed order: name and email checks, password change, local record, server
        /// avatar, birth date, profile update, then change notification. Any failure shows a
        /// message and returns with the dialog still open. Steps already done stay done.
        /// </summary>
        private void btCreate_Click(object sender, RoutedEventArgs e)
        {
            if (profile != null)
            {

                if (profile.Name.Trim() == "")
                {
                    GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterName"]);
                    tbName.Focus();
                    return;
                }

                if (profile.Email.Trim() == "")
                {
                    GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterEMail"]);
                    tbEmail.Focus();
                    return;
                }

                bool updateDB = false;
                // A password change is attempted only when a new password was typed; e.g. "abc12"
                // matching its repeat still fails the length check, because 5 is under 6.
                if (pbNewPassword.Password != "")
                {

                    if (pbOldPassword.Password == "")
                    {
                        pbOldPassword.Focus();
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterOldPassword"]);
                        return;
                    }

                    if (pbNewPassword.Password != pbRepeatNewPassword.Password)
                    {
                        pbNewPassword.Focus();
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterNewPasswordsInvalid"]);
                        return;
                    }

                    if (pbNewPassword.Password.Length < 6)
                    {
                        pbNewPassword.Focus();
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterNewPasswordToShort"]);
                        return;
                    }

                    if (!GARVATROModel.Instance.DataModel.Services.changePassword(pbOldPassword.Password, pbNewPassword.Password))
                    {
                        pbNewPassword.Focus();
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterErrorChangingPassword"]);
                        return;
                    }
                   // Only after the server accepts the change is the new password, as UTF-8 bytes
                   // encrypted by the platform, stored in the local user record.
                   GARVATROModel.Instance.DataModel.CurrentUser.PortalPassword2  = GARVATRO.DataModel.GARVATRODataModel.Platform.Encrypt(System.Text.Encoding.UTF8.GetBytes(pbNewPassword.Password));
                   updateDB = true;

                }

                if (takeAvatar && avatarData != null)
                {
                    GARVATROModel.Instance.DataModel.CurrentUser.ImageData = avatarData;
                    updateDB = true;
                }

                // The local record is written at most once, even when both the password and the
                // avatar changed.
                if (updateDB)
                    GARVATROModel.Instance.DataModel.CurrentUser.update();


                // Clearing takes priority over a picked file; an upload failure stops here, before
                // the profile fields are sent.
                if (clearAvatar)
                    GARVATROModel.Instance.DataModel.Services.clearAvatar();
                else
                {
                    if (newAvatar != "")
                        if (!GARVATROModel.Instance.DataModel.Services.uploadAvatar(newAvatar))
                        {
                            GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterErrorChangingAvatar"]);
                            return;
                        }
                }

                // The date is sent as text, e.g. 7 March 1985 becomes "1985-03-07"; no date gives
                // an empty string.
                if (dpBirth.SelectedDate != null)
                {
                    profile.Birth = ((DateTime)dpBirth.SelectedDate).ToString("yyyy-MM-dd");
                }
                else
                {
                    profile.Birth = "";
                }

                if (! GARVATROModel.Instance.DataModel.Services.updateUserProfile(profile))
                {
                    GARVATRO.Controls.MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_OnlineProfileEnterErrorChangingProfile"]);
                    return;
                }

                // Reached only when every step above succeeded, so other parts of the model learn
                // about the change just once.
                GARVATROModel.Instance.DataModel.userHasChanged();
                      

            }

            // Also reached when no profile was loaded, in which case saving only closes the
            // dialog.
            if (frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Aborting ends the modal wait and discards all edits, since nothing is written before
        /// btCreate_Click.
        /// </summary>
        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Copies the local user's weight into the field; nothing happens when there is no current
        /// user, and the same holds for the height and birth buttons below.
        /// </summary>
        private void btTakeWeight_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                tbWeight.Text = GARVATROModel.Instance.DataModel.CurrentUser.Weight.ToString();
        }

        private void btTakeHeight_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                tbHeight.Text = GARVATROModel.Instance.DataModel.CurrentUser.Height.ToString();
        }

        private void btTakeBirth_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                dpBirth.SelectedDate = GARVATROModel.Instance.DataModel.CurrentUser.Birthday;
        }

        /// <summary>
        /// Lets the user pick an avatar file, which is shown at once but only uploaded on save.
        /// Read and display errors are shown to the user as a message.
        /// </summary>
        private void btSelectAvatar_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = (string)Application.Current.Resources["FileFilter_AvatarImages"];

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                string filename = dlg.FileName;
                try
                {

                    FileInfo fi = new FileInfo(filename);

                    // Files of 1 MiB or more are rejected: 1,048,576 bytes fails, 1,048,575
                    // passes.
                    if (fi.Length >= 1024 * 1024)
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_AvatarFileTooBig"]);

                    else
                    {
                        FileStream fst = fi.OpenRead();


                        byte[] buf = new byte[fst.Length];
                        fst.Read(buf, 0, (int)fst.Length);
                        fst.Close();
                        avatarData = buf;

                        // The stream is left positioned at its end; setAvatarImage rewinds and
                        // disposes it.
                        MemoryStream ms = new MemoryStream();
                        ms.Write(buf, 0, buf.Length);
                        

                        string ext = fi.Extension;

                        gridAvatar.Children.Remove(avatarImage);
                        avatarImage = null;

                        // The file extension picks the image type here, just as the name suffix
                        // does for downloaded avatars.
                        if (ext.ToLower() == ".gif")
                            avatarImage = new AnimatedImage();
                        else
                            avatarImage = new Image();

                        avatarImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        avatarImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        avatarImage.Stretch = System.Windows.Media.Stretch.Uniform;
                        gridAvatar.Children.Add(avatarImage);

                        setAvatarImage(null, ms);

                        // Recording the path and clearing clearAvatar cancels any earlier delete;
                        // takeAvatar keeps its value but now refers to the new bytes.
                        newAvatar = filename;
                        clearAvatar = false;
                    }

                }
                catch (Exception excp)
                {
                    GARVATRO.Controls.MessageBoxControl.ShowError((string)excp.Message);
                }

            }
        }

        /// <summary>
        /// Marks the avatar for removal on save and drops the shown image and its bytes.
        /// </summary>
        private void btDelAvatar_Click(object sender, RoutedEventArgs e)
        {
            gridAvatar.Children.Remove(avatarImage);

            avatarImage = null;

            avatarData = null;
            
            // takeAvatar is reset because no bytes remain to copy into the local record.
            takeAvatar = false;
            clearAvatar = true;
        }

        /// <summary>
        /// Requests that the current avatar bytes be copied to the local user record on save; it
        /// has no effect while no avatar is shown.
        /// </summary>
        private void btTakeAvatar_Click(object sender, RoutedEventArgs e)
        {
            if (avatarData != null)
                takeAvatar = true;
        }
    }
}
