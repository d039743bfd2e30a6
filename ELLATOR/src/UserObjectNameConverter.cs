using System;
using System.Windows.Data;

namespace GARVATRO
{
	public partial class UserObjectNameConverter: IValueConverter
	{
		/// <summary>
		/// A portal user as shown in the race lists: the team's short name in brackets when the
		/// user is in a team, then the user name, e.g. "[ABC]alice"; "" for anything else.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			EvvoVan.Race.UserObject user = value as EvvoVan.Race.UserObject;
			if (user == null)
				return "";
			return (user.TeamID > -1 ? "[" + user.TeamShortName + "]" : "") + user.Username;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
