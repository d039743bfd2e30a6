namespace EvvoVan.Activation {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivateSoftwareRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendLicenseRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivateDemoRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendDemoRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckSerialNumberRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetServerTimeRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RegisterDevicesRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivateSoftwareResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendLicenseResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivateDemoResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendDemoResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckSerialNumberResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetServerTimeResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RegisterDevicesResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ActivateSoftwareRequest : RequestBase {
        private byte[] hWIDField;

        private string serialNumberField;

        private string versionField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] HWID {
            get { return this.hWIDField; }
            set { this.hWIDField = value; this.RaisePropertyChanged("HWID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SerialNumber {
            get { return this.serialNumberField; }
            set { this.serialNumberField = value; this.RaisePropertyChanged("SerialNumber"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ExtendLicenseRequest : RequestBase {
        private byte[] hWIDField;

        private string serialNumberField;

        private string versionField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] HWID {
            get { return this.hWIDField; }
            set { this.hWIDField = value; this.RaisePropertyChanged("HWID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SerialNumber {
            get { return this.serialNumberField; }
            set { this.serialNumberField = value; this.RaisePropertyChanged("SerialNumber"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ActivateDemoRequest : RequestBase {
        private byte[] hWIDField;

        private string versionField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] HWID {
            get { return this.hWIDField; }
            set { this.hWIDField = value; this.RaisePropertyChanged("HWID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ExtendDemoRequest : RequestBase {
        private byte[] hWIDField;

        private string serialNumberField;

        private string versionField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] HWID {
            get { return this.hWIDField; }
            set { this.hWIDField = value; this.RaisePropertyChanged("HWID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SerialNumber {
            get { return this.serialNumberField; }
            set { this.serialNumberField = value; this.RaisePropertyChanged("SerialNumber"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Version {
            get { return this.versionField; }
            set { this.versionField = value; this.RaisePropertyChanged("Version"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class CheckSerialNumberRequest : RequestBase {
        private string serialNumberField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string SerialNumber {
            get { return this.serialNumberField; }
            set { this.serialNumberField = value; this.RaisePropertyChanged("SerialNumber"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class GetServerTimeRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class RegisterDevicesRequest : RequestBase {
        private byte[] hWIDField;

        private string serialNumberField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] HWID {
            get { return this.hWIDField; }
            set { this.hWIDField = value; this.RaisePropertyChanged("HWID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SerialNumber {
            get { return this.serialNumberField; }
            set { this.serialNumberField = value; this.RaisePropertyChanged("SerialNumber"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ActivateSoftwareResponse : ResponseBase {
        private System.DateTime expirationField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime Expiration {
            get { return this.expirationField; }
            set { this.expirationField = value; this.RaisePropertyChanged("Expiration"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ExtendLicenseResponse : ResponseBase {
        private System.DateTime expirationField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime Expiration {
            get { return this.expirationField; }
            set { this.expirationField = value; this.RaisePropertyChanged("Expiration"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ActivateDemoResponse : ResponseBase {
        private System.DateTime expirationField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime Expiration {
            get { return this.expirationField; }
            set { this.expirationField = value; this.RaisePropertyChanged("Expiration"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class ExtendDemoResponse : ResponseBase {
        private System.DateTime expirationField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime Expiration {
            get { return this.expirationField; }
            set { this.expirationField = value; this.RaisePropertyChanged("Expiration"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class CheckSerialNumberResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class GetServerTimeResponse : ResponseBase {
        private System.DateTime serverTimeField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime ServerTime {
            get { return this.serverTimeField; }
            set { this.serverTimeField = value; this.RaisePropertyChanged("ServerTime"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/ActivationPortal/")]
    public class RegisterDevicesResponse : ResponseBase {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActivateSoftwareCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public ActivateSoftwareCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ActivateSoftwareResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ActivateSoftwareResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExtendLicenseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public ExtendLicenseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ExtendLicenseResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ExtendLicenseResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActivateDemoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public ActivateDemoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ActivateDemoResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ActivateDemoResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExtendDemoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public ExtendDemoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ExtendDemoResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ExtendDemoResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CheckSerialNumberCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public CheckSerialNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public CheckSerialNumberResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CheckSerialNumberResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class getServerTimeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public getServerTimeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetServerTimeResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetServerTimeResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RegisterDevicesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public RegisterDevicesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public RegisterDevicesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RegisterDevicesResponse)(this.results[0]));
            }
        }
    }
}
