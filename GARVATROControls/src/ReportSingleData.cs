/*
 * Builds the data objects that a training report and a training-list report bind to. ReportData
 * takes a list of trainings and wraps each one in a ReportTrainingData. That wrapper scans the
 * training's recorded points into per-channel average, minimum and maximum accumulators
 * (ReportAvMinMax). ReportData then reads those accumulators to choose the chart line and pie
 * types for a fresh ChartSettings, and a single training also gets a ReportSingleData and, when
 * flagged, PWC data. TrainingListReportData sums duration, distance, energy and strokes over a
 * list of trainings and recomputes the sums whenever its date range changes. Unit labels and
 * converted values depend on the current user held by ControlsModel.Instance and on resource
 * strings of the running application.
 */
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.DeviceList;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Media;
using System.Windows;
using static GARVATRO.Database.Common;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Holds the details shown when a report covers exactly one training: the course track, chart
    /// range areas, continuations and display strings for device, gear set, course type and units.
    /// </summary>
    class ReportSingleData
    {
        Training training;
        Track track;
        List<AreaData> ranges = new List<AreaData>();
        List<TrainingContinuation> continues = new List<TrainingContinuation>();

        /// <summary>
        /// The course track is loaded only when the training has a non-empty course ID, which is
        /// parsed as a number; otherwise track stays an empty Track. Range areas and continuations
        /// come from a ChartData built over the same training, and they replace the empty lists set
        /// at declaration.
        /// </summary>
        public ReportSingleData(Training t)
        {
            training = t;
            track = new Track();
            if (training.CourseID != "")
                track.getByCourseID((ulong)Convert.ToInt64(training.CourseID));
            ChartData cd = new ChartData(t);
            ranges = cd.getRangeAreas();
            continues = cd.Continuations;
        }
        #region Properties
        public List<AreaData> Ranges
        {
            get { return ranges; }
        }
        public List<TrainingContinuation> Continuations
        {
            get { return continues; }
        }
        
        public string DeviceName
        {
            get
            {
                return DeviceFactory.DeviceList.getDeviceName(training.DeviceID);
            }
        }
        /// <summary>
        /// Returns an empty string for any course type other than the two height-profile types and
        /// the route network. For those types, a device whose class is found and valid but is not a
        /// wheel ergometer also yields empty. If the device or its class is not valid, that check
        /// is skipped and the gear-set label is still produced. The label is wrapped as " (label)"
        /// so it can be appended directly after other text.
        /// </summary>
        public string GearSet
        {
            get 
            {
                if (training.CourseType == CourseTypes.ctHeightProfile || training.CourseType == CourseTypes.ctHeightProfile2 || training.CourseType == CourseTypes.ctRouteNetwork)
                {
                    GARVATRO.DeviceList.Device d = DeviceFactory.DeviceList.getDeviceByID(training.DeviceID);
                    if (d.Valid)
                    {
                        DeviceClass dc = DeviceFactory.DeviceList.getClassByName(d.ClassName);
                        if (dc.Valid)
                        {
                            if (!dc.IsWheelErgometer)
                                return "";
                        }
                    }
                    GARVATRO.Database.Common.GearSet gs = training.GearSet;
                    string gear = "";
                    switch (gs)
                    {
                        case GARVATRO.Database.Common.GearSet.gsMTB:
                            gear = (string)Application.Current.Resources["GearSet_MTB"];
                            break;
                        case GARVATRO.Database.Common.GearSet.gsRennrad:
                            gear = (string)Application.Current.Resources["GearSet_Rennrad"];
                            break;
                        case GARVATRO.Database.Common.GearSet.gsTourenrad:
                            gear = (string)Application.Current.Resources["GearSet_Tourenrad"];
                            break;
                        case GARVATRO.Database.Common.GearSet.gsRacer2014:
                            gear = (string)Application.Current.Resources["GearSet_Racer"];
                            break;
                    }
                    // A gear set outside the four handled cases leaves gear empty, so nothing is
                    // appended.
                    if (gear != "")
                        return " (" + gear + ")";
                }
                return "";
            }
        }
        public Training Training
        {
            get { return training; }
        }
        public Track Course
        {
            get { return track; }
        }
        /// <summary>
        /// Maps the course type to a fixed label; all three animated course kinds share
        /// "Animation", and any unlisted type gives an empty string.
        /// </summary>
        public string CourseType
        {
            get 
            {
                switch (training.CourseType)
                {
                    case CourseTypes.ctFitness:
                        return "Fitness";
                    case CourseTypes.ctSport:
                        return "Sport";
                    case CourseTypes.ctWalking:
                        return "Walking";
                    case CourseTypes.ctRunning:
                        return "Running";
                    case CourseTypes.ctPulse:
                        return "Puls";
                    case CourseTypes.ctHeightProfile:
                        return "Animation";
                    case CourseTypes.ctHeightProfile2:
                        return "Animation";
                    case CourseTypes.ctRouteNetwork:
                        return "Animation";
                    case CourseTypes.ctOnline:
                        return "Online";
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Without a current user the metric label "kJ" is used; any energy unit other than euJ
        /// switches to "kCal". DistanceUnit and SpeedUnit below follow the same pattern with the
        /// route unit and ruKM.
        /// </summary>
        public string EnergyUnit
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    if (ControlsModel.Instance.CurrentUser.EnergyUnit != GARVATRO.Database.Common.EnergyUnit.euJ)
                        return "kCal";
                }
                return "kJ";
            }
        }
        public string DistanceUnit
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    if (ControlsModel.Instance.CurrentUser.RouteUnit != RouteUnit.ruKM)
                        return "Meilen";
                }
                return "km";
            }
        }
        public string SpeedUnit
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    if (ControlsModel.Instance.CurrentUser.RouteUnit != RouteUnit.ruKM)
                        return "Meilen/h";
                }
                return "km/h";
            }
        }

        #endregion
    }
    /// <summary>
    /// Running accumulator for one measured channel: each addValue updates minimum, maximum and the
    /// mean over every value added so far. Example: adding 10, 20 and 30 gives Minimum 10, Maximum
    /// 30 and Average 20.
    /// </summary>
    class ReportAvMinMax
    {
        private int valueCount;
        private double averageSum;

        /// <summary>
        /// Minimum and maximum start at opposite extremes so the first added value replaces both.
        /// Until a value arrives they keep these extremes, Average stays 0 and HasValues is false,
        /// so callers check HasValues before showing them.
        /// </summary>
        public ReportAvMinMax()
        {
            averageSum = 0.0;
            valueCount = 0;
            HasValues = false;
            Average = 0;
            Minimum = double.MaxValue;
            Maximum = double.MinValue;
        }
        public void addValue(double value)
        {
            HasValues = true;
            if (value < Minimum)
                Minimum = value;
            if (value > Maximum)
                Maximum = value;
            // The average is recomputed from the running sum on each call, so it is current after
            // every value without a separate finishing step.
            averageSum += value;
            ++valueCount;
            Average = averageSum / valueCount;
        }


        /// <summary>
        /// Public setters let ReportTrainingData override the results after accumulation, for
        /// example by raising a minimum to a floor or by clearing HasValues.
        /// </summary>
        public bool HasValues { get; set; }
        public double Average { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }

    }
    /// <summary>
    /// Per-training summary for reports. The constructor walks every recorded point once and feeds
    /// only the channels that fit the device type and course type into their own accumulators. It
    /// also keeps a running total of climbed height.
    /// </summary>
    class ReportTrainingData
    {
        private Training training;
        private string title;
        private Brush brush;
        private ReportAvMinMax speed = new ReportAvMinMax();
        private ReportAvMinMax grade = new ReportAvMinMax();
        private ReportAvMinMax power = new ReportAvMinMax();
        private ReportAvMinMax pulse = new ReportAvMinMax();
        private ReportAvMinMax rpm = new ReportAvMinMax();
        private ReportAvMinMax pace = new ReportAvMinMax();
        private ReportAvMinMax gear = new ReportAvMinMax();
        private ReportAvMinMax pulsePercent = new ReportAvMinMax();
        private ReportAvMinMax height = new ReportAvMinMax();
        private ReportAvMinMax autoPower = new ReportAvMinMax();
        private ReportAvMinMax brakeLevel = new ReportAvMinMax();
        private ReportAvMinMax avPower = new ReportAvMinMax();
        private ReportAvMinMax maxPower = new ReportAvMinMax();
        private ReportAvMinMax spm = new ReportAvMinMax();
        /// <summary>
        /// Total of the positive height changes between consecutive points; it is built only for
        /// animated courses.
        /// </summary>
        private double sumHeightUp = 0;


        public ReportTrainingData(Training t)
        {
            training = t;
            // The title is the creation time in day.month.year hours:minutes:seconds form,
            // followed by " --> " and the training name.
            title = training.Created.ToString("dd.MM.yyyy HH:mm:ss") + " --> " + training.Name;
            brush = new SolidColorBrush(Colors.Red);
            speed = new ReportAvMinMax();
            List<TrainingData> points = t.getPoints();
            bool withPower = false;
            bool useRPMData = false;
            bool useGradeData = false;
            bool useHeightData = false;
            bool useGearData = false;
            bool useAutoPowerData = false;
            bool useBLData = false;
            // Channel selection by device type: dtLaufband records grade, and dtRuderGeraet
            // records brake level, strokes per minute, average power and maximum power. Every
            // other type records power and RPM, and dtPitchCrossTrainer records grade as well.
            // Accumulators for unselected channels never receive a value and keep HasValues false,
            // which ReportData later reads to decide which chart lines exist.
            DeviceType d = GARVATRO.Device.DeviceFactory.DeviceList.devTypeByDevID(training.DeviceID);
            if (d == DeviceType.dtLaufband)
                useGradeData = true;
            else if (d == DeviceType.dtRuderGeraet)
                useBLData = true;
            else
            {
                withPower = true;
                useRPMData = true;
                if (d == DeviceType.dtPitchCrossTrainer)
                    useGradeData = true;
            }
            // Animated courses add height and grade for any device. Gear is added only when the
            // device is not dtLaufband, and auto power only when, in addition, the training uses
            // it.
            if (training.CourseType == CourseTypes.ctHeightProfile || training.CourseType == CourseTypes.ctHeightProfile2 || training.CourseType == CourseTypes.ctRouteNetwork)
            {
                useHeightData = true;
                useGradeData = true;
                if (d != DeviceType.dtLaufband)
                {
                    useGearData = true;
                    if (training.UseAutoPower)
                        useAutoPowerData = true;
                }
            }



            // Marker meaning there is no previous height yet, so the first point only sets the
            // baseline and adds nothing to the climb.
            double lastH = -1000000;
            // Speed, pace and pulse percent are added for every point regardless of device. Pulse
            // is added only when the reading is positive, so zero readings do not pull the minimum
            // or average down.
            foreach (TrainingData td in points)
            {
                // Each stored point is wrapped in a ChartDataPoint, which supplies the channel
                // values fed to the accumulators below.
                ChartDataPoint cdp = new ChartDataPoint(td);
                speed.addValue(cdp.Speed);
                if (useGradeData)
                    grade.addValue(cdp.Grade);
                if (withPower)
                    power.addValue(cdp.Power);
                if (cdp.Pulse > 0)
                    pulse.addValue(cdp.Pulse);
                if (useRPMData)
                    rpm.addValue(cdp.RPM);
                pace.addValue(cdp.Pace);
                if (useGearData)
                    gear.addValue(cdp.Gear);
                pulsePercent.addValue(cdp.PulsePercent);
                if (useHeightData)
                {
                    height.addValue(cdp.Height);
                    // Only rises count toward the climb. Example: heights 100, 105, 103 and 110
                    // give 5 + 0 + 7 = 12.
                    if (lastH != -1000000)
                    {
                        if (cdp.Height - lastH > 0)
                            sumHeightUp += (cdp.Height - lastH);
                    }
                    lastH = cdp.Height;
                }
                if (useAutoPowerData)
                    autoPower.addValue(cdp.AutoPower);
                if (useBLData)
                {
                    brakeLevel.addValue(cdp.BrakeLevel);
                    spm.addValue(cdp.StrokesPerMinute);
                    avPower.addValue(cdp.AvPower);
                    maxPower.addValue(cdp.MaxPower);
                }
            }
            // A pulse-percent channel whose peak is exactly 0 is treated as having no data, so it
            // is hidden like an unused channel.
            if (pulsePercent.Maximum == 0)
                pulsePercent.HasValues = false;
            // Floors are applied to the reported minima after accumulation: power and auto power
            // at 25, gear and brake level at 1. A channel that received no values still holds its
            // starting minimum of double.MaxValue, so these checks leave it unchanged. Example:
            // power readings 0, 80 and 120 report a minimum of 25, while the average of about 66.7
            // still includes the 0.
            if (withPower)
            {
                if (power.Minimum < 25.0)
                    power.Minimum = 25.0;
            }
            if (useGearData)
            {
                if (gear.Minimum < 1.0)
                    gear.Minimum = 1.0;
            }
            if (useBLData)
            {
                if (brakeLevel.Minimum < 1.0)
                    brakeLevel.Minimum = 1.0;
            }

            if (useAutoPowerData)
            {
                if (autoPower.Minimum < 25.0)
                    autoPower.Minimum = 25.0;
            }
            
            // With no positive pulse reading, the extremes would keep their starting values, so
            // both are set to 0 for display.
            if (!pulse.HasValues)
            {
                pulse.Minimum = 0;
                pulse.Maximum = 0;
            }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public Brush Brush
        {
            get { return brush; }
            set { brush = value; }
        }
        /// <summary>
        /// Shows the power factor as text when realistic calculation is on, and otherwise the fixed
        /// text "aus". RealityFactorUnit gives "%" in the same case and empty otherwise.
        /// </summary>
        public string RealityFactor
        {
            get 
            {
                if (training.RealisticCalculation)
                    return training.PowerFactor.ToString();
                else
                    return "aus";
            }
        }
        public double SumHeightUp
        {
            get { return sumHeightUp; }
        }

        public string RealityFactorUnit
        {
            get
            {
                if (training.RealisticCalculation)
                    return "%";
                else
                    return "";
            }
        }

        public Training Training
        {
            get { return training; }
        }
        /// <summary>
        /// When a user is logged in, the stored value is passed through that user's getDistance;
        /// without a user it is returned unchanged. Energy works the same way with getEnergy.
        /// </summary>
        public double Distance
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                    return ControlsModel.Instance.CurrentUser.getDistance(training.Distance);
                else
                    return training.Distance;
            }
        }
        public double Energy
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                    return ControlsModel.Instance.CurrentUser.getEnergy(training.EnergyUse);
                else
                    return training.EnergyUse;
            }
        }
        public string EnergyUnit
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    if (ControlsModel.Instance.CurrentUser.EnergyUnit != GARVATRO.Database.Common.EnergyUnit.euJ)
                        return "kCal";
                }
                return "kJ";
            }
        }
        public int Strokes
        {
            get
            {
                return training.Strokes;
            }
        }
        public string DistanceUnit
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    if (ControlsModel.Instance.CurrentUser.RouteUnit != RouteUnit.ruKM)
                        return "Meilen";
                }
                return "km";
            }
        }
        public string SpeedUnit
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    if (ControlsModel.Instance.CurrentUser.RouteUnit != RouteUnit.ruKM)
                        return "Meilen/h";
                }
                return "km/h";
            }
        }
        public ReportAvMinMax SpeedValues
        {
            get { return speed; }
        }

        public ReportAvMinMax GradeValues
        {
            get { return grade; }
        }
        public ReportAvMinMax PowerValues
        {
            get { return power; }
        }
        public ReportAvMinMax PulseValues
        {
            get { return pulse; }
        }
        public ReportAvMinMax RPMValues
        {
            get { return rpm; }
        }
        public ReportAvMinMax PaceValues
        {
            get { return pace; }
        }
        public ReportAvMinMax GearValues
        {
            get { return gear; }
        }

        public ReportAvMinMax PulsePercentValues
        {
            get { return pulsePercent; }
        }
        public ReportAvMinMax HeightValues
        {
            get { return height; }
        }
        public ReportAvMinMax AutoPowerValues
        {
            get { return autoPower; }
        }
        public ReportAvMinMax AvPowerValues
        {
            get { return avPower; }
        }
        public ReportAvMinMax MaxPowerValues
        {
            get { return maxPower; }
        }

        public ReportAvMinMax BrakeLevelValues
        {
            get { return brakeLevel; }
        }
        public ReportAvMinMax SPMValues
        {
            get { return spm; }
        }
    }

    /// <summary>
    /// Plain options container for report charts. The three type lists are created once and exposed
    /// by reference, so callers add to or clear them in place; ReportData fills them with default
    /// choices.
    /// </summary>
    class ChartSettings
    {
        private List<string> _lineTypes = new List<string>();
        private List<string> _histoTypes = new List<string>();
        private List<string> _pieTypes = new List<string>();
        public bool ShowTrainingData { get; set; }
        public bool ShowPWC { get; set; }

        public List<string> LineTypes
        {
            get { return _lineTypes; }
        }
        public List<string> HistoTypes
        {
            get { return _histoTypes; }
        }
        public List<string> PieTypes
        {
            get { return _pieTypes; }
        }
        public bool AllLinesInOne { get; set; }
        public int DiagramsPerPage { get; set; }
        public bool TimeAsX { get; set; }
        public bool UsePace { get; set; }
        public bool ShowMarker { get; set; }
        public bool ShowLegend { get; set; }
        public bool ShowAverageLines { get; set; }
        public bool ShowTrainingZones { get; set; }
        public bool ShowPulseArea { get; set; }
        public bool ShowRPMArea { get; set; }
        /// <summary>
        /// These filter values are copied from the evaluation configuration when ReportData builds
        /// its defaults.
        /// </summary>
        public int TimeFiltering { get; set; }
        public double DistanceFiltering { get; set; }

    }
    /// <summary>
    /// Top-level model for a training report over one or more trainings. It holds the per-training
    /// summaries, the raw points, the common user if there is one, single-training details and the
    /// default chart settings.
    /// </summary>
    class ReportData
    {
        private List<Training> _trainings;
        private List<List<TrainingData>> _trainingsData;
        private List<ReportTrainingData> _reportTrainingData;
        private User _user;
        private ReportSingleData _singleData;
        private ChartSettings _chartSettings;
        private ReportPWCData _pwcData;

        /// <summary>
        /// The order of setup matters. The per-training summaries must exist before the default
        /// chart settings are chosen, because HasPower, HasPulse and the other Has properties scan
        /// those summaries.
        /// </summary>
        public ReportData(List<Training> trainings)
        {
            _chartSettings = new ChartSettings();
            _reportTrainingData = new List<ReportTrainingData>();
            
            _trainings = trainings;
            // Looks for the one user who owns all trainings. The first training's parent is taken,
            // and when a later training names a different parent ID the user becomes null and the
            // search stops. A mixed list therefore has no TrainingUser and an empty gender text.
            foreach (Training t in _trainings)
            {
                if (_user == null)
                    _user = t.Parent;
                else
                {
                    if (_user.ID != t.ParentID)
                    {
                        _user = null;
                        break;
                    }
                }
            }
            _trainingsData = new List<List<TrainingData>>();
            foreach (Training t in _trainings)
            {
                // Raw points are kept per training, in the same order as the summaries, so
                // HasMaxPulse, HasPulseArea and HasRPMArea can check per-point flags of the first
                // entry.
                _trainingsData.Add(t.getPoints());
                _reportTrainingData.Add(new ReportTrainingData(t));
            }
            _chartSettings.ShowTrainingData = true;
            // Single-training defaults: all lines are drawn in one diagram, with a pulse pie chart
            // when pulse data exists and otherwise a power pie chart. For a training with PWC, the
            // PWC view replaces the training-data view.
            if (_trainings.Count == 1)
            {
                _singleData = new ReportSingleData(_trainings[0]);
                if(_trainings[0].WithPWC)
                    _pwcData = new ReportPWCData(_trainings[0]);
                _chartSettings.AllLinesInOne = true;
                if (HasPulse)
                    _chartSettings.PieTypes.Add("Pulse");
                else if(HasPower)
                    _chartSettings.PieTypes.Add("Power");
                if (_trainings[0].WithPWC)
                {
                    _chartSettings.ShowPWC = true;
                    _chartSettings.ShowTrainingData = false;
                }
            }
            // Line types are added in a fixed order according to data found across all trainings,
            // and Speed and SpeedAverage are always added last. Example: a single dtRuderGeraet
            // training with positive pulse readings gets BrakeLevel, AvPower, MaxPower, Pulse,
            // PulseAverage, StrokesPerMinute, Speed and SpeedAverage.
            if (HasPower)
            {
                _chartSettings.LineTypes.Add("Power");
                _chartSettings.LineTypes.Add("PowerAverage");
            }
            if (HasBrakeLevel)
                _chartSettings.LineTypes.Add("BrakeLevel");
            if (HasAvPower)
                _chartSettings.LineTypes.Add("AvPower");
            if (HasMaxPower)
                _chartSettings.LineTypes.Add("MaxPower");
            if (HasPulse)
            {
                _chartSettings.LineTypes.Add("Pulse");
                _chartSettings.LineTypes.Add("PulseAverage");
            }
            if(HasRPM)
                _chartSettings.LineTypes.Add("RPMAverage");
            if (HasSPM)
                _chartSettings.LineTypes.Add("StrokesPerMinute");
            if(HasGrade)
                _chartSettings.LineTypes.Add("Grade");
            _chartSettings.LineTypes.Add("Speed");
            _chartSettings.LineTypes.Add("SpeedAverage");
            _chartSettings.DiagramsPerPage = 2;
            _chartSettings.TimeAsX = true;
            _chartSettings.UsePace = false;
            _chartSettings.ShowMarker = false;
            _chartSettings.ShowLegend = true;
            _chartSettings.ShowAverageLines = false;
            _chartSettings.ShowTrainingZones = false;
            _chartSettings.ShowPulseArea = true;
            _chartSettings.ShowRPMArea = true;
            _chartSettings.TimeFiltering = Config.Instance.Evaluation.TimeFiltering;
            _chartSettings.DistanceFiltering = Config.Instance.Evaluation.DistanceFiltering;
        }
        #region Properties
        public ChartSettings ChartSettings
        {
            get { return _chartSettings; }
            set { _chartSettings = value; }
        }
        public User TrainingUser
        {
            get
            {
                return _user;
            }
        }

        /// <summary>
        /// Returns the localized gender text from application resources for a common user. No
        /// common user, or any other gender value, gives an empty string.
        /// </summary>
        public string TrainingUserGender
        {
            get 
            {
                if (_user != null)
                {
                    switch (_user.Gender)
                    {
                        case UserGender.ugFemale:
                            return (string)Application.Current.Resources["VoiceGender_female"];
                        case UserGender.ugMale:
                            return (string)Application.Current.Resources["VoiceGender_male"];
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Null unless the report covers exactly one training; PWCData is also null when that
        /// training has no PWC.
        /// </summary>
        public ReportSingleData SingleData
        {
            get { return _singleData; }
        }
        public ReportPWCData PWCData
        {
            get { return _pwcData; }
        }
        public List<ReportTrainingData> ReportTraining
        {
            get
            {
                return _reportTrainingData;
            }
        }

        public string ProduktName
        {
            get { return ControlsModel.Instance.AppTitle; }
        }

        /// <summary>
        /// Each Has property is true when at least one training's accumulator for that channel
        /// received a value; an empty training list gives false.
        /// </summary>
        public bool HasPower
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.PowerValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasPulse
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.PulseValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasRPM
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.RPMValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasAutoPower
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.AutoPowerValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasGear
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.GearValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasHeight
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.HeightValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasPulsePercent
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.PulsePercentValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasGrade
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.GradeValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasBrakeLevel
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.BrakeLevelValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasAvPower
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.AvPowerValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasMaxPower
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.MaxPowerValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        public bool HasSPM
        {
            get
            {
                foreach (ReportTrainingData rtd in ReportTraining)
                {
                    if (rtd.SPMValues.HasValues)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// These three checks apply only to a single-training report and return true at the first
        /// point carrying the flag; with several trainings they return false.
        /// </summary>
        public bool HasMaxPulse
        {
            get
            {
                if (ReportTraining.Count == 1)
                {
                    foreach (TrainingData td in _trainingsData[0])
                    {
                        if (td.WithMaxPulse)
                            return true;
                    }
                }
                return false;
            }
        }
        public bool HasPulseArea
        {
            get
            {
                if (ReportTraining.Count == 1)
                {
                    foreach (TrainingData td in _trainingsData[0])
                    {
                        if (td.WithPulseArea)
                            return true;
                    }
                }
                return false;
            }
        }
        public bool HasRPMArea
        {
            get
            {
                if (ReportTraining.Count == 1)
                {
                    foreach (TrainingData td in _trainingsData[0])
                    {
                        if (td.WithRPMArea)
                            return true;
                    }
                }
                return false;
            }
        }
        #endregion


    }

    /// <summary>
    /// Row for the training-list report; each property reads the wrapped training on every access
    /// rather than caching a value.
    /// </summary>
    public class TrainingListReportTraining
    {
        private Training _training;
        public TrainingListReportTraining(Training t)
        {
            _training = t;
        }
        public DateTime Created
        {
            get { return _training.Created; }
        }
        public string Name
        {
            get { return _training.Name; }
        }
        public TimeSpan DurationTS
        {
            get { return _training.DurationTS; }
        }
        /// <summary>
        /// The current user's conversion is used only when at most one user exists. With several
        /// users the stored value is shown, which matches the unit labels chosen by
        /// TrainingListReportData. EnergyUse follows the same rule.
        /// </summary>
        public double Distance
        {
            get
            {
                if (ControlsModel.Instance.Users.Count <= 1)
                    return ControlsModel.Instance.CurrentUser.getDistance(_training.Distance);
                else
                    return _training.Distance;
            }
        }
        public double EnergyUse
        {
            get
            {
                if (ControlsModel.Instance.Users.Count <= 1)
                    return ControlsModel.Instance.CurrentUser.getEnergy(_training.EnergyUse);
                else
                    return _training.EnergyUse;
            }
        }
        public int Strokes
        {
            get
            {
                return _training.Strokes;
            }
        }
        /// <summary>
        /// Falls back to the statistics' AvPower average when the plain power average is not
        /// positive, so trainings that record only average power still show a value.
        /// </summary>
        public double AvgPower
        {
            get
            {
                if (_training.Statistics.Power_Avg > 0)
                    return _training.Statistics.Power_Avg;
                else
                    return _training.Statistics.AvPower_Avg;
            }
        }
        public double AvgPulse
        {
            get
            {
                return _training.Statistics.Pulse_Avg;
            }
        }
        public string DeviceName
        {
            get
            {
                return GARVATRO.Device.DeviceFactory.DeviceList.getDeviceName(_training.DeviceID);
            }
        }
        /// <summary>
        /// Settings text for animated courses on dtErgoMeter or dtPitchCrossTrainer devices. It is
        /// built as "RF: " plus the power factor with its unit resource, or the off text, then ";
        /// GS: " and the gear-set label when the gear set is one of the four known ones. Any other
        /// course, any other device type, or a device or class that is not valid gives an empty
        /// string.
        /// </summary>
        public string Animation
        {
            get
            {
                if(_training.CourseType == CourseTypes.ctHeightProfile || _training.CourseType == CourseTypes.ctHeightProfile2 || _training.CourseType == CourseTypes.ctRouteNetwork)
                {
                    GARVATRO.DeviceList.Device d = DeviceFactory.DeviceList.getDeviceByID(_training.DeviceID);
                    if (d.Valid)
                    {
                        DeviceClass dc = DeviceFactory.DeviceList.getClassByName(d.ClassName);
                        if (dc.Valid)
                        {
                            if (dc.DeviceTypeEnum == DeviceType.dtErgoMeter || dc.DeviceTypeEnum == DeviceType.dtPitchCrossTrainer)
                            {
                                string output = "RF: ";
                                if (_training.RealisticCalculation == true)
                                    output += _training.PowerFactor.ToString() + (string)Application.Current.Resources["RealityFactorUnit"];
                                else
                                    output += (string)Application.Current.Resources["RealityFactorUnitOff"];
                                switch (_training.GearSet)
                                {
                                    case GearSet.gsMTB:
                                        output += "; GS: " + (string)Application.Current.Resources["GearSet_MTB"];
                                        break;
                                    case GearSet.gsTourenrad:
                                        output += "; GS: " + (string)Application.Current.Resources["GearSet_Tourenrad"];
                                        break;
                                    case GearSet.gsRennrad:
                                        output += "; GS: " + (string)Application.Current.Resources["GearSet_Rennrad"];
                                        break;
                                    case GearSet.gsRacer2014:
                                        output += "; GS: " + (string)Application.Current.Resources["GearSet_Racer"];
                                        break;
                                }
                                return output;
                            }
                        }
                    }
                }
                return "";
            }
        }
        public int SoftwareVersion
        {
            get { return _training.SoftwareVersion; }
        }
    }

    /// <summary>
    /// Training-list report with totals over a date range. All given trainings are kept, and the
    /// shown rows and sums are rebuilt from them whenever FromDate or ToDate is set.
    /// </summary>
    public class TrainingListReportData
    {
        private DateTime _fromDate;
        private DateTime _toDate;
        private List<Training> _origTraining = new List<Training>();
        private List<TrainingListReportTraining> _trainings = new List<TrainingListReportTraining>();
        
        /// <summary>
        /// The initial range runs from the earliest to the latest creation time, so every training
        /// passed in is listed and summed. An empty list leaves both dates at their default values
        /// and all sums at zero.
        /// </summary>
        public TrainingListReportData(List<Training> trainings)
        {
            SumDuration = new TimeSpan(0);
            SumDistance = 0;
            SumEnergy = 0;
            SumStrokes = 0;
            _trainings.Clear();
            bool first = true;
            foreach (Training t in trainings)
            {
                _origTraining.Add(t);
                TrainingListReportTraining _rt = new TrainingListReportTraining(t);
                _trainings.Add(_rt);
                SumDuration = SumDuration + _rt.DurationTS;
                SumDistance = SumDistance + _rt.Distance;
                SumEnergy = SumEnergy + _rt.EnergyUse;
                SumStrokes = SumStrokes + _rt.Strokes;
                // The first training sets both ends of the range; later ones can only widen it.
                if (first)
                {
                    _fromDate = t.Created;
                    _toDate = t.Created;
                    first = false;
                }
                else
                {
                    if (t.Created < _fromDate)
                        _fromDate = t.Created;
                    if (t.Created > _toDate)
                        _toDate = t.Created;
                }
            }
        }
        /// <summary>
        /// Rebuilds rows and sums from the kept trainings whose creation time lies within the
        /// range, with both ends included. If the start is later than the end, the list is empty
        /// and the sums are zero. Example: with trainings created at times t1 &lt; t2 &lt; t3,
        /// setting FromDate to t2 keeps t2 and t3.
        /// </summary>
        void datesChanged()
        {
            SumDuration = new TimeSpan(0);
            SumDistance = 0;
            SumEnergy = 0;
            SumStrokes = 0;
            _trainings.Clear();
            foreach (Training t in _origTraining)
            {
                if (t.Created >= _fromDate && t.Created <= _toDate)
                {
                    TrainingListReportTraining _rt = new TrainingListReportTraining(t);
                    _trainings.Add(_rt);
                    SumDuration = SumDuration + _rt.DurationTS;
                    SumDistance = SumDistance + _rt.Distance;
                    SumEnergy = SumEnergy + _rt.EnergyUse;
                    SumStrokes = SumStrokes + _rt.Strokes;
                }
            }
        }

        public DateTime FromDate
        {
            get { return _fromDate; }
            // Each setter recomputes at once, so setting both dates runs the filter twice. Between
            // the two assignments, the list reflects the new start with the old end.
            set 
            { 
                _fromDate = value;
                datesChanged();
            }
        }
        public DateTime ToDate
        {
            get { return _toDate; }
            set 
            { 
                _toDate = value;
                datesChanged();
            }
        }

        public List<TrainingListReportTraining> Trainings
        {
            get { return _trainings; }
        }
        public int TrainingCount
        {
            get { return _trainings.Count; }
        }

        public TimeSpan SumDuration { get; set; }
        public double SumDistance { get; set; }
        public int SumStrokes { get; set; }
        /// <summary>
        /// The label follows the same single-user rule as the row values and is taken from
        /// application resources; EnergyUnit below does the same for energy.
        /// </summary>
        public string DistanceUnit
        {
            get
            {
                if (ControlsModel.Instance.Users.Count <= 1)
                {
                    if (ControlsModel.Instance.CurrentUser.RouteUnit != GARVATRO.Database.Common.RouteUnit.ruKM)
                        return (string)Application.Current.Resources["DataUnit_Distance_Miles"];
                    else
                        return (string)Application.Current.Resources["DataUnit_Distance"];
                }
                else
                    return (string)Application.Current.Resources["DataUnit_Distance"];
            }
        }
        public double SumEnergy { get; set; }
        public string EnergyUnit
        {
            get
            {
                if (ControlsModel.Instance.Users.Count <= 1)
                {
                    if (ControlsModel.Instance.CurrentUser.EnergyUnit != GARVATRO.Database.Common.EnergyUnit.euJ)
                        return (string)Application.Current.Resources["DataUnit_Energy_kcalB"];
                    else
                        return (string)Application.Current.Resources["DataUnit_EnergyB"];
                }
                else
                    return (string)Application.Current.Resources["DataUnit_EnergyB"];
            }
        }
    }
}
