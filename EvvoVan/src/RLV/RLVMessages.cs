namespace EvvoVan.RLV {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRLVListRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMyRLVListRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InsertRLVItemRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateRLVItemRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteRLVItemRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DownloadRLVRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRLVListResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMyRLVListResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InsertRLVItemResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateRLVItemResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteRLVItemResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DownloadRLVResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class GetRLVListRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class GetMyRLVListRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class InsertRLVItemRequest : RequestBase {
        private RLVItem itemField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public RLVItem Item {
            get { return this.itemField; }
            set { this.itemField = value; this.RaisePropertyChanged("Item"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class UpdateRLVItemRequest : RequestBase {
        private RLVItem itemField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public RLVItem Item {
            get { return this.itemField; }
            set { this.itemField = value; this.RaisePropertyChanged("Item"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class DeleteRLVItemRequest : RequestBase {
        private long iDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class DownloadRLVRequest : RequestBase {
        private long iDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class GetRLVListResponse : ResponseBase {
        private RLVItem[] itemsField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public RLVItem[] Items {
            get { return this.itemsField; }
            set { this.itemsField = value; this.RaisePropertyChanged("Items"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class GetMyRLVListResponse : ResponseBase {
        private RLVItem[] itemsField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public RLVItem[] Items {
            get { return this.itemsField; }
            set { this.itemsField = value; this.RaisePropertyChanged("Items"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class InsertRLVItemResponse : ResponseBase {
        private long iDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class UpdateRLVItemResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class DeleteRLVItemResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class DownloadRLVResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public class RLVItem : object, System.ComponentModel.INotifyPropertyChanged {
        private long iDField;

        private string gUIDField;

        private string nameField;

        private string nameENField;

        private string description1DEField;

        private string description1ENField;

        private string description2DEField;

        private string description2ENField;

        private string urlDEField;

        private string urlENField;

        private string licenseDEField;

        private string licenseENField;

        private string videoFileField;

        private ulong fileSizeField;

        private RLVItemState stateField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string GUID {
            get { return this.gUIDField; }
            set { this.gUIDField = value; this.RaisePropertyChanged("GUID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Name {
            get { return this.nameField; }
            set { this.nameField = value; this.RaisePropertyChanged("Name"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string NameEN {
            get { return this.nameENField; }
            set { this.nameENField = value; this.RaisePropertyChanged("NameEN"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Description1DE {
            get { return this.description1DEField; }
            set { this.description1DEField = value; this.RaisePropertyChanged("Description1DE"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Description1EN {
            get { return this.description1ENField; }
            set { this.description1ENField = value; this.RaisePropertyChanged("Description1EN"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string Description2DE {
            get { return this.description2DEField; }
            set { this.description2DEField = value; this.RaisePropertyChanged("Description2DE"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string Description2EN {
            get { return this.description2ENField; }
            set { this.description2ENField = value; this.RaisePropertyChanged("Description2EN"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string UrlDE {
            get { return this.urlDEField; }
            set { this.urlDEField = value; this.RaisePropertyChanged("UrlDE"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string UrlEN {
            get { return this.urlENField; }
            set { this.urlENField = value; this.RaisePropertyChanged("UrlEN"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string LicenseDE {
            get { return this.licenseDEField; }
            set { this.licenseDEField = value; this.RaisePropertyChanged("LicenseDE"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string LicenseEN {
            get { return this.licenseENField; }
            set { this.licenseENField = value; this.RaisePropertyChanged("LicenseEN"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string VideoFile {
            get { return this.videoFileField; }
            set { this.videoFileField = value; this.RaisePropertyChanged("VideoFile"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public ulong FileSize {
            get { return this.fileSizeField; }
            set { this.fileSizeField = value; this.RaisePropertyChanged("FileSize"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public RLVItemState State {
            get { return this.stateField; }
            set { this.stateField = value; this.RaisePropertyChanged("State"); }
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
    public class GetRLVListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetRLVListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetRLVListResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetRLVListResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetMyRLVListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetMyRLVListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetMyRLVListResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetMyRLVListResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class InsertRLVItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public InsertRLVItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public InsertRLVItemResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((InsertRLVItemResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateRLVItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UpdateRLVItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UpdateRLVItemResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateRLVItemResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteRLVItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteRLVItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteRLVItemResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteRLVItemResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DownloadRLVCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DownloadRLVCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DownloadRLVResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DownloadRLVResponse)(this.results[0]));
            }
        }
    }
}
