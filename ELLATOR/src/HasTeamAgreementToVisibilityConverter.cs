/*
 * Maps a team to Visibility. It returns Visible only when the team has a member who is the
 * signed-in user, matched against the services' UserID, and whose membership is agreed. A null
 * team, or a team with no such member, gives Collapsed. ConvertBack is not supported.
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
    public class HasTeamAgreementToVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;


            // The loop returns at the first matching member, so a duplicate entry for the user
            // changes nothing.
            foreach (EvvoVan.Team.TeamMember tm in ((value as EvvoVan.Team.TeamObject)).Members)
                if (tm.User.ID == GARVATROModel.Instance.DataModel.Services.UserID &&
                    tm.MembershipAgreed)
                    return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
