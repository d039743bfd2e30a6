namespace EvvoVan.Track {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTracksResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTracksUpdateResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchTracksResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMyTracksResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UploadTrackResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HideTrackResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HasTrackResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTrackResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTrackDataResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCountryResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCountriesResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecalculateCourseResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetTracksUpdateRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class SearchTracksRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetMyTracksRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class UploadTrackRequest : RequestBase {
        private ulong trackIDField;

        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ulong TrackID {
            get { return this.trackIDField; }
            set { this.trackIDField = value; this.RaisePropertyChanged("TrackID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=1)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class HideTrackRequest : RequestBase {
        private ulong trackIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ulong TrackID {
            get { return this.trackIDField; }
            set { this.trackIDField = value; this.RaisePropertyChanged("TrackID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class HasTrackRequest : RequestBase {
        private ulong trackIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ulong TrackID {
            get { return this.trackIDField; }
            set { this.trackIDField = value; this.RaisePropertyChanged("TrackID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetTrackRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetTrackDataRequest : RequestBase {
        private ulong trackIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ulong TrackID {
            get { return this.trackIDField; }
            set { this.trackIDField = value; this.RaisePropertyChanged("TrackID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetCountryRequest : RequestBase {
        private double latitudeField;

        private double longitudeField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public double Latitude {
            get { return this.latitudeField; }
            set { this.latitudeField = value; this.RaisePropertyChanged("Latitude"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public double Longitude {
            get { return this.longitudeField; }
            set { this.longitudeField = value; this.RaisePropertyChanged("Longitude"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetCountriesRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class RecalculateCourseRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetTracksResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetTracksUpdateResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class SearchTracksResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetMyTracksResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class UploadTrackResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class HideTrackResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class HasTrackResponse : ResponseBase {
        private bool hasTrackField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool HasTrack {
            get { return this.hasTrackField; }
            set { this.hasTrackField = value; this.RaisePropertyChanged("HasTrack"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetTrackResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetTrackDataResponse : ResponseBase {
        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetCountryResponse : ResponseBase {
        private Country countryField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Country Country {
            get { return this.countryField; }
            set { this.countryField = value; this.RaisePropertyChanged("Country"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class GetCountriesResponse : ResponseBase {
        private CountryInfo[] countriesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public CountryInfo[] Countries {
            get { return this.countriesField; }
            set { this.countriesField = value; this.RaisePropertyChanged("Countries"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class RecalculateCourseResponse : ResponseBase {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTracksCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTracksCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTracksResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTracksResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTracksUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTracksUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTracksUpdateResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTracksUpdateResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SearchTracksCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SearchTracksCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SearchTracksResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SearchTracksResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetMyTracksCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetMyTracksCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetMyTracksResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetMyTracksResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UploadTrackCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UploadTrackCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UploadTrackResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UploadTrackResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class HideTrackCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public HideTrackCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public HideTrackResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((HideTrackResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class HasTrackCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public HasTrackCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public HasTrackResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((HasTrackResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTrackCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTrackCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTrackResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTrackResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTrackDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTrackDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTrackDataResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTrackDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCountryCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetCountryCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetCountryResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCountryResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCountriesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetCountriesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetCountriesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCountriesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RecalculateCourseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public RecalculateCourseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public RecalculateCourseResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RecalculateCourseResponse)(this.results[0]));
            }
        }
    }
}
