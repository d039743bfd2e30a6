using System;

namespace GARVATRO.TrainingController
{
    /// <summary>
    /// Heart rate control of one training user (TrainingUser.targetPulse()): trigger is called on
    /// every new sample with the pulse and the device time in seconds; every 5 seconds it moves
    /// the load towards the target pulse. Below the target by more than 3 beats the load goes
    /// up, above it by more than 3 it goes down: power by 5 W (10 W when 10 or more beats off,
    /// never below the minimum power), brake level by 1 (not below 1), and on the treadmill the
    /// speed by 0.2 km/h (0.5) within its range; at the top speed the incline goes up by 1, and on
    /// the way down the incline is lowered before the speed. A pulse of 0 (no contact) changes
    /// nothing.
    /// </summary>
    public class TargetPulseController
    {
        private const int Interval = 5;
        private const int Tolerance = 3;
        private const int BigDifference = 10;

        private int targetPulse;
        private double power;
        private double minPower;
        private int brakeLevel;
        private double speed;
        private double pitch;
        private double minSpeed;
        private double maxSpeed;
        private double minPitch;
        private double maxPitch;
        private int lastTime;

        public TargetPulseController()
        {
            power = 25;
            minPower = 25;
            brakeLevel = 1;
            speed = 0;
            pitch = 0;
            minSpeed = 0;
            maxSpeed = double.MaxValue;
            minPitch = 0;
            maxPitch = double.MaxValue;
            lastTime = -1;
        }

        public void setTargetPulse(int pulse) { targetPulse = pulse; }
        public void setMinPower(double value) { minPower = value; }
        public void setPower(double value) { power = value; }
        public double getPower() { return power; }
        public void setBrakeLevel(int value) { brakeLevel = value; }
        public int getBrakeLevel() { return brakeLevel; }
        public void setSpeed(double value) { speed = value; }
        public double getSpeed() { return speed; }
        public void setPitch(double value) { pitch = value; }
        public double getPitch() { return pitch; }

        public void setMinMaxSpeed(double min, double max)
        {
            minSpeed = min;
            maxSpeed = max;
        }

        public void setMinMaxPitch(double min, double max)
        {
            minPitch = min;
            maxPitch = max;
        }

        public void trigger(int pulse, int time)
        {
            if (lastTime < 0 || time < lastTime)
            {
                lastTime = time;
                return;
            }
            if (time - lastTime < Interval)
                return;
            lastTime = time;
            if (pulse <= 0 || targetPulse <= 0)
                return;

            int diff = targetPulse - pulse;
            if (Math.Abs(diff) <= Tolerance)
                return;
            int dir = diff > 0 ? 1 : -1;
            bool big = Math.Abs(diff) >= BigDifference;

            power = Math.Max(minPower, power + dir * (big ? 10 : 5));
            brakeLevel = Math.Max(1, brakeLevel + dir);

            double speedStep = big ? 0.5 : 0.2;
            if (dir > 0)
            {
                if (speed < maxSpeed)
                    speed = Math.Min(maxSpeed, speed + speedStep);
                else if (pitch < maxPitch)
                    pitch = Math.Min(maxPitch, pitch + 1);
            }
            else
            {
                if (pitch > minPitch)
                    pitch = Math.Max(minPitch, pitch - 1);
                else if (speed > minSpeed)
                    speed = Math.Max(minSpeed, speed - speedStep);
            }
            speed = Math.Round(speed, 1);
        }
    }
}
