namespace EvvoVan.RaceData {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/RaceDataPortal/")]
    public class GetRaceDataResponse : ResponseBase {
        
        private long raceIDField;
        
        private string titleField;
        
        private string descriptionField;
        
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;
        
        private string tourNameField;
        
        private double tourLengthField;
        
        private string courseIDField;
        
        private double raceLengthField;
        
        private double startDistanceField;
        
        private double targetDistanceField;
        
        private RaceUserData[] usersField;
        
        private TourDataItem[] tourDataField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get {
                return this.raceIDField;
            }
            set {
                this.raceIDField = value;
                this.RaisePropertyChanged("RaceID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
                this.RaisePropertyChanged("Title");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public System.DateTime StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
                this.RaisePropertyChanged("StartTime");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
                this.RaisePropertyChanged("EndTime");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string TourName {
            get {
                return this.tourNameField;
            }
            set {
                this.tourNameField = value;
                this.RaisePropertyChanged("TourName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public double TourLength {
            get {
                return this.tourLengthField;
            }
            set {
                this.tourLengthField = value;
                this.RaisePropertyChanged("TourLength");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string CourseID {
            get {
                return this.courseIDField;
            }
            set {
                this.courseIDField = value;
                this.RaisePropertyChanged("CourseID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public double RaceLength {
            get {
                return this.raceLengthField;
            }
            set {
                this.raceLengthField = value;
                this.RaisePropertyChanged("RaceLength");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public double StartDistance {
            get {
                return this.startDistanceField;
            }
            set {
                this.startDistanceField = value;
                this.RaisePropertyChanged("StartDistance");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public double TargetDistance {
            get {
                return this.targetDistanceField;
            }
            set {
                this.targetDistanceField = value;
                this.RaisePropertyChanged("TargetDistance");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=11)]
        public RaceUserData[] Users {
            get {
                return this.usersField;
            }
            set {
                this.usersField = value;
                this.RaisePropertyChanged("Users");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=12)]
        public TourDataItem[] TourData {
            get {
                return this.tourDataField;
            }
            set {
                this.tourDataField = value;
                this.RaisePropertyChanged("TourData");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/RaceDataPortal/")]
    public class GetPossibleBotsRequest : RequestBase {
        
        private ulong courseIDField;

        private int deviceTypeField;
        
        private int realityFactorField;
        
        private double startDistanceField;
        
        private double targetDistanceField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ulong CourseID {
            get {
                return this.courseIDField;
            }
            set {
                this.courseIDField = value;
                this.RaisePropertyChanged("CourseID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int DeviceType {
            get {
                return this.deviceTypeField;
            }
            set {
                this.deviceTypeField = value;
                this.RaisePropertyChanged("DeviceType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int RealityFactor {
            get {
                return this.realityFactorField;
            }
            set {
                this.realityFactorField = value;
                this.RaisePropertyChanged("RealityFactor");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public double StartDistance {
            get {
                return this.startDistanceField;
            }
            set {
                this.startDistanceField = value;
                this.RaisePropertyChanged("StartDistance");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public double TargetDistance {
            get {
                return this.targetDistanceField;
            }
            set {
                this.targetDistanceField = value;
                this.RaisePropertyChanged("TargetDistance");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/RaceDataPortal/")]
    public class GetRaceRecorderDataRequest : RequestBase {
        
        private long raceIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get {
                return this.raceIDField;
            }
            set {
                this.raceIDField = value;
                this.RaisePropertyChanged("RaceID");
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetRaceRecorderDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetRaceRecorderDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public GetRaceRecorderDataResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetRaceRecorderDataResponse)(this.results[0]));
            }
        }
    }
}
