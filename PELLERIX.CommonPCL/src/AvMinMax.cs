using System;

namespace PELLERIX.CommonPCL
{
	/// <summary>
	/// Running average, minimum and maximum of the values added. A value equal to ExcludeValue
	/// (when set) is not counted. Without counted values Average, Minimum and Maximum are 0.
	/// </summary>
	public class AvMinMax
	{
		private double sum;
		private double minimum;
		private double maximum;
		private int valueCount;

		/// <summary>
		/// A value that is left out of the statistics (e.g. 0 for "no reading"); null counts every value.
		/// </summary>
		public double? ExcludeValue { get; set; }

		public AvMinMax()
		{
			Clear();
		}

		public void Clear()
		{
			sum = 0;
			minimum = 0;
			maximum = 0;
			valueCount = 0;
		}

		public void addValue(double value)
		{
			if (ExcludeValue.HasValue && value == ExcludeValue.Value)
			{
				return;
			}

			if (valueCount == 0)
			{
				minimum = value;
				maximum = value;
			}
			else
			{
				if (value < minimum) minimum = value;
				if (value > maximum) maximum = value;
			}
			sum += value;
			valueCount++;
		}

		public int ValueCount
		{
			get { return valueCount; }
		}

		public bool HasValues
		{
			get { return valueCount > 0; }
		}

		public double Average
		{
			get { return valueCount > 0 ? sum / valueCount : 0; }
		}

		public double Minimum
		{
			get { return minimum; }
		}

		public double Maximum
		{
			get { return maximum; }
		}
	}
}
