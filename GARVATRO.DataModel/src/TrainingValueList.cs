using System;
using System.Collections.Generic;
using System.Globalization;
using GARVATRO.Database;
using PELLERIX.CommonPCL;
using static GARVATRO.Database.Common;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// Values passed to setLimit: which limit a training value has left.
    /// </summary>
    public enum TrainingValueLimit
    {
        Nothing = 0,
        Up = 1,
        Down = 2
    }

    /// <summary>
    /// Values passed to setBackgroundWarning: why a training value is shown as a warning.
    /// </summary>
    public enum TrainingValueWarning
    {
        None = 0,
        Pulse = 1,
        MaxPulse = 2,
        ErgoPowerLimit = 3
    }

    /// <summary>
    /// The values shown during a training (one TrainingValue per ValueKey, one TrainingUserValue
    /// per user), the order the user gave them (ValueOrder) and the text mode that steps through
    /// them. The training controller writes the values with the set* methods; a user index outside
    /// the user values of a key is ignored.
    /// </summary>
    public class TrainingValueList : PropertyNotifyBase
    {
        private List<TrainingValue> _values;
        private List<ValueKey> _valueOrder;
        private bool _inTraining;
        private string _distanceFormat;
        private int _textModeIndex;

        public TrainingValueList()
        {
            _values = new List<TrainingValue>();
            _valueOrder = new List<ValueKey>();
            _distanceFormat = "F2";
            _textModeIndex = -1;
            foreach (ValueKey key in defaultOrder())
            {
                _values.Add(new TrainingValue(this, key, GARVATRODataModel.Instance.getSR("DataLabel_" + key.ToString().Substring(2))));
            }
            _valueOrder.AddRange(defaultOrder());
        }

        /// <summary>
        /// The keys of the shown values in the order of the enum (the camera view, the device
        /// status and the end marker are no values).
        /// </summary>
        private static List<ValueKey> defaultOrder()
        {
            List<ValueKey> keys = new List<ValueKey>();
            foreach (ValueKey key in Enum.GetValues(typeof(ValueKey)))
            {
                if (key > 0 && key != ValueKey.vkLastDummy)
                    keys.Add(key);
            }
            return keys;
        }

        public TrainingValue getValue(ValueKey key)
        {
            foreach (TrainingValue tv in _values)
            {
                if (tv.Key == key)
                    return tv;
            }
            return null;
        }

        private TrainingUserValue userValue(ValueKey key, int userIndex)
        {
            TrainingValue tv = getValue(key);
            if (tv == null || userIndex < 0 || userIndex >= tv.UserValues.Count)
                return null;
            return tv.UserValues[userIndex];
        }

        public TrainingValue RPMValue
        {
            get { return getValue(ValueKey.vkRPM); }
        }

        public TrainingValue PulseValue
        {
            get { return getValue(ValueKey.vkPulse); }
        }

        public TrainingValue PulsePercentValue
        {
            get { return getValue(ValueKey.vkPulsePercent); }
        }

        /// <summary>
        /// Order of the values in the user status; the view rewrites it when the user moves a
        /// value, saveView stores it for the current user.
        /// </summary>
        public List<ValueKey> ValueOrder
        {
            get { return _valueOrder; }
        }

        public bool InTraining
        {
            get { return _inTraining; }
            set
            {
                _inTraining = value;
                foreach (TrainingValue tv in _values)
                    tv.refreshInTraining();
                OnPropertyChanged("InTraining");
            }
        }

        /// <summary>
        /// Number format of the distance (e.g. "F1" or "F2").
        /// </summary>
        public string DistanceFormat
        {
            get { return _distanceFormat; }
            set { _distanceFormat = value; }
        }

        #region users

        public void setUserValueCount(int count)
        {
            foreach (TrainingValue tv in _values)
                tv.setUserValueCount(count);
        }

        public void addGhostUser()
        {
            foreach (TrainingValue tv in _values)
                tv.addGhostUser();
        }

        public void removeGhostUsers()
        {
            foreach (TrainingValue tv in _values)
                tv.removeGhostUsers();
        }

        #endregion

        #region values

        public void setVisibleByTraining(ValueKey key, bool visible)
        {
            TrainingValue tv = getValue(key);
            if (tv != null)
                tv.VisibleByTraining = visible;
        }

        public void setStringValue(ValueKey key, int userIndex, string value)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
                uv.Value = value;
        }

        public void setIntValue(ValueKey key, int userIndex, int value)
        {
            setIntValue(key, userIndex, value, false);
        }

        /// <summary>
        /// automatic marks a value the program set by itself (e.g. the automatic gear).
        /// </summary>
        public void setIntValue(ValueKey key, int userIndex, int value, bool automatic)
        {
            setValue(key, userIndex, value.ToString(), value, automatic);
        }

        /// <summary>
        /// A value with a second one, e.g. the gear in use and the chosen gear.
        /// </summary>
        public void setIntValue(ValueKey key, int userIndex, int value, int value2, bool automatic)
        {
            setIntValue(key, userIndex, value, automatic);
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
                uv.DoubleValue2 = value2;
        }

        public void setDoubleValue(ValueKey key, int userIndex, double value)
        {
            setDoubleValue(key, userIndex, value, false);
        }

        public void setDoubleValue(ValueKey key, int userIndex, double value, bool automatic)
        {
            setValue(key, userIndex, value.ToString(format(key)), value, automatic);
        }

        public void setPercentValue(ValueKey key, int userIndex, double value)
        {
            setPercentValue(key, userIndex, value, false);
        }

        public void setPercentValue(ValueKey key, int userIndex, double value, bool automatic)
        {
            setValue(key, userIndex, value.ToString("F1"), value, automatic);
        }

        /// <summary>
        /// A time in seconds, shown as hours:minutes:seconds.
        /// </summary>
        public void setTimeValue(ValueKey key, int userIndex, int seconds)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
            {
                uv.Value = timeToString(seconds);
                uv.DoubleValue = seconds;
            }
        }

        public void setIntAverage(ValueKey key, int userIndex, int value)
        {
            setIntAverage(key, userIndex, value, false);
        }

        public void setIntAverage(ValueKey key, int userIndex, int value, bool automatic)
        {
            setAverage(key, userIndex, value.ToString(), automatic);
        }

        public void setDoubleAverage(ValueKey key, int userIndex, double value)
        {
            setDoubleAverage(key, userIndex, value, false);
        }

        public void setDoubleAverage(ValueKey key, int userIndex, double value, bool automatic)
        {
            setAverage(key, userIndex, value.ToString(format(key)), automatic);
        }

        public void setPercentAverage(ValueKey key, int userIndex, double value)
        {
            setPercentAverage(key, userIndex, value, false);
        }

        public void setPercentAverage(ValueKey key, int userIndex, double value, bool automatic)
        {
            setAverage(key, userIndex, value.ToString("F1"), automatic);
        }

        public void setTimeAverage(ValueKey key, int userIndex, int seconds)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
                uv.Average = timeToString(seconds);
        }

        public void clearAverage(ValueKey key, int userIndex)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
                uv.Average = "";
        }

        /// <summary>
        /// limit is a TrainingValueLimit: Up marks a value over its maximum, Down under its
        /// minimum, Nothing neither.
        /// </summary>
        public void setLimit(ValueKey key, int userIndex, int limit)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
            {
                uv.OverMaxLimit = limit == (int)TrainingValueLimit.Up;
                uv.UnderMinLimit = limit == (int)TrainingValueLimit.Down;
            }
        }

        /// <summary>
        /// warning is a TrainingValueWarning.
        /// </summary>
        public void setBackgroundWarning(ValueKey key, int userIndex, int warning)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
                uv.BackgroundWarning = warning;
        }

        /// <summary>
        /// Shows the gear view of a user (devices with gear panels).
        /// </summary>
        public void setGearView(int userIndex, bool hasGearView)
        {
            TrainingUserValue uv = userValue(ValueKey.vkGear, userIndex);
            if (uv != null)
                uv.HasGearView = hasGearView;
        }

        /// <summary>
        /// Lets the pulse icon of a user blink with the beats.
        /// </summary>
        public void setPulseIconBlink(int userIndex, bool on)
        {
            TrainingUserValue uv = userValue(ValueKey.vkPulse, userIndex);
            if (uv != null)
                uv.Pulsing = on;
        }

        private void setValue(ValueKey key, int userIndex, string text, double value, bool automatic)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
            {
                uv.Value = text;
                uv.DoubleValue = value;
                uv.Automatic = automatic;
            }
        }

        private void setAverage(ValueKey key, int userIndex, string text, bool automatic)
        {
            TrainingUserValue uv = userValue(key, userIndex);
            if (uv != null)
            {
                uv.Average = text;
                uv.Automatic = automatic;
            }
        }

        private string format(ValueKey key)
        {
            return key == ValueKey.vkDistance ? _distanceFormat : "F1";
        }

        private static string timeToString(int seconds)
        {
            TimeSpan ts = TimeSpan.FromSeconds(Math.Abs(seconds));
            return (seconds < 0 ? "-" : "") + ((int)ts.TotalHours).ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }

        #endregion

        #region text mode

        /// <summary>
        /// The text mode shows one value at a time, stepping through the visible values in
        /// ValueOrder.
        /// </summary>
        public void startTextMode()
        {
            _textModeIndex = -1;
            setNextTextModeElement();
        }

        public void setNextTextModeElement()
        {
            for (int i = 1; i <= _valueOrder.Count; i++)
            {
                int index = (_textModeIndex + i) % _valueOrder.Count;
                TrainingValue tv = getValue(_valueOrder[index]);
                if (tv != null && tv.Visible)
                {
                    _textModeIndex = index;
                    OnPropertyChanged("TextModeValue");
                    return;
                }
            }
        }

        public TrainingValue TextModeValue
        {
            get
            {
                if (_textModeIndex < 0 || _textModeIndex >= _valueOrder.Count)
                    return null;
                return getValue(_valueOrder[_textModeIndex]);
            }
        }

        #endregion

        #region view

        /// <summary>
        /// Stores order and visibility of the values for the current user.
        /// </summary>
        public void saveView()
        {
            User user = GARVATRODataModel.Instance.CurrentUser;
            if (user == null)
                return;
            List<UserStatusView> usv = new List<UserStatusView>();
            for (int i = 0; i < _valueOrder.Count; i++)
            {
                TrainingValue tv = getValue(_valueOrder[i]);
                usv.Add(new UserStatusView() { Position = i, ElementType = _valueOrder[i], Visible = tv == null || tv.VisibleBySettings });
            }
            user.setUserStatusView(usv);
        }

        /// <summary>
        /// Loads order and visibility of the values stored for the current user, or with
        /// defaultView (or nothing stored) the default: every value visible, in the order of the
        /// enum.
        /// </summary>
        public void loadView(bool defaultView)
        {
            User user = GARVATRODataModel.Instance.CurrentUser;
            List<UserStatusView> usv = (defaultView || user == null) ? null : user.getUserStatusView();
            _valueOrder.Clear();
            if (usv == null || usv.Count == 0)
            {
                _valueOrder.AddRange(defaultOrder());
                foreach (TrainingValue tv in _values)
                    tv.VisibleBySettings = true;
            }
            else
            {
                usv.Sort(delegate (UserStatusView a, UserStatusView b) { return a.Position - b.Position; });
                foreach (UserStatusView v in usv)
                {
                    TrainingValue tv = getValue(v.ElementType);
                    if (tv != null && !_valueOrder.Contains(v.ElementType))
                    {
                        _valueOrder.Add(v.ElementType);
                        tv.VisibleBySettings = v.Visible;
                    }
                }
                // values the stored view does not know yet come last
                foreach (ValueKey key in defaultOrder())
                {
                    if (!_valueOrder.Contains(key))
                        _valueOrder.Add(key);
                }
            }
            OnPropertyChanged("ValueOrder");
        }

        #endregion
    }
}
