/*
 * A WPF user control that shows the current user's trainings as a list, as a month calendar of
 * appointments and as a trend chart. The constructor binds four observable collections to the
 * schedule data connector, and initForm refills them from the current user's trainings. The Loaded
 * handler installs the colour schemes, sets isLoaded and builds the first chart. loadTrendChart
 * does nothing until Loaded has run and isMultiUser is false, and isMultiUser is set only by
 * initForm. The two print handlers swap in print colours or styles, print, then put the screen
 * settings back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Controls.Schedules;
using GARVATRO.Database;
using Infragistics.Controls.Charts;
using System.Collections.ObjectModel;
using Infragistics.Windows.Reporting;
using System.Windows.Media;
using static GARVATRO.Database.Common;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{

	public partial class Evaluation : UserControl 
	{
		/// <summary>
		/// Raised by CloseControl with this control as sender and null event args.
		/// </summary>
		public EventHandler OnApply = null;
		/// <summary>
		/// Set only in the Loaded handler, and checked by loadTrendChart so the chart is not built
		/// before the control has loaded.
		/// </summary>
		private bool isLoaded;
		/// <summary>
		/// Set by initForm. When true, the calendar and trend tabs are hidden and loadTrendChart
		/// returns at once.
		/// </summary>
		private bool isMultiUser;
		#region Calendar
		/// <summary>
		/// These four collections are the item sources of dataConnector. initForm clears and
		/// refills the resources, calendars and appointments, while the categories stay as the
		/// constructor built them.
		/// </summary>
		private ObservableCollection<Resource> resources;
		private ObservableCollection<ResourceCalendar> calendars;
		private ObservableCollection<Appointment> appointments;
		private ObservableCollection<ActivityCategory> categories;
		#endregion

		/// <summary>
		/// Runs on each Loaded event and replaces both schemes each time, then builds the trend
		/// chart.
		/// </summary>
		private void onControlLoaded(object sender, RoutedEventArgs e)
		{
			isLoaded = true;
			// btPrintCalendar_Click casts ColorScheme back to ScheduleScheme and restores it after
			// printing, so it depends on this assignment having run.
			this.dataManager.ColorScheme = new ScheduleScheme();
			this.dateNavigator.ResourceProvider = new CalendarScheme();
			// An initForm call made before loading skips the chart because isLoaded is false, so
			// the first chart is built here.
			loadTrendChart();
		}
		/// <summary>
		/// Constructor
		/// </summary>
		public Evaluation() {
			this.InitializeComponent();
			// The application's resources are merged in before the category descriptions below
			// read localized strings through Resources[...].
			this.Resources.MergedDictionaries.Add(System.Windows.Application.Current.Resources);
			this.Loaded += onControlLoaded;
			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.VerticalAlignment = VerticalAlignment.Stretch;
			#region Init Calendar
			resources = new ObservableCollection<Resource>();
			calendars = new ObservableCollection<ResourceCalendar>();
			appointments = new ObservableCollection<Appointment>();
			categories = new ObservableCollection<ActivityCategory>();
			// Each CategoryName here must match a string that initForm assigns to
			// appointment.Categories, or those appointments get no category colour.
			categories.Add(new ActivityCategory { CategoryName = "Fitness", Color = Colors.Green, Description = (string)Resources["CalendarCategoryDescription_Fitness"] });
			categories.Add(new ActivityCategory { CategoryName = "Sport", Color = Colors.Blue, Description = (string)Resources["CalendarCategoryDescription_Sport"] });
			categories.Add(new ActivityCategory { CategoryName = "Walking", Color = Colors.Yellow, Description = (string)Resources["CalendarCategoryDescription_Walking"] });
			categories.Add(new ActivityCategory { CategoryName = "Running", Color = Colors.Orange, Description = (string)Resources["CalendarCategoryDescription_Running"] });
			categories.Add(new ActivityCategory { CategoryName = "Pulse", Color = Colors.Red, Description = (string)Resources["CalendarCategoryDescription_Pulse"] });
			categories.Add(new ActivityCategory { CategoryName = "Animation", Color = Colors.Purple, Description = (string)Resources["CalendarCategoryDescription_Animation"] });
			categories.Add(new ActivityCategory { CategoryName = "Online", Color = Colors.Aquamarine, Description = (string)Resources["CalendarCategoryDescription_OnlineRace"] });
			// Handing the collections to the connector once is enough, because initForm only
			// changes their contents and never replaces them.
			dataConnector.ResourceItemsSource = resources;
			dataConnector.ResourceCalendarItemsSource = calendars;
			dataConnector.AppointmentItemsSource = appointments;
			dataConnector.ActivityCategoryItemsSource = categories;

			this.calendarView.CurrentViewMode = OutlookCalendarViewMode.MonthView;
			#endregion
		}

		public void LeaveView()
		{
			// Asks the shared model to sync when the user leaves this view.
			ControlsModel.Instance.emitNeedSync();
		}

		/// <summary>
		/// Raises OnApply if anything subscribed and always reports true.
		/// </summary>
		public bool CloseControl()
		{
			if (OnApply != null)
				OnApply(this, null);
			return true;
		}

		#region List
		private ObservableCollection<Training> listSource = new ObservableCollection<Training>();
		/// <summary>
		/// Resets the view for the current user and decides whether the single-user tabs are shown.
		/// In single-user mode it turns each training into one calendar appointment and then
		/// rebuilds the trend chart.
		/// </summary>
		public void initForm()
		{
			tabControl.SelectedIndex = 0;
			// A null user list or a list with one user or none counts as single-user, and only two
			// or more users switch to multi-user mode.
			isMultiUser = ControlsModel.Instance.Users != null && ControlsModel.Instance.Users.Count > 1;
			evaluationList.initForm(false);

			// The two checks below are exact opposites, so exactly one of them runs.
			if (this.isMultiUser)
			{
				this.tabCalendar.Visibility = Visibility.Collapsed;
				this.tabTrends.Visibility = Visibility.Collapsed;
			}
			if (!this.isMultiUser)
			{
				this.tabCalendar.Visibility = Visibility.Visible;
				this.tabTrends.Visibility = Visibility.Visible;
				#region Calendar
				User user = ControlsModel.Instance.CurrentUser;

				// With no current user the tabs stay visible but the calendar and chart keep their
				// previous contents.
				if (user == null)
					return;
				// Clearing first keeps repeated initForm calls from adding duplicate resources,
				// calendars and appointments.
				appointments.Clear();
				calendars.Clear();
				resources.Clear();
				// The ids follow one scheme that the appointments and the calendar group below
				// must repeat. A user with ID 7 gets the resource "user_7" and the calendar
				// "cal_7".
				resources.Add(new Resource
				{
					Id = "user_" + user.ID.ToString(),
					Name = user.ToString(),
					DataItem = user,
					IsLocked = true
				});
				calendars.Add(new ResourceCalendar
				{
					Id = "cal_" + user.ID.ToString(),
					OwningResourceId = "user_" + user.ID.ToString(),
				});
				List<Training> userTrainings = user.getTrainingData("Created DESC");
				foreach (Training training in userTrainings)
				{
					Appointment appointment = new Appointment();
					// The training ID is stored as text so that
					// dataManager_ActivityDialogDisplaying can parse it back with Convert.ToInt32.
					appointment.Id = training.ID.ToString();
					appointment.OwningCalendarId = "cal_" + user.ID.ToString();
					appointment.OwningResourceId = "user_" + user.ID.ToString();
					appointment.Subject = training.Name;
					// The description has three lines: average power in watts, average pulse, and
					// the training duration.
					string description = (string)Resources["DataLabel_Power"] + ": " + training.Statistics.Power_Avg.ToString("F1") + " W" + Environment.NewLine;
					description += (string)Resources["DataLabel_Pulse"] + ": " + training.Statistics.Pulse_Avg.ToString("F1") + Environment.NewLine;
					description += (string)Resources["DataLabel_PointInTime"] + ": " + training.DurationTS.ToString();
					appointment.Description = description;
					// Start and end are computed in local time and then converted to UTC. A
					// training created at 10:00 with Duration 3600 ends at 11:00 before the
					// conversion.
					appointment.Start = training.Created.ToUniversalTime();
					appointment.End = (training.Created + TimeSpan.FromSeconds(training.Duration)).ToUniversalTime();
					// Maps the course type to a category name from the constructor's list. All
					// three height-profile and route-network types share "Animation", and any
					// other type leaves Categories unset.
					switch (training.CourseType)
					{
						case CourseTypes.ctFitness:
							appointment.Categories = "Fitness";
							break;
						case CourseTypes.ctSport:
							appointment.Categories = "Sport";
							break;
						case CourseTypes.ctWalking:
							appointment.Categories = "Walking";
							break;
						case CourseTypes.ctRunning:
							appointment.Categories = "Running";
							break;
						case CourseTypes.ctPulse:
							appointment.Categories = "Pulse";
							break;
						case CourseTypes.ctHeightProfile:
							appointment.Categories = "Animation";
							break;
						case CourseTypes.ctHeightProfile2:
							appointment.Categories = "Animation";
							break;
						case CourseTypes.ctRouteNetwork:
							appointment.Categories = "Animation";
							break;
						case CourseTypes.ctOnline:
							appointment.Categories = "Online";
							break;
						default:
							break;
					}
					appointments.Add(appointment);
				}
				// Replaces any earlier group with a single group that shows only this user's
				// calendar, in the form "user_7[cal_7]".
				this.dataManager.CalendarGroups.Clear();
				CalendarGroup grp = new CalendarGroup();
				grp.InitialCalendarIds = "user_" + user.ID.ToString() + "[cal_" + user.ID.ToString() + "]";
				this.dataManager.CalendarGroups.Add(grp);
				this.dataManager.CurrentUserId = "user_" + user.ID.ToString();
				#endregion
				// Rebuilds the chart so it matches the newly chosen user.
				loadTrendChart();
			}
		}
		#endregion
		private void btClose_Click(object sender, RoutedEventArgs e)
		{
			this.CloseControl();
		}
		/// <summary>
		/// Switching the diagram type rebuilds the whole chart.
		/// </summary>
		private void cbDiagramType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			loadTrendChart();
		}
		/// <summary>
		/// One category bucket of the column chart. Value sums the per-training amounts, Count
		/// counts the trainings added, and Average is Value divided by Count. Buckets are matched
		/// by Category and Year, and by Month as well except in the weekly span.
		/// </summary>
		internal class TrendData
		{
			public TrendData()
			{
				Value = 0;
				Category = "";
				Average = 0;
				Count = 0;
				Year = 0;
			}
			public string Category { get; set; }
			public double Value { get; set; }
			public double Average { get; set; }
			public int Count { get; set; }
			public int Month { get; set; }
			public int Year { get; set; }
		}
		/// <summary>
		/// One point per training for the date-time line charts. PowerPulse is power divided by
		/// pulse times 100, and 0 when pulse is not positive, so 150 W at 120 bpm gives 125.
		/// </summary>
		internal class AverageTrendData
		{
			public AverageTrendData(DateTime dt, double power, double pulse, double speed, double rpm)
			{
				DT = dt;
				Power = power;
				Pulse = pulse;
				Speed = speed;
				RPM = rpm;
				PowerPulse = Pulse > 0 ? Power / Pulse * 100 : 0;
			}
			public DateTime DT { get; set; }
			public double Power { get; set; }
			public double Pulse { get; set; }
			public double Speed { get; set; }
			public double RPM { get; set; }
			public double PowerPulse { get; set; }
		}
		/// <summary>
		/// Returns midnight of the Monday that starts d's week. (DayOfWeek + 6) % 7 gives the days
		/// since Monday: Sunday (0) steps back 6 days, Monday (1) steps back none, and Wednesday
		/// (3) steps back 2.
		/// </summary>
		private static DateTime weekStartOf(DateTime d)
		{
			return d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7));
		}
		/// <summary>
		/// Rebuilds the trend chart from the current user's trainings, using the diagram type's Tag
		/// and the index of cbTimespan. Summed or averaged kinds fill TrendSource buckets for a
		/// column series on the category axis. "Average" and "PowerPulse" fill TrendSourceAverage
		/// with one point per training for line series on the date-time axis.
		/// </summary>
		private void loadTrendChart()
		{
			if (this.isMultiUser)
				return;
			if (!isLoaded)
				return;
			List<TrendData> TrendSource = new List<TrendData>();
			List<AverageTrendData> TrendSourceAverage = new List<AverageTrendData>();
			// Spans are indexed 0 to 5: four, three and two years by month, twelve months, three
			// months by week, and thirty-one days. Any other index builds no buckets and changes
			// no axis interval.
			int timespan = cbTimespan.SelectedIndex;
			// When true, the column series plots each bucket's Average instead of its summed
			// Value.
			bool percent = false;
			bool isAverageChart = false;
			if (ControlsModel.Instance.CurrentUser == null)
				return;
			if (cbDiagramType.SelectedItem == null)
				return;
			// Only a ComboBoxItem whose Tag is a string gets through. Otherwise the chart is left
			// as it was.
			if (cbDiagramType.SelectedItem is ComboBoxItem && ((ComboBoxItem)cbDiagramType.SelectedItem).Tag is string)
			{
				string tag = (string)((ComboBoxItem)cbDiagramType.SelectedItem).Tag;
				switch (tag)
				{
					case "Duration":
						LeftAxisCaption.Text = (string)Resources["Trend_YTime"];
						break;

					case "Recovery":
						LeftAxisCaption.Text = (string)Resources["Trend_Recovery"];
						percent = true;
						break;

					case "Weight":
						LeftAxisCaption.Text = (string)Resources["Trend_Weight"];
						percent = true;
						break;

					case "IPN":
						LeftAxisCaption.Text = (string)Resources["Trend_IPN"];
						percent = true;
						break;

					case "PWC":
						LeftAxisCaption.Text = (string)Resources["Trend_PWC"];
						percent = true;
						break;

					case "Distance":
						// The distance and energy captions put the unit into the resource format
						// string, chosen by the user's RouteUnit or EnergyUnit setting.
						LeftAxisCaption.Text = string.Format((string)Resources["Trend_YDistance"], ControlsModel.Instance.CurrentUser.RouteUnit == RouteUnit.ruKM ? (string)Resources["DataUnit_Distance"] : (string)Resources["DataUnit_Distance_Miles"]);
						break;

					case "EnergyUse":
						LeftAxisCaption.Text = string.Format((string)Resources["Trend_YEnergy"], ControlsModel.Instance.CurrentUser.EnergyUnit == EnergyUnit.euJ ? (string)Resources["DataUnit_Energy"] : (string)Resources["DataUnit_Energy_kcal"]);
						break;

					case "TrainingCount":
						LeftAxisCaption.Text = (string)Resources["Trend_TrainingCount"];
						break;


					case "Average":
						LeftAxisCaption.Text = (string)Resources["Trend_AverageCaption"];
						percent = true;
						isAverageChart = true;
						break;

					case "PowerPulse":
						LeftAxisCaption.Text = (string)Resources["Trend_PowerToPulse"];
						percent = false;
						isAverageChart = true;
						break;
				}

				// The default start is the first of the month that lay 365 days back. The
				// twelve-month span keeps it, and every other span overwrites it.
				DateTime selected = DateTime.Now - TimeSpan.FromDays(365);
				selected = new DateTime(selected.Year, selected.Month, 1);
				if (!isAverageChart)
				{
					// Builds 49 monthly buckets from the month that lay 1460 days back up to the
					// current month. Here selected keeps its day, so trainings made earlier in
					// that first month fail the Created > selected filter below.
					if (timespan == 0)
					{
						//letzen 4 Jahre, Achse Monate
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						selected = DateTime.Now - TimeSpan.FromDays(1460);
						for (int n = 0; n < 49; n++)
						{
							DateTime d = new DateTime(selected.Year, selected.Month, 1);
							d = d.AddMonths(n);
							TrendData td = new TrendData();
							td.Category = d.ToString("yyyy-MM");
							td.Month = d.Month;
							td.Year = d.Year;
							TrendSource.Add(td);
						}
					}
					else if (timespan == 1)
					{
						//letzen 3 Jahre, Achse: Monate
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						selected = DateTime.Now - TimeSpan.FromDays(1095);
						// The same pattern with 37 monthly buckets starting 1095 days back.
						for (int n = 0; n < 37; n++)
						{
							DateTime d = new DateTime(selected.Year, selected.Month, 1);
							d = d.AddMonths(n);
							TrendData td = new TrendData();
							td.Category = d.ToString("yyyy-MM");
							td.Month = d.Month;
							td.Year = d.Year;
							TrendSource.Add(td);
						}
					}
					else if (timespan == 2)
					{
						//letzen 2 Jahre, Achse: Monate
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						selected = DateTime.Now - TimeSpan.FromDays(730);
						// The same pattern with 25 monthly buckets starting 730 days back.
						for (int n = 0; n < 25; n++)
						{
							DateTime d = new DateTime(selected.Year, selected.Month, 1);
							d = d.AddMonths(n);
							TrendData td = new TrendData();
							td.Category = d.ToString("yyyy-MM");
							td.Month = d.Month;
							td.Year = d.Year;
							TrendSource.Add(td);
						}
					}
					else if (timespan == 3)
					{
						//letzte 12 Monate, Achse: Monate
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						// Builds 13 buckets labelled with the abbreviated month name. The first
						// and last carry the same label, so matching tells them apart by Year and
						// Month.
						for (int n = 0; n < 13; n++)
						{
							DateTime d = new DateTime(selected.Year, selected.Month, 1);
							d = d.AddMonths(n);
							TrendData td = new TrendData();
							td.Category = d.ToString("MMM");
							td.Month = d.Month;
							td.Year = d.Year;
							TrendSource.Add(td);
						}
					}
					else if (timespan == 4)
					{
						//letzen 3 Monate, Achse: Wochen
						BottomAxisCaption.Text = (string)Resources["Trend_XWeeks"];
						selected = DateTime.Now - TimeSpan.FromDays(91);
						// The loop steps 7 days from 91 days back, which gives 14 buckets. Each
						// label and year are taken from the Monday of that sample day's week, using
						// Monday start and first-four-day weeks.
						for (DateTime i = selected; i <= DateTime.Now; i += TimeSpan.FromDays(7))
						{
							TrendData td = new TrendData();
							// Week 53 is relabelled as week 1 of the following year, and each
							// training below gets the same rule so the two keys agree.
							td.Category = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(weekStartOf(i), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday).ToString();
							// Month is stored but ignored in weekly matching, because a week can
							// cross into a second month.
							td.Month = i.Month;
							td.Year = weekStartOf(i).Year;
							if (td.Category == "53")
							{ 
								td.Category = "1";
								td.Year = weekStartOf(i).Year + 1;
							}
							TrendSource.Add(td);
						}
					}
					else if (timespan == 5)
					{
						//letzen 31 Tage, Achse: Tage
						BottomAxisCaption.Text = (string)Resources["Trend_XDays"];
						// Builds one bucket per day from 30 days back through today, 31 in all.
						// The same day number can appear in both months of the window, so matching
						// also checks Year and Month.
						selected = DateTime.Now - TimeSpan.FromDays(30);
						for (DateTime i = selected; i <= DateTime.Now; i += TimeSpan.FromDays(1))
						{
							TrendData td = new TrendData();
							td.Category = i.Day.ToString();
							td.Month = i.Month;
							td.Year = i.Year;
							TrendSource.Add(td);
						}
					}
				}
				else
				{
					// Line charts build no buckets. Each span only sets the tick interval and the
					// start date, and the twelve-month span keeps the default start.
					if (timespan == 0)
					{
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						DateTimeAxisX.Interval = TimeSpan.FromDays(30);
						selected = DateTime.Now - TimeSpan.FromDays(1460);
					}
					else if (timespan == 1)
					{
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						DateTimeAxisX.Interval = TimeSpan.FromDays(30);
						selected = DateTime.Now - TimeSpan.FromDays(1095);
					}
					else if (timespan == 2)
					{
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						DateTimeAxisX.Interval = TimeSpan.FromDays(30);
						selected = DateTime.Now - TimeSpan.FromDays(730);
					}
					else if (timespan == 3)
					{
						BottomAxisCaption.Text = (string)Resources["Trend_XMonth"];
						DateTimeAxisX.Interval = TimeSpan.FromDays(30);
					}
					else if (timespan == 4)
					{
						BottomAxisCaption.Text = (string)Resources["Trend_XWeeks"];
						selected = DateTime.Now - TimeSpan.FromDays(91);
						DateTimeAxisX.Interval = TimeSpan.FromDays(7);
					}
					else if (timespan == 5)
					{
						BottomAxisCaption.Text = (string)Resources["Trend_XDays"];
						selected = DateTime.Now - TimeSpan.FromDays(30);
						DateTimeAxisX.Interval = TimeSpan.FromDays(1);
					}
				}
				// Fills the userTrainings field again on every call, so it always holds the list
				// from the latest chart build.
				userTrainings = ControlsModel.Instance.CurrentUser.getTrainingData("Created DESC");
				foreach (Training training in userTrainings)
				{
					// Only trainings created strictly after the start of the span count.
					if (training.Created > selected)
					{
						// Holds the bucket label of this training, built with the same format as
						// the bucket categories above.
						string DateTime = "";

						double item = 0;
						switch (tag)
						{
							case "Duration":
								// Converts seconds to hours, so 5400 s counts as 1.5.
								item = ((double)training.Duration) / 3600;
								break;

							case "Distance":
								item = ControlsModel.Instance.CurrentUser.getDistance(training.Distance);
								break;

							case "EnergyUse":
								item = ControlsModel.Instance.CurrentUser.getEnergy(training.EnergyUse);
								break;

							case "TrainingCount":
								// Adds 1 per training, so the summed Value is the number of
								// trainings in the bucket.
								item = 1;
								break;

							case "Average":
								// Line charts add one point per training and leave item at 0. The
								// bucket step below is skipped for them.
								TrendSourceAverage.Add(new AverageTrendData(training.Created, training.Statistics.Power_Avg, training.Statistics.Pulse_Avg, ControlsModel.Instance.CurrentUser.getSpeed(training.Statistics.Speed_Avg, true, 0), training.Statistics.RPM_Avg));
								break;

							case "PowerPulse":
								TrendSourceAverage.Add(new AverageTrendData(training.Created, training.Statistics.Power_Avg, training.Statistics.Pulse_Avg, ControlsModel.Instance.CurrentUser.getSpeed(training.Statistics.Speed_Avg, true, 0), training.Statistics.RPM_Avg));
								break;

							case "Recovery":
								// continue moves on to the next training, so trainings without the
								// value neither add to Value nor raise Count, and the Average
								// covers only trainings that have one.
								if (!training.HasRecoveryValues)
									continue;
								item = training.RecoveryNote;
								break;

							case "Weight":
								item = training.UserWeight;
								break;

							case "IPN":
								if (!training.WithIPN)
									continue;
								// The IPN data is loaded before its result is read, and the result
								// is scaled down by 1000.
								training.loadIPN();
								item = training.IPN.BFResult;
								item /= 1000;
								break;

							case "PWC":
								if (!training.WithPWC)
									continue;
								item = training.PWCResult;
								break;
						}
						#region time scale daily
						if (!isAverageChart)
						{
							// The training's year and month are matched against the bucket's Year
							// and Month.
							int Year = training.Created.Year;
							int Month = training.Created.Month;
							if (timespan == 0)
							{
								DateTime = training.Created.ToString("yyyy-MM");
							}
							else if (timespan == 1)
							{
								DateTime = training.Created.ToString("yyyy-MM");
							}
							else if (timespan == 2)
							{
								DateTime = training.Created.ToString("yyyy-MM");
							}
							else if (timespan == 3)
							{
								DateTime = training.Created.ToString("MMM");
							}
							else if (timespan == 4)
							{
								// In the weekly span the year comes from the Monday of the
								// training's week, so it agrees with the bucket years built above.
								Year = weekStartOf(training.Created).Year;
								DateTime = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(weekStartOf(training.Created), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday).ToString();
								if (DateTime == "53")
								{
									DateTime = "1";
									Year += 1;
								}
							}
							else if (timespan == 5)
							{
								DateTime = training.Created.Day.ToString();
							}
							// Adds the training to the first bucket with the same label, year and
							// month, which matters only for the keys that repeat. A training that
							// matches no bucket is dropped. Two Duration trainings of 3600 s and
							// 1800 s in one month give Value 1.5, Count 2 and Average 0.75.
							for (int n = 0; n < TrendSource.Count; n++)
							{
								if (TrendSource[n].Category == DateTime && TrendSource[n].Year == Year && (timespan == 4 || TrendSource[n].Month == Month))
								{
									TrendData td = TrendSource[n];
									td.Value += item;
									td.Count++;
									td.Average = td.Value / td.Count;
									TrendSource[n] = td;
									break;
								}
							}
						}
						#endregion
					}
				}
				// Removes the old series and layers before the new ones are added.
				chart.Series.Clear();
				if (isAverageChart)
				{
					// Line charts use the date-time X axis, so the category axis is removed and
					// only one X axis is ever in the chart.
					if (chart.Axes.Contains(AxisX))
						chart.Axes.Remove(AxisX);
					if (!chart.Axes.Contains(DateTimeAxisX))
						chart.Axes.Add(DateTimeAxisX);
					BottomAxisCaption.Visibility = Visibility.Collapsed;
					// The Y axis crosses whichever X axis is active, at the value 0.
					this.AxisY.CrossingAxis = this.DateTimeAxisX;
					this.AxisY.CrossingValue = 0;
					if (tag == "Average")
					{
						// The "Average" chart draws four line series over the same points and the
						// same Y axis: pulse, power, speed and RPM. Each series has its own colour
						// and a tooltip showing the point's date and value.
						LineSeries lineserie = new LineSeries();
						lineserie.ItemsSource = TrendSourceAverage;
						lineserie.XAxis = DateTimeAxisX;
						lineserie.YAxis = AxisY;
						lineserie.MarkerType = MarkerType.None;
						lineserie.Thickness = 2;
						lineserie.IsHighlightingEnabled = true;
						lineserie.IsTransitionInEnabled = true;
						lineserie.Brush = System.Windows.Media.Brushes.Red;
						var itemTemplate = new System.Windows.Controls.TextBlock();
						var data = new MultiBinding();
						// The tooltip joins two bindings, the point's DT and its Pulse read
						// through the Item path, into one formatted string.
						data.StringFormat = "{0:yyyy-MM-dd HH:mm}: {1:F1} bpm";
						data.Bindings.Add(new Binding("Item.DT"));
						data.Bindings.Add(new Binding("Item.Pulse"));
						itemTemplate.SetBinding(System.Windows.Controls.TextBlock.TextProperty, data);
						lineserie.ToolTip = itemTemplate;
						lineserie.Title = (string)Resources["Trend_AvPulseSeries"];
						lineserie.ValueMemberPath = "Pulse";
						this.chart.Series.Add(lineserie);

						lineserie = new LineSeries();
						lineserie.ItemsSource = TrendSourceAverage;
						lineserie.XAxis = DateTimeAxisX;
						lineserie.YAxis = AxisY;
						lineserie.MarkerType = MarkerType.None;
						lineserie.Thickness = 2;
						lineserie.IsHighlightingEnabled = true;
						lineserie.IsTransitionInEnabled = true;
						lineserie.Brush = System.Windows.Media.Brushes.Lime;
						itemTemplate = new System.Windows.Controls.TextBlock();
						data = new MultiBinding();
						data.StringFormat = "{0:yyyy-MM-dd HH:mm}: {1:F1} W";
						data.Bindings.Add(new Binding("Item.DT"));
						data.Bindings.Add(new Binding("Item.Power"));
						itemTemplate.SetBinding(System.Windows.Controls.TextBlock.TextProperty, data);
						lineserie.ToolTip = itemTemplate;
						lineserie.Title = (string)Resources["Trend_AvPowerSeries"];
						lineserie.ValueMemberPath = "Power";
						this.chart.Series.Add(lineserie);


						lineserie = new LineSeries();
						lineserie.ItemsSource = TrendSourceAverage;
						lineserie.XAxis = DateTimeAxisX;
						lineserie.YAxis = AxisY;
						lineserie.MarkerType = MarkerType.None;
						lineserie.Thickness = 2;
						lineserie.IsHighlightingEnabled = true;
						lineserie.IsTransitionInEnabled = true;
						lineserie.Brush = System.Windows.Media.Brushes.Orange;
						itemTemplate = new System.Windows.Controls.TextBlock();
						data = new MultiBinding();
						// The speed unit follows the number with no space, chosen by the user's
						// RouteUnit.
						data.StringFormat = "{0:yyyy-MM-dd HH:mm}: {1:F1}" + (ControlsModel.Instance.CurrentUser.RouteUnit == RouteUnit.ruKM ? (string)Resources["DataUnit_Speed"] : (string)Resources["DataUnit_Speed_Miles"]);
						data.Bindings.Add(new Binding("Item.DT"));
						data.Bindings.Add(new Binding("Item.Speed"));
						itemTemplate.SetBinding(System.Windows.Controls.TextBlock.TextProperty, data);
						lineserie.ToolTip = itemTemplate;
						lineserie.Title = (string)Resources["Trend_AvSpeedSeries"];
						lineserie.ValueMemberPath = "Speed";
						this.chart.Series.Add(lineserie);

						lineserie = new LineSeries();
						lineserie.ItemsSource = TrendSourceAverage;
						lineserie.XAxis = DateTimeAxisX;
						lineserie.YAxis = AxisY;
						lineserie.MarkerType = MarkerType.None;
						lineserie.Thickness = 2;
						lineserie.IsHighlightingEnabled = true;
						lineserie.IsTransitionInEnabled = true;
						lineserie.Brush = System.Windows.Media.Brushes.Aqua;
						itemTemplate = new System.Windows.Controls.TextBlock();
						data = new MultiBinding();
						data.StringFormat = "{0:yyyy-MM-dd HH:mm}: {1:F1} 1/min";
						data.Bindings.Add(new Binding("Item.DT"));
						data.Bindings.Add(new Binding("Item.RPM"));
						itemTemplate.SetBinding(System.Windows.Controls.TextBlock.TextProperty, data);
						lineserie.ToolTip = itemTemplate;
						lineserie.Title = (string)Resources["Trend_AvRPMSeries"];
						lineserie.ValueMemberPath = "RPM";
						this.chart.Series.Add(lineserie);
					}
					else if (tag == "PowerPulse")
					{
						// The "PowerPulse" chart draws a single series of the PowerPulse ratio
						// computed in AverageTrendData.
						LineSeries lineserie = new LineSeries();
						lineserie.ItemsSource = TrendSourceAverage;
						lineserie.XAxis = DateTimeAxisX;
						lineserie.YAxis = AxisY;
						lineserie.MarkerType = MarkerType.None;
						lineserie.Thickness = 2;
						lineserie.IsHighlightingEnabled = true;
						lineserie.IsTransitionInEnabled = true;
						lineserie.Brush = System.Windows.Media.Brushes.Red;
						var itemTemplate = new System.Windows.Controls.TextBlock();
						var data = new MultiBinding();
						data.StringFormat = "{0:yyyy-MM-dd HH:mm}: {1:F1}";
						data.Bindings.Add(new Binding("Item.DT"));
						data.Bindings.Add(new Binding("Item.PowerPulse"));
						itemTemplate.SetBinding(System.Windows.Controls.TextBlock.TextProperty, data);
						lineserie.ToolTip = itemTemplate;
						lineserie.Title = (string)Resources["Trend_PowerToPulse"];
						lineserie.ValueMemberPath = "PowerPulse";
						this.chart.Series.Add(lineserie);
					}
					//Highlighting
					var hightlightLayer = new CategoryItemHighlightLayer();
					hightlightLayer.Opacity = 1;
					hightlightLayer.UseInterpolation = true;
					hightlightLayer.TransitionDuration = TimeSpan.FromSeconds(0.1);
					hightlightLayer.SetResourceReference(CategoryItemHighlightLayer.MarkerTemplateProperty, "DataTrackerTemplate");

					chart.Series.Add(hightlightLayer);

					//Tooltip
					var ttl = new ItemToolTipLayer();
					ttl.UseInterpolation = true;
					ttl.TransitionDuration = TimeSpan.FromSeconds(0.1);
					chart.Series.Add(ttl);

					//crosshair layer
					var chl = new CrosshairLayer() { Opacity = 1.0f };
					chl.Thickness = 1;
					chl.Opacity = 1;
					chl.TransitionDuration = TimeSpan.FromSeconds(0.1);
					chart.Series.Add(chl);

					// The date-time axis takes its dates from the DT property of the same list the
					// line series use.
					this.DateTimeAxisX.DateTimeMemberPath = "DT";
					this.DateTimeAxisX.ItemsSource = TrendSourceAverage;
				}
				else
				{
					if (chart.Axes.Contains(DateTimeAxisX))
						chart.Axes.Remove(DateTimeAxisX);
					if (!chart.Axes.Contains(AxisX))
						chart.Axes.Add(AxisX);
					this.AxisY.CrossingAxis = this.AxisX;
					this.AxisY.CrossingValue = 0;
					BottomAxisCaption.Visibility = Visibility.Visible;
					// The column chart plots the TrendSource buckets on the category axis. Percent
					// kinds plot the Average member and the others plot the summed Value.
					ColumnSeries columnserie = new ColumnSeries();
					columnserie.ItemsSource = TrendSource;
					if (percent)
					{
						columnserie.ValueMemberPath = "Average";
					}
					else
					{
						columnserie.ValueMemberPath = "Value";
					}
					columnserie.XAxis = AxisX;
					columnserie.YAxis = AxisY;
					columnserie.Title = (string)Resources["Trend_SeriesTitle"];
					columnserie.TrendLineBrush = System.Windows.Media.Brushes.Red;
					columnserie.TrendLineThickness = 3;
					// A red simple-average trend line is drawn over the columns.
					columnserie.TrendLineType = TrendLineType.SimpleAverage;
					chart.Series.Add(columnserie);
					this.AxisX.ItemsSource = TrendSource;
				}
			}
		}

		private void monthView_DayHeaderClick(object sender, ScheduleHeaderClickEventArgs e)
		{
			
		}
		/// <summary>
		/// Written by loadTrendChart on each run, while initForm uses a local list of its own.
		/// </summary>
		List<Training> userTrainings = new List<Training>();

		/// <summary>
		/// Replaces the scheduler's own appointment dialog. It loads the training whose ID is
		/// stored in the appointment Id, makes it the model's only selected training, and runs the
		/// evaluate command.
		/// </summary>
		private void dataManager_ActivityDialogDisplaying(object sender, ActivityDialogDisplayingEventArgs e)
		{
			e.Cancel = true;
			List<Training> lst = new List<Training>();
			// The appointment Id is the training ID text that initForm stored, so it parses back
			// to a number.
			int id = Convert.ToInt32(e.Activity.Id);
			Database.Training training = new Database.Training();
			training.getTraining(id);
			lst.Add(training);
			if (lst.Count > 0)
			{
				ControlsModel.Instance.Trainings = lst;
				ControlsModel.Instance.EvaluateTrainingCommand.Execute(null);
			}
		}

		private void btImportUSB_Click(object sender, RoutedEventArgs e)
		{

		}

		private void btImportCard_Click(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// Prints the calendar with black text and the print colour scheme, on landscape pages with
		/// a 25-unit margin and mosaic pagination. It then restores the saved foreground and
		/// scheme.
		/// </summary>
		private void btPrintCalendar_Click(object sender, RoutedEventArgs e)
		{
			Brush calendar = calendarView.Foreground;
			calendarView.Foreground = Brushes.Black;
			Infragistics.Windows.Reporting.Report report = new Infragistics.Windows.Reporting.Report();
			report.ReportSettings.PageOrientation = PageOrientation.Landscape;
			report.ReportSettings.Margin = new Thickness(25);
			report.ReportSettings.HorizontalPaginationMode = Infragistics.Windows.Reporting.HorizontalPaginationMode.Mosaic;
			// The cast needs the scheme installed in onControlLoaded. The saved scheme is put back
			// after printing.
			ScheduleScheme schemeTmp = (ScheduleScheme)this.dataManager.ColorScheme;
			this.dataManager.ColorScheme = new ScheduleSchemePrint();
			EmbeddedVisualReportSection section = new EmbeddedVisualReportSection(this.calendarView);
			report.Sections.Add(section);
			report.Print(true, false);
			this.dataManager.ColorScheme = schemeTmp;
			calendarView.Foreground = calendar;
		}
		/// <summary>
		/// Prints the chart grid with black captions and text and with the print styles on all
		/// three axes, using the same page settings as the calendar print. It then reapplies the
		/// saved brushes and the screen style keys.
		/// </summary>
		private void btPrintTrend_Click(object sender, RoutedEventArgs e)
		{
			Brush brushXAxis = this.BottomAxisCaption.Foreground;
			Brush brush = this.chart.Foreground;
			BottomAxisCaption.Foreground = Brushes.Black;
			LeftAxisCaption.Foreground = Brushes.Black;
			this.chart.Foreground = Brushes.Black;
			// Print styles are applied to both X axes, because either one may be in the chart at
			// the moment.
			this.AxisX.SetResourceReference(FrameworkElement.StyleProperty, "XCatAxisSettingsTrendPrint");
			this.DateTimeAxisX.SetResourceReference(FrameworkElement.StyleProperty, "XDTCatAxisSettingsTrendPrint");
			this.AxisY.SetResourceReference(FrameworkElement.StyleProperty, "YAxisSettingsTrendPrint");
			Infragistics.Windows.Reporting.Report report = new Infragistics.Windows.Reporting.Report();
			report.ReportSettings.PageOrientation = PageOrientation.Landscape;
			report.ReportSettings.Margin = new Thickness(25);
			report.ReportSettings.HorizontalPaginationMode = Infragistics.Windows.Reporting.HorizontalPaginationMode.Mosaic;
			Infragistics.Windows.Reporting.EmbeddedVisualReportSection section = new EmbeddedVisualReportSection(this.chartGrid);
			report.Sections.Add(section);
			report.Print(true, false);
			// The screen settings are put back only after Print has returned.
			BottomAxisCaption.Foreground = brushXAxis;
			LeftAxisCaption.Foreground = brushXAxis;
			this.chart.Foreground = brush;
			this.AxisX.SetResourceReference(FrameworkElement.StyleProperty, "XCatAxisSettingsTrend");
			this.DateTimeAxisX.SetResourceReference(FrameworkElement.StyleProperty, "XDTCatAxisSettingsTrend");
			this.AxisY.SetResourceReference(FrameworkElement.StyleProperty, "YAxisSettingsTrend");
		}
	}
}
