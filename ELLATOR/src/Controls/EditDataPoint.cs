/*
 * Holds the editable points of a course profile and keeps their derived values consistent as the
 * user edits them. Each point has a step length and targets for watt, speed, inclination, pulse,
 * brake level and RPM. Each point keeps a reference to its parent collection, and its clamping
 * setters call back into it. Those calls update a neighbour's minimum step length, recompute the
 * running distances, or turn the trailing add point into a regular point and append a new one. A
 * setter that changes its value ends in DataChanged, which sets Changed and raises a Reset
 * notification. The collection's own handler re-indexes points on every notification but ignores
 * Reset and Remove, so that notification does not loop back. Limits are static fields shared by
 * all points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls {
    internal class EditDataPointCollection : System.Collections.ObjectModel.ObservableCollection<EditDataPoint> {
        /// <summary>
        /// Chooses which minimum-step formulas apply in the step checks and which initial step
        /// length a new add point gets.
        /// </summary>
        public CourseTypes CourseType {
            get => _courseType;
            set => _courseType = value;
        }

        public GARVATRO.CourseManager.Course Course {
            get => _course;
            set => _course = value;
        }

        /// <summary>
        /// DataChanged sets this to true and nothing in this class clears it, so a reader that
        /// wants to notice later edits has to reset it to false itself.
        /// </summary>
        public bool Changed { // needs to be a non-fired event, since the DataPointEditor timer would otherwise go off too often
            get => _dataChanged;
            set => _dataChanged = value;
        }

        public EditDataPointCollection() {
            CollectionChanged += EditDataPointCollection_CollectionChanged;
        }

        /// <summary>
        /// Suppresses only the DataChanged call made by the collection-changed handler; direct
        /// calls to DataChanged from setters still set Changed and raise Reset.
        /// </summary>
        public bool StopDataChanged { get; set; } = false;

        /// <summary>
        /// Runs on every notification, including the Reset raised by DataChanged, so Index always
        /// matches position; the step checks rely on Index to find a point's neighbours.
        /// </summary>
        private void EditDataPointCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // set index - needed for length adding
            for (int i = 0; i < Count; i++) {
                this[i].Index = i;
            }

            // Excluding Reset is what stops DataChanged, which raises Reset, from calling itself
            // again through this handler.
            if (!StopDataChanged && e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Reset && e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove) { // Do not count a remove action as a data change: the data was already processed (a point has been removed in response to on action).
                                                                                                                                                                                              // This prevents the collection from being fired from adding new element by add element mechanism.
                DataChanged();
            }
        }

        /// <summary>
        /// Rebuilds each point's start distance as the sum of the effective step lengths before it,
        /// e.g. steps 60, 60, 120 give distances 0, 60, 120.
        /// </summary>
        public void recalculateDistance() {
            double current_distance = 0;
            foreach (var p in this) {
                p.Distance = current_distance;
                current_distance += p.StepLength;
            }

            DataChanged();
        }

        private bool _dataChanged;

        // check that there isn't too much difference between two steps
        // if change if 200W, then there must be 20 steps in between
        public bool DisableLengthCheck { get; set; } = false;
        /// <summary>
        /// Sets a minimum step length from the watt jump on each side of p: on p itself for the
        /// jump from the previous point, and on the next point for the jump from p. Each changed
        /// minimum raises DataChanged.
        /// </summary>
        public void checkStepLengthWatt(EditDataPoint p) {
            if (DisableLengthCheck) return;

            var MinWattReact = 20; // change fewer watts than this should always work
            if (p.Index > 0) {

                var a = this[p.Index - 1];
                var b = p;

                var change = Math.Abs(b.Watt - a.Watt);
                if (_courseType == CourseTypes.ctPowerDistance) {
                    // Change is a double, so this is not integer division: a 200 W jump gives 200
                    // / 20 * 20 = 200, while a 30 W jump gives 30 and is raised to the floor of
                    // 50.
                    var minStep = (change / MinWattReact) * 20;
                    if (minStep < 50) minStep = 50;

                    b.MinimumStepLength = minStep;
                }
                else {
                    // Same 200 W jump gives 200 / 20 * 2 = 20; small jumps fall back to the shared
                    // MinStepLength floor.
                    var minStep = (change / MinWattReact) * 2;
                    if (minStep < EditDataPoint.MinStepLength) minStep = EditDataPoint.MinStepLength;
                    b.MinimumStepLength = minStep;
                }
            }

            // The following point's minimum depends on p's new value too, so it is recomputed
            // here.
            if (p.Index < this.Count - 1) {
                var a = p;
                var b = this[p.Index + 1];

                var change = Math.Abs(b.Watt - a.Watt);
                if (_courseType == CourseTypes.ctPowerDistance) {
                    var minStep = (change / MinWattReact) * 20;
                    if (minStep < 50) minStep = 50;
                    b.MinimumStepLength = minStep;
                }
                else {
                    var minStep = (change / MinWattReact) * 2;
                    if (minStep < 5) minStep = 5;
                    b.MinimumStepLength = minStep;
                }

            }
        }

        /// <summary>
        /// Same two-sided scheme as the watt check, driven by the change in speed between
        /// neighbouring points.
        /// </summary>
        public void checkStepLengthSpeed(EditDataPoint p) {
            if (DisableLengthCheck) return;

            var MinSpeedReact = 1; // change less speed than this should always work
            if (p.Index > 0) {

                var a = this[p.Index - 1];
                var b = p;

                var change = Math.Abs(b.Speed - a.Speed);
                if (_courseType == CourseTypes.ctSpeedDistance) {
                    // Base distance scales with the target point's speed in km/h converted to m/s,
                    // e.g. speed 10 after 8 gives 10 / 3.6 * 5 ≈ 13.9, then adds 2 * 2 = 4 for the
                    // change, about 17.9.
                    var minStep = (p.Speed / 3.6) * 5; // maximum distance per second, at maximum there is change of 2.6 - 1.1 per second

                    if (minStep < 10) minStep = 10;
                    minStep = minStep + (change / MinSpeedReact) * 2;

                    b.MinimumStepLength = minStep;
                }
                else {
                    var minStep = (change / MinSpeedReact) * 2;

                    if (minStep < 5) minStep = 5;

                    b.MinimumStepLength = minStep;
                }
            }

            if (p.Index < this.Count - 1) {
                var a = p;
                var b = this[p.Index + 1];

                var change = Math.Abs(b.Speed - a.Speed);
                if (_courseType == CourseTypes.ctSpeedDistance) {
                    var minStep = (b.Speed / 3.6) * 5; // maximum distance per second, at maximum there is change of 2.6 - 1.1 per second

                    if (minStep < 10) minStep = 10;
                    minStep = minStep + (change / MinSpeedReact) * 2;

                    b.MinimumStepLength = minStep;
                }
                else {
                    var minStep = (change / MinSpeedReact) * 2;
                    if (minStep < 5) minStep = 5;

                    b.MinimumStepLength = minStep;
                }

            }
        }


        private CourseTypes _courseType;

        private GARVATRO.CourseManager.Course _course;

        /// <summary>
        /// Sets the Changed flag and raises a Reset notification, which listeners and the handler
        /// above receive.
        /// </summary>
        public void DataChanged() {
            _dataChanged = true;

            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset)); // on changed
        }

        /// <summary>
        /// End of the last point, so it includes the trailing add point when one is present; e.g.
        /// last distance 120 plus step 120 gives 240.
        /// </summary>
        public double Length {
            get {
                if (Count > 0) {
                    return this[Count - 1].Distance + this[Count - 1].StepLength;
                }
                return 0;
            }
        }

        /// <summary>
        /// Called when a value of the trailing add point is edited: it becomes a regular point,
        /// unset values are raised to their minimums, and a new add point is appended if the length
        /// limit allows.
        /// </summary>
        public void addPointChanged(EditDataPoint p) {
            // Cleared first so the setter calls below do not re-enter this method through their
            // own add-point check.
            p.IsAddPoint = false;

            if (p.Watt < EditDataPoint.MinWatt) p.Watt = EditDataPoint.MinWatt;
            if (p.Speed < EditDataPoint.MinSpeed) p.Speed = EditDataPoint.MinSpeed;
            if (p.Inclination < EditDataPoint.MinInclination) p.Inclination = EditDataPoint.MinInclination;
            if (p.Pulse < EditDataPoint.MinPulse) p.Pulse = EditDataPoint.MinPulse;
            if (p.BrakeLevel < EditDataPoint.MinBrakeLevel) p.BrakeLevel = EditDataPoint.MinBrakeLevel;

            // A negative MaxLength means no limit; otherwise a new add point is appended only
            // while Count is below MaxLength.
            if (EditDataPoint.MaxLength > -1 && this.Count < EditDataPoint.MaxLength) {
                addEditPoint();
            }
            else if (EditDataPoint.MaxLength < 0) {
                addEditPoint();
            }

            recalculateDistance();
        }

        public bool hasAddPoint() {
            foreach (var p in this) {
                if (p.IsAddPoint) return true;
            }
            return false;
        }


        /// <summary>
        /// Appends a placeholder point at the end whose first edit, through addPointChanged, turns
        /// it into a real point; nothing is added when CanChangeLength is false.
        /// </summary>
        public void addEditPoint() {
            if (!EditDataPoint.CanChangeLength) return;

            double initialStepLength = 60;
            if (_courseType == CourseTypes.ctSpeedDistance) initialStepLength = 200;
            else if (_courseType == CourseTypes.ctPowerDistance) initialStepLength = 600;
            else if (_courseType == CourseTypes.ctPulse) initialStepLength = 120;

            var p = new EditDataPoint(this, initialStepLength);

            // set index
            p.Index = Count;

            // Distance is set before Add so the new point already starts where the previous one
            // ends.
            p.IsAddPoint = true;
            p.Distance = 0;
            if (Count > 0) {
                p.Distance = (this[Count - 1].Distance + this[Count - 1].StepLength);
            }

            // Add raises an Add notification, so the handler re-indexes and calls DataChanged
            // unless StopDataChanged is set.
            Add(p);

        }
    }

    internal class EditDataPoint {

        /// <summary>
        /// These limits are static and mutable, so changing one affects every point in every
        /// collection.
        /// </summary>
        public static int MinWatt = 25;
        public static int MaxWatt = 600;
        public static int WattValueStep = 5;

        public static int MinStepLength = 5;
        public static int MaxStepLength = 300;

        public static double MinSpeed = 2;
        public static double MaxSpeed = 16;
        public static double SpeedValueStep = 0.1;

        public static int MinInclination = -15;
        public static int MaxInclination = 15;

        public static int MinPulse = 70;
        public static int MaxPulse = 200;

        public static int MinLength = 1;
        public static int MaxLength = -1;

        public static int MinBrakeLevel = 1;
        public static int MaxBrakeLevel = 30;
        public static int BrakeLevelStep = 1;

        public static int MinRPM = 20;
        public static int MaxRPM = 200;

        public static bool CanChangeLength = true;


        /// <summary>
        /// The minimum step length starts from the MinStepLength value at construction time; later
        /// changes to the static field do not reach existing points.
        /// </summary>
        public EditDataPoint(EditDataPointCollection parent, double initialStepLength) {
            _parent = parent;
            _stepLength = initialStepLength;
            _minStepLength = MinStepLength;
            _isAddPoint = false;
        }

        public EditDataPointCollection Parent {
            get {
                return _parent;
            }
        }

        public int Index {
            get {
                return _index;
            }

            set {
                _index = value;

            }
        }

        public bool IsAddPoint {
            get {
                return _isAddPoint;
            }
            set {
                _isAddPoint = value;
            }
        }

        /// <summary>
        /// The Raw setters store the value directly, with no clamping, rounding, neighbour checks
        /// or change notification.
        /// </summary>
        public void setWattRaw(double v) {
            _watt = v;
        }

        public double Watt {
            get {
                return _watt;
            }
            set {
                if (value == _watt) return;

                // An in-range value is cut down to a multiple of WattValueStep: 137 becomes 137 /
                // 5 * 5 = 135; a clamped value is stored as the limit itself.
                if (value < MinWatt) _watt = MinWatt;
                else if (value > MaxWatt) _watt = MaxWatt;
                else _watt = (int)value / WattValueStep * WattValueStep;

                // The add point is converted before the neighbour check, so the check runs on a
                // collection that may already hold a new trailing add point.
                if (_isAddPoint) _parent.addPointChanged(this);

                _parent.checkStepLengthWatt(this);

                _parent.DataChanged();
            }
        }

        public void setRPMRaw(double v) {
            _rpm = v;
        }

        public double RPM {
            get {
                return _rpm;
            }
            set {
                if (value == _rpm) return;

                if (value < MinRPM) _rpm = MinRPM;
                else if (value > MaxRPM) _rpm = MaxRPM;
                else _rpm = value;

                _parent.DataChanged();
            }
        }

        /// <summary>
        /// A window of 5 on each side of the RPM target, e.g. 90 gives 85 to 95.
        /// </summary>
        public double RPMRangeMinimum {
            get {
                return _rpm - 5;
            }
        }

        public double RPMRangeMaximum {
            get {
                return _rpm + 5;
            }
        }


        public void setBrakeLevelRaw(double v) {
            _brakeLevel = v;
        }

        public double BrakeLevel {
            get {
                return _brakeLevel;
            }
            set {
                if (value == _brakeLevel) {
                    return;
                }

                // In-range values are stored as given, with no rounding to BrakeLevelStep.
                if (value < MinBrakeLevel) _brakeLevel = MinBrakeLevel;
                else if (value > MaxBrakeLevel) _brakeLevel = MaxBrakeLevel;
                else _brakeLevel = value;

                if (_isAddPoint) _parent.addPointChanged(this);

                _parent.DataChanged();
            }
        }

        /// <summary>
        /// Changing the minimum leaves the stored step length untouched; StepLength reports the
        /// larger of the two, and the setter raises DataChanged only on a real change.
        /// </summary>
        public double MinimumStepLength {
            get {
                return _minStepLength;
            }
            set {
                if (_minStepLength == value) return;
                _minStepLength = value;
                _parent.DataChanged();
            }
        }

        /// <summary>
        /// Getter returns the effective length, never below the current minimum.
        /// </summary>
        public double StepLength {
            get {
                if (_stepLength < _minStepLength) {
                    return _minStepLength;
                }
                return _stepLength;
            }
            // The point's own minimum is checked first and wins over the static bounds, e.g. with
            // a minimum of 20 a value of 12.7 becomes 20, while with the minimum 5 a value of 42.9
            // is truncated to 42.
            set {
                if (value == _stepLength) return;

                if (value < _minStepLength) _stepLength = _minStepLength;
                else if (value < MinStepLength) _stepLength = MinStepLength;
                else if (value > MaxStepLength) _stepLength = MaxStepLength;
                else _stepLength = (int)value;

                if (_isAddPoint) _parent.addPointChanged(this);

                // Any step change shifts the start of every later point, so all distances are
                // recomputed, which also raises DataChanged.
                _parent.recalculateDistance();
            }
        }

        public void setSpeedRaw(double v) {
            _speed = v;
        }

        public double Speed {
            get {
                return _speed;
            }
            set {
                if (value == _speed) return;

                // In-range speeds are rounded to one decimal, e.g. 7.46 becomes 7.5, and neighbour
                // minimums are then recomputed.
                if (value < MinSpeed) _speed = MinSpeed;
                else if (value > MaxSpeed) _speed = MaxSpeed;
                else _speed = Math.Round(value, 1);

                if (_isAddPoint) _parent.addPointChanged(this);

                _parent.checkStepLengthSpeed(this);

                _parent.DataChanged();
            }
        }

        public void setInclinationRaw(double v) {
            _inclination = v;
        }

        public double Inclination {
            get {
                return _inclination;
            }
            set {
                if (value == _inclination) return;

                // In-range inclination is rounded to a whole number.
                if (value < MinInclination) _inclination = MinInclination;
                else if (value > MaxInclination) _inclination = MaxInclination;
                else _inclination = (int)Math.Round(value, 0);

                if (_isAddPoint) _parent.addPointChanged(this);

                _parent.DataChanged();
            }
        }

        public void setPulseRaw(double v) {
            _pulse = v;
        }

        public double Pulse {
            get {
                return _pulse;
            }
            set {
                if (value == _pulse) return;

                // In-range pulse is rounded to a whole number.
                if (value < MinPulse) _pulse = MinPulse;
                else if (value > MaxPulse) _pulse = MaxPulse;
                else _pulse = Math.Round(value, 0);

                if (_isAddPoint) _parent.addPointChanged(this);

                _parent.DataChanged();
            }
        }

        public double Distance {
            get {
                return _distance;
            }

            set {
                _distance = value;
            }
        }

        /// <summary>
        /// Reads and writes the same backing field as Distance, so the two properties always hold
        /// the same value.
        /// </summary>
        public double Time {
            get {
                return _distance;
            }

            set {
                _distance = value;
            }
        }

        private double _stepLength;
        private double _minStepLength;
        private double _watt;
        private double _speed;
        private double _inclination;
        private double _distance;
        private double _pulse;
        /// <summary>
        /// Starts at MinRPM instead of zero, so a new point's RPM range lies around the lower
        /// limit.
        /// </summary>
        private double _rpm = MinRPM;
        private double _brakeLevel;
        private int _index;
        private bool _isAddPoint;

        private EditDataPointCollection _parent;
    }

}
