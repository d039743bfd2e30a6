using System;
using GARVATRO.Database;
using GARVATRO.Device;

namespace GARVATRO.TrainingController
{
    /// <summary>
    /// A treadmill setting: speed in km/h and incline (pitch) in percent.
    /// </summary>
    public struct SpeedPitchPair
    {
        public double Speed;
        public double Pitch;

        public SpeedPitchPair(double speed, double pitch)
        {
            Speed = speed;
            Pitch = pitch;
        }
    }

    /// <summary>
    /// Power of a user walking or running on a treadmill, and the reverse: the speed and incline
    /// settings of the treadmill that give a power. The power is the lift of the body weight
    /// (weight * g * v * incline) plus the level work (weight * g * v * 0.081), the model the
    /// demo treadmill uses for its pulse. Speeds are searched in 0.1 km/h steps within the
    /// device's speed range, inclines in whole percent within its incline range.
    /// </summary>
    public class TreadmillPower
    {
        private const double LevelFactor = 1.8 * 0.045;

        private double weight;
        private double minSpeed;
        private double maxSpeed;
        private double minPitch;
        private double maxPitch;

        public TreadmillPower(User user, DeviceBase device)
        {
            weight = user.Weight;
            minSpeed = device.MinValue;
            maxSpeed = device.MaxValue;
            minPitch = device.MinInclination;
            maxPitch = device.MaxInclination;
        }

        /// <summary>
        /// Power in watts at a speed (km/h) and incline (percent).
        /// </summary>
        public double GetPower(double speed, double pitch)
        {
            return weight * 9.81 * (speed / 3.6) * (LevelFactor + pitch / 100.0);
        }

        /// <summary>
        /// Speed (km/h, rounded to 0.1) that gives the power at the incline, or null when it is
        /// outside the device's speed range.
        /// </summary>
        private double? speedFor(double power, double pitch)
        {
            double perKmh = weight * 9.81 / 3.6 * (LevelFactor + pitch / 100.0);
            if (perKmh <= 0)
                return null;
            double speed = Math.Round(power / perKmh, 1);
            if (speed < minSpeed || speed > maxSpeed)
                return null;
            return speed;
        }

        public SpeedPitchPair? GetLowestSpeedPitchPair(double power)
        {
            return GetLowestSpeedPitchPair(power, minPitch);
        }

        /// <summary>
        /// The setting with the lowest incline, from startPitch up, whose speed for the power lies
        /// within the device's speed range; null when there is none.
        /// </summary>
        public SpeedPitchPair? GetLowestSpeedPitchPair(double power, double startPitch)
        {
            for (double pitch = Math.Max(Math.Ceiling(startPitch), minPitch); pitch <= maxPitch; pitch += 1)
            {
                double? speed = speedFor(power, pitch);
                if (speed != null)
                    return new SpeedPitchPair(speed.Value, pitch);
            }
            return null;
        }

        /// <summary>
        /// The setting for the power, with an incline from startPitch up to maxSearchPitch, that
        /// lies nearest to the given speed and incline (sum of both differences); null when there
        /// is none.
        /// </summary>
        public SpeedPitchPair? GetNearestSpeedPitchPair(double power, double speed, double pitch, double startPitch, double maxSearchPitch)
        {
            SpeedPitchPair? best = null;
            double bestDiff = double.MaxValue;
            for (double p = Math.Max(Math.Ceiling(startPitch), minPitch); p <= Math.Min(maxSearchPitch, maxPitch); p += 1)
            {
                double? s = speedFor(power, p);
                if (s == null)
                    continue;
                double diff = Math.Abs(s.Value - speed) + Math.Abs(p - pitch);
                if (diff < bestDiff)
                {
                    bestDiff = diff;
                    best = new SpeedPitchPair(s.Value, p);
                }
            }
            return best;
        }
    }
}
