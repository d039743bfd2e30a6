/*
 * Wraps a UserObject for list display, exposing its ID, username and a lazily built avatar image.
 * The first read of Avatar creates the image with a placeholder portrait. When the user has an
 * avatar name, that read also requests the picture from the services with
 * RaceViewControl.setAvatarImage as the callback, which hands the stream to AvatarReady.
 */
using EvvoVan.Race;
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PELLERIX.Common;
using PELLERIX.Controls;
using PELLERIX.CommonPCL;

namespace GARVATRO {
    public class UserObjectView {
        UserObject intern;
        Image _avatar;

        public UserObjectView(UserObject user) {
            intern = user;
        }

        public UserObject User {
            get {
                return intern;
            }
        }

        public int ID {
            get {
                return intern.ID;
            }
        }
        public String Username {
            get {
                return intern.Username;
            }
        }

        public Image Avatar {
            get {
                // Built once and cached, so later reads return the same Image even before the
                // download finishes.
                if (_avatar == null) {
                    if (intern.Avatar == null || intern.Avatar == "") {
                        _avatar = new Image();
                        _avatar.Source = new BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                    } else {
                        // Names ending in ".gif", in any letter case, get an AnimatedImage so
                        // AvatarReady can play its frames.
                        if (intern.Avatar.Substring(intern.Avatar.Length - 4).ToLower() == ".gif") {
                            _avatar = new AnimatedImage();
                        } else {
                            _avatar = new Image();
                        }
                        _avatar.Source = new BitmapImage(new Uri("/GARVATRORes;component/res/portrait.png", UriKind.Relative));
                        // The 50 and 60 passed here match the MaxWidth and MaxHeight set below.
                        GARVATROModel.Instance.DataModel.Services.getAvatar(this, intern.ID, 50, 60, intern.Avatar, GARVATROModel.Instance.OnlineView.RaceViewControl.setAvatarImage);
                    }
                    _avatar.MaxHeight = 60;
                    _avatar.MaxWidth = 50;
                }
                return _avatar;
            }
        }

        /// <summary>
        /// Rewinds the stream, then either animates a GIF or decodes a single still frame into the
        /// image. Failures are only traced and leave the placeholder in place, and the stream is
        /// disposed in either case.
        /// </summary>
        public void AvatarReady(MemoryStream ms) {
            try {
                ms.Position = 0;
                if (_avatar is AnimatedImage) {
                    // The bitmap is built from a copy of the bytes because System.Drawing.Bitmap
                    // needs its stream to stay open, and ms is disposed at the end.
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(new MemoryStream(ms.ToArray()));
                    (_avatar as AnimatedImage).AnimatedBitmap = bmp;
                    (_avatar as AnimatedImage).StartAnimate();
                } else {
                    // Single throws if the data has more than one frame, which lands in the catch
                    // and keeps the placeholder.
                    BitmapSource bs = BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single();
                    System.Windows.Media.Imaging.WriteableBitmap wBitmap = new System.Windows.Media.Imaging.WriteableBitmap(bs);
                    // Freezing makes the bitmap read-only, so WPF can use it across threads.
                    wBitmap.Freeze();
                    _avatar.Source = wBitmap;
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("UserObjectView::AvatarReader: " + ex.Message);
            }
            ms.Dispose();
        }
    }
}
