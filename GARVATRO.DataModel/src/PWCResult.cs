/*
 * Holds the values of one PWC test, namely step height and width, target and maximum pulse,
 * result, result mode and the linked Training, as properties that raise PropertyChanged. Nothing
 * here computes the result; the class only stores what its users assign and tells bindings when a
 * value changes.
 */
using System;
using PELLERIX.CommonPCL;
using GARVATRO.Database;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// Change-notifying holder for the result of a PWC test: the step height and width of the
    /// course, the target or maximum pulse, the result with its mode and the
    /// linked Training. WithPWC shows the result.
    /// </summary>
    public class PWCResult : PropertyNotifyBase
    {
        bool _withPWC;
        int _stepHeight;
        int _stepWidth;
        int _targetPulse;
        int _maxPulse;
        double _result;
        Common.PWCResultMode _resultMode;
        Training _training;

        public bool WithPWC
        {
            get { return _withPWC; }
            set
            {
                // WithPWC is the only setter that compares first, so assigning the same value
                // raises no event, while every other setter notifies on every assignment, even
                // when the value does not change.
                if (value != _withPWC)
                {
                    _withPWC = value;
                    OnPropertyChanged("WithPWC");
                }
            }
        }

        public int StepHeight
        {
            get { return _stepHeight; }
            set { _stepHeight = value; OnPropertyChanged("StepHeight"); }
        }

        public int StepWidth
        {
            get { return _stepWidth; }
            set { _stepWidth = value; OnPropertyChanged("StepWidth"); }
        }

        public int TargetPulse
        {
            get { return _targetPulse; }
            set { _targetPulse = value; OnPropertyChanged("TargetPulse"); }
        }

        public int MaxPulse
        {
            get { return _maxPulse; }
            set { _maxPulse = value; OnPropertyChanged("MaxPulse"); }
        }

        public double Result
        {
            get { return _result; }
            set { _result = value; OnPropertyChanged("Result"); }
        }

        public Common.PWCResultMode ResultMode
        {
            get { return _resultMode; }
            set { _resultMode = value; OnPropertyChanged("ResultMode"); }
        }

        public Training Training
        {
            get { return _training; }
            set { _training = value; OnPropertyChanged("Training"); }
        }
    }
}
