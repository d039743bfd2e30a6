/*
 * Sums a user's training records once, at construction, into time, distance and energy totals for
 * today, the last 30 days, the last 365 days and overall. Each record's Distance is multiplied by
 * 1000 before it is added. Time totals are kept as integers, and the TS properties read them as
 * seconds. Nothing is refreshed later, so a new record needs a new instance.
 */
using GARVATRO.Database;
using System;
using System.Collections.Generic;

namespace GARVATRO.DataModel
{
    public class UserStatistic
    {
        private int _todayTime;
        private int _monthTime;
        private int _yearTime;
        private int _overallTime;
        private double _todayDistance;
        private double _monthDistance;
        private double _yearDistance;
        private double _overallDistance;
        private double _todayEnergy;
        private double _monthEnergy;
        private double _yearEnergy;
        private double _overallEnergy;

        /// <summary>
        /// With a null user every total stays zero. DateTime.Now is read once, so every record is
        /// compared against the same moment.
        /// </summary>
        public UserStatistic(User user)
        {
            _overallDistance = 0;
            _overallEnergy = 0;
            _overallTime = 0;

            _todayDistance = 0;
            _todayEnergy = 0;
            _todayTime = 0;

            _monthTime = 0;
            _monthEnergy = 0;
            _monthDistance = 0;

            _yearTime = 0;
            _yearEnergy = 0;
            _yearDistance = 0;

            DateTime dt = DateTime.Now;

            if (user != null)
            {
                List<Training> alltr = user.getTrainingData(null);
                for (int i = 0; i < alltr.Count; i++)
                {
                    var tr = alltr[i];
                    _overallTime += tr.Duration;
                    _overallDistance += tr.Distance * 1000;
                    _overallEnergy += tr.EnergyUse;

                    // Today means the same calendar year, month and day as now, not the last 24
                    // hours.
                    if (tr.Created.Year == dt.Year)
                    {
                        if (tr.Created.Month == dt.Month)
                        {
                            if (tr.Created.Day == dt.Day)
                            {
                                _todayTime += tr.Duration;
                                _todayDistance += tr.Distance * 1000;
                                _todayEnergy += tr.EnergyUse;
                            }
                        }
                    }

                    // Month and year are rolling windows, not calendar ones: a record 30.5 days
                    // old is left out of the month total but counted in the year total. A record
                    // dated after now gives a negative difference and counts in both.
                    if ((dt - tr.Created).TotalDays <= 30)
                    {
                        _monthTime += tr.Duration;
                        _monthDistance += tr.Distance * 1000;
                        _monthEnergy += tr.EnergyUse;
                    }

                    if ((dt - tr.Created).TotalDays <= 365)
                    {
                        _yearTime += tr.Duration;
                        _yearDistance += tr.Distance * 1000;
                        _yearEnergy += tr.EnergyUse;
                    }
                }
            }
        }

        public int TodayTime
        {
            get { return _todayTime; }
        }

        /// <summary>
        /// Reads the stored time as seconds, so 3725 becomes 1 hour, 2 minutes and 5 seconds.
        /// </summary>
        public TimeSpan TodayTimeTS
        {
            get { return TimeSpan.FromSeconds(_todayTime); }
        }

        public int MonthTime
        {
            get { return _monthTime; }
        }

        public TimeSpan MonthTimeTS
        {
            get { return TimeSpan.FromSeconds(_monthTime); }
        }

        public int YearTime
        {
            get { return _yearTime; }
        }

        public TimeSpan YearTimeTS
        {
            get { return TimeSpan.FromSeconds(_yearTime); }
        }

        public int OverallTime
        {
            get { return _overallTime; }
        }

        public TimeSpan OverallTimeTS
        {
            get { return TimeSpan.FromSeconds(_overallTime); }
        }

        /// <summary>
        /// Holds Training.Distance values multiplied by 1000, summed over the records of today.
        /// </summary>
        public double TodayDistance
        {
            get { return _todayDistance; }
        }

        public double MonthDistance
        {
            get { return _monthDistance; }
        }

        public double YearDistance
        {
            get { return _yearDistance; }
        }

        public double OverallDistance
        {
            get { return _overallDistance; }
        }

        public double TodayEnergy
        {
            get { return _todayEnergy; }
        }

        public double MonthEnergy
        {
            get { return _monthEnergy; }
        }

        public double YearEnergy
        {
            get { return _yearEnergy; }
        }

        public double OverallEnergy
        {
            get { return _overallEnergy; }
        }

    }
}
