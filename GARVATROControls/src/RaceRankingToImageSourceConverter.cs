/*
 * Converts a RaceRanking into a 24 by 24 position-marker image drawn by PositionMarkerRenderer
 * from its player number, team ID and device type; any other value gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using GARVATRO.DataModel;

namespace GARVATRO.Controls
{
    [ValueConversion(typeof(RaceRanking), typeof(ImageSource))]
    public class RaceRankingToImageSourceConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && (value is RaceRanking))
            {
                RaceRanking rr = value as RaceRanking;
                int size = 24;
                return PositionMarkerRenderer.RenderMarkerBitmapSource(rr.PlayerNumber, size, size, null, true, false, rr.TeamID, rr.DeviceType);
            }

            return null;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way conversion is supported.
            throw new NotImplementedException();
        }

    }
}
