namespace EvvoVan.Sync {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal", ConfigurationName="Sync.SyncPortalSoap")]
    public interface SyncPortalSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetUserSyncStatus", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetUserSyncStatus(UserSyncStatusRequest req, System.AsyncCallback callback, object asyncState);
        
        UserSyncStatusResponse EndGetUserSyncStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetUsers", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetUsers(GetUsersRequest req, System.AsyncCallback callback, object asyncState);
        
        GetUsersResponse EndGetUsers(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetUserData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetUserData(GetUserDataRequest req, System.AsyncCallback callback, object asyncState);
        
        GetUserDataResponse EndGetUserData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/SetUserData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginSetUserData(SetUserDataRequest req, System.AsyncCallback callback, object asyncState);
        
        SetUserDataResponse EndSetUserData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetTrainingData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetTrainingData(GetTrainingDataRequest req, System.AsyncCallback callback, object asyncState);
        
        GetTrainingDataResponse EndGetTrainingData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/SetTrainingData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginSetTrainingData(SetTrainingDataRequest req, System.AsyncCallback callback, object asyncState);
        
        SetTrainingDataResponse EndSetTrainingData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetTrainingSyncStatus", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetTrainingSyncStatus(TrainingSyncStatusRequest req, System.AsyncCallback callback, object asyncState);
        
        TrainingSyncStatusResponse EndGetTrainingSyncStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/DeleteTraining", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginDeleteTraining(DeleteTrainingRequest req, System.AsyncCallback callback, object asyncState);
        
        DeleteTrainingResponse EndDeleteTraining(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetSyncTrack", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetSyncTrack(GetSyncTrackRequest req, System.AsyncCallback callback, object asyncState);
        
        GetSyncTrackResponse EndGetSyncTrack(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/SetTrackData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginSetTrackData(SetTrackDataRequest req, System.AsyncCallback callback, object asyncState);
        
        SetTrackDataResponse EndSetTrackData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetTrackSyncStatus", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetTrackSyncStatus(TrackSyncStatusRequest req, System.AsyncCallback callback, object asyncState);
        
        TrackSyncStatusResponse EndGetTrackSyncStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/DeleteTrack", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginDeleteTrack(DeleteTrackRequest req, System.AsyncCallback callback, object asyncState);
        
        DeleteTrackResponse EndDeleteTrack(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/LockUser", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginLockUser(LockUserRequest req, System.AsyncCallback callback, object asyncState);
        
        LockUserResponse EndLockUser(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/UnlockUser", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginUnlockUser(UnlockUserRequest req, System.AsyncCallback callback, object asyncState);
        
        UnlockUserResponse EndUnlockUser(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/IncreaseVersion", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginIncreaseVersion(IncreaseVersionRequest req, System.AsyncCallback callback, object asyncState);
        
        IncreaseVersionResponse EndIncreaseVersion(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/SyncPortal/GetStorageSize", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetStorageSize(GetStorageSizeRequest req, System.AsyncCallback callback, object asyncState);
        
        GetStorageSizeResponse EndGetStorageSize(System.IAsyncResult result);
    }
}
