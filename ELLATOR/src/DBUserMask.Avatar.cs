/*
 * Lets the user pick or remove an avatar image in the user form. Both handlers only change the
 * pending avatar state (newAvatar, clearAvatar) and refresh the preview through setAvatarImage.
 * btSave_Click later reads that state to write or clear the stored image.
 */
using GARVATRO.Controls;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace GARVATRO
{
	/// <summary>
	/// Interaktionslogik für DBUserMask.xaml
	/// </summary>
	public partial class DBUserMask : UserControl
    {
        private void btDelAvatar_Click(object sender, RoutedEventArgs e)
        {
            // clearAvatar makes setAvatarImage skip the stored bytes and show the default icon.
            // Only the edit-mode save acts on it, by clearing ImageData.
            clearAvatar = true;
            newAvatar = null;
            setAvatarImage();
        }

        private void btSelectAvatar_Click(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog();
            openDialog.Filter = (string)Application.Current.Resources["FileFilter_AvatarImages"];
            var result = openDialog.ShowDialog();

            if (result == true)
            {
                string filestr = openDialog.FileName;
                try
                {
                    FileInfo fileInfo = new FileInfo(filestr);
                    // Files of 1 MiB (1,048,576 bytes) or more are rejected, while a
                    // 1,048,575-byte file passes.
                    if (fileInfo.Length < (1024 * 1024))
                    {
                        newAvatar = filestr;
                        clearAvatar = false;
                        setAvatarImage();
                    }
                    else
                    {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_AvatarFileTooBig"]);
                    }
                }
                catch (Exception ex)
                {
                    // Errors while reading the file size, such as a file that no longer exists,
                    // are shown as a message and leave the previous avatar choice in place.
                    MessageBoxControl.ShowError(ex.Message);
                }
            }
        }
    }
}
