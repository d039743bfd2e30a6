/*
 * Maps database rows into Training, User and Track objects by fixed column position, and defines a
 * queue object that rebuilds the TrainingStats row of one training. The loaders read most columns
 * only when they are not NULL, so a property keeps its previous value when its column is NULL. The
 * caller must have the data set on a row and must select columns in exactly the order these
 * indices assume. IndexerObject.execute holds the shared connection mutex for its whole run. In
 * that time it deletes the old stats row, reads totals from Training, aggregates the TrainingData
 * samples through AvMinMax accumulators, computes an equivalent power in SQL and inserts one new
 * TrainingStats row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELLERIX.DAL;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;

using WMGeo;

using System.Threading;
using System.Collections.Concurrent;
using System.Collections;

namespace GARVATRO.Database
{
	/// <summary>
	/// Singleton object to manage database queries. It mainly implements a Producer/Consumer Pattern.
	/// </summary>
	public partial class DB : IDisposable
	{
		/// <summary>
		/// Copies columns 0 to 49 of the current row into training. Every read and conversion runs
		/// inside one try block, so any exception is swallowed and the method returns false.
		/// Properties assigned before the failing column stay set, so a false result can leave
		/// training partly filled.
		/// </summary>
		private bool loadTraining(ref Training training, SQLDataSet ds)
		{
			// Becomes true only after the last column has been read without an exception.
			bool retVal = false;
			try
			{

				// Columns 0 (ID) and 2 (ParentID) are read without a NULL check, unlike the rest.
				// int.Parse of ToString turns the integer field into an int by way of its text.
				training.ID = int.Parse((ds.GetIntField(0)).ToString());
				if (!ds.IsDBNull(1))  training.Name = ds.GetTextField(1);
				training.ParentID = int.Parse((ds.GetIntField(2)).ToString());
				// The creation time is stored as text and parsed by Convert.ToDateTime with the
				// current culture. Text that does not parse throws and ends the load with false.
				if (!ds.IsDBNull(3))  training.setCreatedRaw(Convert.ToDateTime(ds.GetTextField(3)));
				if (!ds.IsDBNull(4)) training.Distance = ds.GetDoubleField(4);
				if (!ds.IsDBNull(5)) training.Duration = int.Parse((ds.GetIntField(5)).ToString());
				if (!ds.IsDBNull(6)) training.EnergyUse = ds.GetDoubleField(6);

				if (!ds.IsDBNull(7)) training.DeviceID = int.Parse((ds.GetIntField(7)).ToString());

				if (!ds.IsDBNull(8)) training.CourseID = ds.GetTextField(8);
				// C# enum casts do not check range, so a stored integer with no matching
				// CourseType member is still accepted. The same holds for the other enum columns
				// in this file.
				if (!ds.IsDBNull(9)) training.CourseType = (Common.CourseType)ds.GetIntField(9);

				// Flags are stored as integers. Only exactly 1 gives true; 0, 2 or any other value
				// gives false.
				if (!ds.IsDBNull(10)) training.WithPWC = ds.GetIntField(10) == 1;

				if (!ds.IsDBNull(11)) training.StepHeight = int.Parse(ds.GetIntField(11).ToString());
				if (!ds.IsDBNull(12)) training.StepWidth = int.Parse(ds.GetIntField(12).ToString());

				if (!ds.IsDBNull(13)) training.TargetPulse = int.Parse(ds.GetIntField(13).ToString());
				if (!ds.IsDBNull(14)) training.MaxPulse = int.Parse(ds.GetIntField(14).ToString());

				if (!ds.IsDBNull(15)) training.ResultMode = (Common.PWCResultMode)ds.GetIntField(15);
				if (!ds.IsDBNull(16)) training.PWCResult = (double)ds.GetDoubleField(16);

				if (!ds.IsDBNull(17)) training.UserWeight = ds.GetDoubleField(17);
				// The age column is read as a double and truncated toward zero, so 34.9 becomes
				// 34.
				if (!ds.IsDBNull(18)) training.UserAge = (int)ds.GetDoubleField(18);
				if (!ds.IsDBNull(19)) training.HasRecoveryValues = ds.GetIntField(19) == 1;
				if (!ds.IsDBNull(20)) training.RecoveryStart = int.Parse(ds.GetIntField(20).ToString());
				if (!ds.IsDBNull(21)) training.RecoveryEnd = int.Parse(ds.GetIntField(21).ToString());
				if (!ds.IsDBNull(22)) training.RecoveryDiff = int.Parse(ds.GetIntField(22).ToString());
				if (!ds.IsDBNull(23)) training.RecoveryNote = ds.GetDoubleField(23);

				// The value is cast to int before the comparison, so 1.7 truncates to 1 and gives
				// true, while 0.9 truncates to 0 and gives false.
				if (!ds.IsDBNull(24)) training.RealisticCalculation = ((int)ds.GetDoubleField(24) == 1);
				if (!ds.IsDBNull(25)) training.PowerFactor = int.Parse(ds.GetIntField(25).ToString());
				if (!ds.IsDBNull(26)) training.UseGeoCoord = (int.Parse(ds.GetIntField(26).ToString()) == 1);
				if (!ds.IsDBNull(27)) training.GearSet = (Common.GearSet)ds.GetIntField(27);
				if (!ds.IsDBNull(28)) training.UseAutoPower = ds.GetIntField(28) == 1;

				if (!ds.IsDBNull(29)) training.RaceDatabaseID = ds.GetInt64Field(29);
				if (!ds.IsDBNull(30)) training.StartPosition = ds.GetDoubleField(30);
				if (!ds.IsDBNull(31)) training.TargetPosition = ds.GetDoubleField(31);

				if (!ds.IsDBNull(32)) training.WithIPN = ds.GetIntField(32) == 1;
				if (!ds.IsDBNull(33)) training.SoftwareVersion = int.Parse(ds.GetIntField(33).ToString());
				if (!ds.IsDBNull(34)) training.UploadedToTalvaTix = ds.GetIntField(34) == 1;
				if (!ds.IsDBNull(35)) training.DeviceKI = ds.GetTextField(35);
				if (!ds.IsDBNull(36)) training.DeviceCA = ds.GetTextField(36);

				// When column 37 is NULL, the UTC creation time is derived from the Created
				// property instead. ToUniversalTime treats a value of unspecified kind as local
				// time, so this step must stay after Created has been loaded.
				if (!ds.IsDBNull(37)) training.setCreatedUTCRaw(Convert.ToDateTime(ds.GetTextField(37)));
				else training.setCreatedUTCRaw(training.Created.ToUniversalTime());
				if (!ds.IsDBNull(38)) training.DeviceSN = ds.GetTextField(38);
				if (!ds.IsDBNull(39)) training.DeviceVE = (int)ds.GetIntField(39);
				if (!ds.IsDBNull(40)) training.GUID = ds.GetTextField(40);
				if (!ds.IsDBNull(41)) training.SyncVersion = ds.GetInt64Field(41);
				if (!ds.IsDBNull(42)) training.Strokes = ds.GetIntField(42);
				if (!ds.IsDBNull(43)) training.FunctionalThresholdPower = ds.GetIntField(43);
				if (!ds.IsDBNull(44)) training.FunctionalThresholdPowerTest = ds.GetIntField(44) == 1;
				if (!ds.IsDBNull(45)) training.RLVSpeedFactor = ds.GetDoubleField(45);
				if (!ds.IsDBNull(46)) training.HeadwindDirection = ds.GetDoubleField(46);
				if (!ds.IsDBNull(47)) training.HeadwindSpeed = ds.GetDoubleField(47);
				if (!ds.IsDBNull(48)) training.RouteStartPointID = ds.GetIntField(48);
				if (!ds.IsDBNull(49)) training.RouteEndPointID = ds.GetIntField(49);
				// Reached only if no column read or conversion threw.
				retVal = true;
			}
			catch (Exception)
			{
			}
			return retVal;
		}

		/// <summary>
		/// Copies columns 0 to 59 of the current row into user, skipping indices 17 and 29. There
		/// is no try/catch, so a failing conversion, such as unparsable birthday text, propagates
		/// to the caller. Otherwise the method returns true.
		/// </summary>
		private bool loadUser(ref User user, SQLDataSet ds)
		{
			// The integer is cast, turned into text and parsed back to an int.
			if (!ds.IsDBNull(0)) user.ID = int.Parse((((int)ds.GetIntField(0)).ToString()));
			if (!ds.IsDBNull(1)) user.Name = ds.GetTextField(1);
			if (!ds.IsDBNull(2)) user.ParentID = (int)(ds.GetIntField(2));
			// The birthday is stored as text and parsed with the current culture. Text that does
			// not parse throws out of this method.
			if (!ds.IsDBNull(3)) user.Birthday = Convert.ToDateTime(ds.GetTextField(3));
			if (!ds.IsDBNull(4)) user.City = ds.GetTextField(4);
			if (!ds.IsDBNull(5))
			{
				user.EnergyUnit = (Common.EnergyUnit)ds.GetIntField(5);
			}
			if (!ds.IsDBNull(6)) user.ExportDir = ds.GetTextField(6);
			if (!ds.IsDBNull(7)) user.FirstName = ds.GetTextField(7);
			if (!ds.IsDBNull(8))
			{
				user.Gender = (Common.UserGender)ds.GetIntField(8);

			}
			if (!ds.IsDBNull(9)) user.Height = ds.GetDoubleField(9);
			if (!ds.IsDBNull(10))
			{
				user.MemorySlot = (Common.MemorySlot)ds.GetIntField(10);
			}
			// The stored password text goes through setPasswordDB rather than a property setter.
			if (!ds.IsDBNull(11)) user.setPasswordDB(ds.GetTextField(11));
			if (!ds.IsDBNull(12))
			{
				user.RouteUnit = (Common.RouteUnit)ds.GetIntField(12);
			}
			if (!ds.IsDBNull(13)) user.Street = ds.GetTextField(13);
			if (!ds.IsDBNull(14)) user.Weight = ds.GetDoubleField(14);
			if (!ds.IsDBNull(15)) user.LimitPower = (int)ds.GetIntField(15);
			if (!ds.IsDBNull(16)) user.LimitPulse = (int)ds.GetIntField(16);
			// Column 17 is not read, so the PowerFactor column sits at index 18.
			if (!ds.IsDBNull(18)) user.PowerFactor = (int)ds.GetIntField(18);
			if (!ds.IsDBNull(19)) user.LimitSpeed = (int)ds.GetIntField(19);
			if (!ds.IsDBNull(20)) user.FolderName = ds.GetTextField(20);
			if (!ds.IsDBNull(21)) user.MinLimitPower = (int)ds.GetIntField(21);
			if (!ds.IsDBNull(22)) user.EnableGradeFromPitchCross = (ds.GetIntField(22) == 1);
			if (!ds.IsDBNull(23)) user.PortalUsername = ds.GetTextField(23);
			if (!ds.IsDBNull(24)) user.PortalPassword = ds.GetTextField(24);
			if (!ds.IsDBNull(25)) user.GearSet = (Common.GearSet)ds.GetIntField(25);
			if (!ds.IsDBNull(26)) user.UseAutoGear = (ds.GetIntField(26) == 1);
			if (!ds.IsDBNull(27)) user.MaxPowerAutoGear = (int)ds.GetIntField(27);
			if (!ds.IsDBNull(28)) user.LimitPowerCross= (int)ds.GetIntField(28);
			// Column 29 is not read, so index 28 is followed directly by 30.
			if (!ds.IsDBNull(30)) user.PowerFactorCross = (int)ds.GetIntField(30);
			if (!ds.IsDBNull(31)) user.MinLimitPowerCross = (int)ds.GetIntField(31);
			if (!ds.IsDBNull(32)) user.UseAutoGearCross = (ds.GetIntField(32) == 1);
			if (!ds.IsDBNull(33)) user.MaxAutoGearPowerCross = (int)ds.GetIntField(33);
			if (!ds.IsDBNull(34)) user.CustomMaxPulse = (int)ds.GetIntField(34);
			if (!ds.IsDBNull(35)) user.SpeedUnit = (Common.SpeedUnit)ds.GetIntField(35);
			if (!ds.IsDBNull(36)) user.WeightInputReminder = (int)ds.GetIntField(36);
			if (!ds.IsDBNull(37)) user.SportType = (Common.SportTypeEnum)ds.GetIntField(37);
			if (!ds.IsDBNull(38)) user.IdlePulse= (int)ds.GetIntField(38);
			if (!ds.IsDBNull(39)) user.ExternalKey = ds.GetTextField(39);
			if (!ds.IsDBNull(40)) user.Alias = ds.GetTextField(40);
			if (!ds.IsDBNull(41)) user.GUID = ds.GetTextField(41);
			if (!ds.IsDBNull(42)) user.SyncVersion = ds.GetInt64Field(42);
			if (!ds.IsDBNull(43)) user.LastSyncVersion = ds.GetInt64Field(43);
			if (!ds.IsDBNull(44)) user.SyncUser = (ds.GetIntField(44) == 1);
			if (!ds.IsDBNull(45)) user.HeartRateDevice = ds.GetTextField(45);
			if (!ds.IsDBNull(46)) user.IsImportedUser = (ds.GetIntField(46) == 1);
			if (!ds.IsDBNull(47)) user.FunctionalThresholdPowerErgo = (int)ds.GetIntField(47);
			if (!ds.IsDBNull(48)) user.FunctionalThresholdPowerCross = (int)ds.GetIntField(48);
			if (!ds.IsDBNull(49)) user.FunctionalThresholdPowerRower = (int)ds.GetIntField(49);
			// This column is read as a blob, unlike PortalPassword at column 24, which is read as
			// text.
			if (!ds.IsDBNull(50)) user.PortalPassword2 = ds.GetBlobField(50);
			if (!ds.IsDBNull(51)) user.SpeedUnitCross = (Common.SpeedUnit)ds.GetIntField(51);
			if (!ds.IsDBNull(52)) user.SpeedUnitTreadmill = (Common.SpeedUnit)ds.GetIntField(52);
			if (!ds.IsDBNull(53)) user.SpeedUnitRower = (Common.SpeedUnit)ds.GetIntField(53);
			// The image is read as a blob from column 54.
			if (!ds.IsDBNull(54)) user.ImageData = ds.GetBlobField(54);
			if (!ds.IsDBNull(55)) user.IncreaseErgoPower = (int)ds.GetIntField(55);
			if (!ds.IsDBNull(56)) user.IncreaseCrossPower = (int)ds.GetIntField(56);
			if (!ds.IsDBNull(57)) user.IncreaseSpeed = ds.GetDoubleField(57);
			if (!ds.IsDBNull(58)) user.HeartRateDeviceAsSingleSource = (ds.GetIntField(58) == 1);
			if (!ds.IsDBNull(59)) user.ThemeID = ds.GetInt64Field(59);
			return true;
		}

		/// <summary>
		/// Copies columns 0 to 23 of the current row into t and returns true. Only the date parse
		/// of column 11 is guarded; any other failing read propagates to the caller.
		/// </summary>
		private bool loadTrack(ref Track t, SQLDataSet ds)
		{
			if (!ds.IsDBNull(0)) t.TrackID = (long)(ds.GetInt64Field(0));
			// CourseID is read as an unsigned 64-bit value, while TrackID and UserID are read as
			// signed 64-bit values.
			if (!ds.IsDBNull(1)) t.CourseID = (ulong)(ds.GetUInt64Field(1));
			if (!ds.IsDBNull(2)) t.UserID = (long)(ds.GetInt64Field(2));
			if (!ds.IsDBNull(3)) t.Name = (String)(ds.GetTextField(3));
			if (!ds.IsDBNull(4)) t.CourseType = (Common.CourseType)(ds.GetIntField(4));
			if (!ds.IsDBNull(5)) t.Length = (double)(ds.GetDoubleField(5));
			if (!ds.IsDBNull(6)) t.Comment1 = (String)(ds.GetTextField(6));
			if (!ds.IsDBNull(7)) t.Comment2 = (String)(ds.GetTextField(7));
			if (!ds.IsDBNull(8)) t.FilePath = (String)(ds.GetTextField(8));
			// Start is built only when both coordinate columns 9 and 10 are non-NULL. If either is
			// NULL, Start keeps its previous value.
			if (!ds.IsDBNull(9) && !ds.IsDBNull(10)) t.Start = new Point2D((double)(ds.GetDoubleField(9)), (double)(ds.GetDoubleField(10)));
			// Text that does not parse as a date is ignored here, so Modified keeps its previous
			// value and loading continues.
			if (!ds.IsDBNull(11)) try { t.Modified = Convert.ToDateTime(ds.GetTextField(11)); }
				catch (Exception) {
				}
			if (!ds.IsDBNull(12)) t.OnlineCourse = (ds.GetIntField(12) == 1);
			if (!ds.IsDBNull(13)) t.VirtualDirectory= (String)(ds.GetTextField(13));
			if (!ds.IsDBNull(14)) t.Customizable = (ds.GetIntField(14) == 1);
			if (!ds.IsDBNull(15)) t.HasRLV = (ds.GetIntField(15) == 1);
			if (!ds.IsDBNull(16)) t.Country = (String)ds.GetTextField(16);
			if (!ds.IsDBNull(17)) t.MinGrade = (double)ds.GetDoubleField(17);
			if (!ds.IsDBNull(18)) t.MaxGrade = (double)ds.GetDoubleField(18);
			if (!ds.IsDBNull(19)) t.HeightDifference = (double)ds.GetDoubleField(19);
			if (!ds.IsDBNull(20)) t.HeightUp = (double)ds.GetDoubleField(20);
			if (!ds.IsDBNull(21)) t.HeightDown = (double)ds.GetDoubleField(21);
			if (!ds.IsDBNull(22)) t.GUID = (String)ds.GetTextField(22);
			if (!ds.IsDBNull(23)) t.RLVVideoName = (String)ds.GetTextField(23);
			return true;
		}

		private static double CURRENT_DB_VERSION = 2.52;

		private static int VALUETYPE_INTEGER = 1;
		private static int VALUETYPE_FLOAT = 2;
		private static int VALUETYPE_TEXT = 3;

    /// <summary>
    /// A German display label meaning imported users. It is a public static field, not a const.
    /// </summary>
    public static string LABEL_IMPORTED_USERS = "Importierte Benutzer";

	public static int SOFTWARE_VERSION = 2500;

	}

	/// <summary>
	/// Database Queue Object for re-calculation of TrainingStats
	/// </summary>
	internal class IndexerObject : QueueObject
	{

		/// <summary>
		/// ID of the training to process. It is bound as PID in the TrainingStats and TrainingData
		/// statements and as ID in the Training query.
		/// </summary>
		int _id;

		/// <summary>
		/// Marks the object as a query operation. update, deleteObject and insert are empty, so
		/// execute holds all of the work.
		/// </summary>
		public IndexerObject(int id)
			: base()
		{
			_id = id;
			Operation = QueueOperation.qoQuery;
		}

		/// <summary>
		/// Not used
		/// </summary>
		public override void update() { }

		/// <summary>
		/// Not used
		/// </summary>
		public override void deleteObject() { }

		/// <summary>
		/// Not used
		/// </summary>
		public override void insert() { }

		/// <summary>
		/// Re-Caculate values in TrainingStats-Table
		/// </summary>
		public override void execute()
		{
			DateTime tEnter = DateTime.Now;

			// WaitOne and ReleaseMutex are Mutex calls, and a Mutex must be released on the thread
			// that acquired it. The body must therefore stay synchronous. The finally block
			// releases the mutex even when a statement throws, and the exception still reaches the
			// caller.
			try
			{
				// Mutex anfordern... wenn frei, dann wird bis zum Ende jedes Executes gewartest
				_db.ConnectionMutex.WaitOne();


				// Vor dem erzeugen dlre vorherigen Daten loeschen
				SQLPreparedCommand cmd = _db.Connection.PrepareCommand("DELETE FROM TrainingStats WHERE PID = ?;");
				// The old row is deleted before anything is checked. If the training is not found
				// below, it ends with no stats row at all. Deleting first also keeps the insert
				// below from adding a second row for the same PID.
				if (cmd != null)
				{
					cmd.Reset();
					// Parameter indices in this wrapper start at 0 for the first placeholder.
					cmd.BindIntValue(0, _id);
					cmd.Execute();
					cmd.Dispose();
				}

				// Ausgangsdaten besorgen
				int duration = 0;
				// Totals default to 0 when their Training column is NULL.
				double distance = 0;
				double energyUse = 0;
				int strokes = 0;
				bool IDFound = false;
				cmd = _db.Connection.PrepareCommand("SELECT Duration, Distance, EnergyUse, Strokes FROM Training WHERE ID = ?");
				if (cmd != null)
				{
					cmd.Reset();
					cmd.BindIntValue(0, _id);
					SQLDataSet ds = cmd.ExecuteWR();
					if (ds != null)
					{
						// Only the first matching row is read. If there is no Training row with
						// this ID, IDFound stays false and nothing is inserted.
						if (!ds.Eof())
						{
							IDFound = true;
							if (!ds.IsDBNull(0)) duration = int.Parse(ds.GetIntField(0).ToString());
							if (!ds.IsDBNull(1)) distance = ds.GetDoubleField(1);
							if (!ds.IsDBNull(2)) energyUse = ds.GetDoubleField(2);
							if (!ds.IsDBNull(3)) strokes = int.Parse(ds.GetIntField(3).ToString());
						}
						ds.Dispose();
					}
					cmd.Dispose();
				}

				if (IDFound)
				{

					// AvMinMax - Objekte initialisieren
					AvMinMax powerAMM = new AvMinMax();
					powerAMM.ExcludeValue = 0;
					AvMinMax speedAMM = new AvMinMax();
					AvMinMax gradeAMM = new AvMinMax();
					AvMinMax rpmAMM = new AvMinMax();
					rpmAMM.ExcludeValue = 0;
					AvMinMax pulseAMM = new AvMinMax();
					pulseAMM.ExcludeValue = 0;
					AvMinMax gearAMM = new AvMinMax();
					gearAMM.ExcludeValue = 0;
					AvMinMax heightAMM = new AvMinMax();
					AvMinMax autopowerAMM = new AvMinMax();
					autopowerAMM.ExcludeValue = 0;
					AvMinMax brakelevelAMM = new AvMinMax();
					brakelevelAMM.ExcludeValue= 0;
					AvMinMax avpowerAMM = new AvMinMax();
					avpowerAMM.ExcludeValue = 0;
					AvMinMax maxpowerAMM = new AvMinMax();
					maxpowerAMM.ExcludeValue = 0;
					AvMinMax spmAMM = new AvMinMax();
					spmAMM.ExcludeValue = 0;

					// The column order of this SELECT must match the indices read in the loop
					// below and the accumulator each index feeds.
					cmd = _db.Connection.PrepareCommand("SELECT Power, Speed, Grade, RPM, Pulse, Gear, Height, AutoPower, BrakeLevel, AvPower, MaxPower, StrokesPerMinute FROM TrainingData WHERE PID = ?");
					if (cmd != null)
					{
						cmd.Reset();
						cmd.BindIntValue(0, _id);
						SQLDataSet ds = cmd.ExecuteWR();
						if (ds != null)
						{
							// Each sample row feeds every non-NULL value to its accumulator. A
							// NULL is skipped entirely rather than counted as zero. NextRow(0)
							// advances the data set until Eof.
							while (!ds.Eof())
							{
								if (!ds.IsDBNull(0)) powerAMM.addValue(ds.GetDoubleField(0));          // power
								if (!ds.IsDBNull(1)) speedAMM.addValue(ds.GetDoubleField(1));          // speed
								if (!ds.IsDBNull(2)) gradeAMM.addValue(ds.GetDoubleField(2));          // grade
								if (!ds.IsDBNull(3)) rpmAMM.addValue(ds.GetDoubleField(3));            // RPM
								if (!ds.IsDBNull(4)) pulseAMM.addValue(ds.GetDoubleField(4));          // Pulse
								// Gear, AutoPower, BrakeLevel and StrokesPerMinute are read as
								// integers; the other columns are read as doubles.
								if (!ds.IsDBNull(5)) gearAMM.addValue(ds.GetIntField(5));              // Gear
								if (!ds.IsDBNull(6)) heightAMM.addValue(ds.GetDoubleField(6));         // Height
								if (!ds.IsDBNull(7)) autopowerAMM.addValue(ds.GetIntField(7));         // AutoPower
								if (!ds.IsDBNull(8)) brakelevelAMM.addValue(ds.GetIntField(8));        // BrakeLevel
								if (!ds.IsDBNull(9)) avpowerAMM.addValue(ds.GetDoubleField(9));        // AvPower
								if (!ds.IsDBNull(10)) maxpowerAMM.addValue(ds.GetDoubleField(10));     // MaxPower
								if (!ds.IsDBNull(11)) spmAMM.addValue(ds.GetIntField(11));             // StrokesPerMinute
								ds.NextRow(0);
							}
							ds.Dispose();
						}
						cmd.Dispose();
					}

					// Equivalent Power
					double equivalentPower = 0;
					// For each sample time t, this averages Power over the samples of the same
					// training whose PointInTime lies between t minus 29 and t, inclusive. It
					// raises each window average to the fourth power, averages those and takes the
					// fourth root. For example, window averages 100 and 200 give (1e8 + 1.6e9) / 2
					// = 8.5e8, and its fourth root is about 170.7. That is above the plain mean of
					// 150.
					cmd = _db.Connection.PrepareCommand("SELECT POWER(AVG(wattpowered),0.25) FROM (SELECT POWER(avg_watt,4) as wattpowered FROM (SELECT td.PointInTime, AVG(td_past.Power) as avg_watt FROM TrainingData as td JOIN TrainingData as td_past ON td_past.PID = td.PID AND td_past.PointInTime BETWEEN td.PointInTime - 29 AND td.PointInTime WHERE td.PID = ? GROUP BY td.PointInTime))");
					if (cmd != null)
					{
						cmd.Reset();
						cmd.BindIntValue(0, _id);
						SQLDataSet ds = cmd.ExecuteWR();
						if (ds != null)
						{
							// Only the first row is read. equivalentPower stays 0 if the query
							// returns no row.
							if (!ds.Eof())
							{
								equivalentPower = ds.GetDoubleField(0);
							}
							ds.Dispose();
						}
						cmd.Dispose();
					}

					// SQL String zusammenstellen
					String SQLCmd = "INSERT INTO TrainingStats (PID, Duration, Distance, EnergyUse, Strokes, Power_Avg, Power_Min, Power_Max,";
					SQLCmd += "BrakeLevel_Avg, BrakeLevel_Min, BrakeLevel_Max,";
					SQLCmd += "AvPower_Avg, AvPower_Min, AvPower_Max,";
					SQLCmd += "MaxPower_Avg, MaxPower_Min, MaxPower_Max,";
					SQLCmd += "Speed_Avg, Speed_Min, Speed_Max,";
					SQLCmd += "Grade_Avg, Grade_Min, Grade_Max,";
					SQLCmd += "RPM_Avg, RPM_Min, RPM_Max,";
					SQLCmd += "SPM_Avg, SPM_Min, SPM_Max,";
					SQLCmd += "Pulse_Avg, Pulse_Min, Pulse_Max,";
					SQLCmd += "Gear_Avg,Gear_Min,Gear_Max,";
					SQLCmd += "Height_Avg,Height_Min, Height_Max,";
					SQLCmd += "AutoPower_Avg,AutoPower_Min,AutoPower_Max,";
					SQLCmd += "NormalizedPower) VALUES (";
					SQLCmd += "?, ?, ?, ?, ?, ?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?, ?, ?,";
					SQLCmd += "?);";
					// SQL String zusammenstellen Ende

					// Daten in TrainingsStats schreiben
					cmd = _db.Connection.PrepareCommand(SQLCmd);
					if (cmd != null)
					{
						cmd.Reset();
						cmd.BindIntValue(0, _id);
						cmd.BindIntValue(1, duration);
						cmd.BindDoubleValue(2, distance);
						cmd.BindDoubleValue(3, energyUse);
						cmd.BindIntValue(4, strokes);
						cmd.BindDoubleValue(5, powerAMM.Average);
						cmd.BindDoubleValue(6, powerAMM.Minimum);
						cmd.BindDoubleValue(7, powerAMM.Maximum);
						// Brake level average, minimum and maximum are truncated to int, so an
						// average of 2.8 is stored as 2. The AvPower, MaxPower and SPM minimum and
						// maximum are also truncated, while their averages stay doubles.
						cmd.BindIntValue(8, (int)brakelevelAMM.Average);
						cmd.BindIntValue(9, (int)brakelevelAMM.Minimum);
						cmd.BindIntValue(10, (int)brakelevelAMM.Maximum);
						cmd.BindDoubleValue(11, avpowerAMM.Average);
						cmd.BindIntValue(12, (int)avpowerAMM.Minimum);
						cmd.BindIntValue(13, (int)avpowerAMM.Maximum);
						cmd.BindDoubleValue(14, maxpowerAMM.Average);
						cmd.BindIntValue(15, (int)maxpowerAMM.Minimum);
						cmd.BindIntValue(16, (int)maxpowerAMM.Maximum);
						cmd.BindDoubleValue(17, speedAMM.Average);
						cmd.BindDoubleValue(18, speedAMM.Minimum);
						cmd.BindDoubleValue(19, speedAMM.Maximum);
						cmd.BindDoubleValue(20, gradeAMM.Average);
						cmd.BindDoubleValue(21, gradeAMM.Minimum);
						cmd.BindDoubleValue(22, gradeAMM.Maximum);
						cmd.BindDoubleValue(23, rpmAMM.Average);
						cmd.BindDoubleValue(24, rpmAMM.Minimum);
						cmd.BindDoubleValue(25, rpmAMM.Maximum);
						cmd.BindDoubleValue(26, spmAMM.Average);
						cmd.BindIntValue(27, (int)spmAMM.Minimum);
						cmd.BindIntValue(28, (int)spmAMM.Maximum);
						// Pulse is guarded by ValueCount, so a training with no non-NULL pulse
						// samples stores 0 for all three values. The other series are bound with
						// whatever AvMinMax reports.
						cmd.BindDoubleValue(29, pulseAMM.ValueCount > 0 ? pulseAMM.Average : 0);
						cmd.BindDoubleValue(30, pulseAMM.ValueCount > 0 ? pulseAMM.Minimum : 0);
						cmd.BindDoubleValue(31, pulseAMM.ValueCount > 0 ? pulseAMM.Maximum : 0);
						cmd.BindDoubleValue(32, gearAMM.Average);
						cmd.BindDoubleValue(33, gearAMM.Minimum);
						cmd.BindDoubleValue(34, gearAMM.Maximum);
						cmd.BindDoubleValue(35, heightAMM.Average);
						cmd.BindDoubleValue(36, heightAMM.Minimum);
						cmd.BindDoubleValue(37, heightAMM.Maximum);
						cmd.BindDoubleValue(38, autopowerAMM.Average);
						cmd.BindDoubleValue(39, autopowerAMM.Minimum);
						cmd.BindDoubleValue(40, autopowerAMM.Maximum);
						// The fourth-root window result from above is stored in the
						// NormalizedPower column.
						cmd.BindDoubleValue(41, equivalentPower);
						cmd.Execute();
						cmd.Dispose();
					}
				}
			}
			finally
			{
				// Mutex freigeben zuende jedes Executes
				_db.ConnectionMutex.ReleaseMutex();
			}
		}

	}
}
