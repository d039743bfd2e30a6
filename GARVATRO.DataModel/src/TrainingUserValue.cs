/*
 * Holds one user's display state for a single TrainingValue: the shown text, the numeric values,
 * the average, and the limit and warning flags. Each setter stores the value and raises a change
 * notification only when the value actually changes. BackgroundWarning also asks the parent to
 * update its combined warning, but only when the parent is not in multi-user mode. The initial
 * text and PulseVisible come from the parent passed to the constructor.
 */
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class TrainingUserValue : PropertyNotifyBase
    {
        int _backgroundWarning;
        /// <summary>
        /// Set only by the constructor, since IsGhost has no setter.
        /// </summary>
        bool isGhost;

        string _value;
        
        double _dvalue;
        double _dvalue2; // second value e.g. Power Target

        bool _overMaxLimit;
        bool _underMinLimit;

        string _average;
        bool _automatic;

        bool _pulsing;
       
        bool hasGearView;
        /// <summary>
        /// The TrainingValue this entry belongs to; it supplies the start text, the value key and
        /// the multi-user flag.
        /// </summary>
        TrainingValue _parent;

        public TrainingUserValue(TrainingValue parent,bool ghost)
        {
            isGhost = ghost;
            _parent = parent;
            // The shown text starts as the parent's StartValue, while the numeric values start at
            // 0.
            _value = parent.StartValue;
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Strings compare by value, so assigning the same text again raises no
                // notification.
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }

        }

        public double DoubleValue
        {
            get
            {
                return _dvalue;
            }
            set
            {
                // Exact double comparison; NaN never equals itself, so assigning NaN notifies
                // every time.
                if (value != _dvalue)
                {
                    _dvalue = value;
                    OnPropertyChanged("DoubleValue");
                }
            }

        }

        public double DoubleValue2
        {
            get
            {
                return _dvalue2;
            }
            set
            {
                if (value != _dvalue2)
                {
                    _dvalue2 = value;
                    OnPropertyChanged("DoubleValue2");
                }
            }

        }

        public string Average
        {
            get
            {
                return _average;
            }
            set
            {
                if (value != _average)
                {
                    _average = value;
                    OnPropertyChanged("Average");
                }
            }

        }
      
        public bool Automatic
        {
            get
            {
                return _automatic;
            }
            set
            {
                if (value != _automatic)
                {
                    _automatic = value;
                    OnPropertyChanged("Automatic");
                }
            }

        }


        /// <summary>
        /// True only for a pulse value outside multi-user mode. It is computed on each read and
        /// raises no change notification of its own.
        /// </summary>
        public bool PulseVisible
        {
            get
            {
                if (_parent.Key == ValueKey.vkPulse && !_parent.MultiUser)
                    return true;
                else
                    return false;
            }
        }

        public bool Pulsing
        {
            get { return _pulsing; }
            set
            {
                if (_pulsing != value)
                {
                    _pulsing = value;
                    OnPropertyChanged("Pulsing");
                }
            }
        }

        public int BackgroundWarning
        {
            get
            {
                return _backgroundWarning;
            }
            set
            {
                // The parent is called only outside multi-user mode, and only after this object's
                // own notification has been raised.
                if (_backgroundWarning != value)
                {
                    _backgroundWarning = value;
                    OnPropertyChanged("BackgroundWarning");
                    if (!_parent.MultiUser)
                        _parent.UpdateBackgroundWarning();
                }
            }

        }

        // can be used to mark the user in a list
        public bool IsGhost
        {
            get
            {
                return isGhost;
            }
        }


        public bool OverMaxLimit
        {
            get
            {
                return _overMaxLimit;
            }
                
            set
            {
                if (value != _overMaxLimit)
                {
                    _overMaxLimit = value;
                    OnPropertyChanged("OverMaxLimit");
                }
            }
        }

         public bool UnderMinLimit
        {
            get
            {
                return _underMinLimit;
            }
                
            set
            {
                if (value != _underMinLimit)
                {
                    _underMinLimit = value;
                    OnPropertyChanged("UnderMinLimit");
                }
            }
         }
         public bool HasGearView
         {
             get
             {
                 return hasGearView;
             }
             set
             {
                 if (value != hasGearView)
                 {
                     hasGearView = value;
                     OnPropertyChanged("HasGearView");
                 }
             }
         }
     }
}
