/*
 * Wraps a SOAP sync portal client in blocking calls that move users, trainings and tracks between
 * the local data model and the server. Each public method fills a request with ServiceModel.KEY
 * and the current SyncSessionID, queues it through addServiceRequest under the client's
 * asynchronous method name together with a fresh ServiceUserState, and then blocks on WaitFor. The
 * matching Completed handler, attached in init, copies the error and result into that state and
 * calls Set, which releases the waiting caller. init therefore has to run before any request
 * method. Users and trainings travel as zipped binary, and tracks as zipped UTF-8 XML.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using EvvoVan.Sync;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// Inherits change notification from PropertyNotifyBase; the sync calls keep their per-call
    /// data in local ServiceUserState objects, so syncClient is the only field they share.
    /// </summary>
    public class SyncService: PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// Client taken from the shared Services object in init; every request is routed through
        /// it, and its Completed events are what release a waiting call.
        /// </summary>
        private SyncPortalSoapClient syncClient;

        /// <summary>
        /// Leaves syncClient unset; init has to be called before any request method is used.
        /// </summary>
        public SyncService()
        {
        }

        public void Dispose()
        {
        }


        /// <summary>
        /// Asks the server for the user's sync status. The out values are zeroed first because C#
        /// requires them to be assigned on every path, so a failed call reports zero counts and
        /// version 0 together with -100. On a reply without transport error the return is the
        /// server's ResultCode, whatever its sign, and the counts and current version are copied
        /// from the response.
        /// </summary>
        public int GetUserSyncStatus(User user, out int trainingCount, out long currentVersion, out int trackCount)
        {
            // -100 is the value returned whenever the request throws or the transport reports an
            // error; any code the server sends replaces it.
            int result = -100;
            trainingCount = 0;
            currentVersion = 0;
            trackCount = 0;

            try
            {
                UserSyncStatusRequest request = new UserSyncStatusRequest();
                request.API_KEY = ServiceModel.KEY;
                // SessionID is read from the shared Services object on every call, so each request
                // uses whatever session is current at that moment.
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = user.GUID;
                request.Version = user.SyncVersion;
                request.LastSyncVersion = user.LastSyncVersion;
                ServiceUserState state = new ServiceUserState();
                // The name pairs with the GetUserSyncStatusCompleted handler attached in init,
                // which is what fills and signals this state once the reply arrives.
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetUserSyncStatusAsync", request,state);
                // Blocks the calling thread until the completion handler calls Set on this state.
                state.WaitFor();

                // A transport or SOAP fault leaves Error set and Result unassigned, so the
                // defaults set above stay in place.
                if (state.Error == null)
                {
                    // The as cast gives null if the stored result has another type; the
                    // dereference below would then throw into the catch and the method returns
                    // -100.
                    UserSyncStatusResponse response = state.Result as UserSyncStatusResponse;
                    result = response.ResultCode;
                    currentVersion = (long)response.CurrentSyncVersion;
                    trainingCount = (int)response.ChangedTrainingCount;
                    trackCount = (int)response.ChangedTrackCount;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are written to the platform trace and swallowed, so callers only ever
                // see the return value.
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.GetUserSyncStatus: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Fetches the storage usage, capacity and expiry date for the session. The ref parameters
        /// are written only on a reply without transport error, so after a failure they still hold
        /// whatever the caller passed in. In that case the return is -100; otherwise it is the
        /// server's ResultCode, and the three values are copied even when that code is not
        /// positive.
        /// </summary>
        public int GetStorageSize(ref long currentStorageSize, ref long storageSize, ref DateTime expireDate)
        {
            int rslt = -100;

            try
            {
                GetStorageSizeRequest request = new GetStorageSizeRequest();
                request.API_KEY = ServiceModel.KEY;
                // No user GUID is sent; the request is identified by key and session alone.
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetStorageSizeAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    GetStorageSizeResponse response = state.Result as GetStorageSizeResponse;
                    rslt = response.ResultCode;
                    
                    currentStorageSize = (long)response.CurrentSize;
                    storageSize = (long)response.StorageSize;
                    expireDate = (DateTime)response.ExpireDate;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService::GetStorageSize: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return rslt;
        }
        
        /// <summary>
        /// Lists the users the portal returns for this session. Unlike the status-list methods it
        /// never returns null: transport errors, exceptions and negative result codes all yield an
        /// empty list. A ResultCode of zero still counts as success here, while the other methods
        /// that inspect the code require it to be positive.
        /// </summary>
        public List<SyncUser> GetUsers()
        {
            List<SyncUser> list = new List<SyncUser>();

            try
            {
                GetUsersRequest request = new GetUsersRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetUsersAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    GetUsersResponse response = state.Result as GetUsersResponse;
                    if (response.ResultCode >= 0)
                    {
                        // AddRange copies the server array into the list created up front; a null
                        // Users array would throw, be logged, and leave the list empty.
                        list.AddRange(response.Users);
                    }
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.GetUsers: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// Downloads the user's record from the server and overwrites the local User with it. The
        /// return is the server's ResultCode, or -100 on error. Only a positive code triggers the
        /// download handling, and the local user is changed only if fromBinary accepts the data. In
        /// that case importData runs, the server version is stored in SyncVersion, and update is
        /// called.
        /// </summary>
        public int UpdateLocalUser(User user)
        {
            int result = -100;
            try
            {
                GetUserDataRequest request = new GetUserDataRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = user.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetUserDataAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    GetUserDataResponse response = state.Result as GetUserDataResponse;

                    result = response.ResultCode;

                    if (response.ResultCode > 0)
                    {
                        // The buffer is prepared as a reader, loaded with the unzipped bytes and
                        // reset before fromBinary reads it; the same three-step sequence is used
                        // for trainings.
                        BinMsgIOV2 buffer = new BinMsgIOV2();
                        buffer.initReader();
                        buffer.setBuffer(CourseLoader.unzip(response.Data));
                        buffer.reset();

                        if (user.fromBinary(buffer))
                        {
                            // SyncVersion is assigned after importData, so the server's version is
                            // what update sees.
                            user.importData();
                            user.SyncVersion = response.Version;
                            user.update();
                        }
                        buffer.Dispose();
                    }
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.UpdateLocalUser: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Sends the local user record to the server, together with the portal username and a hash
        /// derived from the portal password. On a positive ResultCode the server's new version is
        /// written to SyncVersion and update is called. The code is returned either way, or -100 if
        /// the call fails or throws.
        /// </summary>
        public int UploadUser(User user)
        {
            int result = -100;

            try
            {
                SetUserDataRequest request = new SetUserDataRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = user.GUID;
                request.PortalUsername = user.PortalUsername;
                // The plain PortalPassword is the default. When PortalPassword2 is present it
                // takes precedence: it is decrypted by the platform and decoded as UTF-8.
                string pw = user.PortalPassword;
                if (user.PortalPassword2 != null)
                {
                    byte[] pwd = GARVATRODataModel.Platform.Decrypt(user.PortalPassword2);
                    pw = System.Text.Encoding.UTF8.GetString(pwd, 0, pwd.Length);
                }
                // The hash input is the password repeated three times, e.g. "ab" becomes "ababab"
                // before createMD5.
                request.PortalPasswordHash = GARVATRODataModel.Platform.createMD5(pw + pw + pw);

                // The user is serialized, its bytes are taken with getBuffer(false) and zipped
                // into request.Data, and the buffer is disposed once that is done.
                BinMsgIOV2 buffer = user.toBinary();
                request.Data = CourseLoader.zip(buffer.getBuffer(false));
                buffer.Dispose();

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "SetUserDataAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    SetUserDataResponse response = state.Result as SetUserDataResponse;

                    if (response.ResultCode > 0)
                    {
                        user.SyncVersion = (int)response.Version;
                        user.update();
                    }
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.UploadUser: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Downloads one training by GUID into a new Training object without importing it anywhere,
        /// unlike UpdateLocalTraining. It returns null on error, on a non-positive ResultCode, or
        /// when fromBinary rejects the data. Otherwise the returned training carries the server
        /// version in SyncVersion.
        /// </summary>
        public Training GetTrainingData(string guid)
        {
            Training result = null;

            try
            {
                GetTrainingDataRequest request = new GetTrainingDataRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = guid;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetTrainingDataAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    GetTrainingDataResponse response = state.Result as GetTrainingDataResponse;
                    if (response.ResultCode > 0)
                    {
                        Training training = new Training();

                        BinMsgIOV2 buffer = new BinMsgIOV2();
                        buffer.initReader();
                        // Same reader setup as in UpdateLocalUser.
                        buffer.setBuffer(CourseLoader.unzip(response.Data));
                        buffer.reset();

                        // If fromBinary returns false the new training is dropped and result stays
                        // null.
                        if (training.fromBinary(buffer))
                        {
                            training.SyncVersion = (int)response.Version;
                            result = training;
                        }
                        buffer.Dispose();
                    }
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.GetTrainingData: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Refreshes an existing local training from the server by its GUID. The payload is read
        /// into the passed training itself, which then gets the server version and runs
        /// importTraining for the given user. The return is the server's ResultCode whether or not
        /// fromBinary succeeded, or -100 when the call fails or throws.
        /// </summary>
        public int UpdateLocalTraining(User user, Training training)
        {
            int result = -100;
            try
            {
                GetTrainingDataRequest request = new GetTrainingDataRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = training.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetTrainingDataAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    GetTrainingDataResponse response = state.Result as GetTrainingDataResponse;
                    if (response.ResultCode > 0)
                    {
                        BinMsgIOV2 buffer = new BinMsgIOV2();
                        buffer.initReader();
                        buffer.setBuffer(CourseLoader.unzip(response.Data));
                        buffer.reset();

                        // The passed object is the read target, so the caller's own reference
                        // holds the downloaded data afterwards.
                        if (training.fromBinary(buffer))
                        {
                            training.SyncVersion = (int)response.Version;
                            training.importTraining(user);
                        }
                        buffer.Dispose();
                    }
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.UpdateLocalTraining: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Uploads a training under its own GUID and the GUID of its Parent user. Parent must be
        /// set: a null Parent throws before anything is sent, and the method returns -100. A
        /// positive code stores the new server version in SyncVersion and calls update, and the
        /// server's code is returned in either case.
        /// </summary>
        public int UploadTraining(Training training)
        {
            int result = -100;
            
            try
            {
                SetTrainingDataRequest request = new SetTrainingDataRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = training.GUID;
                request.UserGUID = training.Parent.GUID;

                BinMsgIOV2 buffer = training.toBinary();
                request.Data = CourseLoader.zip(buffer.getBuffer(false));
                buffer.Dispose();

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "SetTrainingDataAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    SetTrainingDataResponse response = state.Result as SetTrainingDataResponse;
                    if (response.ResultCode>0)
                    {
                        training.SyncVersion = (int)response.Version;
                        training.update();
                    }
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.UploadTraining: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }
        /// <summary>
        /// Returns the server's per-training sync status list for a user. It returns null on error,
        /// exception or a non-positive ResultCode, so callers must tell null (failure) apart from
        /// an empty list (success with no entries).
        /// </summary>
        public List<TrainingSyncStatus> GetTrainingSyncStatus(User user)
        {
            List<TrainingSyncStatus> result = null;
            
            try
            {
                TrainingSyncStatusRequest request = new TrainingSyncStatusRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.UserGUID = user.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetTrainingSyncStatusAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    TrainingSyncStatusResponse response = state.Result as TrainingSyncStatusResponse;
                    if (response.ResultCode>0)
                    {
                        result = new List<TrainingSyncStatus>();
                        // Copies the server array; a null TrainingData would throw and leave the
                        // method returning null.
                        result.AddRange(response.TrainingData);
                    }
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.GetTrainingSyncStatus: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Asks the server to delete one training of the user. No local data is touched here, and
        /// the result is the server's ResultCode or -100.
        /// </summary>
        public int DeleteTraining(User user, string trainingGUID)
        {
            int result = -100;
            try
            {
                DeleteTrainingRequest request = new DeleteTrainingRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = trainingGUID;
                request.UserGUID = user.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "DeleteTrainingAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    DeleteTrainingResponse response = state.Result as DeleteTrainingResponse;
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.DeleteTraining: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Downloads a track by GUID and parses it into a Course without changing any local state.
        /// The payload is unzipped, decoded as UTF-8 and handed to loadPathFromXMLString. fileDate
        /// and version are set from the response only on a positive code; otherwise they stay at
        /// their defaults and the returned Course is null.
        /// </summary>
        public Course GetTrack(string guid, out DateTime fileDate, out long version)
        {
            Course result = null;
            // new DateTime() equals DateTime.MinValue, which callers see whenever no track was
            // loaded.
            fileDate = new DateTime();
            version = 0;
            try
            {
                GetSyncTrackRequest request = new GetSyncTrackRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = guid;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetSyncTrackAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    GetSyncTrackResponse response = state.Result as GetSyncTrackResponse;
                    if (response.ResultCode>0)
                    {
                        byte[] bytes = CourseLoader.unzip(response.Data);
                        // The second argument is a label built from the GUID, e.g. "SyncService
                        // (abc)" for guid abc.
                        result = CourseLoader.loadPathFromXMLString(Encoding.UTF8.GetString(bytes, 0, bytes.Length), "SyncService (" + guid + ")");
                        fileDate = response.FileDate;
                        version = response.Version;
                    }
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.GetTrack: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Downloads a track and passes it, with the server's file date, to
        /// Manager.Instance.UpdateUserCourse. Success is reported as +1 rather than the server's
        /// positive code, and a non-positive server code is returned unchanged. -100 means a
        /// transport error or an exception, including one thrown while parsing or updating.
        /// </summary>
        public int UpdateLocalTrack(User user, string trackGuid)
        {
            int result = -100;
            try
            {
                GetSyncTrackRequest request = new GetSyncTrackRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = trackGuid;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetSyncTrackAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    GetSyncTrackResponse response = state.Result as GetSyncTrackResponse;
                    if (response.ResultCode > 0)
                    {
                        byte[] bytes = CourseLoader.unzip(response.Data);
                        Course track = CourseLoader.loadPathFromXMLString(Encoding.UTF8.GetString(bytes, 0, bytes.Length), "SyncService (" + trackGuid + ")");
                        // Only the parsed Course and FileDate are passed on; response.Version is
                        // not used on this path.
                        Manager.Instance.UpdateUserCourse(track, response.FileDate);
                        result = +1;
                    }
                    else
                    {
                        result = response.ResultCode;
                    }
                }

            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.UpdateLocalTrack: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Sends a track as zipped UTF-8 XML along with the UTC last-write time of its file.
        /// version receives the server's new version only on a positive code and is 0 otherwise.
        /// Unlike the training and user uploads, nothing on the track is changed here, so keeping
        /// the version is left to the caller.
        /// </summary>
        public int UploadTrack(User user, Course track, out long version)
        {
            int result = -100;
            version = 0;

            try
            {
                SetTrackDataRequest request = new SetTrackDataRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = track.GUID.ToString();
                request.UserGUID = user.GUID;

                // The file date comes from the platform's file info for track.Filename, not from
                // the in-memory track.
                IFileInfo fi = GARVATRODataModel.Platform.GetFileInfo(track.Filename);
                request.FileDate = fi.LastWriteTimeUtc;

                string xml = CourseLoader.savePathToXMLString(track);
                // The XML text is encoded as UTF-8 before zipping, matching the UTF-8 decode in
                // GetTrack and UpdateLocalTrack.
                request.Data = CourseLoader.zip(Encoding.UTF8.GetBytes(xml));

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "SetTrackDataAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    SetTrackDataResponse response = state.Result as SetTrackDataResponse;
                    if (response.ResultCode > 0)
                    {
                        version = response.Version;
                    }
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.UploadTrack: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Same contract as GetTrainingSyncStatus, but for tracks: a list on a positive code, null
        /// in every other case.
        /// </summary>
        public List<TrackSyncStatus> GetTrackSyncStatus(User user)
        {
            List<TrackSyncStatus> result = null;
            try
            {
                TrackSyncStatusRequest request = new TrackSyncStatusRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.UserGUID = user.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "GetTrackSyncStatusAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    TrackSyncStatusResponse response = state.Result as TrackSyncStatusResponse;
                    if (response.ResultCode>0)
                    {
                        result = new List<TrackSyncStatus>();
                        result.AddRange(response.TrackData);
                    }
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.GetTrackSyncStatus: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Asks the server to delete one of the user's tracks by GUID. It returns the server's
        /// ResultCode or -100, and leaves local data alone.
        /// </summary>
        public int DeleteTrack(User user, string trackGUID)
        {
            int result = -100;
            try
            {
                DeleteTrackRequest request = new DeleteTrackRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = trackGUID;
                request.UserGUID = user.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "DeleteTrackAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    DeleteTrackResponse response = state.Result as DeleteTrackResponse;
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.DeleteTrack: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Sends a lock request for the user and returns the server's ResultCode, or -100 on
        /// failure. The method keeps no record of whether the lock is held, so pairing it with
        /// UnlockUser is up to the caller.
        /// </summary>
        public int LockUser(User user)
        {
            int result = -100;
            try
            {
                LockUserRequest request = new LockUserRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = user.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "LockUserAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    LockUserResponse response = state.Result as LockUserResponse;
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.LockUser: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Counterpart of LockUser, with the same return convention.
        /// </summary>
        public int UnlockUser(User user)
        {
            int result = -100;
            try
            {
                UnlockUserRequest request = new UnlockUserRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = user.GUID;

                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "UnlockUserAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    UnlockUserResponse response = state.Result as UnlockUserResponse;
                    result = response.ResultCode;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.LockUser: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Asks the server to raise the user's version and returns NewVersion as a long. -100
        /// signals a transport error or exception, and no local field such as SyncVersion is
        /// updated here.
        /// </summary>
        public long IncreaseVersion(User user)
        {
            long result = -100;

            try
            {
                IncreaseVersionRequest request = new IncreaseVersionRequest();
                request.API_KEY = ServiceModel.KEY;
                request.SessionID = GARVATRODataModel.Instance.Services.SyncSessionID;
                request.GUID = user.GUID;
                ServiceUserState state = new ServiceUserState();
                GARVATRODataModel.Instance.Services.addServiceRequest(this.syncClient, "IncreaseVersionAsync", request, state);
                state.WaitFor();

                if (state.Error == null)
                {
                    IncreaseVersionResponse response = state.Result as IncreaseVersionResponse;
                    // NewVersion is returned as is, whatever ResultCode the response carries.
                    result = response.NewVersion;
                }
            }
            catch (System.Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("SyncService.LockUser: " + ex.Message);
                GARVATRODataModel.Platform.TraceWriteLine(ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Binds this service to the shared SyncClient and subscribes one handler to each of the
        /// sixteen Completed events used by the request methods above. A new operation needs both a
        /// request method and a subscription here, or nothing will signal its state. Subscriptions
        /// use +=, so calling init twice on the same client would run each handler twice per reply.
        /// </summary>
        internal void init()
        {
            this.syncClient = GARVATRODataModel.Instance.Services.SyncClient;

            this.syncClient.DeleteTrackCompleted += new EventHandler<DeleteTrackCompletedEventArgs>(SyncClient_DeleteTrackCompleted);
            this.syncClient.DeleteTrainingCompleted += new EventHandler<DeleteTrainingCompletedEventArgs>(SyncClient_DeleteTrainingCompleted);
            this.syncClient.GetSyncTrackCompleted += new EventHandler<GetSyncTrackCompletedEventArgs>(SyncClient_GetSyncTrackCompleted);
            this.syncClient.GetTrackSyncStatusCompleted += new EventHandler<GetTrackSyncStatusCompletedEventArgs>(SyncClient_GetTrackSyncStatusCompleted);
            this.syncClient.GetTrainingDataCompleted += new EventHandler<GetTrainingDataCompletedEventArgs>(SyncClient_GetTrainingDataCompleted);
            this.syncClient.GetTrainingSyncStatusCompleted += new EventHandler<GetTrainingSyncStatusCompletedEventArgs>(SyncClient_GetTrainingSyncStatusCompleted);
            this.syncClient.GetUserDataCompleted += new EventHandler<GetUserDataCompletedEventArgs>(SyncClient_GetUserDataCompleted);
            this.syncClient.GetUsersCompleted += new EventHandler<GetUsersCompletedEventArgs>(SyncClient_GetUsersCompleted);
            this.syncClient.GetUserSyncStatusCompleted += new EventHandler<GetUserSyncStatusCompletedEventArgs>(SyncClient_GetUserSyncStatusCompleted);
            this.syncClient.IncreaseVersionCompleted += new EventHandler<IncreaseVersionCompletedEventArgs>(SyncClient_IncreaseVersionCompleted);
            this.syncClient.LockUserCompleted += new EventHandler<LockUserCompletedEventArgs>(SyncClient_LockUserCompleted);
            this.syncClient.SetTrackDataCompleted += new EventHandler<SetTrackDataCompletedEventArgs>(SyncClient_SetTrackDataCompleted);
            this.syncClient.SetTrainingDataCompleted += new EventHandler<SetTrainingDataCompletedEventArgs>(SyncClient_SetTrainingDataCompleted);
            this.syncClient.SetUserDataCompleted += new EventHandler<SetUserDataCompletedEventArgs>(SyncClient_SetUserDataCompleted);
            this.syncClient.UnlockUserCompleted += new EventHandler<UnlockUserCompletedEventArgs>(SyncClient_UnlockUserCompleted);
            this.syncClient.GetStorageSizeCompleted += new EventHandler<GetStorageSizeCompletedEventArgs>(SyncClient_GetStorageSizeCompleted);
        }

        /// <summary>
        /// All completion handlers follow one pattern. The state passed with the request comes back
        /// as e.UserState, Error is always copied, Result is copied only when there is no error,
        /// and Set wakes the thread blocked in WaitFor.
        /// </summary>
        void SyncClient_GetStorageSizeCompleted(object sender, GetStorageSizeCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            // A UserState of any other type is ignored, so a request queued without a
            // ServiceUserState gets nothing from this handler.
            if (state != null)
            {
                // Error is checked first because generated completion args throw when Result is
                // read after a failed call.
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                // Set comes last, so the waiting method sees Error and Result already filled when
                // WaitFor returns.
                state.Set();
            }
        }

        /// <summary>
        /// Releases UnlockUser.
        /// </summary>
        void SyncClient_UnlockUserCompleted(object sender, UnlockUserCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases UploadUser; the stored SetUserDataResponse carries the new version.
        /// </summary>
        void SyncClient_SetUserDataCompleted(object sender, SetUserDataCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases UploadTraining.
        /// </summary>
        void SyncClient_SetTrainingDataCompleted(object sender, SetTrainingDataCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases UploadTrack.
        /// </summary>
        void SyncClient_SetTrackDataCompleted(object sender, SetTrackDataCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases LockUser.
        /// </summary>
        void SyncClient_LockUserCompleted(object sender, LockUserCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases IncreaseVersion, whose response holds NewVersion.
        /// </summary>
        void SyncClient_IncreaseVersionCompleted(object sender, IncreaseVersionCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases GetUserSyncStatus.
        /// </summary>
        void SyncClient_GetUserSyncStatusCompleted(object sender, GetUserSyncStatusCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases GetUsers.
        /// </summary>
        void SyncClient_GetUsersCompleted(object sender, GetUsersCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases UpdateLocalUser.
        /// </summary>
        void SyncClient_GetUserDataCompleted(object sender, GetUserDataCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases GetTrainingSyncStatus.
        /// </summary>
        void SyncClient_GetTrainingSyncStatusCompleted(object sender, GetTrainingSyncStatusCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Shared by GetTrainingData and UpdateLocalTraining, which both call GetTrainingDataAsync;
        /// the state object, not the handler, tells the two apart.
        /// </summary>
        void SyncClient_GetTrainingDataCompleted(object sender, GetTrainingDataCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases GetTrackSyncStatus.
        /// </summary>
        void SyncClient_GetTrackSyncStatusCompleted(object sender, GetTrackSyncStatusCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Shared by GetTrack and UpdateLocalTrack, which both issue GetSyncTrackAsync.
        /// </summary>
        void SyncClient_GetSyncTrackCompleted(object sender, GetSyncTrackCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases DeleteTraining.
        /// </summary>
        void SyncClient_DeleteTrainingCompleted(object sender, DeleteTrainingCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }

        /// <summary>
        /// Releases DeleteTrack.
        /// </summary>
        void SyncClient_DeleteTrackCompleted(object sender, DeleteTrackCompletedEventArgs e)
        {
            ServiceUserState state = e.UserState as ServiceUserState;
            if (state != null)
            {
                state.Error = e.Error;
                if (e.Error == null && e.Result != null)
                {
                    state.Result = e.Result;
                }
                state.Set();
            }
        }
    }
}
