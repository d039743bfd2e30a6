/*
 * Shows a group's races in two paged lists, upcoming and past, and handles creating, opening,
 * deleting and announcing races; a converter in the same namespace turns pinboard message text
 * into rich TextBlock content. initRaces sorts the service's GroupRaces into the scheduled and old
 * source lists, rebuilds both pagers, then fills the per-page view lists that the two list boxes
 * are bound to on Loaded. A GroupRaces change notification from the service triggers that rebuild,
 * while the page hyperlinks only change one page index and refill one list. RaceObjectView copies
 * a RaceObject and adds time-based flags for the bindings. PinboardMessageConverter splits text at
 * br tags, replaces smiley codes with images and wraps URLs and mail addresses in hyperlinks.
 */
using GARVATRO.Controls;
using static GARVATRO.Device.Common;
using GARVATRO.OnlineClient;
using EvvoVan.Race;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PELLERIX.CommonPCL;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für GroupRaces.xaml
    /// </summary>
    public partial class GroupRaces : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Zero-based index of the page shown in the scheduled list; clamped by
        /// updateScheduledPager and set by its page links.
        /// </summary>
        private int _sPage = 0;
        /// <summary>
        /// Same for the old races list, kept in range by updateOldPager and set by linkOld_Click.
        /// </summary>
        private int _oPage = 0;

        /// <summary>
        /// Full sorted-out race lists filled by initRaces; the two LB lists below hold only the up
        /// to ten entries of the current page.
        /// </summary>
        private List<RaceObject> _scheduledRaces = new List<RaceObject>();
        private List<RaceObject> _oldRaces = new List<RaceObject>();

        /// <summary>
        /// These lists are the list boxes' ItemsSource; they are plain Lists with no change
        /// notification, so every refill is followed by Items.Refresh.
        /// </summary>
        private List<RaceObjectView> _scheduledRacesLB = new List<RaceObjectView>();
        private List<RaceObjectView> _oldRacesLB = new List<RaceObjectView>();

        public GroupRaces()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(GroupRaces_Loaded);
            // Every change notification for GroupRaces from the shared service rebuilds both lists
            // here.
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += new PropertyChangedEventHandler(Services_PropertyChanged);
        }

        private void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes of the service are ignored.
            if(e.PropertyName == "GroupRaces")
            {
                initRaces();
            }
        }

        private void GroupRaces_Loaded(object sender, RoutedEventArgs e)
        {
            // The list boxes bind directly to the page lists, so later Clear/Add calls on them
            // appear after Items.Refresh without assigning ItemsSource again.
            lbScheduledRaces.ItemsSource = _scheduledRacesLB;
            lbOldRaces.ItemsSource = _oldRacesLB;
            showOldRaces();
            showScheduledRaces();
        }

        /// <summary>
        /// Rebuilds everything from Services.GroupRaces: resets both pages to the first, classifies
        /// each race, sorts the past races, rebuilds the pagers and then fills the visible pages.
        /// </summary>
        public void initRaces()
        {
            //Pager zurücksetzen
            _sPage = 0;
            _oPage = 0;

            //Liste leeren
            _scheduledRaces.Clear();
            _oldRaces.Clear();

            //Alle Rennen in neue oder alte Rennen einsortieren
            foreach(RaceObject r in GARVATROModel.Instance.DataModel.Services.GroupRaces)
            {

                // Minutes since start; negative for races starting in the future, e.g. a start 20
                // minutes ahead gives -20.
                double mins = DateTime.Now.Subtract(r.StartTime).TotalMinutes;

                // Upcoming when an open group race started less than 15 minutes ago or lies in the
                // future (-20 qualifies, 16 does not), or when a goal race has an end time still
                // ahead; every other race, including other race types, goes to the old list.
                if ((r.RaceType==RaceType.GroupRace && r.EndTime == null && mins < 15)                                         // Gruppenrennen, läuft noch, wird nicht als automatisch gestoppt eingestuft
                    || (r.RaceType == RaceType.GroupGoalRace && r.EndTime != null && r.EndTime > DateTime.Now))  // Gruppenzielfahrt, noch nicht abgelaufen
                {
                    //neu
                    _scheduledRaces.Add(r);
                }
                else
                {
                    //alt
                    _oldRaces.Add(r);
                }
            }

            // Past races newest first by start time; scheduled races keep the order the service
            // delivered.
            _oldRaces.Sort(delegate(RaceObject a, RaceObject b)
            {
                return b.StartTime.CompareTo(a.StartTime);
            });

            //Pager aktualisieren
            updateScheduledPager();
            // The pager updates clamp the page indices before the show methods read them.
            updateOldPager();

            showOldRaces();
            showScheduledRaces();
        }

        private void showScheduledRaces()
        {
            _scheduledRacesLB.Clear();

            // Page p covers indices p*10 through p*10+9, cut off at the list end; page index 2 of
            // 25 races shows indices 20 to 24.
            for (int i = _sPage * 10;
                i < (_sPage + 1) * 10 && i < _scheduledRaces.Count;
                i++)
            {
                _scheduledRacesLB.Add(new RaceObjectView(_scheduledRaces[i]));
            }
            // Needed because List<T> raises no collection change events for the bound list box.
            lbScheduledRaces.Items.Refresh();
        }

        /// <summary>
        /// Rebuilds the scheduled pager as a Begin link, numbered links and an End link, with the
        /// current page on a navy background; nothing is shown for one page or none.
        /// </summary>
        private void updateScheduledPager()
        {
            spScheduledRacesPager.Children.Clear();
            // Ceiling of count/10: 25 races give 2.5, rounded up to 3 pages; 20 give exactly 2; 0
            // give 0.
            double pages = _scheduledRaces.Count / 10.0;
            if (pages > (int)pages)
            {
                pages = (int)pages + 1;
            }
            else
            {
                pages = (int)pages;
            }

            int numpages = (int)pages;

            // Clamps the page into range; with no races numpages is 0, so the index first becomes
            // -1 and then 0.
            if (_sPage >= numpages)
            {
                _sPage = numpages - 1;
            }
            if (_sPage < 0)
            {
                _sPage = 0;
            }

            if (numpages > 1)
            {

                TextBlock t = new TextBlock();

                if (_sPage == 0)
                {
                    t.Background = Brushes.Navy;
                }

                t.Margin = new Thickness(10, 0, 10, 0);
                Hyperlink link = new Hyperlink();
                link.Inlines.Add(new Run((string)System.Windows.Application.Current.Resources["Pager_Begin"]));
                // The Begin link jumps to page 0; Tag carries the page index read back by
                // linkScheduled_Click.
                link.Tag = 0;
                link.Click += new RoutedEventHandler(linkScheduled_Click);
                t.Inlines.Add(link);

                spScheduledRacesPager.Children.Add(t);

                // Numbered links cover only the pages between first and last, which Begin and End
                // already reach; with 5 pages links labelled 2 to 4 appear (indices 1 to 3).
                int start = 1;
                int end = numpages-1;
                
                // Above nine pages a window starting four pages before the current one is shown;
                // with 20 pages and page index 10, start is 6 and end 15, giving links labelled 7
                // to 15.
                if(numpages > 9)
                {
                    start = _sPage-4;

                    if(start < 1)
                    {
                        start = 1;
                    }

                    // end is exclusive in the loop below and clamped so the last page is left to
                    // the End link.
                    end = start+9;
                    if(end > numpages-1)
                    {
                        end = numpages-1;
                    }
                }
                
                for(int i = start; i < end; i++)
                {
                    t = new TextBlock();
                    if(i == _sPage)
                    {
                        t.Background = Brushes.Navy;
                    }
                    t.Margin = new Thickness(10, 0, 10, 0);
                    link = new Hyperlink();
                    // Labels are one-based while Tag holds the zero-based index.
                    link.Inlines.Add(new Run((i+1).ToString()));
                    link.Tag = i;
                    link.Click += new RoutedEventHandler(linkScheduled_Click);
                    t.Inlines.Add(link);

                    spScheduledRacesPager.Children.Add(t);
                }
                
                t = new TextBlock();
                if (_sPage == numpages-1)
                {
                    t.Background = Brushes.Navy;
                }

                t.Margin = new Thickness(10, 0, 10, 0);
                link = new Hyperlink();
                link.Inlines.Add(new Run((string)System.Windows.Application.Current.Resources["Pager_End"]));
                link.Tag = (int)(numpages - 1);
                link.Click += new RoutedEventHandler(linkScheduled_Click);
                t.Inlines.Add(link);

                spScheduledRacesPager.Children.Add(t);

            }
        }

        /// <summary>
        /// Switches page only when it differs, refills the visible items, then rebuilds the pager
        /// so the highlight follows the new page.
        /// </summary>
        private void linkScheduled_Click(object sender, RoutedEventArgs e)
        {
            // Tag is always set to a boxed int by updateScheduledPager, hence the unboxing cast.
            int p = (int)(sender as Hyperlink).Tag;
            if (p != _sPage)
            {
                _sPage = p;
                showScheduledRaces();
                updateScheduledPager();
            }
        }

        /// <summary>
        /// Same paging as showScheduledRaces, over the newest-first old races.
        /// </summary>
        private void showOldRaces()
        {
            _oldRacesLB.Clear();

            for (int i = _oPage * 10;
                i < (_oPage + 1) * 10 && i < _oldRaces.Count;
                i++)
            {
                _oldRacesLB.Add(new RaceObjectView(_oldRaces[i]));
            }
            lbOldRaces.Items.Refresh();
        }

        /// <summary>
        /// Mirror of updateScheduledPager for the old races list, using _oPage and linkOld_Click;
        /// keep both in step when changing either.
        /// </summary>
        private void updateOldPager()
        {
            spOldRacesPager.Children.Clear();
            double pages = _oldRaces.Count / 10.0;
            if (pages > (int)pages)
            {
                pages = (int)pages + 1;
            }
            else
            {
                pages = (int)pages;
            }

            int numpages = (int)pages;

            if (_oPage >= numpages)
            {
                _oPage = numpages - 1;
            }
            if (_oPage < 0)
            {
                _oPage = 0;
            }

            if (numpages > 1)
            {

                TextBlock t = new TextBlock();

                if (_oPage == 0)
                {
                    t.Background = Brushes.Navy;
                }

                t.Margin = new Thickness(10, 0, 10, 0);
                Hyperlink link = new Hyperlink();
                link.Inlines.Add(new Run((string)System.Windows.Application.Current.Resources["Pager_Begin"]));
                link.Tag = 0;
                link.Click += new RoutedEventHandler(linkOld_Click);
                t.Inlines.Add(link);

                spOldRacesPager.Children.Add(t);

                int start = 1;
                int end = numpages - 1;

                if (numpages > 9)
                {
                    start = _oPage - 4;

                    if (start < 1)
                    {
                        start = 1;
                    }

                    end = start + 9;
                    if (end > numpages - 1)
                    {
                        end = numpages - 1;
                    }
                }

                for (int i = start; i < end; i++)
                {
                    t = new TextBlock();
                    if (i == _oPage)
                    {
                        t.Background = Brushes.Navy;
                    }
                    t.Margin = new Thickness(10, 0, 10, 0);
                    link = new Hyperlink();
                    link.Inlines.Add(new Run((i + 1).ToString()));
                    link.Tag = i;
                    link.Click += new RoutedEventHandler(linkOld_Click);
                    t.Inlines.Add(link);

                    spOldRacesPager.Children.Add(t);
                }

                t = new TextBlock();
                if (_oPage == numpages - 1)
                {
                    t.Background = Brushes.Navy;
                }

                t.Margin = new Thickness(10, 0, 10, 0);
                link = new Hyperlink();
                link.Inlines.Add(new Run((string)System.Windows.Application.Current.Resources["Pager_End"]));
                link.Tag = (int)(numpages - 1);
                link.Click += new RoutedEventHandler(linkOld_Click);
                t.Inlines.Add(link);

                spOldRacesPager.Children.Add(t);
            }
        }

        /// <summary>
        /// Same as linkScheduled_Click for the old races pager.
        /// </summary>
        private void linkOld_Click(object sender, RoutedEventArgs e)
        {
            int p = (int)(sender as Hyperlink).Tag;
            if (p != _oPage)
            {
                _oPage = p;
                showOldRaces();
                updateOldPager();
            }
        }

        /// <summary>
        /// Resets the shared CreateRace control to defaults and, only when
        /// CreateRace.createGroupRace() returns true, builds a RaceObject from its values and sends
        /// it to the service.
        /// </summary>
        private void btNewRace_Click(object sender, RoutedEventArgs e)
        {
            // The control instance comes from the model, so its fields are overwritten with
            // defaults here before createGroupRace reads them.
            CreateRace cr = GARVATROModel.Instance.CreateRaceControl;
            cr.Title = "";
            cr.Description = "";
            cr.Password = "";
            cr.Reality = false;
            cr.RealityFactor = 20;
            cr.Gearset = OnlineGearSet.UseProfile;
            cr.TargetPulse = false;
            cr.TargetPulseValue = 65;
            cr.FixTargetPulseValue = false;

            if (CreateRace.createGroupRace())
            {
                // Geräteart
                OnlineDeviceType cdevicetype = OnlineDeviceType.Undefined;

                // In studio mode the configured studio device type decides; device types outside
                // the four cases leave Undefined.
                if (GARVATROModel.Instance.DataModel.StudioModus)
                {
                    switch (GARVATROModel.Instance.DataModel.StudioDeviceType)
                    {
                        case DeviceType.Ergo500plus: cdevicetype = OnlineDeviceType.CrossTrainer; break;
                        case DeviceType.Treadmill: cdevicetype = OnlineDeviceType.Treadmill; break;
                        case DeviceType.Ergo200xl: cdevicetype = OnlineDeviceType.WheelErgometer; break;
                        case DeviceType.Rower: cdevicetype = OnlineDeviceType.Rower; break;
                    }
                }
                else
                {
                    // Otherwise the current device's flags decide, checked in this order; a device
                    // matching none stays Undefined.
                    if (GARVATROModel.Instance.DataModel.CurrentDevice.IsWheelErgometer)
                    {
                        cdevicetype = OnlineDeviceType.WheelErgometer;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometer)
                    {
                        cdevicetype = OnlineDeviceType.CrossTrainer;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    {
                        cdevicetype = OnlineDeviceType.Treadmill;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                    {
                        cdevicetype = OnlineDeviceType.Rower;
                    }
                }

                // Disabled options are sent as sentinels: reality factor 0, target pulse -1, and
                // below headwind direction and speed -1.
                int reality = cr.Reality ? cr.RealityFactor : 0;
                int targetPulse = cr.TargetPulse ? cr.TargetPulseValue : -1;

                // Member limit is fixed at 99 and Automatic at 0, the author carries only the user
                // ID, the group is the one open in the online view, and the start time is
                // converted to UTC.
                var newRace = new RaceObject()
                  {
                      Title = cr.Title,
                      Author = new UserObject() { ID = GARVATROModel.Instance.DataModel.Services.UserID },
                      Automatic = 0,
                      Description = cr.Description,
                      DeviceType = (int)cdevicetype,
                      GearSet = (int)cr.Gearset,
                      GroupID = GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID,
                      MaxMembers = 99,
                      Password = cr.Password,
                      RealityFactor = reality,
                      StartTime = cr.StartTime.ToUniversalTime(),
                      TargetPulse = targetPulse,
                      TrackID = (ulong)cr.SelectedCourse.ID,
                      FixTargetPulse = (bool)cr.FixTargetPulseValue,
                      StartDistance = (float)cr.StartDistance,
                      TargetDistance = (float)cr.TargetDistance,
                      RouteStartPointID = cr.SelectedCourse.StartPointID ,
                      RouteEndPointID = cr.SelectedCourse.EndPointID,
                      HeadwindDirection = (float)(cr.UseHeadwind ? cr.HeadwindDirection : -1.0),
                      HeadwindSpeed = (float)(cr.UseHeadwind ? cr.HeadwindSpeed : -1.0),
                  };

                // On failure a localized error is shown; on success the group's races are
                // reloaded, and the lists here are rebuilt only through Services_PropertyChanged.
                if (!GARVATROModel.Instance.DataModel.Services.createGroupRace(newRace))
                {
                    MessageBoxControl.ShowError((string)System.Windows.Application.Current.Resources["Msg_ErrorCreatingRace"]);
                }
                else
                {
                    GARVATROModel.Instance.DataModel.Services.loadGroupRaces(GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID);
                }
            }
        }

        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the group view.
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupControl;
        }

        /// <summary>
        /// Opens the race bound to the clicked link: the online view is switched to the race view
        /// and given the race before initRace is called with this control.
        /// </summary>
        private void linkShowRace_Click(object sender, RoutedEventArgs e)
        {
            // Links whose Tag is not a RaceObjectView are ignored.
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObjectView)
            {
                var ro = (sender as Hyperlink).Tag as RaceObjectView;
                GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.RaceViewControl;
                GARVATROModel.Instance.OnlineView.CurrentRaceObject = ro;
                GARVATROModel.Instance.OnlineView.RaceViewControl.initRace(this);

            }
        }

        /// <summary>
        /// Asks for confirmation with the race title filled into the localized message and deletes
        /// only on Yes; the lists are not touched here.
        /// </summary>
        private void linkDelete_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObjectView)
            {
                RaceObjectView ro = (sender as Hyperlink).Tag as RaceObjectView;
                if (MessageBoxControl.Question(String.Format((string)System.Windows.Application.Current.Resources["Msg_DeleteRace"], ro.Title), true) == MessageBoxControl.MessageResult.Yes)
                {
                    GARVATROModel.Instance.DataModel.Services.deleteRace(ro);
                }
            }
        }

        private void linkAnnounce_Click(object sender, RoutedEventArgs e)
        {
            // The type test is on RaceObject, so RaceObjectView items from the lists pass it too.
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObject)
            {
                RaceObject r = (sender as Hyperlink).Tag as RaceObject;
                GARVATROModel.Instance.DataModel.Services.addAnnouncement(r);
            }
        }

        /// <summary>
        /// Counterpart of linkAnnounce_Click, passing the race to removeAnnouncement.
        /// </summary>
        private void linkRemoveAnnouncement_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObject)
            {
                RaceObject r = (sender as Hyperlink).Tag as RaceObject;
                GARVATROModel.Instance.DataModel.Services.removeAnnouncement(r);
            }
        }
    }


    /// <summary>
    /// Copy of a RaceObject made for list display, adding flags computed from StartTime, EndTime
    /// and the author at the moment they are read; each page refill creates new instances.
    /// </summary>
    class RaceObjectView : RaceObject
    {
        public RaceObjectView(RaceObject r)
        {
            // Properties are copied one by one; a property added to RaceObject must be added here
            // too or it stays at its default in the lists.
            ID = r.ID;
            Author = r.Author;
            Title = r.Title;
            Description = r.Description;
            StartTime = r.StartTime;
            EndTime = r.EndTime;
            MaxMembers = r.MaxMembers;
            Password = r.Password;
            TrackID = r.TrackID;
            Track = r.Track;
            DeviceType = r.DeviceType;
            RealityFactor = r.RealityFactor;
            GroupID = r.GroupID;
            Group = r.Group;
            GearSet = r.GearSet;
            Automatic = r.Automatic;
            TargetPulse = r.TargetPulse;
            MemberCount = r.MemberCount;
            Winner = r.Winner;
            AnnouncementCount = r.AnnouncementCount;
            IsAnnounced = r.IsAnnounced;
            FixTargetPulse = r.FixTargetPulse;
            StartDistance = r.StartDistance;
            TargetDistance = r.TargetDistance;
            RouteStartPointID = r.RouteStartPointID;
            RouteEndPointID = r.RouteEndPointID;
            HeadwindDirection = r.HeadwindDirection;
            HeadwindSpeed = r.HeadwindSpeed;
            WinnerList = r.WinnerList;
            RaceType = r.RaceType;
        }

        /// <summary>
        /// True wenn das Rennen bereits beendet wurde
        /// </summary>
        public bool RaceEnded
        {
            get
            {
                return (EndTime != null);
            }
        }

        /// <summary>
        /// True wenn das Rennen gestartet wurde - es wird jedoch noch nicht in den oberen Bereich verschoben
        /// </summary>
        public bool RaceRunning
        {
            get
            {
                if (EndTime == null)
                {
                    // Any start time in the past counts, however long ago, as long as no end time
                    // is set.
                    if (DateTime.Now.Subtract(StartTime).TotalMinutes > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True wenn zum gestarteten Rennen noch eingecheckt werden kann - es wird jedoch noch nicht in den oberen Bereich verschoben
        /// </summary>
        public bool CheckIn
        {
            get
            {
                if (EndTime == null)
                {
                    double mins = DateTime.Now.Subtract(StartTime).TotalMinutes;
                    // True within the 15 minutes before start, both bounds exclusive: 10 minutes
                    // ahead gives -10 and passes, exactly 15 ahead or already started does not.
                    if (mins < 0 && mins > -15)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True for the current user's own open race that starts more than 15 minutes from now,
        /// before the check-in window opens.
        /// </summary>
        public bool Scheduled
        {
            get
            {
                if (EndTime == null && Author.ID == GARVATROModel.Instance.DataModel.Services.UserID)
                {
                    if (DateTime.Now.Subtract(StartTime).TotalMinutes < -15)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }

    //Konverter für die Pinnwand-/ Chat-Funktion im Artikelbereich
    [System.Windows.Data.ValueConversion(typeof(string), typeof(TextBlock))]
    public class PinboardMessageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Maps smiley codes to image file names; static, so shared by all converter instances, and
        /// filled on first use by getRunsWithSmilies.
        /// </summary>
        private static Dictionary<string, string> smilyDefinition = new Dictionary<string, string>();

        /// <summary>
        /// Several codes share one image, e.g. ":)", ":-)" and ":smile:".
        /// </summary>
        private static void initSmilies()
        {
            smilyDefinition[":bang:"] = "banghead.gif";
            smilyDefinition[":grin:"] = "icon_biggrin.gif";
            smilyDefinition[":smile:"] = "icon_smile.gif";
            smilyDefinition[":wink:"] = "icon_wink.gif";
            smilyDefinition[":???:"] = "icon_confused.gif";
            smilyDefinition[":cool:"] = "icon_cool.gif";
            smilyDefinition[":cry:"] = "icon_cry.gif";
            smilyDefinition[":oops:"] = "icon_redface.gif";
            smilyDefinition[":eek:"] = "icon_eek.gif";
            smilyDefinition[":evil:"] = "icon_evil.gif";
            smilyDefinition[":sad:"] = "icon_frown.gif";
            smilyDefinition[":lol:"] = "icon_lol.gif";
            smilyDefinition[":mad:"] = "icon_mad.gif";
            smilyDefinition[":razz:"] = "icon_razz.gif";
            smilyDefinition[":roll:"] = "icon_rolleyes.gif";

            smilyDefinition[":)"] = "icon_smile.gif";
            smilyDefinition[":-)"] = "icon_smile.gif";
            smilyDefinition[":-?"] = "icon_confused.gif";
            smilyDefinition["8)"] = "icon_cool.gif";
            smilyDefinition["8-)"] = "icon_cool.gif";
            smilyDefinition[":o"] = "icon_eek.gif";
            smilyDefinition[":-o"] = "icon_eek.gif";
            smilyDefinition[":x"] = "icon_mad.gif";
            smilyDefinition[":-x"] = "icon_mad.gif";
            smilyDefinition[":("] = "icon_frown.gif";
            smilyDefinition[":-("] = "icon_frown.gif";
            smilyDefinition[":P"] = "icon_razz.gif";
            smilyDefinition[":-P"] = "icon_razz.gif";
            smilyDefinition[";)"] = "icon_wink.gif";
            smilyDefinition[";-)"] = "icon_wink.gif";
            smilyDefinition[":D"] = "icon_biggrin.gif";
            smilyDefinition[":-D"] = "icon_biggrin.gif";
        }

        /// <summary>
        /// Single place where text runs are created; returns a plain unformatted Run.
        /// </summary>
        private Run getStyledRun(string text)
        {
            Run r = new Run(text);
            return r;
        }

        /// <summary>
        /// Splits msg into a list of Runs and smiley images. For each code, every Run containing it
        /// is replaced at the same index by pre-text, image and post-text; the loop then moves past
        /// the image and rescans the post-text Run, so "hi :) yo :)" becomes "hi ", image, " yo ",
        /// image, "".
        /// </summary>
        private List<object> getRunsWithSmilies(string msg, string res)
        {
            List<object> ret = new List<object>();

            if (smilyDefinition.Count == 0)
            {
                initSmilies();
            }
            
            ret.Add(getStyledRun(msg));

            foreach (KeyValuePair<string, string> pair in smilyDefinition)
            {
                for (int i = 0; i < ret.Count; i++)
                {
                    if (ret[i] is Run && (ret[i] as Run).Text.Contains(pair.Key))
                    {
                        string current = (ret[i] as Run).Text;
                        string pre = current.Substring(0, current.IndexOf(pair.Key));
                        string post = current.Substring(current.IndexOf(pair.Key) + pair.Key.Length);

                        // Inserting post, then image, then pre at the same index leaves them in
                        // reading order pre, image, post.
                        ret.RemoveAt(i);
                        ret.Insert(i, getStyledRun(post));

                        // The path is relative to the working directory; if the image file is
                        // missing, the code is dropped and only the surrounding text remains.
                        System.IO.FileInfo fi = new System.IO.FileInfo("..\\Media\\smilies\\" + pair.Value);

                        if (fi.Exists)
                        {
                            PELLERIX.Controls.AnimatedImage ai = new PELLERIX.Controls.AnimatedImage();
                            System.Drawing.Bitmap b = new System.Drawing.Bitmap(fi.FullName);
                            ai.AnimatedBitmap = b;
                            ai.Stretch = System.Windows.Media.Stretch.None;
                            ret.Insert(i, ai);
                        }

                        ret.Insert(i, getStyledRun(pre));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Turns the first URL or mail address in each Run into a Hyperlink, splitting the Run into
        /// pre, link and post like the smiley pass; the post Run is visited on a later iteration,
        /// so further addresses are found. Non-Run items such as images are skipped.
        /// </summary>
        private void addHyperlinks(ref List<object> result)
        {
            System.Text.RegularExpressions.Regex urlRegex = new System.Text.RegularExpressions.Regex("(https?://[^ ]+)");
            System.Text.RegularExpressions.Regex mailRegex = new System.Text.RegularExpressions.Regex(@"[\w\.-]{1,}@[\w\.-]{2,}\.\w{1,}");
            
            for (int i = 0; i < result.Count; i++)
            {
                if (result[i] is Run)
                {
                    var url = urlRegex.Match((result[i] as Run).Text);
                    var mail = mailRegex.Match((result[i] as Run).Text);

                    if ((url.Success && !mail.Success) || (url.Success && url.Index < mail.Index))
                    {
                        string match = url.Value;
                        Uri navUri;
                        if (!Uri.TryCreate(match, UriKind.Absolute, out navUri))
                        {
                            continue;
                        }
                        string current = (result[i] as Run).Text;
                        string pre = current.Substring(0, current.IndexOf(match));
                        string post = current.Substring(current.IndexOf(match) + match.Length);

                        result.RemoveAt(i);
                        result.Insert(i, getStyledRun(post));
                        Hyperlink t = new Hyperlink(new Run(match));
                        // The URL text runs up to the next space. Text that is not a valid absolute
                        // Uri stays plain text.
                        t.NavigateUri = navUri;
                        t.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(hl_RequestNavigate);
                        result.Insert(i, t);
                        result.Insert(i, getStyledRun(pre));
                    }
                    else if ((!url.Success && mail.Success) || (url.Success && mail.Index < url.Index))
                    {
                        string match = mail.Value;
                        string current = (result[i] as Run).Text;
                        string pre = current.Substring(0, current.IndexOf(match));
                        string post = current.Substring(current.IndexOf(match) + match.Length);

                        result.RemoveAt(i);
                        result.Insert(i, getStyledRun(post));
                        Hyperlink t = new Hyperlink(new Run(match));
                        // Mail links use a mailto URI built from the matched text.
                        t.NavigateUri = new Uri("mailto:"+match, UriKind.RelativeOrAbsolute);
                        t.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(hl_RequestNavigate);
                        result.Insert(i, t);
                        result.Insert(i, getStyledRun(pre));
                    }
                }
            }

        }

        /// <summary>
        /// Opens the link's absolute URI through Process.Start; any exception is swallowed, and the
        /// event is marked handled either way.
        /// </summary>
        private void hl_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds one display line: smileys first, then links in the remaining text Runs, then
        /// everything appended to the TextBlock; UIElements such as the images go through
        /// InlineCollection.Add(UIElement), which wraps them in an InlineUIContainer.
        /// </summary>
        private void createLine(ref TextBlock parent, string line)
        {
            List<object> result = getRunsWithSmilies(line, "");

            addHyperlinks(ref result);

            foreach (object o in result)
            {
                if (o is Inline)
                {
                    parent.Inlines.Add(o as Inline);
                }
                else if(o is UIElement)
                {
                    parent.Inlines.Add(o as UIElement);
                }
            }
        }

        #region IValueConverter Member

        /// <summary>
        /// Returns a wrapping TextBlock; null or non-string values yield an empty one.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.Wrap;

            if(value != null && value is string)
            {
                // Raw CR and LF are removed so only br tags in the four listed spellings start a
                // new line; "a<br />b\r\nc" gives the lines "a" and "bc".
                string[] lines = (value as string).Replace("\r", "").Replace("\n", "").Split(new string[] { "<br />", "<BR />", "<br/>", "<BR/>" },StringSplitOptions.None);

                for (int i = 0; i < lines.Length; i++)
                {
                    createLine(ref tb, lines[i]);
                    // LineBreak only between lines, none after the last.
                    if(i < lines.Length-1)
                    {
                        tb.Inlines.Add(new LineBreak());
                    }
                }
            }

            return tb;
        }

        /// <summary>
        /// Conversion works one way only: ConvertBack throws, so bindings using this converter must
        /// not write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
