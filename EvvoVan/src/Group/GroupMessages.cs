namespace EvvoVan.Group {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetAllGroupsRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetMyGroupsRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetGroupRequest : RequestBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class JoinGroupRequest : RequestBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class LeaveGroupRequest : RequestBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class AgreeMembershipRequest : RequestBase {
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class BanUserRequest : RequestBase {
        private long groupIDField;

        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class RemoveMemberRequest : RequestBase {
        private long groupIDField;

        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetBannedMembersRequest : RequestBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GroupMessagesRequest : RequestBase {
        private long groupIDField;

        private int pageField;

        private int pageSizeField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class AddGroupMessageRequest : RequestBase {
        private long groupIDField;

        private string messageField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetGroupHighscoreRequest : RequestBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class CreateGroupRequest : RequestBase {
        private GroupObject groupField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public GroupObject Group {
            get { return this.groupField; }
            set { this.groupField = value; this.RaisePropertyChanged("Group"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class UpdateGroupRequest : RequestBase {
        private GroupObject groupField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public GroupObject Group {
            get { return this.groupField; }
            set { this.groupField = value; this.RaisePropertyChanged("Group"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class DeleteGroupRequest : RequestBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class SendGroupMailRequest : RequestBase {
        private long groupIDField;

        private string subjectField;

        private string messageField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Subject {
            get { return this.subjectField; }
            set { this.subjectField = value; this.RaisePropertyChanged("Subject"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Message {
            get { return this.messageField; }
            set { this.messageField = value; this.RaisePropertyChanged("Message"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetAllGroupsResponse : ResponseBase {
        private GroupObject[] groupsField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public GroupObject[] Groups {
            get { return this.groupsField; }
            set { this.groupsField = value; this.RaisePropertyChanged("Groups"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetMyGroupsResponse : ResponseBase {
        private GroupObject[] groupsField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public GroupObject[] Groups {
            get { return this.groupsField; }
            set { this.groupsField = value; this.RaisePropertyChanged("Groups"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetGroupResponse : ResponseBase {
        private GroupObject groupField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public GroupObject Group {
            get { return this.groupField; }
            set { this.groupField = value; this.RaisePropertyChanged("Group"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class JoinGroupResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class LeaveGroupResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class AgreeMembershipResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class BanUserResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class RemoveMemberResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetBannedMembersResponse : ResponseBase {
        private UserObject[] membersField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public UserObject[] Members {
            get { return this.membersField; }
            set { this.membersField = value; this.RaisePropertyChanged("Members"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GroupMessagesResponse : ResponseBase {
        private PinboardMessage[] messagesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public PinboardMessage[] Messages {
            get { return this.messagesField; }
            set { this.messagesField = value; this.RaisePropertyChanged("Messages"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class AddGroupMessageResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class GetGroupHighscoreResponse : ResponseBase {
        private GroupHighScore[] highscoreField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public GroupHighScore[] Highscore {
            get { return this.highscoreField; }
            set { this.highscoreField = value; this.RaisePropertyChanged("Highscore"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class CreateGroupResponse : ResponseBase {
        private long groupIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GroupID {
            get { return this.groupIDField; }
            set { this.groupIDField = value; this.RaisePropertyChanged("GroupID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class UpdateGroupResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]
    public class DeleteGroupResponse : ResponseBase {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetAllGroupsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetAllGroupsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetAllGroupsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetAllGroupsResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetMyGroupsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetMyGroupsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetMyGroupsResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetMyGroupsResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetGroupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetGroupResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetGroupResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class JoinGroupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public JoinGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public JoinGroupResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((JoinGroupResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LeaveGroupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public LeaveGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public LeaveGroupResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LeaveGroupResponse)(this.results[0]));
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

        public AgreeMembershipResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AgreeMembershipResponse)(this.results[0]));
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

        public BanUserResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((BanUserResponse)(this.results[0]));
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

        public RemoveMemberResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RemoveMemberResponse)(this.results[0]));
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

        public GetBannedMembersResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetBannedMembersResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GroupMessagesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GroupMessagesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GroupMessagesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GroupMessagesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AddGroupMessageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public AddGroupMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public AddGroupMessageResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AddGroupMessageResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetGroupHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetGroupHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetGroupHighscoreResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetGroupHighscoreResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CreateGroupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public CreateGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public CreateGroupResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CreateGroupResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateGroupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UpdateGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UpdateGroupResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateGroupResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeleteGroupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public DeleteGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public DeleteGroupResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DeleteGroupResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SendGroupMailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public SendGroupMailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public SendGroupMailResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SendGroupMailResponse)(this.results[0]));
            }
        }
    }
}
