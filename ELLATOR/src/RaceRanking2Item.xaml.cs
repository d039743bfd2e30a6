/*
 * Displays one race ranking entry as a row: position marker, place, shortened name, distance
 * covered and, for rows other than the leader, the gap to the first place in distance and time.
 * The row is filled by load from a RaceRanking. Background, text brush and font weight are then
 * chosen from the entry's state (finished, left, running, in shadow) and from whether it belongs
 * to the own user. Distances are shown in metric or imperial units according to the current user's
 * RouteUnit. Every data property reads _rank, so these properties are valid only after load and
 * not after clear.
 */
using GARVATRO.Controls;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.DataModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für RaceRanking2Item.xaml
    /// </summary>
    public partial class RaceRanking2Item : UserControl
    {
        private RaceRanking _rank;

        /// <summary>
        /// Orders rows by Place, with null sorting before any row and two nulls being equal.
        /// </summary>
        public static int compare(RaceRanking2Item r1, RaceRanking2Item r2)
        {
            if (r1 == null)
            {
                if (r2 != null)
                    return (-1);
                return (0);
            }
            if (r2 == null)
                return (1);
            return r1.Place.CompareTo(r2.Place);
        }
        public int Place { get { return _rank.Place; } }
        /// <summary>
        /// Names longer than 11 characters are cut to their first 11.
        /// </summary>
        public string Username { get { return _rank.Username.Length > 11 ? _rank.Username.Substring(0, 11) : _rank.Username; } }
        public string Distance
        {
            get
            {
                // With a current user, the distance goes through getDistance and gets the metric
                // or miles label that matches RouteUnit; with none, the raw value is shown with
                // the DataUnit_Distance label.
                if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                    return string.Format("{0:F2} {1}", GARVATROModel.Instance.DataModel.CurrentUser.getDistance(_rank.Distance), GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Metric ? Application.Current.Resources["DataUnit_Distance"] : Application.Current.Resources["DataUnit_Distance_Miles"]);
                else
                    return string.Format("{0:F2} " + Application.Current.Resources["DataUnit_Distance"], _rank.Distance);
            }
        }
        public string DistanceToFirst
        {
            get
            {
                if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                {
                    if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Metric)
                    {
                        // Gaps under 1.0 are shown as whole metres, e.g. 0.4567 becomes 457 m;
                        // gaps of 1.0 and more keep two decimals.
                        if (_rank.DistanceToFirst < 1.0)
                            return string.Format("{0:F0} " + Application.Current.Resources["DataUnit_Distance_Meter"], Math.Round(_rank.DistanceToFirst * 1000.0));
                        else
                            return string.Format("{0:F2} " + Application.Current.Resources["DataUnit_Distance"], _rank.DistanceToFirst);
                    }
                    else
                    {
                        // In imperial mode a short gap is converted to yards by dividing metres by
                        // 0.9144, e.g. 0.5 gives 500 / 0.9144 = 546.8, shown as 547.
                        if (_rank.DistanceToFirst < 1.0)
                            return string.Format("{0:F0} " + Application.Current.Resources["DataUnit_Distance_Yard"], Math.Round(_rank.DistanceToFirst * 1000.0 / 0.9144));
                        else
                            return string.Format("{0:F2} " + Application.Current.Resources["DataUnit_Distance_Miles"], GARVATROModel.Instance.DataModel.CurrentUser.getDistance(_rank.DistanceToFirst));
                    }
                }
                else
                {
                    if (_rank.DistanceToFirst < 1.0)
                        return string.Format("{0:F0} " + Application.Current.Resources["DataUnit_Distance_Meter"], Math.Round(_rank.DistanceToFirst * 1000.0));
                    else
                        return string.Format("{0:F2} " + Application.Current.Resources["DataUnit_Distance"], _rank.DistanceToFirst);
                }
            }
        }
        public string TimeToFirst
        {
            get
            {
                // The format shrinks with the size of the gap: 75,500 ms is under an hour but over
                // a minute, so it shows as "1:15.500".
                TimeSpan time = TimeSpan.FromMilliseconds(_rank.TimeToFirstMS);
                if (time.TotalHours >= 1.0)
                    return time.ToString(@"h\:mm\:ss\.fff");
                else if (time.TotalMinutes >= 1.0)
                    return time.ToString(@"m\:ss\.fff");
                else
                    return time.ToString(@"s\.fff");
            }
        }
        public Brush RankBackground
        {
            get
            {
                // The checks run in order, so a finished entry is green even if it also left or is
                // the own user, and a left entry is red before own-user or running state is
                // checked.
                if (_rank.Finished)
                    return Brushes.Green;
                if (_rank.Leaved)
                    return Brushes.Red;
                // The own row is dark blue while in shadow and dark gray otherwise; other running
                // entries are blue-violet in shadow and transparent otherwise, and entries that
                // are not running are yellow.
                if (OwnUser)
                {
                    if (_rank.IsInShadow)
                        return Brushes.DarkBlue;
                    else if (ForegroundBlack)
                        return Brushes.DarkGray;
                    else
                        return Brushes.DarkGray;
                }
                else if (_rank.Running)
                {
                    if (_rank.IsInShadow)
                        return Brushes.BlueViolet;
                    return Brushes.Transparent;
                }
                else
                    return Brushes.Yellow;
            }
        }
        /// <summary>
        /// Set by load from the parent's ForegroundBlack before any brush is computed.
        /// </summary>
        public bool ForegroundBlack { get; set; }
        public Brush RankForeground
        {
            get
            {
                // Finished or left entries and other running entries follow ForegroundBlack, the
                // own row always uses the light text brush, and entries that are not running use
                // the normal text brush.
                if (_rank.Leaved || _rank.Finished)
                {
                    if (!ForegroundBlack)
                        return Application.Current.Resources["LightTextBrush"] as Brush;
                    return Application.Current.Resources["NormalTextBrush"] as Brush;
                }
                else if (OwnUser)
                {
                    if (ForegroundBlack)
                        return Application.Current.Resources["LightTextBrush"] as Brush;
                    else
                        return Application.Current.Resources["LightTextBrush"] as Brush;
                }
                else if (_rank.Running)
                {
                    if (!ForegroundBlack)
                        return Application.Current.Resources["LightTextBrush"] as Brush;
                    return Application.Current.Resources["NormalTextBrush"] as Brush;
                }
                else
                    return Application.Current.Resources["NormalTextBrush"] as Brush;
            }
        }
        public FontWeight RankFontWeight
        {
            get
            {
                // Bold marks the own online ID, any studio user of the online client, and, in
                // studio mode, the entry followed by the camera.
                if (_rank.UserID == GARVATROModel.Instance.DataModel.OnlineClient.getMyID() || GARVATROModel.Instance.DataModel.OnlineClient.hasStudioUser(_rank.UserID)
                    || (GARVATROModel.Instance.DataModel.StudioModus && (_rank.PlayerNumber - 1 == GARVATROModel.Instance.DataModel.CurrentCameraPlayer)))
                    return FontWeights.Bold;
                return FontWeights.Normal;
            }
        }
        public bool OwnUser
        {
            get
            {
                // In studio mode "own" means the entry whose PlayerNumber minus one equals
                // CurrentCameraPlayer; otherwise it means the entry whose UserID matches the
                // online client's own ID.
                if (GARVATROModel.Instance.DataModel.StudioModus)
                {
                    if (_rank.PlayerNumber - 1 == GARVATROModel.Instance.DataModel.CurrentCameraPlayer)
                        return true;
                }
                else
                {
                    if (_rank.UserID == GARVATROModel.Instance.DataModel.OnlineClient.getMyID())
                        return true;
                }
                return false;
            }
        }
        public string Time
        {
            get
            {
                // Uses the same hour, minute and second formats as TimeToFirst, applied to the
                // total race time.
                TimeSpan time = TimeSpan.FromMilliseconds(_rank.RaceTimeMS);
                if (time.TotalHours >= 1.0)
                    return time.ToString(@"h\:mm\:ss\.fff");
                else if (time.TotalMinutes >= 1.0)
                    return time.ToString(@"m\:ss\.fff");
                else
                    return time.ToString(@"s\.fff");
            }
        }

        public RaceRanking2Item()
        {
            InitializeComponent();
        }

        public void freeMarker()
        {
            // Drops only the marker bitmap and keeps the ranking and texts, so the row can be
            // reloaded in place.
            ccImage.Source = null;
        }

        public void clear()
        {
            // Resetting _rank to null means the data properties must not be read until load runs
            // again.
            _rank = null;
            ccImage.Source = null;
            lbPlace.Content = "";
            lbName.Content = "";
            tbDistanceToFirst.Text = "";
            tbTimeToFirst.Text = "";
            lbDistance.Content = "";
        }

        public void load(RaceRanking rank, bool first, bool foregroundBlack)
        {
            _rank = rank;
            ForegroundBlack = foregroundBlack;

            // The marker size scales with the font factor, e.g. a factor of 1.5 gives round(24 ×
            // 1.5) = 36 pixels square.
            int markerSize = (int)Math.Round(24.0 * GARVATROModel.Instance.FontSizes.Factor);
            BitmapSource b = PositionMarkerRenderer.RenderMarkerBitmapSource(rank.PlayerNumber, markerSize, markerSize, null, true,false, rank.TeamID, rank.DeviceType);
            // The old source is released before the new bitmap is assigned.
            ccImage.Source = null;
            ccImage.Source = b;
            ccImage.Width = markerSize;
            ccImage.Height = markerSize;

            lbPlace.Content = Place;
            lbPlace.Foreground = RankForeground;
            lbPlace.FontWeight = RankFontWeight;
            lbName.Content = Username;
            lbName.Foreground = RankForeground;
            lbName.FontWeight = RankFontWeight;
            // The leader has no gap to itself, so its gap label is hidden and its gap texts are
            // left as they are.
            if (first)
                lbToFirst.Visibility = Visibility.Hidden;
            else
            {
                lbToFirst.Visibility = Visibility.Visible;
                lbToFirst.Foreground = RankForeground;
                lbToFirst.FontWeight = RankFontWeight;
                tbDistanceToFirst.Text = DistanceToFirst;
                tbTimeToFirst.Text = TimeToFirst;

                tbDistanceToFirst.FontWeight = RankFontWeight;
                tbTimeToFirst.FontWeight = RankFontWeight;
            }
            lbDistance.Content = Distance;
            lbDistance.Foreground = RankForeground;
            lbDistance.FontWeight = RankFontWeight;
            border.Background = RankBackground;
            // A white border sets the leader row apart from the gray-bordered rows.
            if (first)
                border.BorderBrush = Brushes.White;
            else
                border.BorderBrush = Brushes.Gray;
        }
    }
}
