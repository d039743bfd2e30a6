/*
 * Defines value types for exercise sessions and their per-sample logs, and a CardData class that
 * holds a profile and a list of sessions read from or written to a card. CardData can only be
 * built once StickData reports it is initialized. It checks the reader through the native card
 * calls, flags sessions by ID for deletion or import, and runs ReadCardData or WriteCardData on a
 * new thread. Because sessions are structs, every flag change copies the list entry, edits the
 * copy and stores it back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PELLERIX.DAL;
using PELLERIX.Common;
using static ZendaNix.ErgoStick.CardReaderNative;

namespace ZendaNix.ErgoStick
{
    /// <summary>
    /// Each sample stores a Session value as a long next to its RPM, pulse, power and elevation
    /// readings.
    /// </summary>
    public struct TrainingLog
    {
        private long session;
        private int rpm;
        private int pulse;

        private int power;
        private int elevation;

        #region "Properties"
        public long Session
        {
            get { return session; }
            set { session = value; }
        }

        public int RPM
        {
            get { return rpm; }
            set { rpm = value; }
        }

        public int Pulse
        {
            get { return pulse; }
            set { pulse = value; }
        }

        public int Power
        {
            get { return power; }
            set { power = value; }
        }

        public int Elevation
        {
            get { return elevation; }
            set { elevation = value; }
        }
        #endregion
    }

    /// <summary>
    /// As a struct, it is copied whenever it is assigned or read from a list, so changes to a copy
    /// are lost unless it is stored back.
    /// </summary>
    public struct TrainingSession
    {
        private long id;
        private int interval;
        private int starttime;
        private int endtime;
        private int distance;
        private double transmission;
        private string devCode;
        private string devCalibration;
        private string devSoftware;
        private DateTime? startDate;
        private double energy;
        private string filename;
        private List<TrainingLog> trainingLog;
        private bool doDelete;
        private bool isImported;

        #region "Properties"

        public long ID
        {
            get { return id; }
            set { id = value; }
        }

        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        public int Starttime
        {
            get { return starttime; }
            set { starttime = value; }
        }

        public int Endtime
        {
            get { return endtime; }
            set { endtime = value; }
        }


        public int Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        /// <summary>
        /// Derived from the two stored times. For example, starttime 100 and endtime 1900 give
        /// 1800, and the result is negative if endtime is earlier.
        /// </summary>
        public int Duration
        {
            get { return endtime - starttime; }
        }


        /// <summary>
        /// Reads the same difference as seconds, so 1800 becomes a 30-minute TimeSpan.
        /// </summary>
        public TimeSpan DurationSpan
        {
            get { return TimeSpan.FromSeconds(endtime - starttime); }
        }

        public DateTime StartDateTime
        {
            // Until a date is set, starttime is read as seconds after the Unix epoch, so 86400
            // gives one day after it. Once the setter has run, the stored date is returned
            // instead.
            get { return (startDate == null) ? (new DateTime(1970, 1, 1, 0, 0, 0) + TimeSpan.FromSeconds(starttime)) : ((DateTime)(startDate)); }
            set { startDate = value; }
        }

        public string DeviceCode
        {
            get { return devCode; }
            set { devCode = value; }
        }

        /// <summary>
        /// Copies of a session share this one list reference, and it is null in a
        /// default-constructed struct.
        /// </summary>
        public List<TrainingLog> TrainingLogs
        {
            get { return trainingLog; }
            set { trainingLog = value; }
        }

        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        public bool DoDelete
        {
            get { return doDelete; }
            set { doDelete = value; }
        }

        public bool IsImported
        {
            get { return isImported; }
            set { isImported = value; }
        }
        #endregion

        // Erweiterung

        public double Transmission
        {
            get { return transmission; }
            set { transmission = value; }
        }

        public string DeviceCalibration
        {
            get { return devCalibration; }
            set { devCalibration = value; }
        }

        public string DeviceSoftware
        {
            get { return devSoftware; }
            set { devSoftware = value; }
        }

        public double Energy
        {
            get { return energy; }
            set { energy = value; }
        }
    }

    public partial class CardData
    {
        private CardDataReadyStatus cardDataReadyStatus;

        private UserProfile profileData;
        private List<TrainingSession> trainingSessions;

        /// <summary>
        /// Throws before any state is set up if StickData is not initialized, and the profile
        /// starts as null.
        /// </summary>
        public CardData()
        {
            if (!StickData.Initialized)
                throw new Exception("NOT INITIALIZED!");

            profileData = null;
            trainingSessions = new List<TrainingSession>();
        }

        /// <summary>
        /// Opens the card, tests the connection only when InitializeCard returns 0, and always
        /// closes it. The result is the first nonzero error code, or the test result.
        /// </summary>
        public unsafe tdeElnerioCardErrors CardReaderStatus()
        {
            tdeElnerioCardErrors retVal;

            var card = GetCard();

            retVal = (tdeElnerioCardErrors)InitializeCard(card, 0);
            if ((int)retVal == 0)
            {
                retVal = (tdeElnerioCardErrors)TestCardConnection(card);
            }
            CloseCard(card, 0);
            return retVal;
        }

        public UserProfile ProfileData { get => profileData; }
        public List<TrainingSession> TrainingSessions { get => trainingSessions; }

        /// <summary>
        /// Only flags the first session whose ID matches and does not remove it from the list.
        /// Returns false when no session has that ID.
        /// </summary>
        public bool deleteTrainingSession(long id)
        {
            bool retval = false;
            for (int i = 0; i < trainingSessions.Count; i++)
            {
                if (trainingSessions[i].ID == id)
                {
                    TrainingSession ts = trainingSessions[i];
                    ts.DoDelete = true;
                    // The list indexer returned a copy, so without this write-back the flag would
                    // be lost.
                    trainingSessions[i] = ts;
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Same copy-and-store pattern as deleteTrainingSession, but an unknown ID is ignored
        /// without any signal.
        /// </summary>
        public void markAsImported(long id)
        {
            for (int i = 0; i < trainingSessions.Count; i++)
            {
                if (trainingSessions[i].ID == id)
                {
                    TrainingSession ts = trainingSessions[i];
                    ts.IsImported = true;
                    trainingSessions[i] = ts;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns as soon as the thread starts and does not wait for it, so the session list may
        /// still be changing after the call.
        /// </summary>
        public void doReadData()
        {
            Thread readThread = new Thread(ReadCardData);
            readThread.Start();
        }

        /// <summary>
        /// Starts WriteCardData on its own thread and returns at once, with no join or result from
        /// this method.
        /// </summary>
        public void doWriteData()
        {
            Thread writeThread = new Thread(WriteCardData);
            writeThread.Start();
        }


        public CardDataReadyStatus OnCardDataReadyStatus
        {
            get => cardDataReadyStatus;
            set => cardDataReadyStatus = value;
        }
    }
}
