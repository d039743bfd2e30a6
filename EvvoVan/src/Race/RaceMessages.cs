namespace EvvoVan.Race {

    // values of RaceObject.RaceType (2: group race, 3: group goal race)
    public static class RaceType {
        public const int GroupRace = 2;
        public const int GroupGoalRace = 3;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetNextRacesRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetGroupRacesRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserRacesRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRaceRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateRaceRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateRaceRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteRaceRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IsAnnouncedRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddAnnouncementRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RemoveAnnouncementRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetAnnouncementsRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRaceMembersRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupHighscoreRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSummerCupHighscoreRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(getSummerCupHighscoreAvailableRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupTeamHighscoreRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupTeamHighscoreByTrackNumberRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupSprintHighscoreRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTotalCupTeamHighscoreRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTotalCupSprintHighscoreRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupTeamsRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetCupTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteCupTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendTeamCreationMessageRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetNextRacesResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetGroupRacesResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserRacesResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRaceResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateRaceResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateRaceResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteRaceResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IsAnnouncedResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddAnnouncementResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RemoveAnnouncementResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetAnnouncementsResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRaceMembersResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupHighscoreResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSummerCupHighscoreResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(getSummerCupHighscoreAvailableResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupTeamHighscoreResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupTeamHighscoreByTrackNumberResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupSprintHighscoreResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTotalCupTeamHighscoreResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTotalCupSprintHighscoreResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetCupTeamsResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SetCupTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteCupTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendTeamCreationMessageResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetNextRacesRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetGroupRacesRequest : RequestBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetUserRacesRequest : RequestBase {
        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetRaceRequest : RequestBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class CreateRaceRequest : RequestBase {
        private RaceObject raceField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public RaceObject Race {
            get { return this.raceField; }
            set { this.raceField = value; this.RaisePropertyChanged("Race"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class UpdateRaceRequest : RequestBase {
        private RaceObject raceField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public RaceObject Race {
            get { return this.raceField; }
            set { this.raceField = value; this.RaisePropertyChanged("Race"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class DeleteRaceRequest : RequestBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class IsAnnouncedRequest : RequestBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class AddAnnouncementRequest : RequestBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class RemoveAnnouncementRequest : RequestBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetAnnouncementsRequest : RequestBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetRaceMembersRequest : RequestBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupHighscoreRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetSummerCupHighscoreRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class getSummerCupHighscoreAvailableRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupTeamHighscoreRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupTeamHighscoreByTrackNumberRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupSprintHighscoreRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetTotalCupTeamHighscoreRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetTotalCupSprintHighscoreRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupTeamsRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class SetCupTeamRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class DeleteCupTeamRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class SendTeamCreationMessageRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetNextRacesResponse : ResponseBase {
        private RaceObject[] racesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public RaceObject[] Races {
            get { return this.racesField; }
            set { this.racesField = value; this.RaisePropertyChanged("Races"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetGroupRacesResponse : ResponseBase {
        private RaceObject[] racesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public RaceObject[] Races {
            get { return this.racesField; }
            set { this.racesField = value; this.RaisePropertyChanged("Races"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetUserRacesResponse : ResponseBase {
        private RaceObject[] racesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public RaceObject[] Races {
            get { return this.racesField; }
            set { this.racesField = value; this.RaisePropertyChanged("Races"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetRaceResponse : ResponseBase {
        private RaceObject raceField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public RaceObject Race {
            get { return this.raceField; }
            set { this.raceField = value; this.RaisePropertyChanged("Race"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class CreateRaceResponse : ResponseBase {
        private long raceIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long RaceID {
            get { return this.raceIDField; }
            set { this.raceIDField = value; this.RaisePropertyChanged("RaceID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class UpdateRaceResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class DeleteRaceResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class IsAnnouncedResponse : ResponseBase {
        private bool isAnnouncedField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool IsAnnounced {
            get { return this.isAnnouncedField; }
            set { this.isAnnouncedField = value; this.RaisePropertyChanged("IsAnnounced"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class AddAnnouncementResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class RemoveAnnouncementResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetAnnouncementsResponse : ResponseBase {
        private UserObject[] usersField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public UserObject[] Users {
            get { return this.usersField; }
            set { this.usersField = value; this.RaisePropertyChanged("Users"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetRaceMembersResponse : ResponseBase {
        private RaceMemberObject[] membersField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public RaceMemberObject[] Members {
            get { return this.membersField; }
            set { this.membersField = value; this.RaisePropertyChanged("Members"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupHighscoreResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetSummerCupHighscoreResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class getSummerCupHighscoreAvailableResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupTeamHighscoreResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupTeamHighscoreByTrackNumberResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupSprintHighscoreResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetTotalCupTeamHighscoreResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetTotalCupSprintHighscoreResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class GetCupTeamsResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class SetCupTeamResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class DeleteCupTeamResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class SendTeamCreationMessageResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class UserObject : object, System.ComponentModel.INotifyPropertyChanged {
        private int iDField;

        private string usernameField;

        private string avatarField;

        private long teamIDField;

        private string teamShortNameField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Username {
            get { return this.usernameField; }
            set { this.usernameField = value; this.RaisePropertyChanged("Username"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Avatar {
            get { return this.avatarField; }
            set { this.avatarField = value; this.RaisePropertyChanged("Avatar"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string TeamShortName {
            get { return this.teamShortNameField; }
            set { this.teamShortNameField = value; this.RaisePropertyChanged("TeamShortName"); }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class RaceObject : object, System.ComponentModel.INotifyPropertyChanged {
        private long iDField;

        private UserObject authorField;

        private string titleField;

        private string descriptionField;

        private System.DateTime startTimeField;

        private System.DateTime? endTimeField;

        private int maxMembersField;

        private string passwordField;

        private ulong trackIDField;

        private string trackField;

        private int deviceTypeField;

        private int realityFactorField;

        private long groupIDField;

        private string groupField;

        private int gearSetField;

        private int automaticField;

        private int targetPulseField;

        private int memberCountField;

        private UserObject winnerField;

        private UserObject[] winnerListField;

        private int announcementCountField;

        private bool isAnnouncedField;

        private bool fixTargetPulseField;

        private float startDistanceField;

        private float targetDistanceField;

        private int routeStartPointIDField;

        private int routeEndPointIDField;

        private float headwindDirectionField;

        private float headwindSpeedField;

        private int raceTypeField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public UserObject Author {
            get { return this.authorField; }
            set { this.authorField = value; this.RaisePropertyChanged("Author"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Title {
            get { return this.titleField; }
            set { this.titleField = value; this.RaisePropertyChanged("Title"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Description {
            get { return this.descriptionField; }
            set { this.descriptionField = value; this.RaisePropertyChanged("Description"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime StartTime {
            get { return this.startTimeField; }
            set { this.startTimeField = value; this.RaisePropertyChanged("StartTime"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public System.DateTime? EndTime {
            get { return this.endTimeField; }
            set { this.endTimeField = value; this.RaisePropertyChanged("EndTime"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int MaxMembers {
            get { return this.maxMembersField; }
            set { this.maxMembersField = value; this.RaisePropertyChanged("MaxMembers"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string Password {
            get { return this.passwordField; }
            set { this.passwordField = value; this.RaisePropertyChanged("Password"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public ulong TrackID {
            get { return this.trackIDField; }
            set { this.trackIDField = value; this.RaisePropertyChanged("TrackID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string Track {
            get { return this.trackField; }
            set { this.trackField = value; this.RaisePropertyChanged("Track"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public int DeviceType {
            get { return this.deviceTypeField; }
            set { this.deviceTypeField = value; this.RaisePropertyChanged("DeviceType"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int RealityFactor {
            get { return this.realityFactorField; }
            set { this.realityFactorField = value; this.RaisePropertyChanged("RealityFactor"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string Group {
            get { return this.groupField; }
            set { this.groupField = value; this.RaisePropertyChanged("Group"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public int GearSet {
            get { return this.gearSetField; }
            set { this.gearSetField = value; this.RaisePropertyChanged("GearSet"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public int Automatic {
            get { return this.automaticField; }
            set { this.automaticField = value; this.RaisePropertyChanged("Automatic"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public int TargetPulse {
            get { return this.targetPulseField; }
            set { this.targetPulseField = value; this.RaisePropertyChanged("TargetPulse"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public int MemberCount {
            get { return this.memberCountField; }
            set { this.memberCountField = value; this.RaisePropertyChanged("MemberCount"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public UserObject Winner {
            get { return this.winnerField; }
            set { this.winnerField = value; this.RaisePropertyChanged("Winner"); }
        }

        [System.Xml.Serialization.XmlArrayAttribute(Order=19)]
        public UserObject[] WinnerList {
            get { return this.winnerListField; }
            set { this.winnerListField = value; this.RaisePropertyChanged("WinnerList"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public int AnnouncementCount {
            get { return this.announcementCountField; }
            set { this.announcementCountField = value; this.RaisePropertyChanged("AnnouncementCount"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public bool IsAnnounced {
            get { return this.isAnnouncedField; }
            set { this.isAnnouncedField = value; this.RaisePropertyChanged("IsAnnounced"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public bool FixTargetPulse {
            get { return this.fixTargetPulseField; }
            set { this.fixTargetPulseField = value; this.RaisePropertyChanged("FixTargetPulse"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public float StartDistance {
            get { return this.startDistanceField; }
            set { this.startDistanceField = value; this.RaisePropertyChanged("StartDistance"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public float TargetDistance {
            get { return this.targetDistanceField; }
            set { this.targetDistanceField = value; this.RaisePropertyChanged("TargetDistance"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public int RouteStartPointID {
            get { return this.routeStartPointIDField; }
            set { this.routeStartPointIDField = value; this.RaisePropertyChanged("RouteStartPointID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public int RouteEndPointID {
            get { return this.routeEndPointIDField; }
            set { this.routeEndPointIDField = value; this.RaisePropertyChanged("RouteEndPointID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public float HeadwindDirection {
            get { return this.headwindDirectionField; }
            set { this.headwindDirectionField = value; this.RaisePropertyChanged("HeadwindDirection"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public float HeadwindSpeed {
            get { return this.headwindSpeedField; }
            set { this.headwindSpeedField = value; this.RaisePropertyChanged("HeadwindSpeed"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public int RaceType {
            get { return this.raceTypeField; }
            set { this.raceTypeField = value; this.RaisePropertyChanged("RaceType"); }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/")]
    public class RaceMemberObject : object, System.ComponentModel.INotifyPropertyChanged {
        private UserObject personField;

        private int strokesField;

        private double averageBrakeLevelField;

        private double averageMaxPowerField;

        private double averagePowerField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public UserObject Person {
            get { return this.personField; }
            set { this.personField = value; this.RaisePropertyChanged("Person"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int Strokes {
            get { return this.strokesField; }
            set { this.strokesField = value; this.RaisePropertyChanged("Strokes"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public double AverageBrakeLevel {
            get { return this.averageBrakeLevelField; }
            set { this.averageBrakeLevelField = value; this.RaisePropertyChanged("AverageBrakeLevel"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public double AverageMaxPower {
            get { return this.averageMaxPowerField; }
            set { this.averageMaxPowerField = value; this.RaisePropertyChanged("AverageMaxPower"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public double AveragePower {
            get { return this.averagePowerField; }
            set { this.averagePowerField = value; this.RaisePropertyChanged("AveragePower"); }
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
    public class GetNextRacesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetNextRacesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetNextRacesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetNextRacesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetGroupRacesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetGroupRacesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetGroupRacesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetGroupRacesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetUserRacesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUserRacesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUserRacesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUserRacesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetRaceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetRaceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetRaceResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetRaceResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CreateRaceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public CreateRaceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public CreateRaceResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CreateRaceResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateRaceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UpdateRaceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UpdateRaceResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateRaceResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteRaceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteRaceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteRaceResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteRaceResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class IsAnnouncedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public IsAnnouncedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public IsAnnouncedResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((IsAnnouncedResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AddAnnouncementCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public AddAnnouncementCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public AddAnnouncementResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AddAnnouncementResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RemoveAnnouncementCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public RemoveAnnouncementCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public RemoveAnnouncementResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RemoveAnnouncementResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetAnnouncementsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetAnnouncementsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetAnnouncementsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetAnnouncementsResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetRaceMembersCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetRaceMembersCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetRaceMembersResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetRaceMembersResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCupHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetCupHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetCupHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCupHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetSummerCupHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetSummerCupHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetSummerCupHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetSummerCupHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetSummerCupHighscoreAvailableCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetSummerCupHighscoreAvailableCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public getSummerCupHighscoreAvailableResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((getSummerCupHighscoreAvailableResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCupTeamHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetCupTeamHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetCupTeamHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCupTeamHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCupTeamHighscoreByTrackNumberCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetCupTeamHighscoreByTrackNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetCupTeamHighscoreByTrackNumberResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCupTeamHighscoreByTrackNumberResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCupSprintHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetCupSprintHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetCupSprintHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCupSprintHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTotalCupTeamHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTotalCupTeamHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTotalCupTeamHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTotalCupTeamHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTotalCupSprintHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTotalCupSprintHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTotalCupSprintHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTotalCupSprintHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetCupTeamsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetCupTeamsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetCupTeamsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCupTeamsResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SetCupTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SetCupTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SetCupTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SetCupTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteCupTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteCupTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteCupTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteCupTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SendTeamCreationMessageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SendTeamCreationMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SendTeamCreationMessageResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SendTeamCreationMessageResponse)(this.results[0]));
            }
        }
    }
}
