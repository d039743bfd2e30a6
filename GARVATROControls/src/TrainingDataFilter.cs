/*
 * Smooths and tidies a list of training samples. The constructor builds its own list of new
 * TrainingData objects from the input, plus a 101-entry table of a Gaussian curve. FilterByTime
 * and FilterByDist replace each sample's readings with a Gaussian-weighted average of its
 * neighbours within a time or distance window, taking weights from getFilterValue.
 * AverageFilterByDistance spreads runs of samples sharing one distance, and AverageFilteringOneSec
 * merges consecutive samples with the same time into one averaged sample, shortening the list.
 * Every method works in place on the internal list exposed by Data, so effects compound in call
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARVATRO.Database;
using WMGeo;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Class allos you to filter your training data using gauss filter
    /// </summary>
    public class TrainingDataFilter
    {
        #region Private Members 
        /// <summary>
        /// Internal list that every filter modifies in place; Data returns this same instance, so a
        /// reference taken earlier also shows later filtering.
        /// </summary>
        private List<TrainingData> _data;
        /// <summary>
        /// Gaussian weights at 101 points: entry k is exp(-(k/25)^2/2), so entry 0 is 1, entry 25
        /// about 0.607 and entry 100 about 0.00034; the window therefore spans four standard
        /// deviations.
        /// </summary>
        private double[] filtervalue = null;
        #endregion
        
        #region Helpers

        /// <summary>
        /// Get the current filter value based on distance to the current value
        /// </summary>
        /// <param name="x">Relative distance to the current value</param>
        /// <returns>filterValue</returns>
        private double getFilterValue(double x) {
            // Only the size of the offset matters, so earlier and later neighbours get equal
            // weight; offsets of 1 or more, at or beyond the window edge, get 0.
            double sValue = Math.Abs(x);
            if (sValue >= 1)
                return 0.0;

            // Scales the offset to a table position and blends the two nearest entries linearly.
            // For x = 0.255, i is about 25.5, id is 25 and the fraction 0.5, giving (0.6065 +
            // 0.5823) / 2, about 0.594.
            double i = sValue * 100;
            int id = (int)Math.Floor(i);
            // get lerp parameter
            i -= (double)id;

            // For |x| below 1, id is at most 99, so id + 1 stays inside the 101 entries.
            if (id >= 0 && id < filtervalue.Length - 1)
                return filtervalue[id] * (1.0 - i) + filtervalue[id + 1] * i;

            return 0.0;
        }

        #endregion

        #region Publics
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">Data to be filtered</param>
        public TrainingDataFilter(List<TrainingData> data)
        {
            // New TrainingData instances are built from the input entries, so the filters write
            // into these objects, and removing entries later never shortens the caller's list.
            _data = new List<TrainingData>( data.Count );
            foreach (TrainingData td in data)
                _data.Add( new TrainingData(td) );

            filtervalue = new double[101];
            for (int i = 0; i < filtervalue.Length; ++i)
            {
                // Dividing by 25 maps table positions 0..100 onto 0..4 on the Gaussian's axis.
                double currentValue = i /  25.0;
                filtervalue[i] = Math.Exp(-(currentValue * currentValue)/2);
            }
        }

        /// <summary>
        /// Filtered data
        /// </summary>
        public List<TrainingData> Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Filters traning data by time
        /// </summary>
        /// <param name="timespaninSec">Time span to filter in seconds</param>
        public void FilterByTime(int timespaninSec)
        {
            // A zero span would divide by zero in span / timespaninSec, so the data is left
            // untouched.
            if (timespaninSec == 0)
                return;

            //search the point of interrest
            for (int i = 0; i < _data.Count; ++i)
            {
                // The sample's own weight is filtervalue[0], which is 1, and each neighbour in
                // range adds its weight to this total, which divides the sums at the end. Example:
                // neighbours 1 s before and after in a 4 s window each weigh about 0.607, so the
                // total is about 2.214.
                int j;
                double addFilter = filtervalue[0];
                double ti = _data[i].PointInTime;

		        // search the lower values
		        for(j=i-1; j>=0; --j)
		        {
			        double span = ti - _data[j].PointInTime;
			        // not in filter range.
			        if (span > timespaninSec)
				        j = -1; // leave the loop
			        else
			        {
                        // A neighbour exactly at the window edge gets weight 0 but is still added;
                        // one at the same time gets weight 1.
                        double factor = getFilterValue(span / timespaninSec);
                        addFilter += factor;
                        _data[i].Power += _data[j].Power * factor;
                        _data[i].Pulse += _data[j].Pulse * factor;
                        _data[i].Speed += _data[j].Speed * factor;
                        _data[i].RPM += _data[j].RPM * factor;
                        _data[i].Grade += _data[j].Grade * factor;
                        // AutoPower and StrokesPerMinute are truncated per contribution: a
                        // neighbour value of 100 at weight 0.607 adds 60.
                        _data[i].AutoPower += (int)(_data[j].AutoPower * factor);
                        _data[i].Height += _data[j].Height * factor;
                        _data[i].PulsePercent += _data[j].PulsePercent * factor;
                        _data[i].AvPower += _data[j].AvPower * factor;
                        _data[i].MaxPower += _data[j].MaxPower * factor;
                        _data[i].StrokesPerMinute += (int)(_data[j].StrokesPerMinute * factor);
			        }
		        }
		        // search the higher values
		        for(j=i+1; j<_data.Count; ++j) 
		        {
			        double span = _data[j].PointInTime - ti;
			        // not in filter range.
			        if (span > timespaninSec)
				        j = _data.Count; // leave the loop
			        else
			        {
                        double factor = getFilterValue(span / timespaninSec);
                        addFilter += factor;
                        _data[i].Power += _data[j].Power * factor;
                        _data[i].Pulse += _data[j].Pulse * factor;
                        _data[i].Speed += _data[j].Speed * factor;
                        _data[i].RPM += _data[j].RPM * factor;
                        _data[i].Grade += _data[j].Grade * factor;
                        _data[i].AutoPower += (int)(_data[j].AutoPower * factor);
                        _data[i].Height += _data[j].Height * factor;
                        _data[i].PulsePercent += _data[j].PulsePercent * factor;
                        _data[i].AvPower += _data[j].AvPower * factor;
                        _data[i].MaxPower += _data[j].MaxPower * factor;
                        _data[i].StrokesPerMinute += (int)(_data[j].StrokesPerMinute * factor);
			        }
		        }
		        // avarage
                _data[i].Power /= addFilter;
                _data[i].Pulse /= addFilter;
                _data[i].Speed /= addFilter;
                _data[i].RPM /= addFilter;
                _data[i].Grade /= addFilter;
                // The cast after division truncates again: an AutoPower sum of 250 with total
                // weight 2.214 becomes 112.
                _data[i].AutoPower = (int)(_data[i].AutoPower / addFilter);
                _data[i].Height /= addFilter;
                _data[i].PulsePercent /= addFilter;
                _data[i].AvPower /= addFilter;
                _data[i].MaxPower /= addFilter;
                _data[i].StrokesPerMinute = (int)(_data[i].StrokesPerMinute / addFilter);                
            }
        }

        /// <summary>
        /// Filters traning data by distance
        /// </summary>
        /// <param name="distSpaninKM">Span in km to filter</param>
        public void FilterByDist( double distSpaninKM)
        {
            // Same weighted average as FilterByTime, with Distance as the axis; a zero span
            // returns early for the same division reason.
            if (distSpaninKM == 0.0)
                return;
            //search the point of interrest
            for (int i = 0; i < _data.Count; ++i)
            {
                int j;
                double addFilter = filtervalue[0];
                double di = _data[i].Distance;

		        // search the lower values
		        for(j=i-1; j>=0; --j)
		        {
			        // The early exit at the first out-of-range neighbour relies on distances
			        // rising along the list.
			        double span = di - _data[j].Distance;
			        // not in filter range.
			        if (span > distSpaninKM)
				        j = -1; // leave the loop
			        else
			        {
                        double factor = getFilterValue(span / distSpaninKM);
                        addFilter += factor;
                        _data[i].Power += _data[j].Power * factor;
                        _data[i].Pulse += _data[j].Pulse * factor;
                        _data[i].Speed += _data[j].Speed * factor;
                        _data[i].RPM += _data[j].RPM * factor;
                        _data[i].Grade += _data[j].Grade * factor;
                        _data[i].AutoPower += (int)(_data[j].AutoPower * factor);
                        _data[i].Height += _data[j].Height * factor;
                        _data[i].PulsePercent += _data[j].PulsePercent * factor;
                        _data[i].AvPower += _data[j].AvPower * factor;
                        _data[i].MaxPower += _data[j].MaxPower * factor;
                        _data[i].StrokesPerMinute += (int)(_data[j].StrokesPerMinute * factor);
			        }
		        }
		        // search the higher values
		        for(j=i+1; j<_data.Count; ++j) 
		        {
			        double span = _data[j].Distance - di;
			        // not in filter range.
			        if (span > distSpaninKM)
				        j = _data.Count; // leave the loop
			        else
			        {
                        double factor = getFilterValue(span / distSpaninKM);
                        addFilter += factor;
                        _data[i].Power += _data[j].Power * factor;
                        _data[i].Pulse += _data[j].Pulse * factor;
                        _data[i].Speed += _data[j].Speed * factor;
                        _data[i].RPM += _data[j].RPM * factor;
                        _data[i].Grade += _data[j].Grade * factor;
                        _data[i].AutoPower += (int)(_data[j].AutoPower * factor);
                        _data[i].Height += _data[j].Height * factor;
                        _data[i].PulsePercent += _data[j].PulsePercent * factor;
                        _data[i].AvPower += _data[j].AvPower * factor;
                        _data[i].MaxPower += _data[j].MaxPower * factor;
                        _data[i].StrokesPerMinute += (int)(_data[j].StrokesPerMinute * factor);
			        }
		        }
                _data[i].Power /= addFilter;
                _data[i].Pulse /= addFilter;
                _data[i].Speed /= addFilter;
                _data[i].RPM /= addFilter;
                _data[i].Grade /= addFilter;
                _data[i].AutoPower = (int)(_data[i].AutoPower / addFilter);
                _data[i].Height /= addFilter;
                _data[i].PulsePercent /= addFilter;
                _data[i].AvPower /= addFilter;
                _data[i].MaxPower /= addFilter;
                _data[i].StrokesPerMinute = (int)(_data[i].StrokesPerMinute / addFilter);                

            }
        }

        /// <summary>
        /// If data has the same distance as the next element, the method calculates new average distances
        /// </summary>
        public void AverageFilterByDistance()
        {
            // An empty list is left alone, and a single sample has no run to spread.
            if (_data.Count > 0)
            {
                int idx = 0;
                // td is the first sample of the current run, and similarIdx holds the indexes of
                // the run's members, starting with td's own.
                TrainingData td = _data[idx++];
                List<int> similarIdx = new List<int>();
                similarIdx.Add(0);
                // search similar distances
                while (idx < _data.Count)
                {
                    // same distance
                    if (td.Distance == _data[idx].Distance)
                    {
                        // Only consecutive samples whose double distances are exactly equal join a
                        // run.
                        similarIdx.Add(idx);
                    }
                    else // different ...
                    {
                        // calc
                        if (similarIdx.Count > 1)
                        {
                            // get base distances
                            double dFrom = _data[similarIdx[0]].Distance;
                            // The run is spread over the gap to the first differing distance. With
                            // distances 1, 1, 1, 2, the run has 3 members and dDif is 1, so
                            // indexes 1 and 2 become 1.333 and 1.667 while the first keeps 1.
                            double dTo = _data[idx].Distance;
                            double dDif = dTo - dFrom;
                            // calc the new distances
                            for (int i = 1; i < similarIdx.Count; ++i)
                            {
                                _data[similarIdx[i]].Distance = dFrom + ((dDif / similarIdx.Count) * i);
                            }
                        }
                        // reset counter
                        similarIdx.Clear();
                        // The differing sample opens the next run.
                        similarIdx.Add(idx);
                        td = _data[idx];
                    }
                    idx++;
                }
                // check if we have left something
                if (similarIdx.Count > 1)
                {
                    // get base distances
                    double dFrom = _data[similarIdx[0]].Distance;
                    // A run still open when the loop ends goes through the same formula, using the
                    // last sample's distance as its end point.
                    double dTo = _data[idx-1].Distance;
                    double dDif = dTo - dFrom;
                    // calc the new distances
                    for (int i = 1; i < similarIdx.Count; ++i)
                    {
                        _data[similarIdx[i]].Distance = dFrom + ((dDif / similarIdx.Count) * i);
                    }
                }
            }
        }

        /// <summary>
        /// Merges each run of consecutive samples sharing a PointInTime into the run's first
        /// sample: every listed field is summed, then divided by the run length. td is the list
        /// element itself, so these writes land in _data.
        /// </summary>
        public void AverageFilteringOneSec()
        {
            if (_data.Count > 0)
            {
                int idx = 0;
                TrainingData td = _data[idx++];
                int counter = 1;
                while (idx < _data.Count)
                {
                    // Only adjacent samples are compared, so equal times separated by a different
                    // time stay separate.
                    if( td.PointInTime == _data[idx].PointInTime )
                    {
                        td.AvPower = td.AvPower + _data[idx].AvPower;
                        td.Distance = td.Distance + _data[idx].Distance;
                        td.Energy = td.Energy + _data[idx].Energy;
                        td.Gear = td.Gear + _data[idx].Gear;
                        td.Grade = td.Grade + _data[idx].Grade;
                        td.MaxPower = td.MaxPower + _data[idx].MaxPower;
                        // Positions are summed componentwise into new Point2D values, projected
                        // and geographic alike.
                        td.Position = new Point2D(td.Position.X + _data[idx].Position.X, td.Position.Y + _data[idx].Position.Y);
                        td.PositionGeo = new Point2D(td.PositionGeo.X + _data[idx].PositionGeo.X, td.PositionGeo.Y + _data[idx].PositionGeo.Y);
                        td.Height = td.Height + _data[idx].Height;
                        td.Power = td.Power + _data[idx].Power;
                        td.Pulse = td.Pulse + _data[idx].Pulse;
                        td.PulsePercent = td.PulsePercent + _data[idx].PulsePercent;
                        td.RPM = td.RPM + _data[idx].RPM;
                        td.Speed = td.Speed + _data[idx].Speed;
                        td.Strokes = td.Strokes + _data[idx].Strokes;
                        td.StrokesPerMinute = td.StrokesPerMinute + _data[idx].StrokesPerMinute;
                        td.MaxPulse = td.MaxPulse + _data[idx].MaxPulse;
                        td.RPMAreaMax = td.RPMAreaMax + _data[idx].RPMAreaMax;
                        td.RPMAreaMin = td.RPMAreaMin + _data[idx].RPMAreaMin;
                        td.PulseAreaMax = td.PulseAreaMax + _data[idx].PulseAreaMax;
                        td.PulseAreaMin = td.PulseAreaMin + _data[idx].PulseAreaMin;
                        td.AutoPower = td.AutoPower + _data[idx].AutoPower;
                        td.BrakeLevel = td.BrakeLevel + _data[idx].BrakeLevel;
                        counter++;
                        // Removing the merged sample shifts the next one into idx, so idx is not
                        // advanced on this branch.
                        _data.RemoveAt(idx);
                    }
                    else
                    {
                        // Closes the run even when counter is 1, where dividing leaves the values
                        // as they were. BrakeLevel is rounded rather than truncated, and
                        // Math.Round rounds halves to even: levels 3 and 4 average 3.5 and become
                        // 4, while 2 and 3 average 2.5 and become 2.
                        td.AvPower = td.AvPower / counter;
                        td.Distance = td.Distance / counter;
                        td.Energy = td.Energy / counter;
                        td.Gear = td.Gear / counter;
                        td.Grade = td.Grade / counter;
                        td.MaxPower = td.MaxPower / counter;
                        td.Position = new Point2D(td.Position.X / counter, td.Position.Y / counter);
                        td.PositionGeo = new Point2D(td.PositionGeo.X / counter, td.PositionGeo.Y / counter);
                        td.Height = td.Height / counter;
                        td.Power = td.Power / counter;
                        td.Pulse = td.Pulse / counter;
                        td.PulsePercent = td.PulsePercent / counter;
                        td.RPM = td.RPM / counter;
                        td.Speed = td.Speed / counter;
                        td.Strokes = td.Strokes / counter;
                        td.StrokesPerMinute = td.StrokesPerMinute / counter;
                        td.MaxPulse = td.MaxPulse / counter;
                        td.RPMAreaMax = td.RPMAreaMax / counter;
                        td.RPMAreaMin = td.RPMAreaMin / counter;
                        td.PulseAreaMax = td.PulseAreaMax / counter;
                        td.PulseAreaMin = td.PulseAreaMin / counter;
                        td.AutoPower = td.AutoPower / counter;
                        td.BrakeLevel = (int)Math.Round((double)td.BrakeLevel / counter);
                        // The differing sample becomes the base of the next run, with counter back
                        // at 1.
                        td = _data[idx];
                        counter = 1;
                        idx++;
                    }
                }
                // The last run is never closed inside the loop, so its sums are divided here; a
                // last run of one sample needs no division.
                if(counter>1)
                {
                    td.AvPower = td.AvPower / counter;
                    td.Distance = td.Distance / counter;
                    td.Energy = td.Energy / counter;
                    td.Gear = td.Gear / counter;
                    td.Grade = td.Grade / counter;
                    td.MaxPower = td.MaxPower / counter;
                    td.Position = new Point2D(td.Position.X / counter, td.Position.Y / counter);
                    td.PositionGeo = new Point2D(td.PositionGeo.X / counter, td.PositionGeo.Y / counter);
                    td.Height = td.Height / counter;
                    td.Power = td.Power / counter;
                    td.Pulse = td.Pulse / counter;
                    td.PulsePercent = td.PulsePercent / counter;
                    td.RPM = td.RPM / counter;
                    td.Speed = td.Speed / counter;
                    td.Strokes = td.Strokes / counter;
                    td.StrokesPerMinute = td.StrokesPerMinute / counter;
                    td.MaxPulse = td.MaxPulse / counter;
                    td.RPMAreaMax = td.RPMAreaMax / counter;
                    td.RPMAreaMin = td.RPMAreaMin / counter;
                    td.PulseAreaMax = td.PulseAreaMax / counter;
                    td.PulseAreaMin = td.PulseAreaMin / counter;
                    td.AutoPower = td.AutoPower / counter;
                    td.BrakeLevel = (int)Math.Round((double)td.BrakeLevel / counter);
                }
            }
        }
        #endregion
    }
}
