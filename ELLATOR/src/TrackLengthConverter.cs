/*
 * WPF value converters that turn course headers, distances, heights, speeds, energy values and two
 * enums into display strings, with unit labels taken from application resources. The distance,
 * speed and energy converters check GARVATROModel.Instance.DataModel.CurrentUser. When a user is
 * set, that user's conversion method produces the number and the user's unit setting picks the
 * label; otherwise the raw number gets the default label. Every Convert catches exceptions and
 * falls back to an empty string, and every ConvertBack throws NotSupportedException. Numbers are
 * formatted with the current thread culture, not the culture argument.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Infragistics.Windows.Charts;
using Infragistics.Windows.Helpers;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using System.Globalization;
using GARVATRO.CourseManager;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{
	/// <summary>
	/// Shows a course's Length as a distance for the five distance-based course types, and as a
	/// time span for every other type.
	/// </summary>
	[ValueConversion(typeof(CourseHeader), typeof(string))]
	public class TrackLengthConverter : IValueConverter
	{
		#region IValueConverter Member
		
		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			try
			{
				if (value == null)
					return "";

				CourseHeader header = (CourseHeader)value;

				if (header.CourseType == CourseTypes.ctHeightProfile ||
					header.CourseType == CourseTypes.ctHeightProfile2 ||
					header.CourseType == CourseTypes.ctRouteNetwork ||
					header.CourseType == CourseTypes.ctPowerDistance ||
					header.CourseType == CourseTypes.ctSpeedDistance)
				{
					// A string parameter sets the decimal count of the "F" format, so "2" gives
					// "F2". A non-numeric string makes Int32.Parse throw, and the catch turns that
					// into an empty string.
					Int32 decimals = 1;
					if (parameter != null && parameter is String)
						decimals = Int32.Parse((string)parameter);

                    // Without a current user, Length / 1000 is formatted directly: Length 12345
                    // with one decimal gives "12.3" followed by the DataUnit_Distance resource.
                    // With a user, getDistance produces the number and RouteUnit picks the
                    // kilometre or mile label.
                    if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                    {
                        double dv = GARVATROModel.Instance.DataModel.CurrentUser.getDistance(header.Length / 1000.0);
                        if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Kilometer)
                            return dv.ToString("F" + decimals) + " " + (string)App.Current.Resources["DataUnit_Distance"];
                        else
                            return dv.ToString("F"+decimals) + " " + (string)App.Current.Resources["DataUnit_Distance_Miles"];
                    }
                    else
                        return (header.Length / 1000.0).ToString("F" + decimals) + " " + (string)App.Current.Resources["DataUnit_Distance"];
				}
				else
				{
					// Length is multiplied by 60 and taken as seconds, so 45 gives "00:45:00" and
					// 90 gives "01:30:00".
					return TimeSpan.FromSeconds(header.Length*60).ToString();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	[ValueConversion(typeof(double), typeof(string))]
	public class DistanceToString : IValueConverter
	{
		/// <summary>
		/// Lazily created shared instance; the first read of Instance creates it.
		/// </summary>
		static DistanceToString _instance;

		public static DistanceToString Instance
		{
			get
			{
				if (_instance == null)
					_instance = new DistanceToString();
				return _instance;
			}
		}
		#region IValueConverter Member

		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			try
			{
				if (value == null)
					return 0;

				double dv = 0;

				// Accepts double, float or int. Any other type leaves dv at 0 and formats as a
				// zero distance, for example "0.0" with the default parameter.
				if (value is double)
				{
					dv = (double)value;
				}
				else if (value is float)
				{
					dv = (float)value;
				}
				else if (value is int)
				{
					dv = (int)value;
				}

				// Same decimal-parameter rule as TrackLengthConverter. The value is divided by
				// 1000 before formatting, so 2500 shows as "2.5" when no user is set.
				Int32 decimals = 1;
				if (parameter != null && parameter is String)
					decimals = Int32.Parse((string)parameter);

                if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                {
                    double d = GARVATROModel.Instance.DataModel.CurrentUser.getDistance(dv / 1000.0);
                    if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Kilometer)
                        return d.ToString("F" + decimals) + " " + (string)App.Current.Resources["DataUnit_Distance"];
                    else
                        return d.ToString("F" + decimals) + " " + (string)App.Current.Resources["DataUnit_Distance_Miles"];
                }
                else
                    return (dv / 1000.0).ToString("F" + decimals) + " " + (string)App.Current.Resources["DataUnit_Distance"];
			}
			catch (Exception)
			{
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	[ValueConversion(typeof(double), typeof(string))]
	public class HeightToString : IValueConverter
	{
		/// <summary>
		/// Same lazy shared-instance pattern as DistanceToString.
		/// </summary>
		static HeightToString _instance;

		public static HeightToString Instance
		{
			get
			{
				if (_instance == null)
					_instance = new HeightToString();
				return _instance;
			}
		}
		#region IValueConverter Member

		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			try
			{
				if (value == null)
					return 0;

				double dv = 0;

				// Only double and int are recognised, so a float falls through as 0. The number
				// gets one decimal and the meter label with no user-unit conversion, so 87.26
				// gives "87.3".
				if (value is double)
				{
					dv = (double)value;
				}
				else if (value is int)
				{
					dv = (int)value;
				}

				return dv.ToString("F1") + " " + (string)App.Current.Resources["DataUnit_Distance_Meter"];
			}
			catch (Exception)
			{
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
	[ValueConversion(typeof(double), typeof(string))]
	public class DistanceKMToString : IValueConverter
	{
		#region IValueConverter Member
		
		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			try
			{
				// Unlike DistanceToString, the value goes to getDistance without being divided by
				// 1000, and the decimals are fixed at one. A null value or an unrecognised type
				// formats as zero, for example "0.0" plus the default label when no user is set.
				double dv = 0;

				if (value is double)
				{
					dv = (double)value;
				}
				else if (value is float)
				{
					dv = (float)value;
				}
				else if (value is int)
				{
					dv = (int)value;
				}

                if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                {
                    double d = GARVATROModel.Instance.DataModel.CurrentUser.getDistance(dv);
                    if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Kilometer)
                        return d.ToString("F1") + " " + (string)App.Current.Resources["DataUnit_Distance"];
                    else
                        return d.ToString("F1") + " " + (string)App.Current.Resources["DataUnit_Distance_Miles"];
                }
                else
                    return dv.ToString("F1") + " " + (string)App.Current.Resources["DataUnit_Distance"];
			}
			catch (Exception)
			{
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	[ValueConversion(typeof(double), typeof(string))]
	public class SpeedToString : IValueConverter
	{
		#region IValueConverter Member
		
		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			try
			{
				if (value != null)
				{
					Boolean showUnit = true;
					// The parameter "off" drops the unit label and its leading space, leaving only
					// the number, such as "23.4". Any other parameter keeps the label.
					if (parameter != null && parameter is String && (string)parameter == "off")
						showUnit = false;

					// The direct cast needs a boxed double. An int or float throws here, and the
					// catch returns an empty string, just as a null value does.
					double dv = (double)value;

                    if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                    {
                        // getSpeed is called with true as its second argument. RouteUnit, not a
                        // separate speed setting, picks between DataUnit_Speed and
                        // DataUnit_Speed_Miles.
                        double d = GARVATROModel.Instance.DataModel.CurrentUser.getSpeed(dv, true);
                        if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Kilometer)
                            return d.ToString("F1") + (showUnit ? " " + (string)App.Current.Resources["DataUnit_Speed"] : "");
                        else
                            return d.ToString("F1") + (showUnit ? " " + (string)App.Current.Resources["DataUnit_Speed_Miles"] : "");
                    }
                    else
                        return dv.ToString("F1") + (showUnit?" "+(string)App.Current.Resources["DataUnit_Speed"]:"");
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	[ValueConversion(typeof(double), typeof(string))]
	public class EnergyToString : IValueConverter
	{
		#region IValueConverter Member

		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			// Formats with no decimals, so 1234.6 shows as "1235". The user path returns directly.
			// The no-user path goes through result, which stays empty if anything throws first.
			double dv = 0;
			string result = "";
			try
			{ 
			if (value is double)
			{
				dv = (double)value;
			}
			else if (value is int)
			{
				dv = (int)value;
			}
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                double d = GARVATROModel.Instance.DataModel.CurrentUser.getEnergy(dv);
                // Kilojoule uses the DataUnit_Energy label; any other unit uses
                // DataUnit_Energy_kcal.
                if (GARVATROModel.Instance.DataModel.CurrentUser.EnergyUnit == EnergyUnit.Kilojoule)
                    return d.ToString("F0") + " " + (string)App.Current.Resources["DataUnit_Energy"];
                else
                    return d.ToString("F0") + " " + (string)App.Current.Resources["DataUnit_Energy_kcal"];
            }
                else
                result = dv.ToString("F0") + " " + (string)App.Current.Resources["DataUnit_Energy"];
			}
			catch (Exception)
			{
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}

	[ValueConversion(typeof(Device.OperationMode), typeof(string))]
	public class OperationModeToString : IValueConverter
	{
		#region IValueConverter Member
		
		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			try
			{
				if (value != null)
				{
					Device.OperationMode mode = (Device.OperationMode)value;

					// Only the four listed modes have labels. Any other enum value, or null,
					// returns an empty string, and a value of another type fails the cast and is
					// caught.
					switch (mode)
					{
						case Device.OperationMode.None: return (string)App.Current.Resources["OperationMode_None"];
						case Device.OperationMode.TargetPower: return (string)App.Current.Resources["OperationMode_TargetPower"];
						case Device.OperationMode.Simulation: return (string)App.Current.Resources["OperationMode_Simulation"];
						case Device.OperationMode.BasicResistance: return (string)App.Current.Resources["OperationMode_BasicResistance"];
					}
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}

	[ValueConversion(typeof(GARVATRO.Database.Common.GearSet), typeof(string))]
	public class GearSetToString : IValueConverter
	{
		#region IValueConverter Member
		
		public object Convert(object value, Type targetType,
							   object parameter,
							   CultureInfo culture)
		{
			try
			{
				if (value != null)
				{
					GearSet set = (GearSet)value;

					// As with operation modes, the four gear sets map to their GearSet_ resources,
					// and anything else gives an empty string.
					switch (set)
					{
						case GARVATRO.Database.Common.GearSet.MTB: return (string)App.Current.Resources["GearSet_MTB"];
						case GARVATRO.Database.Common.GearSet.Rennrad: return (string)App.Current.Resources["GearSet_Rennrad"];
						case GARVATRO.Database.Common.GearSet.Tourenrad: return (string)App.Current.Resources["GearSet_Tourenrad"];
						case GARVATRO.Database.Common.GearSet.Racer: return (string)App.Current.Resources["GearSet_Racer"];
					}
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType,
								   object parameter,
								   CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
