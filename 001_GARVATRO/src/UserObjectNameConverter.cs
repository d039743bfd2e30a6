using System;
using System.Windows.Data;

namespace GARVATRO
{
	public partial class UserObjectNameConverter: IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
