/*
 * Holds one row of a program: a step length plus target values. ProgramFile reads and writes only
 * the columns its course type uses, so the other fields keep their default of 0. All values are
 * doubles except BrakeLevel, yet ProgramFile stores every column but Speed as an integer.
 */
namespace GARVATRO.CourseManager
{
    public class ProgramData
    {
        double _stepLength;
        double _pulse;
        double _power;
        double _inclination;
        double _speed;
        int _brakeLevel;
        double _rpm;

        public double StepLength { get { return _stepLength; } set { _stepLength = value; } }
        public double Pulse { get { return _pulse; } set { _pulse = value; } }
        public double Power { get { return _power; } set { _power = value; } }
        public double Inclination { get { return _inclination; } set { _inclination = value; } }
        public double Speed { get { return _speed; } set { _speed = value; } }
        public int BrakeLevel { get { return _brakeLevel; } set { _brakeLevel = value; } }
        public double RPM { get { return _rpm; } set { _rpm = value; } }

        public ProgramData()
        {
        }
    }
}
