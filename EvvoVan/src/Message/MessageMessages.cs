namespace EvvoVan.Message {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMessagesResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMessageResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUnreadMessageCountResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteMessageResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MoveToArchiveResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetMessageReadResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendMessageResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class GetMessageRequest : RequestBase {
        private int uIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UID {
            get { return this.uIDField; }
            set { this.uIDField = value; this.RaisePropertyChanged("UID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class GetUnreadMessageCountRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class DeleteMessageRequest : RequestBase {
        private int uIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UID {
            get { return this.uIDField; }
            set { this.uIDField = value; this.RaisePropertyChanged("UID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class MoveToArchiveRequest : RequestBase {
        private int uIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UID {
            get { return this.uIDField; }
            set { this.uIDField = value; this.RaisePropertyChanged("UID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class SetMessageReadRequest : RequestBase {
        private int uIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UID {
            get { return this.uIDField; }
            set { this.uIDField = value; this.RaisePropertyChanged("UID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class SendMessageRequest : RequestBase {
        private MessageObject messageField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public MessageObject Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class GetMessagesResponse : ResponseBase {
        private MessageObject[] messagesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public MessageObject[] Messages {
            get { return this.messagesField; }
            set { this.messagesField = value; this.RaisePropertyChanged("Messages"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class GetMessageResponse : ResponseBase {
        private MessageObject messageField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public MessageObject Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class GetUnreadMessageCountResponse : ResponseBase {
        private int countField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int Count {
            get { return this.countField; }
            set { this.countField = value; this.RaisePropertyChanged("Count"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class DeleteMessageResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class MoveToArchiveResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class SetMessageReadResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class SendMessageResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public class MessageObject : object, System.ComponentModel.INotifyPropertyChanged {
        private int uIDField;

        private string usernameField;

        private string subjectField;

        private string messageField;

        private bool readField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UID {
            get { return this.uIDField; }
            set { this.uIDField = value; this.RaisePropertyChanged("UID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Username {
            get { return this.usernameField; }
            set { this.usernameField = value; this.RaisePropertyChanged("Username"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Subject {
            get { return this.subjectField; }
            set { this.subjectField = value; this.RaisePropertyChanged("Subject"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool Read {
            get { return this.readField; }
            set { this.readField = value; this.RaisePropertyChanged("Read"); }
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
    public class GetMessagesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetMessagesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetMessagesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetMessagesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetMessageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetMessageResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetMessageResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetUnreadMessageCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUnreadMessageCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUnreadMessageCountResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUnreadMessageCountResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteMessageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteMessageResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteMessageResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MoveToArchiveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public MoveToArchiveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public MoveToArchiveResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MoveToArchiveResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SetMessageReadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SetMessageReadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SetMessageReadResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SetMessageReadResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SendMessageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SendMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SendMessageResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SendMessageResponse)(this.results[0]));
            }
        }
    }
}
