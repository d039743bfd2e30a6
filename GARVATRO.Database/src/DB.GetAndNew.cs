/*
 * Reads course progress, tracks, users and colour themes from the local SQL database into model
 * objects, and writes new trainings, users, user groups, course progress records and tracks. Each
 * database method first checks isOpen() and then holds sqlConMutex for the whole prepare, bind,
 * execute and read sequence, releasing it in a finally block. Because the command and the result
 * set share the one connection, the mutex has to be held for all of that sequence. Lookups report
 * "not found" through an ID of -1 or a null or empty result rather than an exception, and inserts
 * copy the generated row id back into the object. Training data rows are not written here: they
 * are tagged with an operation and handed to the class's queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using PELLERIX.DAL;
using WMGeo;

namespace GARVATRO.Database
{
	public partial class DB : IDisposable
	{
        #region "GET METHODS"
		/// <summary>
		/// Fills the caller's CourseInfo from the CourseInfo row with the given ID. Only the first
		/// matching row is read, and each column is copied only when it is not NULL, so a NULL
		/// column leaves that field as it was. Exceptions from the query are not caught here; they
		/// reach the caller once the finally block has released the mutex.
		/// </summary>
		public void getInfo(int id, ref CourseInfo info)
		{
			if (this.isOpen() == true)
			{
				try
				{
					this.sqlConMutex.WaitOne();

					// This is preset before the query so that a missing row, a closed result set
					// or a failed prepare all leave info.ID at -1, which callers can test for "not
					// found".
					info.ID = -1;

					SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT ID, User, CourseID, LastUse, Finished, LastPoint, LastTime, LastTraining, LastUseUTC "
															+ "FROM CourseInfo WHERE ID = ?");
					if (cmd != null)
					{
						cmd.BindIntValue(0, id);
						SQLDataSet rs = cmd.ExecuteWR();
						if (rs != null)
						{
							if (!rs.Eof())
							{
								if (!rs.IsDBNull(0))
									info.ID = rs.GetIntField(0);

								if (!rs.IsDBNull(1))
									info.ParentID = rs.GetIntField(1);

								if (!rs.IsDBNull(2))
									info.CourseID = rs.GetTextField(2);

								if (!rs.IsDBNull(3))
									info.setLastUseRaw(Convert.ToDateTime(rs.GetTextField(3)));

								if (!rs.IsDBNull(4))
									info.Finished = (rs.GetIntField(4) == 1)?true:false;

								if (!rs.IsDBNull(5))
									info.LastPoint = rs.GetIntField(5);

								if (!rs.IsDBNull(6))
									info.LastTime = rs.GetIntField(6);

								if (!rs.IsDBNull(7))
									info.LastTrainingID = rs.GetIntField(7);
								// Rows with no LastUseUTC value still get one, taken by converting
								// the LastUse that was just loaded to universal time. Rows
								// inserted by newInfo never write this column, so they depend on
								// this fallback.
								if (!rs.IsDBNull(8))
									info.setLastUseUTCRaw(Convert.ToDateTime(rs.GetTextField(8)));
								else
									info.setLastUseUTCRaw(info.LastUse.ToUniversalTime());
							}

							// The result set is disposed before the command that produced it, and
							// both are disposed while the mutex is still held.
							rs.Dispose();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}

			}

		}

		/// <summary>
		/// Same column mapping as getInfo, but the lookup uses the pair of course ID and user ID,
		/// and a null info is skipped instead of dereferenced. Unlike getInfo, info.ID is not
		/// preset, so when no row matches, info keeps every value it had before, including its ID.
		/// Only the first matching row is used.
		/// </summary>
		public void getInfoByCourseAndUser(string courseID ,int userID, ref CourseInfo info)
		{
			if (this.isOpen() == true && info != null)
			{

				try
				{
					this.sqlConMutex.WaitOne();

					SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT ID, User, CourseID, LastUse, Finished, LastPoint, LastTime, LastTraining, LastUseUTC "
															+ "FROM CourseInfo WHERE CourseID = ? AND User = ?");
					if (cmd != null)
					{
						cmd.BindTextValue(0, courseID);
						cmd.BindIntValue(1, userID);
						SQLDataSet rs = cmd.ExecuteWR();
						if (rs != null)
						{
							if (!rs.Eof())
							{
								if (!rs.IsDBNull(0))
									info.ID = rs.GetIntField(0);

								if (!rs.IsDBNull(1))
									info.ParentID = rs.GetIntField(1);

								if (!rs.IsDBNull(2))
									info.CourseID = rs.GetTextField(2);

								if (!rs.IsDBNull(3))
									info.setLastUseRaw(Convert.ToDateTime(rs.GetTextField(3)));

								if (!rs.IsDBNull(4))
									info.Finished = (rs.GetIntField(4) == 1)?true:false;

								if (!rs.IsDBNull(5))
									info.LastPoint = rs.GetIntField(5);

								if (!rs.IsDBNull(6))
									info.LastTime = rs.GetIntField(6);

								if (!rs.IsDBNull(7))
									info.LastTrainingID = rs.GetIntField(7);

								if (!rs.IsDBNull(8))
									info.setLastUseUTCRaw(Convert.ToDateTime(rs.GetTextField(8)));
								else
									info.setLastUseUTCRaw(info.LastUse.ToUniversalTime());
							}

							rs.Dispose();
						}

						cmd.Dispose();
					}
				}
				catch (Exception ex)
				{
				    ex.ToString();
					// Any failure while querying or converting, such as a LastUse text that
					// Convert.ToDateTime cannot parse, is swallowed and reported only by setting
					// the ID to -1. Fields copied before the failure keep their new values.
					info.ID = -1;
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}					 
			}

		}

        /// <summary>
        /// gets a track by the database id
        /// </summary>
        /// <param name="id">the track id</param>
        /// <param name="track">the track object</param>
		public void getTrack(long id, ref Track track)
		{
			// Like the other track getters, this presets TrackID to -1 and leaves the column
			// mapping to loadTrack. The select list here must therefore stay in the column order
			// loadTrack reads, and identical to the lists in getTrackByCourseID and
			// getTrackByGUID.
			if (this.isOpen() == true)
			{
				try
				{
					this.sqlConMutex.WaitOne();

					track.TrackID = -1;

					SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT TrackID, CourseID, UserID, Name, Type, Length, Comment1, Comment2, "
															+ "FilePath, StartX, StartY, Modified, OnlineCourse, VirtualDirectory, Customizable, HasRLV, "
															+ "Country, MinGrade, MaxGrade, HeightDiff, HeightUp,HeightDown, GUID, RLVVideoName FROM Tracks WHERE TrackID = ?");
					if (cmd != null)
					{
						// Only the first row is passed to loadTrack; TrackID stays -1 if there is
						// none.
						cmd.BindInt64Value(0, id);
						SQLDataSet rs = cmd.ExecuteWR();
						if (rs != null)
						{
							if (!rs.Eof())
							{
								loadTrack(ref track, rs);
							}

							rs.Dispose();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}

			}

		}

        /// <summary>
        /// gets a track by the course id
        /// </summary>
        /// <param name="id">the courseid</param>
        /// <param name="track">the track object</param>
		public void getTrackByCourseID(ulong id, ref Track track)
		{
			// Looks up the track whose CourseID column matches, using the same select list and
			// loadTrack mapping as getTrack.
			if (this.isOpen() == true)
			{
				try
				{
					this.sqlConMutex.WaitOne();

					track.TrackID = -1;

					SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT TrackID, CourseID, UserID, Name, Type, Length, Comment1, Comment2, "
															+ "FilePath, StartX, StartY, Modified, OnlineCourse, VirtualDirectory, Customizable, HasRLV, "
															+ "Country, MinGrade, MaxGrade, HeightDiff, HeightUp,HeightDown, GUID, RLVVideoName FROM Tracks WHERE CourseID = ?");
					if (cmd != null)
					{
						// The conversion to long keeps the 64-bit pattern in an unchecked context,
						// so a course id above long.MaxValue binds as a negative number. newTrack
						// stores CourseID with BindUInt64Value instead.
						cmd.BindInt64Value(0, (long)id);
						SQLDataSet rs = cmd.ExecuteWR();
						if (rs != null)
						{
							if (!rs.Eof())
							{
                                loadTrack(ref track, rs);
							}

							rs.Dispose();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}

			}
		}

        /// <summary>
        /// gets a track by guid
        /// </summary>
        /// <param name="guid">the guid</param>
        /// <param name="track">the track</param>
		public void getTrackByGUID(string guid, ref Track track)
		{
			// Finds a track by its GUID text. The text is bound as-is, so whether the match is
			// case-sensitive depends on the database's text comparison.
			if (this.isOpen() == true)
			{
				try
				{
					this.sqlConMutex.WaitOne();

					track.TrackID = -1;

					SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT TrackID, CourseID, UserID, Name, Type, Length, Comment1, Comment2, "
															+ "FilePath, StartX, StartY, Modified, OnlineCourse, VirtualDirectory, Customizable, HasRLV, "
															+ "Country, MinGrade, MaxGrade, HeightDiff, HeightUp,HeightDown, GUID, RLVVideoName FROM Tracks WHERE GUID = ?");
					if (cmd != null)
					{
						cmd.BindTextValue(0, guid);
						SQLDataSet rs = cmd.ExecuteWR();
						if (rs != null)
						{
							if (!rs.Eof())
							{
                                loadTrack(ref track, rs);
							}

							rs.Dispose();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}

			}

		}

        /// <summary>
        /// Returns every user whose PID equals the given group ID, in the order the database
        /// returns them. The list is empty, never null, when the database is closed or nothing
        /// matches.
        /// </summary>
        public List<User> getUsers(int groupID)
        {
            List<User> users = new List<User>();
            if (isOpen() == true)
            {
                try
                {
                    this.sqlConMutex.WaitOne();

                    //loading all users of groupID
                    string query = "SELECT ID, Name, PID, Birthday, City, EnergyUnit,ExportDir,Firstname,";
                    query += "Gender,Height,MemorySlot,Password,RouteUnit,Street,Weight,";
                    query += "LimitPower, LimitPulse, realisticCalculation, PowerFactor, LimitSpeed, FolderName, ";
                    query += "MinLimitPower, EnableGradeFromPitchCross, PortalUsername, PortalPassword, ";
                    query += "GearSet, UseAutoGear, MaxAutoGearPower, LimitPowerCross, ";
                    query += "realisticCalculationCross, PowerFactorCross, MinLimitPowerCross, UseAutoGearCross, ";
                    query += "MaxAutoGearPowerCross, MaxPulse, SpeedUnit, WeightInputReminder, SportType, IdlePulse, ";
                    query += "ExternalKey, AliasName, GUID, SyncVersion, LastSyncVersion, SyncUser, HeartRateDevice, IsImportedUser,";
                    query += "FunctionalThresholdPowerErgo,FunctionalThresholdPowerCross,FunctionalThresholdPowerRower,PortalPassword2, ";
                    query += "SpeedUnitCross, SpeedUnitTreadmill, SpeedUnitRower, ImageData, IncErgoPower, IncCrossPower, IncSpeed,HeartRateDeviceAsSingleSource,ThemeID FROM User WHERE PID = ?";
                    // The column order of this query is the order loadUser reads from the row, so
                    // a column added here must also be read at the same position there.
                    SQLPreparedCommand cmd = this.sqlCon.PrepareCommand(query);
                    if (cmd != null)
                    {
                        cmd.BindIntValue(0, groupID);
                        SQLDataSet rs = cmd.ExecuteWR();
                        if (rs != null)
                        {
                            while (!rs.Eof())
                            {
                                // A row that loadUser cannot convert is skipped rather than
                                // aborting the whole list. NextRow sits outside the try so the
                                // loop still advances past the bad row.
                                try
                                {
                                    User user = new User(this);
                                    loadUser(ref user, rs);
                                    users.Add(user);
                                }
                                catch(Exception ex)
                                {
                                    ex.ToString();
                                }
                                rs.NextRow();
                            }

                            rs.Dispose();
                        }

                        cmd.Dispose();
                    }
                }
                finally
                {
                    this.sqlConMutex.ReleaseMutex();
                }
            }
            return users;
        }

        /// <summary>
        /// Returns the theme with the given ID together with its colours, or null when the database
        /// is closed or no theme row exists. Two queries run under one mutex hold: first the Themes
        /// row, then all ThemeColors rows whose PID is the theme's ID.
        /// </summary>
        public Theme getTheme(long id)
        {
            Theme theme = null;

            if (isOpen() == true)
            {
                try
                {
                    this.sqlConMutex.WaitOne();

                    SQLPreparedCommand cmd = this.sqlCon.PrepareCommand("SELECT ID,Name FROM Themes WHERE ID = ?");
                    if (cmd != null)
                    {
                        // Reset is called before binding; getThemes() depends on the same call
                        // when it reuses one command for many themes.
                        cmd.Reset();
                        cmd.BindInt64Value(0, id);

                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            if (!ds.Eof())
                            {
                                theme = new Theme(this);
                                theme.ID = ds.GetInt64Field(0);
                                theme.Name = ds.GetTextField(1);

                                ds.NextRow();
                            }

                            ds.Dispose();
                        }

                        cmd.Dispose();
                    }

                    // The colour query only runs when a theme row was found, so a missing theme
                    // returns null rather than an empty theme.
                    if (theme != null)
                    {
                        cmd = this.sqlCon.PrepareCommand("SELECT ID,PID,Name,Color FROM ThemeColors WHERE PID = ?");
                        if (cmd != null)
                        {
                            cmd.Reset();
                            cmd.BindInt64Value(0, theme.ID);

                            SQLDataSet ds = cmd.ExecuteWR();
                            if (ds != null)
                            {
                                while(!ds.Eof())
                                {
                                    ThemeColor color = new ThemeColor();
                                    color.ID = ds.GetInt64Field(0);
                                    color.PID = ds.GetInt64Field(1);
                                    color.Name = ds.GetTextField(2);
                                    // Colours are read as 64-bit integers and cast to uint, which
                                    // keeps only the low 32 bits of the stored value.
                                    color.Color = (uint)ds.GetInt64Field(3);

                                    theme.Colors.Add(color);

                                    ds.NextRow();
                                }

                                ds.Dispose();
                            }

                            cmd.Dispose();
                        }

                    }
                }
                finally
                {
                    this.sqlConMutex.ReleaseMutex();
                }
            }

            return theme;
        }

        /// <summary>
        /// The themes of one format version (Theme.Version).
        /// </summary>
        public List<Theme> getThemes(int version)
        {
            List<long> ids = new List<long>();
            if (isOpen() == true)
            {
                try
                {
                    this.sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = this.sqlCon.PrepareCommand("SELECT ID FROM Themes WHERE Version = ?");
                    if (cmd != null)
                    {
                        cmd.Reset();
                        cmd.BindIntValue(0, version);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            while (!ds.Eof())
                            {
                                ids.Add(ds.GetInt64Field(0));
                                ds.NextRow();
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    this.sqlConMutex.ReleaseMutex();
                }
            }
            // This call comes after the finally block has released the mutex, and getThemes()
            // takes the mutex again for its own queries. The filter uses List.Contains, so it
            // compares every loaded theme against the whole ID list. When the database is closed,
            // both lists are empty and the result is empty.
            List<Theme> themes = getThemes().FindAll(t => ids.Contains(t.ID));
            foreach (Theme t in themes)
            {
                // getThemes() does not read the Version column, so the version is copied onto each
                // result from the argument that selected it.
                t.Version = version;
            }
            return themes;
        }

        /// <summary>
        /// Loads all themes and then their colours. The theme rows are read completely, and their
        /// result set disposed, before one prepared colour query is re-run for each theme, so only
        /// one result set is open at a time. The list is empty when the database is closed or holds
        /// no themes.
        /// </summary>
        public List<Theme> getThemes()
        {
            List<Theme> themes = new List<Theme>();

            if (isOpen() == true)
            {
                try
                {
                    this.sqlConMutex.WaitOne();

                    SQLDataSet ds = this.sqlCon.SelectQuery("SELECT ID,Name FROM Themes");
                    if (ds != null)
                    {
                        while(!ds.Eof())
                        {
                            Theme theme = new Theme(this);
                            theme.ID = ds.GetInt64Field(0);
                            theme.Name = ds.GetTextField(1);
                            themes.Add(theme);

                            ds.NextRow();
                        }

                        ds.Dispose();
                    }

                    SQLPreparedCommand cmd = this.sqlCon.PrepareCommand("SELECT ID,PID,Name,Color FROM ThemeColors WHERE PID = ?");
                    if (cmd != null)
                    {
                        foreach (Theme theme in themes)
                        {
                            // The same command is reused for every theme, so Reset must come
                            // before each new binding; otherwise the next execution would not
                            // start from a fresh state.
                            cmd.Reset();
                            cmd.BindInt64Value(0, theme.ID);

                            ds = cmd.ExecuteWR();
                            if (ds != null)
                            {
                                while (!ds.Eof())
                                {
                                    ThemeColor color = new ThemeColor();
                                    color.ID = ds.GetInt64Field(0);
                                    color.PID = ds.GetInt64Field(1);
                                    color.Name = ds.GetTextField(2);
                                    color.Color = (uint)ds.GetInt64Field(3);

                                    theme.Colors.Add(color);

                                    ds.NextRow();
                                }

                                ds.Dispose();
                            }
                        }

                        cmd.Dispose();
                    }
                }
                finally
                {
                    this.sqlConMutex.ReleaseMutex();
                }
            }

            return themes;
        }
        #endregion

        #region "NEW METHODS"
		/// <summary>
		/// Inserts one Training row and writes the generated row id into training.ID. The ID is
		/// preset to -1 so that a failed prepare or execute leaves -1. If the database is closed,
		/// the ID is left untouched.
		/// </summary>
		public void newTraining(Training training)
		{
			if (this.isOpen() == true)
			{
                training.ID = -1;

				try
				{
					this.sqlConMutex.WaitOne();

					
					// Each placeholder's position is the index used in the Bind call below, so a
					// column inserted into this list shifts every later index by one.
					string sql = "INSERT INTO Training (PID, Created, Distance, Duration, EnergyUse, Name, DeviceID, CourseID, ";
					sql += "CourseType, WithPWC, StepHeight, StepWidth, TargetPulse, MaxPulse, ResultMode, PWCResult, UserWeight, ";
					sql += "UserAge, RecoveryAvailable, RecoveryStartPulse, RecoveryEndPulse, RecoveryDifference, RecoveryNote, ";
					sql += "realisticCalculation, PowerFactor, UseGeoCoord, GearSet, UseAutoPower, RaceDatabaseID, StartPosition, ";
					sql += "TargetPosition, WithIPN, SoftwareVersion, UploadedToTalvaTix, DeviceKI, DeviceCA, CreatedUTC, DeviceSN, ";
					sql += "DeviceVE, GUID, SyncVersion, Strokes,FunctionalThresholdPower,FunctionalThresholdPowerTest,RLVSpeedFactor, ";
                    sql += "HeadwindDirection,HeadwindSpeed,RouteStartPointID,RouteEndPointID) VALUES (";
                    sql += "?, ?, ?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ?, ";					
					sql += "?, ?, ?, ?)";
					SQLPreparedCommand cmd = this.sqlCon.PrepareCommand(sql);
					if (cmd != null)
					{
						cmd.BindIntValue(0, training.ParentID);
						// Dates are stored as text in the "yyyy-MM-dd HH:mm:ss" layout, the same
						// layout newInfo and newTrack use.
						cmd.BindTextValue(1, training.Created.ToString("yyyy-MM-dd HH:mm:ss"));
						cmd.BindDoubleValue(2, training.Distance);
						cmd.BindIntValue(3, training.Duration);
						cmd.BindDoubleValue(4, training.EnergyUse);
						cmd.BindTextValue(5, training.Name);						
						cmd.BindIntValue(6, training.DeviceID);						
						cmd.BindTextValue(7, training.CourseID);
						cmd.BindIntValue(8, (int)training.CourseType);	
						// Booleans are stored as the integers 1 and 0; readers such as getInfo
						// treat only 1 as true.
						cmd.BindIntValue(9, (training.WithPWC)?1:0);
						cmd.BindIntValue(10, training.StepHeight);
						cmd.BindIntValue(11, training.StepWidth);						
						cmd.BindIntValue(12, training.TargetPulse);
						cmd.BindIntValue(13, training.MaxPulse);
						cmd.BindIntValue(14, (int)training.ResultMode);
						cmd.BindDoubleValue(15, training.PWCResult);
						cmd.BindDoubleValue(16, training.UserWeight);
						cmd.BindIntValue(17, training.UserAge);
						cmd.BindIntValue(18, (training.HasRecoveryValues)?1:0);
						cmd.BindIntValue(19, training.RecoveryStart);
						cmd.BindIntValue(20, training.RecoveryEnd);
						cmd.BindIntValue(21, training.RecoveryDiff);
						cmd.BindDoubleValue(22, training.RecoveryNote);
						cmd.BindIntValue(23, (training.RealisticCalculation)?1:0);
						cmd.BindIntValue(24, training.PowerFactor);
						cmd.BindIntValue(25, (training.UseGeoCoord)?1:0);
						cmd.BindIntValue(26, (int)training.GearSet);
						cmd.BindIntValue(27, (training.UseAutoPower)?1:0);
						cmd.BindInt64Value(28, training.RaceDatabaseID);
						cmd.BindDoubleValue(29, training.StartPosition);
						cmd.BindDoubleValue(30, training.TargetPosition);
						cmd.BindIntValue(31, (training.WithIPN)?1:0);
						cmd.BindIntValue(32, training.SoftwareVersion);
						cmd.BindIntValue(33, (training.UploadedToTalvaTix)?1:0);
						cmd.BindTextValue(34, training.DeviceKI);
						cmd.BindTextValue(35, training.DeviceCA);
						cmd.BindTextValue(36, training.CreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));						
						cmd.BindTextValue(37, training.DeviceSN);
						cmd.BindIntValue(38, training.DeviceVE);
						cmd.BindTextValue(39, training.GUID);
						cmd.BindInt64Value(40,training.SyncVersion);
						cmd.BindIntValue(41, training.Strokes);
						cmd.BindIntValue(42, training.FunctionalThresholdPower);
						cmd.BindIntValue(43, (training.FunctionalThresholdPowerTest)?1:0);
						cmd.BindDoubleValue(44, training.RLVSpeedFactor);

                        cmd.BindDoubleValue(45, training.HeadwindDirection);
                        cmd.BindDoubleValue(46, training.HeadwindSpeed);
                        cmd.BindIntValue(47, training.RouteStartPointID);
                        cmd.BindIntValue(48, training.RouteEndPointID);

                        if (cmd.Execute() == true)
                        {
                            // GetInsertID returns a 64-bit value; the cast to int keeps only its
                            // low 32 bits.
                            training.ID = (int)cmd.GetInsertID();
                        }
                        cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}
			}

		}

		/// <summary>
		/// Adds a user after deriving a folder name that is unique among all existing users. The
		/// folder name is the user's Name with every character outside ASCII 0-9, A-Z and a-z
		/// removed. On a case-insensitive clash, a counter is appended to the original Name and the
		/// result is stripped again, repeating until the name is unused. A user whose GUID already
		/// exists is not inserted.
		/// </summary>
		public void newUser(User user)
		{
			if (this.isOpen() == true)
			{
				string folderName = user.Name;
				int i = 0;

				while(i < folderName.Length)
				{			 				
					// The test keeps only ASCII digits and letters. For example, "Anne-Marie Ö"
					// becomes "AnneMarie", and a name made only of symbols becomes an empty
					// string.
					if ((folderName[i] < '0') || (folderName[i] > '9' && folderName[i] < 'A') || (folderName[i] > 'Z' && folderName[i] < 'a') || (folderName[i] > 'z'))
					{
						// When a character is removed, i is not advanced, because the next
						// character has moved into position i.
						folderName = folderName.Remove(i, 1);
					}
					else
					{
						i++;
					}
				}

				//check for user folder name
				List<User> alreadyExistingUsers = this.getAllUsers();
				bool alreadyExists = false;
				int counter = 0;
				do
				{
					alreadyExists = false;

					//is the name already in use?
					for (int f = 0; f < alreadyExistingUsers.Count; f++)
					{
						// The comparison ignores case, so "annemarie" and "AnneMarie" count as the
						// same folder.
						if (string.Compare(alreadyExistingUsers[f].FolderName, folderName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							alreadyExists = true;
							break;
						}
					}

					if (alreadyExists == true)
					{
						//try name plus number							
						counter++;
						// The counter goes onto the unstripped Name and the result is stripped
						// again. For example, if "AnneMarie" is taken, "Anne-Marie Ö1" yields
						// "AnneMarie1"; if that is taken too, the next candidate is "AnneMarie2".
						folderName = user.Name + counter.ToString();

						i = 0;
						while(i < folderName.Length)
						{
							if ((folderName[i] < '0') || (folderName[i] > '9' && folderName[i] < 'A') || (folderName[i] > 'Z' && folderName[i] < 'a') || (folderName[i] > 'z'))
							{
								folderName = folderName.Remove(i, 1);
							}
							else
							{
								i++;
							}
						}							
					}

				} 
				while (alreadyExists == true);

				// FolderName is assigned and ID reset to -1 before the GUID check. A duplicate
				// GUID therefore returns with the new folder name set, the ID at -1 and no row
				// written.
				user.FolderName = folderName;
				user.ID = -1;

				foreach (User existingUser in alreadyExistingUsers)
				{
					if (existingUser.GUID == user.GUID)
					{
						return;
					}
				}

				try
				{
					this.sqlConMutex.WaitOne();               

                    string sql = "INSERT INTO User (PID, Name, FirstName, City, Street, Birthday, ";
                    sql += "EnergyUnit, ExportDir, Gender, Height, MemorySlot, Password, RouteUnit, Weight, ";
                    sql += "LimitPower, LimitPulse, realisticCalculation, PowerFactor, LimitSpeed, ";
                    sql += "FolderName, MinLimitPower, EnableGradeFromPitchCross, PortalUsername, PortalPassword, ";
                    sql += "GearSet, UseAutoGear, MaxAutoGearPower, LimitPowerCross, realisticCalculationCross, ";
                    sql += "PowerFactorCross, MinLimitPowerCross, UseAutoGearCross, MaxAutoGearPowerCross, MaxPulse, SpeedUnit, WeightInputReminder, ";
                    sql += "SportType, IdlePulse, ExternalKey, AliasName,GUID,SyncVersion,LastSyncVersion, SyncUser, HeartRateDevice, IsImportedUser,";
                    sql += "FunctionalThresholdPowerErgo,FunctionalThresholdPowerCross,FunctionalThresholdPowerRower,PortalPassword2, ";
                    sql += "SpeedUnitCross, SpeedUnitTreadmill, SpeedUnitRower, ImageData, IncErgoPower, IncCrossPower, IncSpeed,HeartRateDeviceAsSingleSource,ThemeID) VALUES (";
                    sql += "?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ?, ";
					sql += "?, ?, ?, ?, ?, ?, ?, ?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

					SQLPreparedCommand cmd = this.sqlCon.PrepareCommand(sql);
					if (cmd != null)
					{
						cmd.BindIntValue(0, user.ParentID);
						cmd.BindTextValue(1, user.Name);
						cmd.BindTextValue(2, user.FirstName);
						cmd.BindTextValue(3, user.City);
						cmd.BindTextValue(4, user.Street);
						cmd.BindTextValue(5, user.Birthday.ToString("yyyy-MM-dd"));
						cmd.BindIntValue(6, (int)user.EnergyUnit);
						cmd.BindTextValue(7, user.ExportDir);
						cmd.BindIntValue(8, (int)user.Gender);
						cmd.BindDoubleValue(9, user.Height);
						cmd.BindIntValue(10, (int)user.MemorySlot);
						// The password is written through getPasswordDB rather than from a
						// property.
						cmd.BindTextValue(11, user.getPasswordDB());
						cmd.BindIntValue(12, (int)user.RouteUnit);
						cmd.BindDoubleValue(13, user.Weight);
						cmd.BindIntValue(14, user.LimitPower);
						cmd.BindIntValue(15, user.LimitPulse);
						// Both realistic-calculation columns (this one and index 28) are always
						// stored as 1, whatever the user object holds.
						cmd.BindIntValue(16, 1); // realisticCalc
						cmd.BindIntValue(17, user.PowerFactor);
						cmd.BindIntValue(18, user.LimitSpeed);
						cmd.BindTextValue(19, user.FolderName);
						cmd.BindIntValue(20, user.MinLimitPower);
						cmd.BindIntValue(21, (user.EnableGradeFromPitchCross)?1:0);
						cmd.BindTextValue(22, user.PortalUsername);
						cmd.BindTextValue(23, user.PortalPassword);
						cmd.BindIntValue(24, (int)user.GearSet);
						cmd.BindIntValue(25, (user.UseAutoGear)?1:0);
						cmd.BindIntValue(26, user.MaxPowerAutoGear);
						cmd.BindIntValue(27, user.LimitPowerCross);
						cmd.BindIntValue(28, 1); // realisticCalcCross
						cmd.BindIntValue(29, user.PowerFactorCross);
						cmd.BindIntValue(30, user.MinLimitPowerCross);
						cmd.BindIntValue(31, (user.UseAutoGearCross)?1:0);
						cmd.BindIntValue(32, user.MaxAutoGearPowerCross);
						cmd.BindIntValue(33, user.CustomMaxPulse);
						cmd.BindIntValue(34, (int)user.SpeedUnit);
						cmd.BindIntValue(35, user.WeightInputReminder);
						cmd.BindIntValue(36, (int)user.SportType);
						cmd.BindIntValue(37, user.IdlePulse);
						cmd.BindTextValue(38, user.ExternalKey);
						cmd.BindTextValue(39, user.Alias);
						cmd.BindTextValue(40, user.GUID);
						cmd.BindInt64Value(41, user.SyncVersion);
						cmd.BindInt64Value(42, user.LastSyncVersion);
						cmd.BindIntValue(43, (user.SyncUser)?1:0);
						cmd.BindTextValue(44, user.HeartRateDevice);
						cmd.BindIntValue(45,(user.IsImportedUser)?1:0);
                        cmd.BindIntValue(46, user.FunctionalThresholdPowerErgo);
						cmd.BindIntValue(47, user.FunctionalThresholdPowerCross);
						cmd.BindIntValue(48, user.FunctionalThresholdPowerRower);
                        // A null blob is bound as SQL NULL explicitly; BindBlobValue needs the
                        // array and its length, which a null array cannot supply.
                        if (user.PortalPassword2 == null)
                        {
                            cmd.BindNullValue(49);
                        }
                        else
                        {
						    cmd.BindBlobValue(49, user.PortalPassword2, user.PortalPassword2.Length);
                        }

                        cmd.BindIntValue(50, (int)user.SpeedUnitCross);
                        cmd.BindIntValue(51, (int)user.SpeedUnitTreadmill);
                        cmd.BindIntValue(52, (int)user.SpeedUnitRower);

                        if (user.ImageData != null)
                        {
                            cmd.BindBlobValue(53, user.ImageData, user.ImageData.Length);
                        }
                        else
                        {
                            cmd.BindNullValue(53);
                        }

                        cmd.BindIntValue(54, user.IncreaseErgoPower);
                        cmd.BindIntValue(55, user.IncreaseCrossPower);
                        cmd.BindDoubleValue(56, user.IncreaseSpeed);

                        cmd.BindIntValue(57, (user.HeartRateDeviceAsSingleSource) ? 1 : 0);
                        cmd.BindInt64Value(58, user.ThemeID);

						if (cmd.Execute() == true)
						{
							// The user gets its database id only when Execute reports success;
							// otherwise it keeps the -1 set above.
							user.ID = (int)cmd.GetInsertID();
						}
						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}


			}
		}

		/// <summary>
		/// Inserts a group with its name and parent ID and copies the generated row id into
		/// group.ID. The ID is preset to -1, so -1 after the call means the insert did not happen.
		/// </summary>
		public void newUserGroup(UserGroup group)
		{
			if (this.isOpen() == true)
			{
				group.ID = -1;

				try
				{
					this.sqlConMutex.WaitOne();
					SQLPreparedCommand cmd = this.sqlCon.PrepareCommand("INSERT INTO UserGroup (Name, PID) VALUES (?,?)");
					if (cmd != null)
					{
						cmd.BindTextValue(0, group.Name);						
						cmd.BindIntValue(1, group.ParentID);

						if (cmd.Execute() == true)
						{
							group.ID = (int)cmd.GetInsertID();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}

			}
		}


		/// <summary>
		/// Inserts a course progress record from the given CourseInfo and stores the generated ID
		/// in info.ID. The ID is not preset here, so after a failed insert info.ID keeps whatever
		/// value it had before the call.
		/// </summary>
		public void newInfo(CourseInfo info)
		{
			if (this.isOpen() == true)
			{
				try
				{
					this.sqlConMutex.WaitOne();

					// LastUseUTC is not part of this insert, so when that column stays NULL,
					// getInfo derives the UTC value from LastUse.
					string sql = "INSERT INTO CourseInfo (User, CourseID, LastUse, Finished, LastPoint, LastTime, LastTraining";
	
					sql += ") VALUES (";
					sql += "?,?,?,?,?,?,?)";

					SQLPreparedCommand cmd = this.sqlCon.PrepareCommand(sql);
					if (cmd != null)
					{
						cmd.BindIntValue(0, info.ParentID);
						cmd.BindTextValue(1, info.CourseID);
						cmd.BindTextValue(2, info.LastUse.ToString("yyyy-MM-dd HH:mm:ss"));
						cmd.BindIntValue(3, (info.Finished == true)?1:0);
						cmd.BindIntValue(4, info.LastPoint);
						cmd.BindIntValue(5, info.LastTime);
						// The cast to int limits the stored training reference to the 32-bit range
						// of BindIntValue.
						cmd.BindIntValue(6, (int)info.LastTrainingID);

						if (cmd.Execute() == true)
						{
							info.ID = (int)cmd.GetInsertID();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Inserts a track; a null track is skipped along with a closed database. TrackID is
		/// assigned only after a successful Execute and is not preset, so a failed insert leaves
		/// the previous value. The column order matches the select lists of the track getters after
		/// their leading TrackID.
		/// </summary>
		public void newTrack(Track track)
		{
			if (this.isOpen() == true && track != null)
			{
				try
				{
					this.sqlConMutex.WaitOne();
					string sql = "INSERT INTO Tracks (CourseID, UserID, Name, Type, Length, Comment1, Comment2, ";
                    sql += "FilePath, StartX, StartY, Modified, OnlineCourse, VirtualDirectory, Customizable, HasRLV, Country, MinGrade, MaxGrade, HeightDiff, HeightUp, HeightDown, GUID, RLVVideoName) ";
					sql += " VALUES (";
                    sql += "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

					SQLPreparedCommand cmd = this.sqlCon.PrepareCommand(sql);
					if (cmd != null)
					{
						// CourseID is bound as unsigned 64-bit here, whereas getTrackByCourseID
						// binds its search value as signed.
						cmd.BindUInt64Value(0, track.CourseID);
						cmd.BindInt64Value(1, track.UserID);
						cmd.BindTextValue(2, track.Name);
						cmd.BindIntValue(3, (int)track.CourseType);

						cmd.BindDoubleValue(4, track.Length);
						cmd.BindTextValue(5, track.Comment1);
						cmd.BindTextValue(6, track.Comment2);
						cmd.BindTextValue(7, track.FilePath);
						// The start point is split into its X and Y values, stored in the StartX
						// and StartY columns.
						cmd.BindDoubleValue(8, track.Start.X);
						cmd.BindDoubleValue(9, track.Start.Y);
						cmd.BindTextValue(10, track.Modified.ToString("yyyy-MM-dd HH:mm:ss"));
						cmd.BindIntValue(11, (track.OnlineCourse)?1:0);
						cmd.BindTextValue(12, track.VirtualDirectory);
						cmd.BindIntValue(13, (track.Customizable == true)?1:0);
                        cmd.BindIntValue(14, (track.HasRLV)?1:0);
						cmd.BindTextValue(15, track.Country);
						cmd.BindDoubleValue(16, track.MinGrade);
						cmd.BindDoubleValue(17, track.MaxGrade);
						cmd.BindDoubleValue(18, track.HeightDifference);
						cmd.BindDoubleValue(19, track.HeightUp);
						cmd.BindDoubleValue(20, track.HeightDown);
                        cmd.BindTextValue(21, track.GUID);
                        cmd.BindTextValue(22, track.RLVVideoName);

						if (cmd.Execute() == true)
						{
							track.TrackID = (int)cmd.GetInsertID();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}
			}
		}
		#endregion

		#region "QUEUED INSERT METHODS"
		/// <summary>
		/// Queues the row as an insert instead of writing it now, so the database changes only when
		/// the queue is processed elsewhere. With the database closed, the data is dropped and its
		/// Operation is left unchanged.
		/// </summary>
		public void addTrainingData(TrainingData data)
		{			
			if (this.isOpen() == true)
			{
				data.Operation = QueueObject.QueueOperation.qoInsert;				
				enqueue(data);
			}		
		}

		/// <summary>
		/// Queues the row as an update through the same queue as addTrainingData, so the write
		/// happens only when the queue is processed.
		/// </summary>
		public void updateTrainingData(TrainingData data)
		{
			if (this.isOpen() == true)
			{
				data.Operation = QueueObject.QueueOperation.qoUpdate;				
				enqueue(data);
			}	
		}

		
		/// <summary>
		/// Queues the row as a delete; like the other two queued methods, nothing reaches the
		/// database within this call.
		/// </summary>
		public void deleteTrainingData(TrainingData data)
		{
			if (this.isOpen() == true)
			{
				data.Operation = QueueObject.QueueOperation.qoDelete;				
				enqueue(data);
			}	
		}

		/// <summary>
		/// Replaces all cool-down entries of one training: the existing rows for trainingID are
		/// deleted, then one row is inserted per list item in list order. An empty list simply
		/// clears them.
		/// </summary>
		public void setCoolDown(int trainingID, List<TrainingCoolDown> cd)
		{
			if (this.isOpen() == true)
			{
				try
				{
					// The delete and all inserts run under one mutex hold, so no other method of
					// this class can use the connection between removing the old rows and writing
					// the new ones.
					this.sqlConMutex.WaitOne();
			
					SQLPreparedCommand cmd;

					// first delete the old cool down values...
					cmd = this.sqlCon.PrepareCommand("DELETE FROM TrainingCoolDown WHERE PID = ?");
					if (cmd != null)
					{
						cmd.BindIntValue(0, trainingID);
						// The results of Execute are not checked, either here or in the insert
						// loop below.
						cmd.Execute();
						cmd.Dispose();
					}


					cmd = this.sqlCon.PrepareCommand("INSERT INTO TrainingCoolDown (PID, Start, End, Title, Color) VALUES (?,?,?,?,?)");
					if (cmd != null)
					{
						for (int i = 0; i < cd.Count; i++)
						{							
							TrainingCoolDown item = cd[i];

							// One prepared insert is reused for every item; Reset clears the
							// previous execution before the next values are bound.
							cmd.Reset();
							cmd.BindIntValue(0, trainingID);
							cmd.BindIntValue(1, item.Start);
							cmd.BindIntValue(2, item.End);
							cmd.BindTextValue(3, item.Title);
							// The marker colour is stored as its integer value.
							cmd.BindIntValue(4, (int)item.MarkerColor);
							cmd.Execute();
						}

						cmd.Dispose();
					}
				}
				finally
				{
					this.sqlConMutex.ReleaseMutex();
				}
			}
		}
		#endregion

	}
}
