using System;
using System.Collections.Generic;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.Device;
using GARVATRO.OnlineClient;
using PELLERIX.CommonPCL;
using static GARVATRO.Database.Common;

namespace GARVATRO.TrainingController
{
    public delegate void NewDataEventHandler(TrainingUser user);

    public delegate void UserIsAtEndEventHandler(TrainingUser user);

    /// <summary>
    /// One participant of the running training: the user, the device, the stored training record
    /// with its data points and cool-down phases, the running statistics and the per-user state
    /// the controller keeps between passes. A pacer (IsGhost) replays an old training and stores
    /// nothing.
    /// </summary>
    public class TrainingUser
    {
        private User _user;
        private DeviceBase _device;
        private CourseInfo _courseInfo;
        private bool _isGhost;
        private Training _training;
        private List<TrainingData> _data;
        private List<TrainingCoolDown> _coolDowns;
        private TargetPulseController _targetPulse;
        private TreadmillPower _treadmillPower;
        private DateTime _lastDataTime;

        public TrainingUser(User user, DeviceBase device, CourseInfo courseInfo, bool isGhost)
        {
            _user = user;
            _device = device;
            _courseInfo = courseInfo;
            _isGhost = isGhost;
            _training = new Training();
            _data = new List<TrainingData>();
            _coolDowns = new List<TrainingCoolDown>();
            _targetPulse = new TargetPulseController();
            _treadmillPower = new TreadmillPower(user, device);
            _lastDataTime = DateTime.Now;

            CoolDownValue = new TrainingCoolDown();
            TimeDist = new List<RaceUserTimeDist>();
            RowerSpeedAverage = new Queue<double>();
            PowerAvMinMax = new AvMinMax();
            SpeedAvMinMax = new AvMinMax();
            RpmAvMinMax = new AvMinMax();
            GradeAvMinMax = new AvMinMax();
            PulseAvMinMax = new AvMinMax();
            SPMAvMinMax = new AvMinMax();
            AvPowerAvMinMax = new AvMinMax();
            MaxPowerAvMinMax = new AvMinMax();
            // no reading (pulse contact lost) is not counted in the pulse statistics
            PulseAvMinMax.ExcludeValue = 0;

            UsedGearSet = user.GearSet;
            UsedWeight = user.Weight;
            OnlinePlayerIndex = -1;
            OnlineUserID = -1;
        }

        #region user, device, record

        public User UserData { get { return _user; } }
        public DeviceBase Device { get { return _device; } }
        public CourseInfo CourseInfoData { get { return _courseInfo; } }
        public bool IsGhost { get { return _isGhost; } }
        public Training TrainingRecord { get { return _training; } }

        /// <summary>
        /// The data points of this training, in the order they were taken.
        /// </summary>
        public List<TrainingData> TrainingDataRecords { get { return _data; } }
        public TrainingData LastTrainingData { get; private set; }

        /// <summary>
        /// The cool-down phases of this training; CoolDownValue is the phase being run.
        /// </summary>
        public List<TrainingCoolDown> TrainingCoolDownData { get { return _coolDowns; } }
        public TrainingCoolDown CoolDownValue { get; private set; }

        public TargetPulseController targetPulse() { return _targetPulse; }
        public TreadmillPower TreadmillPowerCalculator { get { return _treadmillPower; } }

        public GearSet UsedGearSet { get; set; }
        public double UsedWeight { get; set; }

        /// <summary>
        /// Step of the power keys: the user's cross ergometer step on a cross ergometer, the
        /// ergometer step otherwise.
        /// </summary>
        public int IncreasePower
        {
            get { return _device.IsCrossErgometer ? _user.IncreaseCrossPower : _user.IncreaseErgoPower; }
        }

        public double IncreaseSpeed { get { return _user.IncreaseSpeed; } }

        // memory slot and option the device was started with
        public int iUser { get; set; }
        public int iOpt { get; set; }

        #endregion

        #region statistics

        public AvMinMax PowerAvMinMax { get; private set; }
        public AvMinMax SpeedAvMinMax { get; private set; }
        public AvMinMax RpmAvMinMax { get; private set; }
        public AvMinMax GradeAvMinMax { get; private set; }
        public AvMinMax PulseAvMinMax { get; private set; }
        public AvMinMax SPMAvMinMax { get; private set; }
        public AvMinMax AvPowerAvMinMax { get; private set; }
        public AvMinMax MaxPowerAvMinMax { get; private set; }

        /// <summary>
        /// The last five rower speeds (km/h) for the smoothed speed.
        /// </summary>
        public Queue<double> RowerSpeedAverage { get; private set; }

        /// <summary>
        /// Time and distance of every pass, for the time gaps of the studio ranking.
        /// </summary>
        public List<RaceUserTimeDist> TimeDist { get; private set; }

        #endregion

        #region state between passes

        public bool IsAtEnd { get; private set; }
        public DateTime FinishTime { get; private set; }
        public bool DeviceWasStopped { get; set; }
        public bool WasInRecovery { get; set; }
        public bool MenuFunction { get; set; }
        public bool CountDownEnded { get; set; }

        public bool HasPulse { get; set; }
        public bool PulseOn { get; set; }
        public int LastPulseValue { get; set; }
        public long LastPulseChange { get; set; }
        public bool MaxPulseSoundPlayed { get; set; }
        public bool FirstOverTargetPulse { get; set; }
        public bool FirstTargetRPMArea { get; set; }
        public bool TargetPulseReached { get; set; }
        public bool IPNSlotIncreased { get; set; }

        public bool InRange { get; set; }
        public long RangeClock { get; set; }
        public long RangeTimeout { get; set; }

        // values taken when a race countdown ended, so the race counts from zero
        public bool TimeDeltaSet { get; set; }
        public int TimeDelta { get; set; }
        public int EnergyDelta { get; set; }
        public double DistanceDelta { get; set; }

        public int AlternateLineIndex { get; set; }
        public int OnlinePlayerIndex { get; set; }
        public long OnlineUserID { get; set; }
        public int StudioPlace { get; set; }

        /// <summary>
        /// Seconds between the last two device samples (set by calculateTimeDiff).
        /// </summary>
        public double TimeDiff { get; private set; }

        /// <summary>
        /// Seconds since the last device sample.
        /// </summary>
        public double PassiveTimeDiff
        {
            get { return (DateTime.Now - _lastDataTime).TotalSeconds; }
        }

        /// <summary>
        /// Called when the device has a new sample.
        /// </summary>
        public void calculateTimeDiff()
        {
            DateTime now = DateTime.Now;
            TimeDiff = (now - _lastDataTime).TotalSeconds;
            _lastDataTime = now;
        }

        #endregion

        #region training record

        /// <summary>
        /// Stores a new training of the user on the course and makes it the course's last
        /// training.
        /// </summary>
        public void startTraining(Course course)
        {
            _training.CourseID = course.ID.ToString();
            _training.CourseType = course.CourseType;
            _training.DeviceID = _device.getCurrentDeviceID();
            _training.UserWeight = _user.Weight;
            _training.UserAge = _user.Age;
            _training.create(course.Name, _user);

            _courseInfo.LastTraining = _training;
            _courseInfo.Finished = false;
            _courseInfo.LastUse = DateTime.Now;
            _courseInfo.update();
            _lastDataTime = DateTime.Now;
        }

        /// <summary>
        /// Carries on with a stored training: its points and cool-down phases are loaded and
        /// counted in the statistics, new points are added to it.
        /// </summary>
        public void continueTraining(Training training)
        {
            _training = training;
            _data.Clear();
            foreach (TrainingData td in training.getPoints())
            {
                addToStatistics(td);
            }
            _coolDowns.Clear();
            _coolDowns.AddRange(training.getCoolDownValues());

            _courseInfo.LastTraining = _training;
            _courseInfo.Finished = false;
            _courseInfo.LastUse = DateTime.Now;
            _courseInfo.update();
            _lastDataTime = DateTime.Now;
        }

        private void addToStatistics(TrainingData td)
        {
            _data.Add(td);
            LastTrainingData = td;
            PowerAvMinMax.addValue(td.Power);
            SpeedAvMinMax.addValue(td.Speed);
            RpmAvMinMax.addValue(td.RPM);
            GradeAvMinMax.addValue(td.Grade);
            PulseAvMinMax.addValue(td.Pulse);
            SPMAvMinMax.addValue(td.StrokesPerMinute);
            AvPowerAvMinMax.addValue(td.AvPower);
            MaxPowerAvMinMax.addValue(td.MaxPower);
        }

        /// <summary>
        /// Adds a data point: statistics, totals of the training and, except for a pacer, the
        /// stored point and totals.
        /// </summary>
        public void appendData(TrainingData td)
        {
            addToStatistics(td);
            _training.Distance = td.Distance;
            _training.Duration = td.PointInTime;
            _training.EnergyUse = td.Energy;
            _training.Strokes = td.Strokes;
            _courseInfo.LastTime = td.PointInTime;
            _courseInfo.LastPoint = _data.Count;
            if (!_isGhost)
            {
                _training.addPoint(td);
                _training.update();
            }
        }

        /// <summary>
        /// The user reached the end of the course.
        /// </summary>
        public void endTraining()
        {
            IsAtEnd = true;
            FinishTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Deletes the stored training (a run too short to keep).
        /// </summary>
        public void deleteTraining()
        {
            if (!_isGhost)
            {
                DB.Instance.deleteTraining(_training);
            }
        }

        /// <summary>
        /// Shows the cool-down phase set up in CoolDownValue.
        /// </summary>
        public void startCoolDown()
        {
            _coolDowns.Add(CoolDownValue);
        }

        /// <summary>
        /// Stores the finished cool-down phase; the next one starts with a new CoolDownValue.
        /// </summary>
        public void appendCoolDown()
        {
            if (!_isGhost)
            {
                _training.addCoolDown(CoolDownValue);
            }
            CoolDownValue = new TrainingCoolDown();
        }

        #endregion
    }
}
