/*
 * Instance creates the cache lazily. The caller then sets DatabaseFilename and calls open; until
 * that open succeeds, every tile and temp-file method is a no-op or returns null. open, close and
 * each query hold one Mutex, so they run one at a time across threads. killInstance closes the
 * connection and stops Instance from ever creating another object. Temp-file content is encrypted
 * before the lock is taken and decrypted after it is released, using a per-row flag.
 */
using System;
using System.Threading;
using PELLERIX.DAL;

namespace GARVATRO.Database
{
    /// <summary>
    /// Singleton cache of map tiles and temporary files (course thumbnails) in its own SQLite file
    /// (caching3.db in the Temp folder), apart from the user database. A tile is kept per layer,
    /// quad key and culture; a tile stored with noTile marks a place the map server has no tile
    /// for, so it is not asked again.
    /// </summary>
    public class MapDB : IDisposable
    {
        /// <summary>
        /// The connection is null whenever the cache is closed or failed to open; IsOpen reports
        /// exactly this.
        /// </summary>
        private SQLiteConnection sqlCon;
        /// <summary>
        /// A Mutex must be released by the thread that took it. Every method therefore pairs
        /// WaitOne with ReleaseMutex in finally on the same thread.
        /// </summary>
        private Mutex sqlConMutex;
        private string dbFilename;

        /// <summary>
        /// Once killInstance sets this flag, no shown code clears it, so Instance never builds a
        /// new cache afterwards.
        /// </summary>
        static private bool killed = false;
        static private MapDB instance = null;

        static public MapDB Instance
        {
            get
            {
                // If killInstance runs before first use, Instance returns null. If it runs later,
                // Instance keeps returning the old, closed object.
                if ((instance == null) && (!killed))
                {
                    instance = new MapDB();
                }
                return instance;
            }
        }

        static public void killInstance()
        {
            killed = true;
            if (instance != null)
            {
                // The object stays referenced and is only closed, so open could still reconnect
                // it.
                instance.close();
            }
        }

        public MapDB()
        {
            sqlCon = null;
            sqlConMutex = new Mutex();
        }

        public void Dispose()
        {
            close();
        }

        public string DatabaseFilename
        {
            get { return dbFilename; }
            set { dbFilename = value; }
        }

        /// <summary>
        /// Temporary files are stored encrypted with DB.Platform when set; each row keeps whether
        /// it was, so a file is read back the way it was written.
        /// </summary>
        public bool EncryptTmpFiles { get; set; }

        public bool IsOpen
        {
            get { return sqlCon != null; }
        }

        /// <summary>
        /// Opens (and creates) the cache file; with createSchema the missing tables are created.
        /// </summary>
        public void open(bool createSchema)
        {
            // A second call while already open does nothing. sqlCon is assigned only after Connect
            // succeeds and the tables exist, so a failure leaves the cache closed.
            try
            {
                sqlConMutex.WaitOne();
                if (sqlCon == null)
                {
                    SQLiteConnection con = new SQLiteConnection();
                    con.SetDatabaseFileName(dbFilename);
                    try
                    {
                        // If Connect returns false, sqlCon stays null and all later calls see
                        // IsOpen false.
                        if (con.Connect())
                        {
                            if (createSchema)
                            {
                                // The key over layer, quad key and culture allows one row per tile
                                // and culture. setTile's INSERT OR REPLACE therefore overwrites
                                // the row instead of adding a duplicate.
                                con.ExecCommand("CREATE TABLE IF NOT EXISTS Tiles (LayerKey TEXT, QuadKey TEXT, Culture TEXT, NoTile INTEGER, Data BLOB, PRIMARY KEY (LayerKey, QuadKey, Culture));");
                                con.ExecCommand("CREATE TABLE IF NOT EXISTS TempFiles (Name TEXT PRIMARY KEY, Encrypted INTEGER, Data BLOB);");
                            }
                            sqlCon = con;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception from connecting or from creating tables is swallowed after
                        // the connection is disposed. The caller only notices through IsOpen being
                        // false.
                        con.Dispose();
                    }
                }
            }
            finally
            {
                sqlConMutex.ReleaseMutex();
            }
        }

        public void close()
        {
            try
            {
                sqlConMutex.WaitOne();
                if (sqlCon != null)
                {
                    // Setting sqlCon to null afterwards makes IsOpen false, so later tile and file
                    // calls do nothing until open is called again.
                    sqlCon.Disconnect();
                    sqlCon.Dispose();
                    sqlCon = null;
                }
            }
            finally
            {
                sqlConMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns the stored tile, or null when none is stored; noTile is set when the stored
        /// entry says the server has no tile there.
        /// </summary>
        public byte[] getTile(string layerKey, string quadKey, string culture, ref bool noTile)
        {
            byte[] ret = null;
            if (IsOpen)
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT NoTile, Data FROM Tiles WHERE LayerKey = ? AND QuadKey = ? AND Culture = ?");
                    if (cmd != null)
                    {
                        cmd.BindTextValue(0, layerKey);
                        cmd.BindTextValue(1, quadKey);
                        cmd.BindTextValue(2, culture);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            if (!ds.Eof())
                            {
                                // noTile is written only when a row exists; with no row it keeps
                                // the caller's value, so callers should pass false. A row stored
                                // with noTile and null data returns null with noTile true. That is
                                // how "server has no tile" differs from "not cached".
                                noTile = (ds.GetIntField(0) == 1);
                                if (!ds.IsDBNull(1))
                                    ret = ds.GetBlobField(1);
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
            return ret;
        }

        public void setTile(string layerKey, string quadKey, string culture, byte[] tile, bool noTile)
        {
            if (IsOpen)
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = sqlCon.PrepareCommand("INSERT OR REPLACE INTO Tiles (LayerKey, QuadKey, Culture, NoTile, Data) VALUES (?,?,?,?,?)");
                    if (cmd != null)
                    {
                        cmd.BindTextValue(0, layerKey);
                        cmd.BindTextValue(1, quadKey);
                        cmd.BindTextValue(2, culture);
                        cmd.BindIntValue(3, noTile ? 1 : 0);
                        // A null tile is stored as NULL, which is what a noTile entry normally
                        // carries.
                        if (tile != null)
                            cmd.BindBlobValue(4, tile, tile.Length);
                        else
                            cmd.BindNullValue(4);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Returns the stored content of the named file, or null when none is stored.
        /// </summary>
        public byte[] getTempFile(string name)
        {
            byte[] ret = null;
            bool encrypted = false;
            if (IsOpen)
            {
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = sqlCon.PrepareCommand("SELECT Encrypted, Data FROM TempFiles WHERE Name = ?");
                    if (cmd != null)
                    {
                        cmd.BindTextValue(0, name);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null)
                        {
                            // A row whose Data is NULL is treated like a missing row, and its
                            // Encrypted flag is not read.
                            if (!ds.Eof() && !ds.IsDBNull(1))
                            {
                                encrypted = (ds.GetIntField(0) == 1);
                                ret = ds.GetBlobField(1);
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
            // Decryption follows the row's own flag, not the current EncryptTmpFiles. Files
            // written before the setting changed therefore still read back correctly.
            if (ret != null && encrypted)
                ret = DB.Platform.Decrypt(ret);
            return ret;
        }

        public void setTempFile(string name, byte[] content)
        {
            // Null content is ignored, so any stored entry under that name is kept.
            if (IsOpen && content != null)
            {
                // The setting is read once, so the stored Encrypted flag always matches how data
                // was actually produced, even if the property changes meanwhile.
                bool encrypt = EncryptTmpFiles;
                byte[] data = encrypt ? DB.Platform.Encrypt(content) : content;
                try
                {
                    sqlConMutex.WaitOne();
                    SQLPreparedCommand cmd = sqlCon.PrepareCommand("INSERT OR REPLACE INTO TempFiles (Name, Encrypted, Data) VALUES (?,?,?)");
                    if (cmd != null)
                    {
                        cmd.BindTextValue(0, name);
                        cmd.BindIntValue(1, encrypt ? 1 : 0);
                        cmd.BindBlobValue(2, data, data.Length);
                        cmd.Execute();
                        cmd.Dispose();
                    }
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Removes all cached tiles and temporary files and gives the space back to the disk.
        /// </summary>
        public void EraseCache()
        {
            if (IsOpen)
            {
                try
                {
                    sqlConMutex.WaitOne();
                    sqlCon.ExecCommand("DELETE FROM Tiles;");
                    sqlCon.ExecCommand("DELETE FROM TempFiles;");
                    // VACUUM rebuilds the file so the deleted rows' space is returned. It runs
                    // under the same lock right after both deletes.
                    sqlCon.ExecCommand("VACUUM;");
                }
                finally
                {
                    sqlConMutex.ReleaseMutex();
                }
            }
        }
    }
}
