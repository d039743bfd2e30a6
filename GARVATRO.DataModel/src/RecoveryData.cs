using System;
using System.Collections.Generic;
using PELLERIX.CommonPCL;
using WMGeo;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The recovery measurement after a training (GARVATRODataModel.Recovery): the pulse curve
    /// while the device is in recovery (time in s, pulse) and, once the device has worked out
    /// the fitness, the start and end pulse and the fitness note.
    /// </summary>
    public class RecoveryData : PropertyNotifyBase
    {
        bool _inRecovery;
        bool _hasRecoveryValues;
        int _recoveryStart;
        int _recoveryEnd;
        double _recoveryNote;
        List<Point2D> _data = new List<Point2D>();

        public bool InRecovery
        {
            get { return _inRecovery; }
            set { _inRecovery = value; OnPropertyChanged("InRecovery"); }
        }

        public bool HasRecoveryValues
        {
            get { return _hasRecoveryValues; }
            set { _hasRecoveryValues = value; OnPropertyChanged("HasRecoveryValues"); }
        }

        public int RecoveryStart
        {
            get { return _recoveryStart; }
            set { _recoveryStart = value; OnPropertyChanged("RecoveryStart"); OnPropertyChanged("RecoveryDiff"); }
        }

        public int RecoveryEnd
        {
            get { return _recoveryEnd; }
            set { _recoveryEnd = value; OnPropertyChanged("RecoveryEnd"); OnPropertyChanged("RecoveryDiff"); }
        }

        /// <summary>
        /// How far the pulse fell: start minus end pulse.
        /// </summary>
        public int RecoveryDiff
        {
            get { return _recoveryStart - _recoveryEnd; }
        }

        public double RecoveryNote
        {
            get { return _recoveryNote; }
            set { _recoveryNote = value; OnPropertyChanged("RecoveryNote"); }
        }

        /// <summary>
        /// The pulse curve: x the time in s, y the pulse.
        /// </summary>
        public List<Point2D> Data
        {
            get { return _data; }
        }

        public void addPoint(int time, int pulse)
        {
            _data.Add(new Point2D(time, pulse));
            OnPropertyChanged("Data");
        }
    }
}
