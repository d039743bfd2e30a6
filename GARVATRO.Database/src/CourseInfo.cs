//-----------------------------------------------------------------------------
using System;
using System.Collections.Generic;

using PELLERIX.DAL;
//-----------------------------------------------------------------------------
namespace GARVATRO.Database
{
    //-------------------------------------------------------------------------
    public class CourseInfo : QueueObject
    {
        //---------------------------------------------------------------------
        internal const string TableName = "CourseInfo";
        /// <summary>
        /// Schema of the CourseInfo table, filled once by the static constructor; its nine columns
        /// match the nine values update binds, with ID as key.
        /// </summary>
        internal static List<DBTableColumn> Columns;
        //---------------------------------------------------------------------
        static CourseInfo()
        {
            // Only ID is a primary key. Finished is INTEGER because update stores the bool as 1 or
            // 0, and both use times are TEXT in the "yyyy-MM-dd HH:mm:ss" form.
            List<DBTableColumn> _columns = new List<DBTableColumn>();
            _columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            _columns.Add(new DBTableColumn("User", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("CourseID", "TEXT", "NULL", false, true));
            _columns.Add(new DBTableColumn("LastUse", "TEXT", "NULL", false, true));
            _columns.Add(new DBTableColumn("Finished", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("LastPoint", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("LastTime", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("LastTraining", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("LastUseUTC", "TEXT", "NULL", false, true));
            Columns = _columns;
        }
        //---------------------------------------------------------------------
        public CourseInfo()
        {
            // Uses the shared DB.Instance. -1 marks no record, no user and no training; valid()
            // depends on the ID staying at or below zero until loaded. Both use times keep the
            // default DateTime value.
            _db = DB.Instance;
            fid = -1;
            fuser = -1;
            fcourseID = "";
            ffinished = false;
            flastPoint = 0;
            flastTime = 0;
            flastTraining = -1;
            _lastTraining = null;
            _parent = null;
        }
        // ---------------------------------------------------------------------
        public CourseInfo(DB database)
        {
            // Sets the same defaults as the parameterless constructor, so a change to one must be
            // made in both.
            _db = database;
            fid = -1;
            fuser = -1;
            fcourseID = "";
            ffinished = false;
            flastPoint = 0;
            flastTime = 0;
            flastTraining = -1;
            _lastTraining = null;
            _parent = null;
        }
        // ---------------------------------------------------------------------
        public CourseInfo(CourseInfo cinfo)
        {
            // Copies the stored values, ID included, so update on the copy writes the same row;
            // the cached User and Training are not copied and are reloaded on first use.
            _db = cinfo._db;
            fid = cinfo.fid;
            fuser = cinfo.fuser;
            fcourseID = cinfo.fcourseID;
            flastUse = cinfo.flastUse;
            flastUseUTC = cinfo.flastUseUTC;
            ffinished = cinfo.ffinished;
            flastPoint = cinfo.flastPoint;
            flastTime = cinfo.flastTime;
            flastTraining = cinfo.flastTraining;
            _lastTraining = null;
            _parent = null;
        }
        // ---------------------------------------------------------------------
        public override void insert()
        {
            // Insertion is left wholly to DB.newInfo.
            _db.newInfo(this);
        }
        // ---------------------------------------------------------------------
        public override void update()
        {
            try
            {
                // ConnectionMutex serialises use of the shared connection; the catch rethrows
                // unchanged and the finally releases the mutex whether or not the statement fails.
                _db.ConnectionMutex.WaitOne();
                // Values go to positional "?" placeholders, so bind index 0 to 8 must follow this
                // column order, with ID last for the WHERE clause.
                string _sql = "UPDATE CourseInfo SET ";
                _sql += "User = ?, CourseID = ?, LastUse = ?, Finished = ?, ";
                _sql += "LastPoint = ?, LastTime = ?, LastTraining = ?, LastUseUTC = ? WHERE ID = ?";

                SQLPreparedCommand _stmt = _db.Connection.PrepareCommand(_sql);
                // Reset clears the prepared statement before the new values are bound.
                _stmt.Reset();
                _stmt.BindIntValue(0, fuser);
                _stmt.BindTextValue(1, fcourseID);
                // Both times use one zone-free pattern, so only the column name tells local from
                // UTC.
                _stmt.BindTextValue(2, flastUse.ToString("yyyy-MM-dd HH:mm:ss"));
                // The bool is stored as 1 for true and 0 for false.
                _stmt.BindIntValue(3, ffinished ? 1 : 0);
                _stmt.BindIntValue(4, flastPoint);
                _stmt.BindIntValue(5, flastTime);
                _stmt.BindIntValue(6, flastTraining);
                _stmt.BindTextValue(7, flastUseUTC.ToString("yyyy-MM-dd HH:mm:ss"));
                _stmt.BindIntValue(8, fid);
                _stmt.Execute();
                _stmt.Dispose();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _db.ConnectionMutex.ReleaseMutex();
            }
        }
        // ---------------------------------------------------------------------
        public override void deleteObject()
        {
            // Deletes the row by its ID; the fields of this object stay as they were.
            _db.deleteInfo(fid);
        }
        // ---------------------------------------------------------------------
        public override void execute()
        {
        }
        // ---------------------------------------------------------------------
        public int ID
        {
            get
            {
                return fid;
            }
            // Changing the ID changes which row update writes and deleteObject removes.
            set
            {
                fid = value;
            }
        }
        // ---------------------------------------------------------------------
        public User ParentUser
        {
            // Loaded lazily through getUser and cached in _parent.
            get
            {
                return getUser();
            }
            set
            {
                setUser(value);
            }
        }
        // ---------------------------------------------------------------------
        public int ParentID
        {
            get
            {
                return fuser;
            }
            // Clearing _parent makes the next ParentUser read load the user with the new ID.
            set
            {
                fuser = value;
                _parent = null;
            }
        }
        // ---------------------------------------------------------------------
        public string CourseID
        {
            get
            {
                return fcourseID;
            }
            set
            {
                fcourseID = value;
            }
        }
        // ---------------------------------------------------------------------
        public DateTime LastUse
        {
            get
            {
                return flastUse;
            }
            // Setting local time also sets the UTC field: at UTC+2, 10:00 becomes 08:00 UTC.
            set
            {
                flastUse = value;
                flastUseUTC = value.ToUniversalTime();
            }
        }
        // ---------------------------------------------------------------------
        public DateTime LastUseUTC
        {
            get
            {
                return flastUseUTC;
            }
            // The reverse: 08:00 UTC becomes 10:00 local at UTC+2.
            set
            {
                flastUseUTC = value;
                flastUse = flastUseUTC.ToLocalTime();
            }
        }
        // ---------------------------------------------------------------------
        public bool Finished
        {
            get
            {
                return ffinished;
            }
            set
            {
                ffinished = value;
            }
        }
        // ---------------------------------------------------------------------
        public int LastPoint
        {
            get
            {
                return flastPoint;
            }
            set
            {
                flastPoint = value;
            }
        }
        // ---------------------------------------------------------------------
        public int LastTime
        {
            get
            {
                return flastTime;
            }
            set
            {
                flastTime = value;
            }
        }
        // ---------------------------------------------------------------------
        public Training LastTraining
        {
            // Loaded lazily through lastTraining and cached in _lastTraining.
            get
            {
                return lastTraining();
            }
            set
            {
                setLastTraining(value);
            }
        }
        // ---------------------------------------------------------------------
        public int LastTrainingID
        {
            get
            {
                return flastTraining;
            }
            // Clearing the cache makes the next LastTraining read load the training with the new
            // ID.
            set
            {
                flastTraining = value;
                _lastTraining = null;
            }
        }
        // ---------------------------------------------------------------------
        public bool Valid
        {
            // True only once the ID is above zero, as valid() checks.
            get
            {
                return valid();
            }
        }
        // ---------------------------------------------------------------------
        public void getByID(int id)
        {
            // `this` cannot be passed by ref in a class, so a local holds it; getInfo fills this
            // instance, and any other object it puts into the ref stays in the local.
            CourseInfo _o = this;

            _db.getInfo(id, ref _o);
        }
        // ---------------------------------------------------------------------
        public void getByCourseAndUser(string courseID, User user)
        {
            CourseInfo _o = this;

            // user must not be null; only its ID is passed, and its Valid flag is not checked.
            _db.getInfoByCourseAndUser(courseID, user.ID, ref _o);
        }
        //---------------------------------------------------------------------
        internal void setLastUseRaw(DateTime dt)
        {
            // Each raw setter changes one field and leaves the other time as it was, so callers
            // must set both to keep them paired.
            flastUse = dt;
        }
        //---------------------------------------------------------------------
        internal void setLastUseUTCRaw(DateTime dt)
        {
            flastUseUTC = dt;
        }
        // ---------------------------------------------------------------------
        private User getUser()
        {
            // The first call builds a User on the same database and loads it by fuser, even when
            // fuser is -1; whatever it loads is cached until ParentID or ParentUser is set.
            if (_parent != null)
                return _parent;

            _parent = new User(_db);
            _parent.getUser(fuser);
            return _parent;
        }
        // ---------------------------------------------------------------------
        private void setUser(User user)
        {
            // The cache is cleared rather than filled with the given user, so the next ParentUser
            // read loads it again; a user whose Valid is false sets the ID to -1.
            _parent = null;
            if (user.Valid)
            {
                fuser = user.ID;
                return;
            }
            fuser = -1;
        }
        // ---------------------------------------------------------------------
        private Training lastTraining()
        {
            // Same caching as getUser: the training is loaded by flastTraining once and kept until
            // the ID changes.
            if (_lastTraining != null)
                return _lastTraining;

            _lastTraining = new Training(_db);
            _lastTraining.getTraining(flastTraining);
            return _lastTraining;
        }
        // ---------------------------------------------------------------------
        private void setLastTraining(Training training)
        {
            // As in setUser, an invalid training sets the ID to -1 and the cache is cleared; a
            // null training throws on the Valid check.
            _lastTraining = null;
            if (training.Valid)
            {
                flastTraining = training.ID;
                return;
            }
            flastTraining = -1;
        }
        // ---------------------------------------------------------------------
        private bool valid()
        {
            // Zero and negative IDs count as invalid, so a newly built object with ID -1 gives
            // false.
            if (fid <= 0)
                return false;
            return true;
        }
        // ---------------------------------------------------------------------

        private User _parent;
        /// <summary>
        /// _parent and _lastTraining cache objects loaded from the IDs below; they are cleared
        /// whenever those IDs change through a setter.
        /// </summary>
        private Training _lastTraining;

        // ---------------------------------------------------------------------
        private int fid;
        /// <summary>
        /// fuser and flastTraining hold IDs of other records, with -1 for none.
        /// </summary>
        private int fuser;
        private string fcourseID;
        private DateTime flastUse;
        private DateTime flastUseUTC;
        private bool ffinished;
        private int flastPoint;
        private int flastTime;
        private int flastTraining;
        //---------------------------------------------------------------------
    }
}
//-----------------------------------------------------------------------------
