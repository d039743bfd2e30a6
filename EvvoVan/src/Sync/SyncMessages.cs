namespace EvvoVan.Sync {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserSyncStatusRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUsersRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserDataRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetUserDataRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTrainingDataRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetTrainingDataRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TrainingSyncStatusRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteTrainingRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSyncTrackRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetTrackDataRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TrackSyncStatusRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteTrackRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LockUserRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnlockUserRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IncreaseVersionRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetStorageSizeRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public abstract class RequestBase : object, System.ComponentModel.INotifyPropertyChanged {
        private string aPI_KEYField;

        private System.Guid sessionIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string API_KEY {
            get { return this.aPI_KEYField; }
            set { this.aPI_KEYField = value; this.RaisePropertyChanged("API_KEY"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.Guid SessionID {
            get { return this.sessionIDField; }
            set { this.sessionIDField = value; this.RaisePropertyChanged("SessionID"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserSyncStatusResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUsersResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserDataResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetUserDataResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTrainingDataResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetTrainingDataResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TrainingSyncStatusResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteTrainingResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSyncTrackResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetTrackDataResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TrackSyncStatusResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteTrackResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LockUserResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnlockUserResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IncreaseVersionResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetStorageSizeResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public abstract class ResponseBase : object, System.ComponentModel.INotifyPropertyChanged {
        private int resultCodeField;

        private string errorMessageField;

        private string stackTraceField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ResultCode {
            get { return this.resultCodeField; }
            set { this.resultCodeField = value; this.RaisePropertyChanged("ResultCode"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ErrorMessage {
            get { return this.errorMessageField; }
            set { this.errorMessageField = value; this.RaisePropertyChanged("ErrorMessage"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string StackTrace {
            get { return this.stackTraceField; }
            set { this.stackTraceField = value; this.RaisePropertyChanged("StackTrace"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class UserSyncStatusRequest : RequestBase {
        private string gUIDField;

        private long versionField;

        private long lastSyncVersionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long LastSyncVersion {
            get { return this.lastSyncVersionField; }
            set { this.lastSyncVersionField = value; this.RaisePropertyChanged("LastSyncVersion"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetUsersRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetUserDataRequest : RequestBase {
        private string gUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class SetUserDataRequest : RequestBase {
        private string gUIDField;

        private string portalUsernameField;

        private string portalPasswordHashField;

        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string PortalUsername {
            get { return this.portalUsernameField; }
            set { this.portalUsernameField = value; this.RaisePropertyChanged("PortalUsername"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string PortalPasswordHash {
            get { return this.portalPasswordHashField; }
            set { this.portalPasswordHashField = value; this.RaisePropertyChanged("PortalPasswordHash"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=3)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetTrainingDataRequest : RequestBase {
        private string gUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class SetTrainingDataRequest : RequestBase {
        private string gUIDField;

        private string userGUIDField;

        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string UserGUID {
            get { return this.userGUIDField; }
            set { this.userGUIDField = value; this.RaisePropertyChanged("UserGUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=2)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class TrainingSyncStatusRequest : RequestBase {
        private string userGUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string UserGUID {
            get { return this.userGUIDField; }
            set { this.userGUIDField = value; this.RaisePropertyChanged("UserGUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class DeleteTrainingRequest : RequestBase {
        private string gUIDField;

        private string userGUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string UserGUID {
            get { return this.userGUIDField; }
            set { this.userGUIDField = value; this.RaisePropertyChanged("UserGUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetSyncTrackRequest : RequestBase {
        private string gUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class SetTrackDataRequest : RequestBase {
        private string gUIDField;

        private string userGUIDField;

        private System.DateTime fileDateField;

        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string UserGUID {
            get { return this.userGUIDField; }
            set { this.userGUIDField = value; this.RaisePropertyChanged("UserGUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public System.DateTime FileDate {
            get { return this.fileDateField; }
            set { this.fileDateField = value; this.RaisePropertyChanged("FileDate"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=3)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class TrackSyncStatusRequest : RequestBase {
        private string userGUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string UserGUID {
            get { return this.userGUIDField; }
            set { this.userGUIDField = value; this.RaisePropertyChanged("UserGUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class DeleteTrackRequest : RequestBase {
        private string gUIDField;

        private string userGUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string UserGUID {
            get { return this.userGUIDField; }
            set { this.userGUIDField = value; this.RaisePropertyChanged("UserGUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class LockUserRequest : RequestBase {
        private string gUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class UnlockUserRequest : RequestBase {
        private string gUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class IncreaseVersionRequest : RequestBase {
        private string gUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetStorageSizeRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class UserSyncStatusResponse : ResponseBase {
        private long currentSyncVersionField;

        private long changedTrainingCountField;

        private long changedTrackCountField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long CurrentSyncVersion {
            get { return this.currentSyncVersionField; }
            set { this.currentSyncVersionField = value; this.RaisePropertyChanged("CurrentSyncVersion"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long ChangedTrainingCount {
            get { return this.changedTrainingCountField; }
            set { this.changedTrainingCountField = value; this.RaisePropertyChanged("ChangedTrainingCount"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long ChangedTrackCount {
            get { return this.changedTrackCountField; }
            set { this.changedTrackCountField = value; this.RaisePropertyChanged("ChangedTrackCount"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetUsersResponse : ResponseBase {
        private SyncUser[] usersField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public SyncUser[] Users {
            get { return this.usersField; }
            set { this.usersField = value; this.RaisePropertyChanged("Users"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetUserDataResponse : ResponseBase {
        private byte[] dataField;

        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class SetUserDataResponse : ResponseBase {
        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetTrainingDataResponse : ResponseBase {
        private byte[] dataField;

        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class SetTrainingDataResponse : ResponseBase {
        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class TrainingSyncStatusResponse : ResponseBase {
        private TrainingSyncStatus[] trainingDataField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public TrainingSyncStatus[] TrainingData {
            get { return this.trainingDataField; }
            set { this.trainingDataField = value; this.RaisePropertyChanged("TrainingData"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class DeleteTrainingResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetSyncTrackResponse : ResponseBase {
        private byte[] dataField;

        private System.DateTime fileDateField;

        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime FileDate {
            get { return this.fileDateField; }
            set { this.fileDateField = value; this.RaisePropertyChanged("FileDate"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class SetTrackDataResponse : ResponseBase {
        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class TrackSyncStatusResponse : ResponseBase {
        private TrackSyncStatus[] trackDataField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public TrackSyncStatus[] TrackData {
            get { return this.trackDataField; }
            set { this.trackDataField = value; this.RaisePropertyChanged("TrackData"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class DeleteTrackResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class LockUserResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class UnlockUserResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class IncreaseVersionResponse : ResponseBase {
        private long newVersionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long NewVersion {
            get { return this.newVersionField; }
            set { this.newVersionField = value; this.RaisePropertyChanged("NewVersion"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class GetStorageSizeResponse : ResponseBase {
        private long currentSizeField;

        private long storageSizeField;

        private System.DateTime expireDateField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long CurrentSize {
            get { return this.currentSizeField; }
            set { this.currentSizeField = value; this.RaisePropertyChanged("CurrentSize"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long StorageSize {
            get { return this.storageSizeField; }
            set { this.storageSizeField = value; this.RaisePropertyChanged("StorageSize"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public System.DateTime ExpireDate {
            get { return this.expireDateField; }
            set { this.expireDateField = value; this.RaisePropertyChanged("ExpireDate"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class SyncUser : object, System.ComponentModel.INotifyPropertyChanged {
        private string gUIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class TrainingSyncStatus : object, System.ComponentModel.INotifyPropertyChanged {
        private string gUIDField;

        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/SyncPortal")]
    public class TrackSyncStatus : object, System.ComponentModel.INotifyPropertyChanged {
        private string gUIDField;

        private long versionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetUserSyncStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUserSyncStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UserSyncStatusResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserSyncStatusResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetUsersCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUsersCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUsersResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUsersResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetUserDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUserDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUserDataResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUserDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SetUserDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SetUserDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SetUserDataResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SetUserDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTrainingDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTrainingDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTrainingDataResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTrainingDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SetTrainingDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SetTrainingDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SetTrainingDataResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SetTrainingDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTrainingSyncStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTrainingSyncStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public TrainingSyncStatusResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TrainingSyncStatusResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteTrainingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteTrainingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteTrainingResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteTrainingResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetSyncTrackCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetSyncTrackCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetSyncTrackResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetSyncTrackResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SetTrackDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SetTrackDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SetTrackDataResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SetTrackDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTrackSyncStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTrackSyncStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public TrackSyncStatusResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TrackSyncStatusResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteTrackCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteTrackCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteTrackResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteTrackResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LockUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public LockUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public LockUserResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LockUserResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UnlockUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UnlockUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UnlockUserResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UnlockUserResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class IncreaseVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public IncreaseVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public IncreaseVersionResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((IncreaseVersionResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetStorageSizeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetStorageSizeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetStorageSizeResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetStorageSizeResponse)(this.results[0]));
            }
        }
    }
}
