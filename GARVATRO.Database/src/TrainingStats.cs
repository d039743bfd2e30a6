/*
 * Holds one training's summary figures as a value type, together with a static list describing the
 * columns of the TrainingStats table. Each column in the list has a property of the same name:
 * INTEGER columns map to int properties and REAL columns to double properties. Three score
 * properties near the end have no column. Valid reads only PID, so a zero-initialised struct
 * reports itself invalid.
 */
using System.Collections.Generic;

namespace GARVATRO.Database
{
	/// <summary>
	/// Being a struct, copies are independent, so changing a copy returned from a collection or a
	/// method leaves the original untouched.
	/// </summary>
	public struct TrainingStats
	{
		internal const string TableName = "TrainingStats";
		internal static List<DBTableColumn> Columns;
		/// <summary>
		/// Runs once before Columns is first read, so readers see the filled list.
		/// </summary>
		static TrainingStats() 
		{
			// No column here passes true as the fourth argument, and from Strokes on every column
			// passes "0" instead of "NULL" as the third.
			List<DBTableColumn> columns = new List<DBTableColumn>() 
			{
				new DBTableColumn("PID", "INTEGER", "NULL", false, true), 
				new DBTableColumn("Duration", "INTEGER", "NULL", false, true), 
				new DBTableColumn("Distance", "REAL", "NULL", false, true), 
				new DBTableColumn("EnergyUse", "REAL", "NULL", false, true), 
				new DBTableColumn("Power_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("Power_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("Power_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("Speed_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("Speed_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("Speed_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("Grade_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("Grade_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("Grade_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("RPM_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("RPM_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("RPM_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("Pulse_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("Pulse_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("Pulse_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("Gear_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("Gear_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("Gear_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("Height_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("Height_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("Height_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("AutoPower_Avg", "REAL", "NULL", false, true), 
				new DBTableColumn("AutoPower_Max", "REAL", "NULL", false, true), 
				new DBTableColumn("AutoPower_Min", "REAL", "NULL", false, true), 
				new DBTableColumn("Strokes", "INTEGER", "0", false, true), 
				new DBTableColumn("BrakeLevel_Avg", "INTEGER", "0", false, true), 
				new DBTableColumn("BrakeLevel_Max", "INTEGER", "0", false, true), 
				new DBTableColumn("BrakeLevel_Min", "INTEGER", "0", false, true), 
				new DBTableColumn("AvPower_Avg", "REAL", "0", false, true), 
				new DBTableColumn("AvPower_Max", "INTEGER", "0", false, true), 
				new DBTableColumn("AvPower_Min", "INTEGER", "0", false, true), 
				new DBTableColumn("MaxPower_Avg", "REAL", "0", false, true), 
				new DBTableColumn("MaxPower_Max", "INTEGER", "0", false, true), 
				new DBTableColumn("MaxPower_Min", "INTEGER", "0", false, true), 
				new DBTableColumn("SPM_Avg", "REAL", "0", false, true), 
				new DBTableColumn("SPM_Max", "INTEGER", "0", false, true), 
				new DBTableColumn("SPM_Min", "INTEGER", "0", false, true), 
				new DBTableColumn("NormalizedPower", "REAL", "0", false, true) 
			};
			Columns = columns;
		}

		/// <summary>
		/// Links these stats to a parent record, and is the only value that Valid checks.
		/// </summary>
		public int PID { get; set;}
		public int Duration { get; set;}
		public double Distance { get; set;}
		public double EnergyUse { get; set;}
		public double Power_Avg { get; set;}
		public double Power_Max { get; set;}
		public double Power_Min { get; set;}
		public double Speed_Avg { get; set;}
		public double Speed_Max { get; set;}
		public double Speed_Min { get; set;}
		public double Grade_Avg { get; set;}
		public double Grade_Max { get; set;}
		public double Grade_Min { get; set;}
		public double RPM_Avg { get; set;}
		public double RPM_Max { get; set;}
		public double RPM_Min { get; set;}
		public double Pulse_Avg { get; set;}
		public double Pulse_Max { get; set;}
		public double Pulse_Min { get; set;}
		public double Gear_Avg { get; set;}
		public double Gear_Max { get; set;}
		public double Gear_Min { get; set;}
		public double Height_Avg { get; set;}
		public double Height_Max { get; set;}
		public double Height_Min { get; set;}

		public double AutoPower_Avg { get; set;}
		public double AutoPower_Max { get; set;}
		public double AutoPower_Min { get; set;}

		/// <summary>
		/// Strokes and the three BrakeLevel values are whole numbers, matching their INTEGER
		/// columns.
		/// </summary>
		public int Strokes { get; set;}
		public int BrakeLevel_Avg { get; set;}
		public int BrakeLevel_Max { get; set;}
		public int BrakeLevel_Min { get; set;}
		/// <summary>
		/// AvPower, MaxPower and SPM each keep a double average with int extremes, matching their
		/// REAL and INTEGER columns. A maximum such as 250.7 must therefore be converted to int by
		/// whoever assigns it.
		/// </summary>
		public double AvPower_Avg { get; set;}
		public int AvPower_Max { get; set;}
		public int AvPower_Min { get; set;}
		public double MaxPower_Avg { get; set;}
		public int MaxPower_Max { get; set;}
		public int MaxPower_Min { get; set;}
		public double SPM_Avg { get; set;}
		public int SPM_Max { get; set;}
		public int SPM_Min { get; set;}

		/// <summary>
		/// NormalizedPower is the last entry in Columns.
		/// </summary>
		public double NormalizedPower { get; set;}
		/// <summary>
		/// IntensityFactor, TrainingStressScore and FunctionalThresholdPower have no entry in
		/// Columns, so code that builds the table from that list creates no column for them.
		/// </summary>
		public double IntensityFactor { get; set;}
		public double TrainingStressScore { get; set;}
		public double FunctionalThresholdPower { get; set;}

		/// <summary>
		/// True only for a positive PID: default(TrainingStats) has PID 0 and gives false, and PID
		/// -1 gives false too.
		/// </summary>
		public bool Valid { get{return PID > 0;} }
	}
}
