// Stand-in for the Infragistics WPF controls 18.1 (not served): the schedule controls of
// Infragistics.Controls.Schedules (data manager, list data connector, Outlook calendar view,
// date navigator, colour scheme) and their data objects. They hold what the program gives them
// and draw nothing; the activity dialog is never shown, so ActivityDialogDisplaying is not raised.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>Identifies a brush of the schedule colour scheme; the program casts numbers to it.</summary>
    public enum CalendarBrushId { }
}

namespace Infragistics.Controls.Schedules
{
    public enum OutlookCalendarViewMode { DayViewDay, DayViewWorkWeek, DayViewWeek, MonthView, ScheduleViewDay, ScheduleViewWorkWeek, ScheduleViewWeek }

    public class Resource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public object DataItem { get; set; }
        public bool IsLocked { get; set; }
    }

    public class ResourceCalendar
    {
        public string Id { get; set; }
        public string OwningResourceId { get; set; }
    }

    public class ActivityBase
    {
        public string Id { get; set; }
        public string OwningCalendarId { get; set; }
        public string OwningResourceId { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Categories { get; set; }
    }

    public class Appointment : ActivityBase { }

    public class ActivityCategory
    {
        public string CategoryName { get; set; }
        public Color? Color { get; set; }
        public string Description { get; set; }
    }

    public class CalendarGroup
    {
        public string InitialCalendarIds { get; set; }
    }

    public class CalendarGroupCollection : ObservableCollection<CalendarGroup> { }

    public class ActivityDialogDisplayingEventArgs : CancelEventArgs
    {
        public ActivityDialogDisplayingEventArgs(ActivityBase activity) { Activity = activity; }
        public ActivityBase Activity { get; }
    }

    public class ScheduleHeaderClickEventArgs : EventArgs { }

    /// <summary>The scheme's brushes by id; without an override each is a frozen brush of the base colour.</summary>
    public class Office2010ColorScheme : DependencyObject
    {
        protected virtual Brush CreateBrush(CalendarBrushId id, Color baseColor)
        {
            SolidColorBrush brush = new SolidColorBrush(baseColor);
            brush.Freeze();
            return brush;
        }
    }

    public abstract class ScheduleDataConnectorBase : Control { }

    /// <summary>
    /// Nothing in this stub reads these four sources, so no resource, calendar, appointment or
    /// category reaches the data manager; the real connector turns these lists into the schedule's
    /// data.
    /// </summary>
    public class ListScheduleDataConnector : ScheduleDataConnectorBase
    {
        public IEnumerable ResourceItemsSource { get; set; }
        public IEnumerable ResourceCalendarItemsSource { get; set; }
        public IEnumerable AppointmentItemsSource { get; set; }
        public IEnumerable ActivityCategoryItemsSource { get; set; }
    }

    public class XamScheduleDataManager : Control
    {
        public static readonly DependencyProperty DataConnectorProperty = DependencyProperty.Register(
            "DataConnector", typeof(ScheduleDataConnectorBase), typeof(XamScheduleDataManager), new PropertyMetadata(null));
        public static readonly DependencyProperty ColorSchemeProperty = DependencyProperty.Register(
            "ColorScheme", typeof(Office2010ColorScheme), typeof(XamScheduleDataManager), new PropertyMetadata(null));
        public static readonly DependencyProperty CurrentUserIdProperty = DependencyProperty.Register(
            "CurrentUserId", typeof(string), typeof(XamScheduleDataManager), new PropertyMetadata(null));

        public XamScheduleDataManager() { CalendarGroups = new CalendarGroupCollection(); }

        public ScheduleDataConnectorBase DataConnector { get { return (ScheduleDataConnectorBase)GetValue(DataConnectorProperty); } set { SetValue(DataConnectorProperty, value); } }
        public Office2010ColorScheme ColorScheme { get { return (Office2010ColorScheme)GetValue(ColorSchemeProperty); } set { SetValue(ColorSchemeProperty, value); } }
        public string CurrentUserId { get { return (string)GetValue(CurrentUserIdProperty); } set { SetValue(CurrentUserIdProperty, value); } }
        public CalendarGroupCollection CalendarGroups { get; }

        // Raised by the activity dialog, which the stand-in never shows.
#pragma warning disable CS0067
        public event EventHandler<ActivityDialogDisplayingEventArgs> ActivityDialogDisplaying;
#pragma warning restore CS0067
    }

    public abstract class ScheduleControlBase : Control
    {
        public static readonly DependencyProperty DataManagerProperty = DependencyProperty.Register(
            "DataManager", typeof(XamScheduleDataManager), typeof(ScheduleControlBase), new PropertyMetadata(null));
        public XamScheduleDataManager DataManager { get { return (XamScheduleDataManager)GetValue(DataManagerProperty); } set { SetValue(DataManagerProperty, value); } }
    }

    public class XamOutlookCalendarView : ScheduleControlBase
    {
        public static readonly DependencyProperty CurrentViewModeProperty = DependencyProperty.Register(
            "CurrentViewMode", typeof(OutlookCalendarViewMode), typeof(XamOutlookCalendarView), new PropertyMetadata(OutlookCalendarViewMode.DayViewDay));
        public OutlookCalendarViewMode CurrentViewMode { get { return (OutlookCalendarViewMode)GetValue(CurrentViewModeProperty); } set { SetValue(CurrentViewModeProperty, value); } }
    }

    public class XamDateNavigator : ScheduleControlBase
    {
        public static readonly DependencyProperty ResourceProviderProperty = DependencyProperty.Register(
            "ResourceProvider", typeof(CalendarResourceProvider), typeof(XamDateNavigator), new PropertyMetadata(null));
        public CalendarResourceProvider ResourceProvider { get { return (CalendarResourceProvider)GetValue(ResourceProviderProperty); } set { SetValue(ResourceProviderProperty, value); } }
    }
}
