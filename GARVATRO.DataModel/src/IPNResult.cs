/*
 * Holds one result record as bindable properties: each setter stores its value and raises
 * PropertyChanged with the property's name, so a bound view refreshes whenever a value is
 * assigned. No member computes or validates anything, and the start/end pairs are independent
 * values that nothing keeps ordered.
 */
using System;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// Every field is private and reachable only through the property of matching name, so
    /// assigning through the property is the only way that notifies listeners.
    /// </summary>
    public class IPNResult : PropertyNotifyBase
    {
        /// <summary>
        /// Fields start at their defaults: false, 0, 0.0, DateTime.MinValue, and null for Training;
        /// no constructor changes them.
        /// </summary>
        bool _withIPN;
        double _bf;
        int fstStart;
        int fstEnd;
        int gltStart;
        int gltEnd;
        int ttStart;
        int ttEnd;
        int nextProgram;
        DateTime testDate;
        bool needTest;
        int chainType;
        bool canPreviousSlot;
        GARVATRO.Database.Training _training;

        public bool WithIPN
        {
            get
            {
                return _withIPN;
            }
            set
            {
                // WithIPN is the only property that compares before notifying, so assigning its
                // current value again raises nothing. Every other setter raises PropertyChanged
                // even when the value is unchanged.
                if (value != _withIPN)
                {
                    _withIPN = value;
                    OnPropertyChanged("WithIPN");
                }
            }
        }

        public double BF
        {
            get
            {
                return _bf;
            }
            set
            {
                _bf = value;
                OnPropertyChanged("BF");
            }
        }

        /// <summary>
        /// Nothing checks that a start is at or below its end, so FSTStart 10 with FSTEnd 5 is
        /// stored as given.
        /// </summary>
        public int FSTStart
        {
            get
            {
                return fstStart;
            }
            set
            {
                fstStart = value;
                OnPropertyChanged("FSTStart");
            }
        }
        public int FSTEnd
        {
            get
            {
                return fstEnd;
            }
            set
            {
                fstEnd = value;
                OnPropertyChanged("FSTEnd");
            }
        }
        public int GLTStart
        {
            get
            {
                return gltStart;
            }
            set
            {
                gltStart = value;
                OnPropertyChanged("GLTStart");
            }
        }
        public int GLTEnd
        {
            get
            {
                return gltEnd;
            }
            set
            {
                gltEnd = value;
                OnPropertyChanged("GLTEnd");
            }
        }
        public int TTStart
        {
            get
            {
                return ttStart;
            }
            set
            {
                ttStart = value;
                OnPropertyChanged("TTStart");
            }
        }
        public int TTEnd
        {
            get
            {
                return ttEnd;
            }
            set
            {
                ttEnd = value;
                OnPropertyChanged("TTEnd");
            }
        }

        /// <summary>
        /// Until it is set, TestDate is DateTime.MinValue, the field's default.
        /// </summary>
        public DateTime TestDate
        {
            get
            {
                return testDate;
            }
            set
            {
                testDate = value;
                OnPropertyChanged("TestDate");
            }
        }
        public int NextProgram
        {
            get
            {
                return nextProgram;
            }
            set
            {
                nextProgram = value;
                OnPropertyChanged("NextProgram");
            }
        }

        /// <summary>
        /// NeedTest and TestDate are separate values; setting one does not update the other.
        /// </summary>
        public bool NeedTest
        {
            get
            {
                return needTest;
            }
            set
            {
                needTest = value;
                OnPropertyChanged("NeedTest");
            }
        }

        public int ChainType
        {
            get
            {
                return chainType;
            }
            set
            {
                chainType = value;
                OnPropertyChanged("ChainType");
            }
        }

        public bool CanPreviousSlot
        {
            get
            {
                return canPreviousSlot;
            }
            set
            {
                canPreviousSlot = value;
                OnPropertyChanged("CanPreviousSlot");
            }
        }
        /// <summary>
        /// Only replacing the Training reference raises PropertyChanged; changes inside the
        /// referenced object do not.
        /// </summary>
        public GARVATRO.Database.Training Training
        {
            get
            {
                return _training;
            }
            set
            {
                _training = value;
                OnPropertyChanged("Training");
            }
        }
    }
}
