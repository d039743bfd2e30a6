namespace EvvoVan.UserTraining {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserTrainingsRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserTrainingRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendUserTrainingRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserTrainingsResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserTrainingResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendUserTrainingResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
    public class GetUserTrainingsRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
    public class GetUserTrainingRequest : RequestBase {
        private long iDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
    public class SendUserTrainingRequest : RequestBase {
        private string toUserField;

        private string subjectField;

        private string messageField;

        private ulong courseIDField;

        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ToUser {
            get { return this.toUserField; }
            set { this.toUserField = value; this.RaisePropertyChanged("ToUser"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Subject {
            get { return this.subjectField; }
            set { this.subjectField = value; this.RaisePropertyChanged("Subject"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public ulong CourseID {
            get { return this.courseIDField; }
            set { this.courseIDField = value; this.RaisePropertyChanged("CourseID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=4)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
    public class GetUserTrainingsResponse : ResponseBase {
        private UserTrainingObject[] trainingsField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public UserTrainingObject[] Trainings {
            get { return this.trainingsField; }
            set { this.trainingsField = value; this.RaisePropertyChanged("Trainings"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
    public class GetUserTrainingResponse : ResponseBase {
        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
    public class SendUserTrainingResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/")]
    public class UserTrainingObject : object, System.ComponentModel.INotifyPropertyChanged {
        private long iDField;

        private ulong courseIDField;

        private bool downloadedField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public ulong CourseID {
            get { return this.courseIDField; }
            set { this.courseIDField = value; this.RaisePropertyChanged("CourseID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool Downloaded {
            get { return this.downloadedField; }
            set { this.downloadedField = value; this.RaisePropertyChanged("Downloaded"); }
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
    public class GetUserTrainingsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUserTrainingsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUserTrainingsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUserTrainingsResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetUserTrainingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUserTrainingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUserTrainingResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUserTrainingResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SendUserTrainingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SendUserTrainingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SendUserTrainingResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SendUserTrainingResponse)(this.results[0]));
            }
        }
    }
}
