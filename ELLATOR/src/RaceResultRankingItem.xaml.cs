/*
 * Displays one row of a race ranking. load stores a RaceRanking and copies its formatted values
 * into the marker image, labels and border, and clear blanks them again. Every derived property
 * reads the stored ranking, so none works before load has run. Several also read the shared
 * model's current user, online client and studio mode to pick units, colours and boldness. compare
 * orders rows by place for sorting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using GARVATRO.DataModel;
using static GARVATRO.Database.Common;
using PELLERIX.Controls;
using GARVATRO.Controls;


namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für RaceResultRankingItem.xaml
    /// </summary>
    public partial class RaceResultRankingItem : UserControl
    {
        /// <summary>
        /// Ranking shown by this row. It is null before the first load and after clear, so the
        /// derived properties below cannot be read then.
        /// </summary>
        private RaceRanking _rank;

        public RaceResultRankingItem()
        {
            InitializeComponent();
        }

        public void clear()
        {
            _rank = null;
            ccImage.Source = null;
            lbPlace.Content = "";
            lbName.Content = "";
            lbTime.Content = "";
            lbDistance.Content = "";
        }
        public void load(RaceRanking rank)
        {
            _rank = rank;
            // Draws the player's position marker at 24 by 24 pixels from player number, team and
            // device type; the image is sized to match below.
            BitmapSource bmp = PositionMarkerRenderer.RenderMarkerBitmapSource(
                rank.PlayerNumber, 24, 24, null, true, false, rank.TeamID, rank.DeviceType); 
            ccImage.Source = null;
            ccImage.Source = bmp;
            ccImage.Width = 24;
            ccImage.Height = 24;


            lbPlace.Content = Place;
            lbPlace.Foreground = RankForeground;
            lbPlace.FontWeight = RankFontWeight;

            lbName.Content = Username;
            lbName.Foreground = RankForeground;
            lbName.FontWeight = RankFontWeight;

            lbTime.Content = Time;

            lbDistance.Content = Distance;
            lbDistance.Foreground = RankForeground;
            lbDistance.FontWeight = RankFontWeight;

            border.Background = RankBackground;
            border.BorderBrush = Brushes.Gray;
        }

        /// <summary>
        /// Sort comparison by place, with null rows ordered before any row. For places 2 and 5 the
        /// result is negative, so place 2 comes first.
        /// </summary>
        public static int compare(RaceResultRankingItem r1, RaceResultRankingItem r2)
        {
            if (r1 == null)
            {
                if (r2 == null) return 0;
                return -1;
            }
            if (r2 == null) return 1;
            return r1.Place.CompareTo(r2.Place);
        }


        public Int32 Place
        {
            get { return _rank.Place; }
        }
        public String Username
        {
            get 
            {
                // Names are cut to their first 11 characters to fit the row, so a 15-character
                // name keeps only 11.
                if (_rank.Username.Length <= 11) return _rank.Username;
                return _rank.Username.Substring(0, 11);
            }
        }
        public String Distance
        {
            get 
            {
                // With a signed-in user the distance is converted by that user's getDistance and
                // labelled km or miles from RouteUnit. Without one, the raw value gets the default
                // distance label. Both show two decimals.
                if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                {
                    return String.Format("{0:F2} {1}", GARVATROModel.Instance.DataModel.CurrentUser.getDistance(_rank.Distance),
                        GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.KM ?
                            (string)App.Current.Resources["DataUnit_Distance"] : (string)App.Current.Resources["DataUnit_Distance_Miles"]);
                }
                else
                {
                    return String.Format("{0:F2} " + (string)App.Current.Resources["DataUnit_Distance"], _rank.Distance);
                }
            }
        }
        public Brush RankBackground
        {
            get 
            {
                // Checks run in priority order: finished is green even when the player also left
                // or is the own row, then left is red, own row dark gray, running transparent, and
                // anything else yellow.
                if (_rank.Finished) return Brushes.Green;
                if (_rank.Leaved) return Brushes.Red;
                if (OwnUser) return Brushes.DarkGray;
                if (_rank.Running) return Brushes.Transparent;
                return Brushes.Yellow;      // wartet auf start
            }
        }
        public Brush RankForeground
        {
            get 
            {
                if (_rank.Finished) return (Brush)App.Current.Resources["LightTextBrush"];
                if (_rank.Leaved) return (Brush)App.Current.Resources["LightTextBrush"];
                if (OwnUser) return (Brush)App.Current.Resources["LightTextBrush"];
                if (_rank.Running) return (Brush)App.Current.Resources["LightTextBrush"];
                return (Brush)App.Current.Resources["NormalTextBrush"];      // wartet auf start
            }
        }
        public FontWeight RankFontWeight
        {
            get
            {
                // Bold marks rows for this client: its own online ID, a studio user known to the
                // client, or in studio mode the player followed by the camera. PlayerNumber counts
                // from 1 and CurrentCameraPlayer from 0, so player 3 matches camera player 2.
                if(_rank.UserID==GARVATROModel.Instance.DataModel.OnlineClient.getMyID() ||
                    GARVATROModel.Instance.DataModel.OnlineClient.hasStudioUser(_rank.UserID) ||
                    (GARVATROModel.Instance.DataModel.StudioModus && (_rank.PlayerNumber-1)==GARVATROModel.Instance.DataModel.CurrentCameraPlayer)) return FontWeights.Bold;
                return FontWeights.Normal;
            }
        }
        public Boolean OwnUser
        {
            get
            {
                // In studio mode only the camera player counts as own, otherwise only the online
                // ID does; unlike RankFontWeight, studio users are left out.
                if (GARVATROModel.Instance.DataModel.StudioModus)
                {
                    if ((_rank.PlayerNumber - 1) == GARVATROModel.Instance.DataModel.CurrentCameraPlayer) return true;
                }
                else
                {
                    if (_rank.UserID == GARVATROModel.Instance.DataModel.OnlineClient.getMyID()) return true;
                }
                return false;
            }
        }
        public String Time
        {
            get
            {
                // Leading zero units are dropped: 3723456 ms gives 1:02:03.456, 65000 ms gives
                // 1:05.000 and 4500 ms gives 4.500.
                TimeSpan t = System.TimeSpan.FromMilliseconds(_rank.RaceTimeMS);
                if (t.TotalHours >= 1) return t.ToString(@"h\:mm\:ss\.fff");
                if (t.TotalMinutes >= 1) return t.ToString(@"m\:ss\.fff");
                return t.ToString(@"s\.fff");
            }
        }

    }
}
