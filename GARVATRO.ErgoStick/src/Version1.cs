/*
 * Holds plain mutable value types for exercise data: Statistic keeps a name plus integer totals,
 * averages, counts and an odometer, and Stage pairs a level with an elevation; neither type
 * computes anything, so callers fill every field themselves.
 */
using PELLERIX.Common;
using PELLERIX.DAL;
using System.IO.Compression;


namespace  ZendaNix.ErgoStick
{
   
  

    /// <summary>
    /// As a struct, assigning or passing a Statistic copies every field, so changes made to a copy
    /// do not reach the original; default(Statistic) has a null Name and all counters at zero.
    /// </summary>
    public struct Statistic
    {
        private string name;
        private int totalRPM;
        private int totalSpeed;
        private int totalPulse;
        private int totalPower;
        private int totalPulseCount;
        private int totalDistance;
        private int totalTime;
        /// <summary>
        /// The average fields are stored independently of the totals: setting a total never updates
        /// an average, and nothing here divides by a count.
        /// </summary>
        private int averageRPM;
        private int averageSpeed;
        private int averagePower;
        private int averagePulse;
        private int odometer;
        private int totalSPM;
        private int totalSPM_count;
        public string Name { get => name; set => name = value; }
        public int TotalRPM { get => totalRPM; set => totalRPM = value; }
        public int TotalSpeed { get => totalSpeed; set => totalSpeed = value; }
        public int TotalPulse { get => totalPulse; set => totalPulse = value; }
        public int TotalPower { get => totalPower; set => totalPower = value; }
        public int TotalPulseCount { get => totalPulseCount; set => totalPulseCount = value; }
        public int TotalDistance { get => totalDistance; set => totalDistance = value; }
        public int TotalTime { get => totalTime; set => totalTime = value; }
        public int AverageRPM { get => averageRPM; set => averageRPM = value; }
        public int AverageSpeed { get => averageSpeed; set => averageSpeed = value; }
        public int AveragePower { get => averagePower; set => averagePower = value; }
        public int AveragePulse { get => averagePulse; set => averagePulse = value; }
        public int Odometer { get => odometer; set => odometer = value; }
        public int TotalSPM { get => totalSPM; set => totalSPM = value; }
        public int TotalSPM_count { get => totalSPM_count; set => totalSPM_count = value; }
    }

    public struct Stage
    {
        private int level;
        private int elevation;
        public int Level { get => level; set => level = value; }
        public int Elevation { get => elevation; set => elevation = value; }
        /// <summary>
        /// Sets both fields from the arguments without range checks; new Stage() instead leaves
        /// Level and Elevation at zero.
        /// </summary>
        public Stage(int _level, int _elevation)
        {
            this.level = _level;
            this.elevation = _elevation;
        }
    }


}
