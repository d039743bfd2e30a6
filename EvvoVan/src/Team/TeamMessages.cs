namespace EvvoVan.Team {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetAllTeamsRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMyTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JoinTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LeaveTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AgreeTeamMembershipRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TeamMessagesRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddTeamMessageRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTeamHighscoreRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteTeamRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BanTeamUserRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RemoveTeamMemberRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetBannedTeamMembersRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetAllTeamsResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetMyTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JoinTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LeaveTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AgreeTeamMembershipResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TeamMessagesResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddTeamMessageResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetTeamHighscoreResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteTeamResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BanTeamUserResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RemoveTeamMemberResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetBannedTeamMembersResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetAllTeamsRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetMyTeamRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class JoinTeamRequest : RequestBase {
        private long teamIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class LeaveTeamRequest : RequestBase {
        private long teamIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class AgreeTeamMembershipRequest : RequestBase {
        private long memberIDField;

        private bool agreeField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long MemberID {
            get { return this.memberIDField; }
            set { this.memberIDField = value; this.RaisePropertyChanged("MemberID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Agree {
            get { return this.agreeField; }
            set { this.agreeField = value; this.RaisePropertyChanged("Agree"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class TeamMessagesRequest : RequestBase {
        private long teamIDField;

        private int pageField;

        private int pageSizeField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int Page {
            get { return this.pageField; }
            set { this.pageField = value; this.RaisePropertyChanged("Page"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int PageSize {
            get { return this.pageSizeField; }
            set { this.pageSizeField = value; this.RaisePropertyChanged("PageSize"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class AddTeamMessageRequest : RequestBase {
        private long teamIDField;

        private string messageField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetTeamHighscoreRequest : RequestBase {
        private long teamIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class CreateTeamRequest : RequestBase {
        private TeamObject teamField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TeamObject Team {
            get { return this.teamField; }
            set { this.teamField = value; this.RaisePropertyChanged("Team"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class UpdateTeamRequest : RequestBase {
        private TeamObject teamField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TeamObject Team {
            get { return this.teamField; }
            set { this.teamField = value; this.RaisePropertyChanged("Team"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class DeleteTeamRequest : RequestBase {
        private long teamIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class BanTeamUserRequest : RequestBase {
        private long teamIDField;

        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class RemoveTeamMemberRequest : RequestBase {
        private long teamIDField;

        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetBannedTeamMembersRequest : RequestBase {
        private long teamIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetAllTeamsResponse : ResponseBase {
        private TeamObject[] teamsField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public TeamObject[] Teams {
            get { return this.teamsField; }
            set { this.teamsField = value; this.RaisePropertyChanged("Teams"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetMyTeamResponse : ResponseBase {
        private TeamObject teamField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TeamObject Team {
            get { return this.teamField; }
            set { this.teamField = value; this.RaisePropertyChanged("Team"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class JoinTeamResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class LeaveTeamResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class AgreeTeamMembershipResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class TeamMessagesResponse : ResponseBase {
        private TeamPinboardMessage[] messagesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public TeamPinboardMessage[] Messages {
            get { return this.messagesField; }
            set { this.messagesField = value; this.RaisePropertyChanged("Messages"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class AddTeamMessageResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetTeamHighscoreResponse : ResponseBase {
        private TeamHighScore[] highscoreField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public TeamHighScore[] Highscore {
            get { return this.highscoreField; }
            set { this.highscoreField = value; this.RaisePropertyChanged("Highscore"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class CreateTeamResponse : ResponseBase {
        private long teamIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class UpdateTeamResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class DeleteTeamResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class BanTeamUserResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class RemoveTeamMemberResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class GetBannedTeamMembersResponse : ResponseBase {
        private UserObject[] membersField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public UserObject[] Members {
            get { return this.membersField; }
            set { this.membersField = value; this.RaisePropertyChanged("Members"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class UserObject : object, System.ComponentModel.INotifyPropertyChanged {
        private int iDField;

        private string usernameField;

        private string avatarField;

        private string nameField;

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
        public string Name {
            get { return this.nameField; }
            set { this.nameField = value; this.RaisePropertyChanged("Name"); }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class TeamMember : object, System.ComponentModel.INotifyPropertyChanged {
        private long iDField;

        private UserObject userField;

        private System.DateTime joinDateField;

        private bool membershipAgreedField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public UserObject User {
            get { return this.userField; }
            set { this.userField = value; this.RaisePropertyChanged("User"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public System.DateTime JoinDate {
            get { return this.joinDateField; }
            set { this.joinDateField = value; this.RaisePropertyChanged("JoinDate"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool MembershipAgreed {
            get { return this.membershipAgreedField; }
            set { this.membershipAgreedField = value; this.RaisePropertyChanged("MembershipAgreed"); }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class TeamObject : object, System.ComponentModel.INotifyPropertyChanged {
        private long iDField;

        private string nameField;

        private string shortNameField;

        private string descriptionField;

        private bool requireAgreementField;

        private System.DateTime creationDateField;

        private UserObject ownerField;

        private TeamMember[] membersField;

        private int pinboardMessageCountField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name {
            get { return this.nameField; }
            set { this.nameField = value; this.RaisePropertyChanged("Name"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ShortName {
            get { return this.shortNameField; }
            set { this.shortNameField = value; this.RaisePropertyChanged("ShortName"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Description {
            get { return this.descriptionField; }
            set { this.descriptionField = value; this.RaisePropertyChanged("Description"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool RequireAgreement {
            get { return this.requireAgreementField; }
            set { this.requireAgreementField = value; this.RaisePropertyChanged("RequireAgreement"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public System.DateTime CreationDate {
            get { return this.creationDateField; }
            set { this.creationDateField = value; this.RaisePropertyChanged("CreationDate"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public UserObject Owner {
            get { return this.ownerField; }
            set { this.ownerField = value; this.RaisePropertyChanged("Owner"); }
        }

        [System.Xml.Serialization.XmlArrayAttribute(Order=7)]
        public TeamMember[] Members {
            get { return this.membersField; }
            set { this.membersField = value; this.RaisePropertyChanged("Members"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int PinboardMessageCount {
            get { return this.pinboardMessageCountField; }
            set { this.pinboardMessageCountField = value; this.RaisePropertyChanged("PinboardMessageCount"); }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class TeamPinboardMessage : object, System.ComponentModel.INotifyPropertyChanged {
        private long iDField;

        private long teamIDField;

        private UserObject authorField;

        private System.DateTime publishDateField;

        private string messageField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ID {
            get { return this.iDField; }
            set { this.iDField = value; this.RaisePropertyChanged("ID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long TeamID {
            get { return this.teamIDField; }
            set { this.teamIDField = value; this.RaisePropertyChanged("TeamID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public UserObject Author {
            get { return this.authorField; }
            set { this.authorField = value; this.RaisePropertyChanged("Author"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public System.DateTime PublishDate {
            get { return this.publishDateField; }
            set { this.publishDateField = value; this.RaisePropertyChanged("PublishDate"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/TeamPortal/")]
    public class TeamHighScore : object, System.ComponentModel.INotifyPropertyChanged {
        private UserObject memberField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public UserObject Member {
            get { return this.memberField; }
            set { this.memberField = value; this.RaisePropertyChanged("Member"); }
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
    public class GetAllTeamsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetAllTeamsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetAllTeamsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetAllTeamsResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetMyTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetMyTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetMyTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetMyTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class JoinTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public JoinTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public JoinTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((JoinTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LeaveTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public LeaveTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public LeaveTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LeaveTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AgreeMembershipCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public AgreeMembershipCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public AgreeTeamMembershipResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AgreeTeamMembershipResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TeamMessagesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public TeamMessagesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public TeamMessagesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TeamMessagesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AddTeamMessageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public AddTeamMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public AddTeamMessageResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AddTeamMessageResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetTeamHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetTeamHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetTeamHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetTeamHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CreateTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public CreateTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public CreateTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CreateTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UpdateTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UpdateTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteTeamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteTeamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteTeamResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteTeamResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BanUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public BanUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public BanTeamUserResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((BanTeamUserResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RemoveMemberCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public RemoveMemberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public RemoveTeamMemberResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RemoveTeamMemberResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetBannedMembersCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetBannedMembersCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetBannedTeamMembersResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetBannedTeamMembersResponse)(this.results[0]));
            }
        }
    }
}
