namespace EvvoVan.Message {
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMessagesRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendMessageRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetMessageReadRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MoveToArchiveRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteMessageRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUnreadMessageCountRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMessageRequest))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.racing-portal.example/MessagePortal/")]
    public abstract class RequestBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string aPI_KEYField;
        
        private System.Guid sessionIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string API_KEY {
            get {
                return this.aPI_KEYField;
            }
            set {
                this.aPI_KEYField = value;
                this.RaisePropertyChanged("API_KEY");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.Guid SessionID {
            get {
                return this.sessionIDField;
            }
            set {
                this.sessionIDField = value;
                this.RaisePropertyChanged("SessionID");
            }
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
    public class GetMessagesRequest : RequestBase {
        
        private int typeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
    }
}
