namespace EvvoVan.Track {
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecalculateCourseRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCountriesRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCountryRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTrackDataRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTrackRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HasTrackRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HideTrackRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UploadTrackRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMyTracksRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchTracksRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTracksUpdateRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTracksRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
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
}
