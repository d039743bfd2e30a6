/*
 * Smooths and merges the samples of a training recording, working on its own copy of the list. The
 * constructor copies the samples and builds a table of Gaussian weights. getFilterValue reads that
 * table by linear interpolation and serves both FilterByTime and FilterByDist, which replace each
 * sample's channels by a weighted average of its neighbours within a time or distance window.
 * AverageFilterByDistance spreads runs of equal distances evenly, and AverageFilteringOneSec
 * merges samples that share a time stamp into one averaged sample. The four filter methods all
 * change the same _data list in place, which Data exposes, so the result depends on the order in
 * which they are called.
 */
using System;
using System.Collections.Generic;
using GARVATRO.Database;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// Callers construct it with the raw samples, apply one or more filters, then read Data.
    /// </summary>
    public class TrainingDataFilter
    {
        /// <summary>
        /// Working copy, filled by the constructor and changed in place by every filter;
        /// AverageFilteringOneSec also shortens it.
        /// </summary>
        private List<TrainingData> _data;
        /// <summary>
        /// 101 samples of exp(-u²/2) for u = i/25, so index 0 holds 1.0 (the weight of the sample
        /// itself) and index 100 corresponds to u = 4.
        /// </summary>
        double[] filtervalue;

        // calculate the filter Ziffer by Value x with Normparabel
        private double getFilterValue(double x)
        {
            // Only the magnitude counts, so earlier and later neighbours at the same gap get the
            // same weight; a magnitude of 1 or more lies outside the window and weighs nothing.
            double ax = Math.Abs(x);
            if (ax >= 1.0)
                return 0.0;

            // Scaling by 100 maps [0,1) onto table positions 0 to 99.99: pos is the lower index
            // and fx the fraction toward the next entry. Example: x = 0.255 gives pos 25 and fx
            // 0.5, so the result lies halfway between exp(-0.5) ≈ 0.607 and table[26] ≈ 0.582,
            // about 0.594.
            double fx = ax * 100.0;
            int pos = (int)Math.Floor(fx);
            fx = fx - pos;
           
            // Because the magnitude is below 1, pos is at most 99, so pos + 1 stays inside the
            // 101-entry table; any other pos returns 0.
            if ((pos >= 0) && (pos < filtervalue.Length - 1))
            {
                return filtervalue[pos] * (1.0 - fx) + filtervalue[pos + 1] * fx;
            }

            return 0.0;
            
        }


        public TrainingDataFilter(List<TrainingData> data)
        {
            // Each input item is wrapped in a new TrainingData built from it, so the filters
            // change these new objects and not the caller's instances; a null list throws on
            // data.Count.
            _data = new List<TrainingData>(data.Count);
            foreach (TrainingData item in data)
            {
                _data.Add(new TrainingData(item));
            }

            //Create filter values
            filtervalue = new double[101];
            for (int i = 0; i < filtervalue.Length; i++)
            {
                // i/25 runs from 0 to 4, so a neighbour at fraction x of the window is weighted
                // about exp(-(4x)²/2): 1 at the centre, exp(-2) ≈ 0.135 at half the window and
                // about 0.0003 just inside the edge.
                double value = (double)(i) / 25.0;
                filtervalue[i] = Math.Exp(-(value * value) / 2.0);
            }

        }

        /// <summary>
        /// Returns the live working list, not a copy, so changes made through it are seen by later
        /// filter calls.
        /// </summary>
        public List<TrainingData> Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Gaussian-weighted moving average over timespaninSec on each side of every sample. A span
        /// of 0 returns at once and leaves the data unchanged; a negative span stops both scans at
        /// the first neighbour, so each sample keeps its own values.
        /// </summary>
        public void FilterByTime(int timespaninSec)
        {
            if(timespaninSec == 0)
                return;

            for (int i = 0; i < _data.Count; i++)
            {
                
                int ix;
                // powerf sums the weights used, starting with filtervalue[0] = 1.0 for the sample
                // itself; it is the divisor applied after both scans.
                double powerf =filtervalue[0];
                double timeACt = _data[i].PointInTime;

                // The backward scan relies on PointInTime rising along the list: it stops at the
                // first earlier sample more than timespaninSec away, where ix = -1 followed by
                // ix-- ends the loop.
                ix = i -1;
                while(ix>=0)
                 {
                    double t = timeACt - _data[ix].PointInTime;
                    if(t> timespaninSec)
                        ix = -1;
                    else
                    {
                        // The weight comes from the time gap as a fraction of the window. With a
                        // 10 s window, a sample 5 s away adds its values times about 0.135, and
                        // one exactly 10 s away adds 0.
                        double actfilter = getFilterValue(t/timespaninSec);
                        powerf = powerf + actfilter;
                        _data[i].Power = _data[i].Power + _data[ix].Power * actfilter;
                        _data[i].Pulse = _data[i].Pulse + _data[ix].Pulse * actfilter;
                        _data[i].Speed = _data[i].Speed + _data[ix].Speed * actfilter;
                        _data[i].RPM = _data[i].RPM + _data[ix].RPM * actfilter;
                        _data[i].Grade = _data[i].Grade + _data[ix].Grade * actfilter;
                        // AutoPower and StrokesPerMinute are summed as integers, so each weighted
                        // neighbour term is truncated toward zero before it is added.
                        _data[i].AutoPower = _data[i].AutoPower + (int)(_data[ix].AutoPower * actfilter);
                        _data[i].Height = _data[i].Height + _data[ix].Height * actfilter;
                        _data[i].PulsePercent= _data[i].PulsePercent + _data[ix].PulsePercent * actfilter;
                        _data[i].AvPower = _data[i].AvPower + _data[ix].AvPower * actfilter;
                        _data[i].MaxPower = _data[i].MaxPower + _data[ix].MaxPower * actfilter;
                        _data[i].StrokesPerMinute = _data[i].StrokesPerMinute + (int)(_data[ix].StrokesPerMinute * actfilter);
                    }
                    ix--;
                 }

                 // The forward scan mirrors the backward one: setting ix to _data.Count and then
                 // ix++ ends the loop at the first later sample beyond the window.
                 ix = i+1;
                 while(ix<_data.Count )
                 {
                    double t = _data[ix].PointInTime - timeACt;
                    if (t > timespaninSec)
                         ix = _data.Count;
                     else
                     {
                        double actfilter = getFilterValue(t/timespaninSec);
                        powerf = powerf + actfilter;
                        _data[i].Power = _data[i].Power + _data[ix].Power * actfilter;
                        _data[i].Pulse = _data[i].Pulse + _data[ix].Pulse * actfilter;
                        _data[i].Speed = _data[i].Speed + _data[ix].Speed * actfilter;
                        _data[i].RPM = _data[i].RPM + _data[ix].RPM * actfilter;
                        _data[i].Grade = _data[i].Grade + _data[ix].Grade * actfilter;
                        _data[i].AutoPower = _data[i].AutoPower + (int)(_data[ix].AutoPower * actfilter);
                        _data[i].Height = _data[i].Height + _data[ix].Height * actfilter;
                        _data[i].PulsePercent= _data[i].PulsePercent + _data[ix].PulsePercent * actfilter;
                        _data[i].AvPower = _data[i].AvPower + _data[ix].AvPower * actfilter;
                        _data[i].MaxPower = _data[i].MaxPower + _data[ix].MaxPower * actfilter;
                        _data[i].StrokesPerMinute = _data[i].StrokesPerMinute + (int)(_data[ix].StrokesPerMinute * actfilter);
                    }
                    ix++;
                 }


                 // Dividing the weighted sums by the total weight gives the average. Example: one
                 // neighbour at half the window with Power 200, and the sample's own Power 100,
                 // gives (100 + 200 × 0.135) / 1.135 ≈ 111.9.
                 _data[i].Power = _data[i].Power / powerf;
                 _data[i].Pulse = _data[i].Pulse / powerf;
                 _data[i].Speed = _data[i].Speed / powerf;
                 _data[i].RPM = _data[i].RPM / powerf;
                 _data[i].Grade = _data[i].Grade / powerf;
                 // The integer channels are truncated again after the division.
                 _data[i].AutoPower = (int)(_data[i].AutoPower / powerf);
                 _data[i].Height = _data[i].Height / powerf;
                 _data[i].PulsePercent = _data[i].PulsePercent /powerf;
                 _data[i].AvPower = _data[i].AvPower / powerf;
                 _data[i].MaxPower = _data[i].MaxPower / powerf;
                 _data[i].StrokesPerMinute = (int)(_data[i].StrokesPerMinute / powerf);
            }
        }

        /// <summary>
        /// Same weighting as FilterByTime, but the window is measured along Distance in that
        /// field's own units. The scans assume Distance rises along the list, and a span of 0
        /// returns without change.
        /// </summary>
        public void FilterByDist(double distSpaninKM)
        {
            if(distSpaninKM == 0)
                return;

            for (int i = 0; i < _data.Count; i++)
            {
                
                int ix;
                double powerf =filtervalue[0];
                double distAct = _data[i].Distance;

                ix = i -1;
                while(ix>=0)
                 {
                    // Distance gap to the earlier sample; the scan ends at the first one farther
                    // back than distSpaninKM.
                    double t = distAct - _data[ix].Distance;
                    if(t> distSpaninKM)
                        ix = -1;
                    else
                    {
                        double actfilter = getFilterValue(t/distSpaninKM);
                        powerf = powerf + actfilter;
                        _data[i].Power = _data[i].Power + _data[ix].Power * actfilter;
                        _data[i].Pulse = _data[i].Pulse + _data[ix].Pulse * actfilter;
                        _data[i].Speed = _data[i].Speed + _data[ix].Speed * actfilter;
                        _data[i].RPM = _data[i].RPM + _data[ix].RPM * actfilter;
                        _data[i].Grade = _data[i].Grade + _data[ix].Grade * actfilter;
                        _data[i].AutoPower = _data[i].AutoPower + (int)(_data[ix].AutoPower * actfilter);
                        _data[i].Height = _data[i].Height + _data[ix].Height * actfilter;
                        _data[i].PulsePercent= _data[i].PulsePercent + _data[ix].PulsePercent * actfilter;
                        _data[i].AvPower = _data[i].AvPower + _data[ix].AvPower * actfilter;
                        _data[i].MaxPower = _data[i].MaxPower + _data[ix].MaxPower * actfilter;
                        _data[i].StrokesPerMinute = _data[i].StrokesPerMinute + (int)(_data[ix].StrokesPerMinute * actfilter);
                    }
                    ix--;
                 }

                 ix = i+1;
                 while(ix<_data.Count )
                 {
                    double t =_data[ix].Distance -distAct;
                    if (t > distSpaninKM)
                         ix = _data.Count;
                     else
                     {
                        double actfilter = getFilterValue(t/distSpaninKM);
                        powerf = powerf + actfilter;
                        _data[i].Power = _data[i].Power + _data[ix].Power * actfilter;
                        _data[i].Pulse = _data[i].Pulse + _data[ix].Pulse * actfilter;
                        _data[i].Speed = _data[i].Speed + _data[ix].Speed * actfilter;
                        _data[i].RPM = _data[i].RPM + _data[ix].RPM * actfilter;
                        _data[i].Grade = _data[i].Grade + _data[ix].Grade * actfilter;
                        _data[i].AutoPower = _data[i].AutoPower + (int)(_data[ix].AutoPower * actfilter);
                        _data[i].Height = _data[i].Height + _data[ix].Height * actfilter;
                        _data[i].PulsePercent= _data[i].PulsePercent + _data[ix].PulsePercent * actfilter;
                        _data[i].AvPower = _data[i].AvPower + _data[ix].AvPower * actfilter;
                        _data[i].MaxPower = _data[i].MaxPower + _data[ix].MaxPower * actfilter;
                        _data[i].StrokesPerMinute = _data[i].StrokesPerMinute + (int)(_data[ix].StrokesPerMinute * actfilter);
                    }
                    ix++;
                 }


                 _data[i].Power = _data[i].Power / powerf;
                 _data[i].Pulse = _data[i].Pulse / powerf;
                 _data[i].Speed = _data[i].Speed / powerf;
                 _data[i].RPM = _data[i].RPM / powerf;
                 _data[i].Grade = _data[i].Grade / powerf;
                 _data[i].AutoPower = (int)(_data[i].AutoPower / powerf);
                 _data[i].Height = _data[i].Height / powerf;
                 _data[i].PulsePercent = _data[i].PulsePercent /powerf;
                 _data[i].AvPower = _data[i].AvPower / powerf;
                 _data[i].MaxPower = _data[i].MaxPower / powerf;
                 _data[i].StrokesPerMinute = (int)(_data[i].StrokesPerMinute / powerf);
            }
        }


        /// <summary>
        /// Where consecutive samples share exactly the same Distance, the repeats are spread evenly
        /// toward the next distinct distance, so that each member of the run gets its own value.
        /// </summary>
        public void AverageFilterByDistance()
        {
            // find at least two with the same distance
            if (_data.Count > 0)
            {
                int i = 0;

                TrainingData last = _data[i];
                i++;
                // found holds the indices of the current run of equal distances. last is the run's
                // first sample; its Distance is not rewritten while the run is open, so it stays
                // the comparison key.
                List<int> found = new List<int>();
                found.Add(0);
                while (i < _data.Count)
                {
                    // Only doubles that are exactly equal join a run.
                    if (last.Distance == _data[i].Distance)
                    {
                        found.Add(i);
                    }
                    else
                    {
                        if (found.Count > 1)
                        {
                            // use found data
                            double starttime = _data[found[0]].Distance;
                            // The run is spread over the gap up to the first differing sample:
                            // member j gets start + span / runLength × j. Example: distances 1.0,
                            // 1.0, 1.0, 1.3 give span 0.3 and run length 3, so the second and
                            // third samples become 1.1 and 1.2 while the first keeps 1.0.
                            double span = _data[i].Distance - starttime;
                            for (int j = 1; j < found.Count; j++)
                            {
                                _data[found[j]].Distance = starttime + span / found.Count * j;
                            }
                        }
                        found.Clear();

                        // The first sample with a different distance starts a new run.
                        found.Add(i);
                        last = _data[i];
                    }
                    i++;
                }
                
                // at end
                if (found.Count > 1)
                {
                    // A run that reaches the end of the list has no following distinct distance,
                    // and _data[i-1] here is the run's own last entry.
                    double starttime = _data[found[0]].Distance;
                    double span = _data[i-1].Distance - starttime;
                    for (int j = 1; j < found.Count; j++)
                    {
                        _data[found[j]].Distance = starttime + span / found.Count * j;
                    }
                }
            }
        }


        /// <summary>
        /// Collapses each run of consecutive samples with identical PointInTime into its first
        /// sample, which then holds the arithmetic mean of the listed fields, and removes the other
        /// samples of the run from the list.
        /// </summary>
        public void AverageFilteringOneSec()
        {
            // find at least two with the same time
            if (_data.Count > 0)
            {

                int i = 0;

                TrainingData last = _data[i];
                i++;

                // Number of samples summed into last so far, counting last itself.
                int count = 1;

                while (i < _data.Count)
                {
                    // A sample with the same time stamp is summed into last and removed. i is not
                    // advanced because RemoveAt shifts the next sample into position i.
                    if (last.PointInTime == _data[i].PointInTime)
                    {
                        last.AvPower = last.AvPower + _data[i].AvPower;
                        last.Distance = last.Distance + _data[i].Distance;
                        last.Energy = last.Energy + _data[i].Energy;
                        last.Gear = last.Gear + _data[i].Gear;
                        last.Grade = last.Grade + _data[i].Grade;
                        last.MaxPower = last.MaxPower + _data[i].MaxPower;
                        // Positions are summed coordinate by coordinate into a new Point2D and
                        // later divided the same way, which gives the mean point.
                        last.Position = new WMGeo.Point2D(last.Position.X + _data[i].Position.X, last.Position.Y + _data[i].Position.Y);
                        last.PositionGeo = new WMGeo.Point2D(last.PositionGeo.X + _data[i].PositionGeo.X, last.PositionGeo.Y + _data[i].PositionGeo.Y);
                        last.Height = last.Height + _data[i].Height;
                        last.Power = last.Power + _data[i].Power;
                        last.Pulse = last.Pulse + _data[i].Pulse;
                        last.PulsePercent = last.PulsePercent + _data[i].PulsePercent;
                        last.RPM = last.RPM + _data[i].RPM;
                        last.Speed = last.Speed + _data[i].Speed;
                        last.Strokes = last.Strokes + _data[i].Strokes;
                        last.StrokesPerMinute = last.StrokesPerMinute + _data[i].StrokesPerMinute;
                        last.MaxPulse = last.MaxPulse + _data[i].MaxPulse;
                        last.RPMAreaMax = last.RPMAreaMax + _data[i].RPMAreaMax; 
                        last.RPMAreaMin = last.RPMAreaMin + _data[i].RPMAreaMin; 
                        last.PulseAreaMax = last.PulseAreaMax + _data[i].PulseAreaMax; 
                        last.PulseAreaMin =  last.PulseAreaMin+_data[i].PulseAreaMin; 
                        last.AutoPower = last.AutoPower + _data[i].AutoPower;
                        last.BrakeLevel = last.BrakeLevel + _data[i].BrakeLevel;
                        count++;
                        // Each removal shifts the rest of the list down by one.
                        _data.RemoveAt(i);
                    }
                    else
                    {
                        // At the first differing time stamp the sums in last are divided by count;
                        // with count 1 this divides by one. Example: three samples at one time
                        // with Power 100, 110 and 120 collapse into one sample with Power 110.
                        last.AvPower = last.AvPower / count;
                        last.Distance = last.Distance / count;
                        last.Energy = last.Energy / count;
                        last.Gear = last.Gear / count;
                        last.Grade = last.Grade / count;
                        last.MaxPower = last.MaxPower / count;
                        last.Position = new WMGeo.Point2D(last.Position.X / count, last.Position.Y / count);
                        last.PositionGeo = new WMGeo.Point2D(last.PositionGeo.X / count, last.PositionGeo.Y / count);
                        last.Height = last.Height / count;
                        last.Power = last.Power / count;
                        last.Pulse = last.Pulse / count;
                        last.PulsePercent = last.PulsePercent / count;
                        last.RPM = last.RPM / count;
                        last.Speed = last.Speed / count;
                        last.Strokes = last.Strokes / count;
                        last.StrokesPerMinute = last.StrokesPerMinute / count;
                        last.MaxPulse = last.MaxPulse / count;
                        last.RPMAreaMax = last.RPMAreaMax / count; 
                        last.RPMAreaMin = last.RPMAreaMin / count; 
                        last.PulseAreaMax = last.PulseAreaMax / count; 
                        last.PulseAreaMin =  last.PulseAreaMin/count; 
                        last.AutoPower = last.AutoPower / count;
                        // BrakeLevel is averaged as a double and rounded to an int. Math.Round
                        // rounds halves to even by default, so levels 1 and 2 give 2, and levels 2
                        // and 3 also give 2.
                        last.BrakeLevel = (int) Math.Round(((double)last.BrakeLevel)/(double)count);

                        // The differing sample starts the next group with a count of 1.
                        last = _data[i];
                        count = 1;
                        i++;
                    }
                }
                
                // at end
                if (count > 1)
                {
                    // When the loop ends, the last group is still summed but not yet divided,
                    // because no differing sample followed it; this divides it when it holds more
                    // than one sample.
                    last.AvPower = last.AvPower / count;
                    last.Distance = last.Distance / count;
                    last.Energy = last.Energy / count;
                    last.Gear = last.Gear / count;
                    last.Grade = last.Grade / count;
                    last.MaxPower = last.MaxPower / count;
                    last.Position = new WMGeo.Point2D(last.Position.X / count, last.Position.Y / count);
                    last.PositionGeo = new WMGeo.Point2D(last.PositionGeo.X / count, last.PositionGeo.Y / count);
                    last.Height = last.Height / count;
                    last.Power = last.Power / count;
                    last.Pulse = last.Pulse / count;
                    last.PulsePercent = last.PulsePercent / count;
                    last.RPM = last.RPM / count;
                    last.Speed = last.Speed / count;
                    last.Strokes = last.Strokes / count;
                    last.StrokesPerMinute = last.StrokesPerMinute / count;
                    last.MaxPulse = last.MaxPulse / count;
                    last.RPMAreaMax = last.RPMAreaMax / count;
                    last.RPMAreaMin = last.RPMAreaMin / count;
                    last.PulseAreaMax = last.PulseAreaMax / count;
                    last.PulseAreaMin =  last.PulseAreaMin /count;
                    last.AutoPower = last.AutoPower / count;
                    last.BrakeLevel = (int)Math.Round(((double)last.BrakeLevel) / (double)count);
                }
            }
        }
    
    }
}
