/*
 * Gives the opposite of HasTeamAgreementToVisibilityConverter for every input. A team in which the
 * signed-in user has an agreed membership maps to Collapsed. A null team, or any other team, maps
 * to Visible. ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace GARVATRO
{
    /// <summary>
    /// Converter Team -> Visibility
    /// </summary>
    [ValueConversion(typeof(EvvoVan.Team.TeamObject), typeof(Visibility))]
    public class NotHasTeamAgreementToVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Visible;


            // A user who is listed but has not agreed yet leaves the result Visible, the same as
            // not being listed at all.
            foreach (EvvoVan.Team.TeamMember tm in ((value as EvvoVan.Team.TeamObject)).Members)
                if ((tm.User.ID == GARVATROModel.Instance.DataModel.Services.UserID) &&
                    tm.MembershipAgreed)
                    return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
