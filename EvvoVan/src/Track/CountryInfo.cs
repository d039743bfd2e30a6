namespace EvvoVan.Track {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/TrackPortal/")]
    public class CountryInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int uidField;
        
        private string cn_iso_2Field;
        
        private string cn_iso_3Field;
        
        private int cn_iso_nrField;
        
        private int cn_parent_tr_iso_nrField;
        
        private string cn_capitalField;
        
        private string cn_short_enField;
        
        private string cn_short_deField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
                this.RaisePropertyChanged("uid");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string cn_iso_2 {
            get {
                return this.cn_iso_2Field;
            }
            set {
                this.cn_iso_2Field = value;
                this.RaisePropertyChanged("cn_iso_2");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string cn_iso_3 {
            get {
                return this.cn_iso_3Field;
            }
            set {
                this.cn_iso_3Field = value;
                this.RaisePropertyChanged("cn_iso_3");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int cn_iso_nr {
            get {
                return this.cn_iso_nrField;
            }
            set {
                this.cn_iso_nrField = value;
                this.RaisePropertyChanged("cn_iso_nr");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int cn_parent_tr_iso_nr {
            get {
                return this.cn_parent_tr_iso_nrField;
            }
            set {
                this.cn_parent_tr_iso_nrField = value;
                this.RaisePropertyChanged("cn_parent_tr_iso_nr");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string cn_capital {
            get {
                return this.cn_capitalField;
            }
            set {
                this.cn_capitalField = value;
                this.RaisePropertyChanged("cn_capital");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string cn_short_en {
            get {
                return this.cn_short_enField;
            }
            set {
                this.cn_short_enField = value;
                this.RaisePropertyChanged("cn_short_en");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string cn_short_de {
            get {
                return this.cn_short_deField;
            }
            set {
                this.cn_short_deField = value;
                this.RaisePropertyChanged("cn_short_de");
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
