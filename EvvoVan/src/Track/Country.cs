namespace EvvoVan.Track {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class Country : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool validField;
        
        private string errorField;
        
        private int idField;
        
        private string iSO2Field;
        
        private string iSOField;
        
        private string nameENField;
        
        private string nameFRField;
        
        private string nameISOField;
        
        private string nameLocalField;
        
        private int iSONField;
        
        private string uNRegion1Field;
        
        private string uNRegion2Field;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Valid {
            get {
                return this.validField;
            }
            set {
                this.validField = value;
                this.RaisePropertyChanged("Valid");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
                this.RaisePropertyChanged("Error");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ISO2 {
            get {
                return this.iSO2Field;
            }
            set {
                this.iSO2Field = value;
                this.RaisePropertyChanged("ISO2");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string ISO {
            get {
                return this.iSOField;
            }
            set {
                this.iSOField = value;
                this.RaisePropertyChanged("ISO");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string NameEN {
            get {
                return this.nameENField;
            }
            set {
                this.nameENField = value;
                this.RaisePropertyChanged("NameEN");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string NameFR {
            get {
                return this.nameFRField;
            }
            set {
                this.nameFRField = value;
                this.RaisePropertyChanged("NameFR");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string NameISO {
            get {
                return this.nameISOField;
            }
            set {
                this.nameISOField = value;
                this.RaisePropertyChanged("NameISO");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string NameLocal {
            get {
                return this.nameLocalField;
            }
            set {
                this.nameLocalField = value;
                this.RaisePropertyChanged("NameLocal");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int ISON {
            get {
                return this.iSONField;
            }
            set {
                this.iSONField = value;
                this.RaisePropertyChanged("ISON");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string UNRegion1 {
            get {
                return this.uNRegion1Field;
            }
            set {
                this.uNRegion1Field = value;
                this.RaisePropertyChanged("UNRegion1");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string UNRegion2 {
            get {
                return this.uNRegion2Field;
            }
            set {
                this.uNRegion2Field = value;
                this.RaisePropertyChanged("UNRegion2");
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
