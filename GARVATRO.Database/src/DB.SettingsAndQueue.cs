/*
 * Reads and writes per-user training settings and heart-rate zones, per-track language strings,
 * the user list and sync markers in the connected database, and queues portal-track and query
 * objects for later processing. Every method that touches sqlCon directly first checks isOpen(),
 * then holds sqlConMutex for the whole read or write and releases it in a finally block.
 * Replace-style writers (zones, track language strings) delete the existing rows first and then
 * insert the new set through one prepared statement that is Reset before each row. The async track
 * methods and enqueueQuery only add to queue, and HasWork reports whether it still holds anything.
 */
using System;
using PELLERIX.DAL;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GARVATRO.Database
{
	public partial class DB : IDisposable
	{
		/// <summary>
		/// Chooses one of three writes from the state of user.TrainingSettings: null deletes the
		/// user's row (matched on PID), Valid == false inserts a new row keyed by user.ID, and
		/// otherwise updates the existing row by the settings' own ID. Does nothing when the
		/// database is not open.
		/// </summary>
		public void updateTrainingSettings(User user)
		{
			if (isOpen()) {
				try {
					// The insert branch calls loadTrainingSettings while this thread still holds
					// sqlConMutex; a System.Threading.Mutex may be waited on again by the thread
					// that owns it.
					sqlConMutex.WaitOne();
					SQLPreparedCommand query = null;
					if (user.TrainingSettings != null) {
						if (user.TrainingSettings.Valid == false) {
							//insert
							String qi = "INSERT INTO UserTrainingSettings (PID,MaxPulseOn, MaxPulseValue, TargetDurationOn, TargetDuration, ";
							qi += "TargetDistanceOn, TargetDistance, TargetEnergyOn, TargetEnergy,";
							qi += "TargetPulseValue, ShowTargetPulseArea, MaxTargetPulse, MinTargetPulse,";
							qi += "ShowTargetRPMArea, MaxTargetRPM, MinTargetRPM, CoolDownTarget,";
							qi += "PlayMaxPulseSound, MaxPulseSoundFile, StartPower, StartSpeed, MaxSpeed,";
							qi += "MaxPitch, ShowPulseZones, RecoveryAfterTraining, StartBrakeLevel,MinimumPower,StartWithLastValue) VALUES ";
							// The placeholders add up to 28 (5+4+4+4+5+6), one per column listed
							// above, and are bound by zero-based position 0 to 27 in the same
							// order.
							qi += "(?,?,?,?,?, ";
							qi += "?,?,?,?,";
							qi += "?,?,?,?,";
							qi += "?,?,?,?,";
							qi += "?,?,?,?,?,";
							qi += "?,?,?,?,?,?)";
							query = sqlCon.PrepareCommand(qi);
							if (query != null) {
								UserTrainingSettings userSettings = user.TrainingSettings;
								query.BindIntValue(0, user.ID);
								// Boolean flags are stored as integers: true becomes 1 and false
								// becomes 0.
								query.BindIntValue(1, userSettings.MaxPulseOn ? 1 : 0);
								query.BindIntValue(2, userSettings.MaxPulseValue);
								query.BindIntValue(3, userSettings.TargetDurationOn ? 1 : 0);
								query.BindIntValue(4, userSettings.TargetDuration);
								query.BindIntValue(5, userSettings.TargetDistanceOn ? 1 : 0);
								query.BindDoubleValue(6, userSettings.TargetDistance);
								query.BindIntValue(7, userSettings.TargetEnergyOn ? 1 : 0);
								query.BindIntValue(8, userSettings.TargetEnergy);
								query.BindIntValue(9, userSettings.TargetPulseValue);
								query.BindIntValue(10, userSettings.ShowTargetPulseArea ? 1 : 0);
								query.BindIntValue(11, userSettings.MaxTargetPulse);
								query.BindIntValue(12, userSettings.MinTargetPulse);
								query.BindIntValue(13, userSettings.ShowTargetRPMArea ? 1 : 0);
								query.BindIntValue(14, userSettings.MaxTargetRPM);
								query.BindIntValue(15, userSettings.MinTargetRPM);
								query.BindIntValue(16, userSettings.CoolDownTarget);
								query.BindIntValue(17, userSettings.PlayMaxPulseSound ? 1 : 0);
								query.BindTextValue(18, userSettings.MaxPulseSoundFile);
								query.BindIntValue(19, userSettings.StartPower);
								query.BindDoubleValue(20, userSettings.StartSpeed);
								query.BindDoubleValue(21, userSettings.MaxSpeed);
								query.BindDoubleValue(22, userSettings.MaxPitch);
								query.BindIntValue(23, userSettings.ShowPulseZones ? 1 : 0);
								query.BindIntValue(24, userSettings.RecoveryAfterTraining ? 1 : 0);
								query.BindIntValue(25, userSettings.StartBrakeLevel);
								query.BindIntValue(26, userSettings.MinimumPower);
								query.BindIntValue(27, userSettings.StartWithLastValue ? 1 : 0);
								query.Execute();
								query.Dispose();
								// Reloads the settings after inserting so the in-memory object
								// reflects the new row; the early return skips nothing else, since
								// the finally block still releases the mutex. If PrepareCommand
								// returned null, no reload happens.
								loadTrainingSettings(user);
								return;
							}
						} else {
							//update
							String qu = "UPDATE UserTrainingSettings SET ";
							qu += "MaxPulseOn = ?,";
							qu += "MaxPulseValue = ?,";
							qu += "TargetDurationOn = ?,";
							qu += "TargetDuration = ?,";
							qu += "TargetDistanceOn = ?,";
							qu += "TargetDistance = ?,";
							qu += "TargetEnergyOn = ?,";
							qu += "TargetEnergy = ?,";
							qu += "TargetPulseValue = ?,";
							qu += "ShowTargetPulseArea = ?,";
							qu += "MaxTargetPulse = ?,";
							qu += "MinTargetPulse = ?,";
							qu += "ShowTargetRPMArea = ?,";
							qu += "MaxTargetRPM = ?,";
							qu += "MinTargetRPM = ?,";
							qu += "CoolDownTarget = ?,";
							qu += "PlayMaxPulseSound = ?,";
							qu += "MaxPulseSoundFile = ?,";
							qu += "StartPower = ?,";
							qu += "StartSpeed = ?,";
							qu += "MaxSpeed = ?,";
							qu += "MaxPitch = ?,";
							qu += "ShowPulseZones = ?,";
							qu += "RecoveryAfterTraining = ?, ";
							qu += "StartBrakeLevel = ?, ";
							qu += "MinimumPower = ?, ";
							qu += "StartWithLastValue = ? ";
							// This row is matched on the settings row ID rather than the user's
							// PID, so the ID bound last (position 27) must be the one loaded from
							// the table.
							qu += " WHERE ID = ?";
							query = sqlCon.PrepareCommand(qu);
							if (query != null) {
								UserTrainingSettings userSettings = user.TrainingSettings;
								query.BindIntValue(0, userSettings.MaxPulseOn ? 1 : 0);
								query.BindIntValue(1, userSettings.MaxPulseValue);
								query.BindIntValue(2, userSettings.TargetDurationOn ? 1 : 0);
								query.BindIntValue(3, userSettings.TargetDuration);
								query.BindIntValue(4, userSettings.TargetDistanceOn ? 1 : 0);
								query.BindDoubleValue(5, userSettings.TargetDistance);
								query.BindIntValue(6, userSettings.TargetEnergyOn ? 1 : 0);
								query.BindIntValue(7, userSettings.TargetEnergy);
								query.BindIntValue(8, userSettings.TargetPulseValue);
								query.BindIntValue(9, userSettings.ShowTargetPulseArea ? 1 : 0);
								query.BindIntValue(10, userSettings.MaxTargetPulse);
								query.BindIntValue(11, userSettings.MinTargetPulse);
								query.BindIntValue(12, userSettings.ShowTargetRPMArea ? 1 : 0);
								query.BindIntValue(13, userSettings.MaxTargetRPM);
								query.BindIntValue(14, userSettings.MinTargetRPM);
								query.BindIntValue(15, userSettings.CoolDownTarget);
								query.BindIntValue(16, userSettings.PlayMaxPulseSound ? 1 : 0);
								query.BindTextValue(17, userSettings.MaxPulseSoundFile);
								query.BindIntValue(18, userSettings.StartPower);
								query.BindDoubleValue(19, userSettings.StartSpeed);
								query.BindDoubleValue(20, userSettings.MaxSpeed);
								query.BindDoubleValue(21, userSettings.MaxPitch);
								query.BindIntValue(22, userSettings.ShowPulseZones ? 1 : 0);
								query.BindIntValue(23, userSettings.RecoveryAfterTraining ? 1 : 0);
								query.BindIntValue(24, userSettings.StartBrakeLevel);
								query.BindIntValue(25, userSettings.MinimumPower);
								query.BindIntValue(26, userSettings.StartWithLastValue ? 1 : 0);
								query.BindIntValue(27, userSettings.ID);
								query.Execute();
								query.Dispose();
							}
						}
					} else {
						//delete
						String qd = "DELETE FROM UserTrainingSettings WHERE PID = ?";
						query = sqlCon.PrepareCommand(qd);
						if (query != null) {
							query.BindIntValue(0, user.ID);
							query.Execute();
							query.Dispose();
						}
					}
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Replaces user.Zones with the rows stored for user.ID, sorted by Number. When the
		/// database is closed the list is left as it was; when the query cannot be prepared the
		/// list is left empty.
		/// </summary>
		public void loadZones(User user)
		{
			if (isOpen()) {
				try {
					// The list is cleared before the mutex is taken, so a failed prepare or query
					// still leaves the user with no zones.
					user.Zones.Clear();
					sqlConMutex.WaitOne();
					SQLPreparedCommand q = sqlCon.PrepareCommand("SELECT ID, PID, Number,Name, Show, Color, Minimum, Maximum FROM UserZones WHERE PID = ? ORDER BY Number");
					if (q != null) {
						q.BindIntValue(0, user.ID);
						SQLDataSet ds = q.ExecuteWR();
						if (ds != null) {
							while (!ds.Eof()) {
								UserZone uz = new UserZone();
								uz.ID = ds.GetIntField(0);
								uz.PID = ds.GetIntField(1);
								uz.Number = ds.GetIntField(2);
								uz.Name = ds.GetTextField(3);
								// Only the stored value 1 counts as shown; 0 or any other value
								// gives false.
								uz.Show = ds.GetIntField(4) == 1;
								// Color is stored as a signed int and cast to uint here, and back
								// to int in updateZones; for example, -16776961 becomes 0xFF0000FF
								// (4278190335) and returns unchanged.
								uz.Color = (uint)ds.GetIntField(5);
								uz.Minimum = ds.GetDoubleField(6);
								uz.Maximum = ds.GetDoubleField(7);
								user.Zones.Add(uz);
								ds.NextRow();
							}
							ds.Dispose();
						}
						q.Dispose();
					}
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Rewrites the user's zones by deleting every stored row for user.ID and then inserting
		/// the current list.
		/// </summary>
		public void updateZones(User user)
		{
			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					String qd = "DELETE FROM UserZones WHERE PID = ?";
					SQLPreparedCommand q = sqlCon.PrepareCommand(qd);
					if (q != null) {
						q.BindIntValue(0, user.ID);
						q.Execute();
						q.Dispose();
					}

					// Rows are inserted only when the user has exactly five zones; with any other
					// count the delete above still runs and the user is left with no stored zones.
					if (user.Zones.Count == 5) {
						String qu = "INSERT INTO UserZones (PID, Number,Name, Show, Color, Minimum, Maximum) VALUES (?,?,?,?,?,?,?)";
						q = sqlCon.PrepareCommand(qu);
						if (q != null) {
							foreach (UserZone uz in user.Zones) {
								// Reset lets the one prepared INSERT be rebound and executed again
								// for each zone.
								q.Reset();
								q.BindIntValue(0, user.ID);
								q.BindIntValue(1, uz.Number);
								q.BindTextValue(2, uz.Name);
								q.BindIntValue(3, uz.Show ? 1 : 0);
								q.BindIntValue(4, (int)uz.Color);
								q.BindDoubleValue(5, uz.Minimum);
								q.BindDoubleValue(6, uz.Maximum);

								q.Execute();
							}
							q.Dispose();
						}
					}
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Returns a loaded Training for the user's most recent training flagged WithIPN = 1,
		/// meaning the highest ID. Returns null if the database is closed or no such training
		/// exists.
		/// </summary>
		public Training getLatestIPNTest(int userID)
		{
			Training training = null;
			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					// -1 marks that no row was found; any real ID is greater, so the check below
					// tells the two cases apart.
					int ipnID = -1;
					String query = "SELECT ID FROM Training WHERE PID = ? AND WithIPN = 1 ORDER BY ID DESC LIMIT 1";
					SQLPreparedCommand q = sqlCon.PrepareCommand(query);

					if (q != null) {
						q.BindIntValue(0, userID);
						SQLDataSet ds = q.ExecuteWR();
						if (ds != null) {
							if (!ds.Eof()) {
								ipnID = ds.GetIntField(0);
							}
							ds.Dispose();
						}
						q.Dispose();
					}

					if (ipnID > -1) {
						training = new Training();
						// getTraining runs while this thread still holds sqlConMutex.
						training.getTraining(ipnID);
					}
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
			return training;
		}

		/// <summary>
		/// Replaces the language strings of one track: deletes every row for trackID, then inserts
		/// each entry of langStrings. An empty list just clears the track.
		/// </summary>
		public void updateTrackLangStrings(long trackID, List<TrackLangString> langStrings)
		{
			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					String qd = "DELETE FROM TrackLangStrings WHERE TrackID = ?";
					SQLPreparedCommand q = sqlCon.PrepareCommand(qd);
					if (q != null) {
						q.BindInt64Value(0, trackID);
						q.Execute();
						q.Dispose();
					}

					String qu = "INSERT INTO TrackLangStrings (TrackID, LangID, Name, Comment1, Comment2, VirtualDirectory) VALUES (";
					qu += "?,?,?,?,?,?)";
					q = sqlCon.PrepareCommand(qu);
					if (q != null) {
						for (int i = 0; i < langStrings.Count; i++) {
							TrackLangString track = langStrings[i];
							q.Reset();
							// Each row takes its TrackID from the entry itself; the trackID
							// argument only selects which rows are deleted.
							q.BindInt64Value(0, track.TrackID);
							q.BindIntValue(1, track.LangID);
							q.BindTextValue(2, track.Name);
							q.BindTextValue(3, track.Comment1);
							q.BindTextValue(4, track.Comment2);
							q.BindTextValue(5, track.VirtualDirectory);
							q.Execute();
						}
						q.Dispose();
					}
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
		}


		/// <summary>
		/// Builds a User for each row in the User table via loadUser. Returns an empty list when
		/// the database is closed, and whatever was gathered so far if the query throws.
		/// </summary>
		public List<User> getAllUsers()
		{
			List<User> users = new List<User>();

			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					String query = "SELECT ID, Name, PID, Birthday, City, EnergyUnit,ExportDir,Firstname,";
					query += "Gender,Height,MemorySlot,Password,RouteUnit,Street,Weight,";
					query += "LimitPower, LimitPulse, realisticCalculation, PowerFactor, LimitSpeed, FolderName, ";
					query += "MinLimitPower, EnableGradeFromPitchCross, PortalUsername, PortalPassword, ";
					query += "GearSet, UseAutoGear, MaxAutoGearPower, LimitPowerCross, ";
					query += "realisticCalculationCross, PowerFactorCross, MinLimitPowerCross, UseAutoGearCross, ";
					query += "MaxAutoGearPowerCross, MaxPulse, SpeedUnit, WeightInputReminder, SportType, IdlePulse, ";
					query += "ExternalKey, AliasName, GUID, SyncVersion, LastSyncVersion, SyncUser, HeartRateDevice, IsImportedUser,";
					query += "FunctionalThresholdPowerErgo,FunctionalThresholdPowerCross,FunctionalThresholdPowerRower,PortalPassword2,";
					query += "SpeedUnitCross,SpeedUnitTreadmill,SpeedUnitRower, ImageData, IncErgoPower, IncCrossPower, IncSpeed,HeartRateDeviceAsSingleSource,ThemeID FROM User";

					// loadUser reads the current row of ds, so this column list and loadUser must
					// agree on which field sits at which position.
					SQLDataSet ds = sqlCon.SelectQuery(query);
					if (ds != null) {
						while (!ds.Eof()) {
							// A row that fails to load is skipped, and NextRow still advances, so
							// one bad user does not stop the rest.
							try {
								User user = new User(this);
								loadUser(ref user, ds);
								users.Add(user);
							} catch (Exception) {
							}
							ds.NextRow();
						}
						ds.Dispose();
					}
				} catch (Exception ) {
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
			return users;
		}

		/// <summary>
		/// Returns the number of rows in User, or 0 when the database is closed, the query returns
		/// nothing or an exception is caught.
		/// </summary>
		public int getUserCount()
		{
			int count = 0;
			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					SQLDataSet ds = sqlCon.SelectQuery("SELECT COUNT(*) FROM User");
					if (ds != null) {
						if (!ds.Eof()) {
							count = ds.GetIntField(0);
						}
						ds.Dispose();
					}
				} catch (Exception ) {
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
			return count;
		}


		public UserGroup getRoot()
		{
			return getRoot("");
		}

		/// <summary>
		/// Builds an in-memory group that stands for the top of the user tree and is not read from
		/// the database: ID -1, ParentID -1. A null or empty name falls back to a fixed default
		/// label.
		/// </summary>
		public UserGroup getRoot(String name)
		{
			UserGroup ug = new UserGroup(this);
			ug.ID = -1;
			if (name != null && name != "") {
				ug.Name = name;
			} else {
				ug.Name = "Benutzer";
			}
			ug.ParentID = -1;
			return ug;
		}
		public UserGroup getImportRoot()
		{
			return getImportRoot("");
		}
		/// <summary>
		/// Like getRoot, but for imported users, with ID -2 so it can be told apart from the normal
		/// root. The default label is LABEL_IMPORTED_USERS.
		/// </summary>
		public UserGroup getImportRoot(String name)
		{
			UserGroup ug = new UserGroup(this);
			ug.ID = -2;
			if (name != null && name != "") {
				ug.Name = name;
			} else {
				ug.Name = DB.LABEL_IMPORTED_USERS;
			}
			ug.ParentID = -1;
			return ug;
		}

		/// <summary>
		/// Sets ExternalKey to an empty string on every user that currently has extKey.
		/// </summary>
		public void clearExternalKey(String extKey)
		{
			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					SQLPreparedCommand q = sqlCon.PrepareCommand("UPDATE User SET ExternalKey = '' WHERE ExternalKey = ?");
					if (q != null) {
						q.BindTextValue(0, extKey);
						q.Execute();
						q.Dispose();
					}
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Counts the users holding extKey and reports whether there is at least one; returns false
		/// when the database is closed.
		/// </summary>
		public bool IsExternalKeyInUse(String extKey)
		{
			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					int n = 0;
					SQLPreparedCommand q = sqlCon.PrepareCommand("SELECT COUNT(*) FROM User WHERE ExternalKey = ?");
					if (q != null) {
						q.BindTextValue(0, extKey);
						SQLDataSet ds = q.ExecuteWR();
						if (ds != null) {
							if (!ds.Eof()) {
								n = ds.GetIntField(0);
							}
							ds.Dispose();
						}
						q.Dispose();
					}
					// Returning inside the try still runs the finally block, so the mutex is
					// released on this path too.
					if (n > 0)
						return true;
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes the language strings first and the tracks only if that succeeded. Returns false
		/// if either delete fails or the database is closed.
		/// </summary>
		public bool clearTrackIndex()
		{
			bool res = execQuery("DELETE FROM TrackLangStrings;");
			if (res)
				res = execQuery("DELETE FROM Tracks;");
			return res;
		}

		public bool clearTrainingStats()
		{
			return execQuery("DELETE FROM TrainingStats;");
		}

		/// <summary>
		/// Resets the sync counters on every user and training and drops every track sync row. Each
		/// statement runs even if an earlier one failed, and each failure is passed to writeLog
		/// separately.
		/// </summary>
		public void clearSyncStatus()
		{
			if (execQuery("UPDATE User SET SyncVersion = 0, LastSyncVersion = 0, SyncUser = 0;") == false) {
				writeLog("Failed to reset user sync status");
			}

			if (execQuery("UPDATE Training SET SyncVersion = 0;") == false) {
				writeLog("Failed to reset Training sync status");
			}

			if (execQuery("DELETE FROM TrackSync;") == false) {
				writeLog("Failed to delete track sync status");
			}
		}

		/// <summary>
		/// Same reset limited to one user, and it also clears that user's DeleteTrainingQueue rows.
		/// The results of the four statements are not checked.
		/// </summary>
		public void clearSyncStatus(int userID)
		{
			execQuery("UPDATE User SET SyncVersion = 0, LastSyncVersion = 0, SyncUser = 0 WHERE ID = " + userID);
			execQuery("UPDATE Training SET SyncVersion = 0 WHERE PID = " + userID);
			execQuery("DELETE FROM TrackSync WHERE PID = " + userID);
			execQuery("DELETE FROM DeleteTrainingQueue WHERE PID = " + userID);
		}

		/// <summary>
		/// Marks the track for deletion and puts it on the queue; nothing is written to the
		/// database here.
		/// </summary>
		public void deletePortalTrackAsync(PortalTrack track)
		{
			track.Operation = QueueObject.QueueOperation.qoDelete;
			enqueue(track);
		}

		public void updatePortalTrackAsync(PortalTrack track)
		{
			track.Operation = QueueObject.QueueOperation.qoUpdate;
			enqueue(track);
		}


		public void insertPortalTrackAsync(PortalTrack track)
		{
			track.Operation = QueueObject.QueueOperation.qoInsert;
			enqueue(track);
		}
		/// <summary>
		/// True while queue still holds objects waiting to be processed.
		/// </summary>
		public bool HasWork
		{
			get{ return hasWork(); }
		}

		/// <summary>
		/// Runs one SQL statement under sqlConMutex and returns the result of ExecCommand. An
		/// exception is passed to writeLog together with the query, and the method returns false,
		/// as it also does when the database is closed.
		/// </summary>
		internal bool execQuery(String query)
		{
			if (isOpen()) {
				try {
					sqlConMutex.WaitOne();
					return sqlCon.ExecCommand(query);
				} catch (Exception ex) {
					writeLog("Error: " + ex.Message, query);
				}finally{
					sqlConMutex.ReleaseMutex();
				}
			}
			return false;
		}

		internal bool hasWork()
		{
			return queue.Count > 0;
		}

		private bool copyTable(DB source, DB target, String name, String[] columns)
		{
			return false;
		}

		/// <summary>
		/// Forwards to the two-argument overload with an empty query.
		/// </summary>
		private void writeLog(String line)
		{
			writeLog(line, "");
		}

		private void writeLog(String line, String query)
		{

		}

		private void enqueue(QueueObject obj)
		{
			queue.Enqueue(obj);
		}

		/// <summary>
		/// Queues a raw SQL statement only when the database is open and the text is neither null
		/// nor empty; WantTX is stored on the queued object with it.
		/// </summary>
		private void enqueueQuery(String query, bool wantTX)
		{
			if (isOpen()) {
				if (query != null && query != "") {
					QueryQueueObject qo = new QueryQueueObject(query);
					qo.WantTX = wantTX;
					queue.Enqueue(qo);
				}
			}
		}

		/// <summary>
		/// Queues with WantTX set to true.
		/// </summary>
		private void enqueueQuery(String query)
		{
			enqueueQuery(query, true);
		}

		/// <summary>
		/// Gives every user whose GUID is NULL or empty a new random GUID. It checks neither
		/// isOpen() nor sqlConMutex itself.
		/// </summary>
		private void updateUserGUID()
		{
			try {
				List<long> list = new List<long>();
				// All matching IDs are read and the data set disposed before any UPDATE runs, so
				// reading and writing the same table never overlap.
				SQLDataSet ds = sqlCon.SelectQuery("SELECT ID FROM User WHERE GUID IS NULL OR GUID = ''");
				if (ds != null) {
					while (!ds.Eof()) {
						list.Add(ds.GetInt64Field(0));
						ds.NextRow();
					}
					ds.Dispose();
				}

				SQLPreparedCommand q = sqlCon.PrepareCommand("UPDATE User SET GUID = ? WHERE ID = ?");
				if (q != null) {
					foreach (long id in list) {
						q.Reset();
						// Guid.NewGuid().ToString() yields the 36-character hyphenated form, a
						// different value for each row.
						q.BindTextValue(0, Guid.NewGuid().ToString());
						q.BindInt64Value(1, id);
						q.Execute();
					}
					q.Dispose();
				}

			} catch (Exception ex) {
				// An exception stops the loop; rows already updated keep their new GUIDs, and the
				// rest stay empty until the next run.
				writeLog(ex.Message);
			}
		}

		/// <summary>
		/// Same two-phase fill as updateUserGUID, applied to Training rows with a NULL or empty
		/// GUID.
		/// </summary>
		private void updateTrainingGUID()
		{
			try {
				List<long> list = new List<long>();
				SQLDataSet ds = sqlCon.SelectQuery("SELECT ID FROM Training WHERE GUID IS NULL OR GUID = ''");
				if (ds != null) {
					while (!ds.Eof()) {
						list.Add(ds.GetInt64Field(0));
						ds.NextRow();
					}
					ds.Dispose();
				}


				SQLPreparedCommand q = sqlCon.PrepareCommand("UPDATE Training SET GUID = ? WHERE ID = ?");
				if (q != null) {
					foreach (long id in list) {
						q.Reset();
						q.BindTextValue(0, Guid.NewGuid().ToString());
						q.BindInt64Value(1, id);
						q.Execute();
					}
					q.Dispose();
				}
			} catch (Exception ex) {
				writeLog(ex.Message);
			}
		}

	}
}
