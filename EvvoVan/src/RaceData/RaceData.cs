namespace EvvoVan.RaceData {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://racing.example/RaceDataPortal/")]
    public class GetRaceDataRequest : RequestBase {
        
        private long raceIDField;
        
        private int userNumField;
        
        private long userIDField;
        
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
        public int UserNum {
            get {
                return this.userNumField;
            }
            set {
                this.userNumField = value;
                this.RaisePropertyChanged("UserNum");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long UserID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
                this.RaisePropertyChanged("UserID");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://racing.example/RaceDataPortal/")]
    public class GetRecorderFileResponse : ResponseBase {
        
        private byte[] recorderFileDataField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] RecorderFileData {
            get {
                return this.recorderFileDataField;
            }
            set {
                this.recorderFileDataField = value;
                this.RaisePropertyChanged("RecorderFileData");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://racing.example/RaceDataPortal/")]
    public class GetPossibleBotsResponse : ResponseBase {
        
        private PossibleBotObject[] botsField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public PossibleBotObject[] Bots {
            get {
                return this.botsField;
            }
            set {
                this.botsField = value;
                this.RaisePropertyChanged("Bots");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://racing.example/RaceDataPortal/")]
    public class GetRecordedRacesResponse : ResponseBase {
        
        private RaceMetaItem[] racesField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public RaceMetaItem[] Races {
            get {
                return this.racesField;
            }
            set {
                this.racesField = value;
                this.RaisePropertyChanged("Races");
            }
        }
    }
}
