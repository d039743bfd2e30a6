namespace EvvoVan.User {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LoginRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserNamesRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RegisterUserRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChangePasswordRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ForgotPasswordRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserProfileRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateUserProfileRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UploadAvatarRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ClearAvatarRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LoginResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserNamesResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RegisterUserResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChangePasswordResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ForgotPasswordResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUserProfileResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateUserProfileResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UploadAvatarResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ClearAvatarResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class LoginRequest : RequestBase {
        private string usernameField;

        private string passwordField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Username {
            get { return this.usernameField; }
            set { this.usernameField = value; this.RaisePropertyChanged("Username"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Password {
            get { return this.passwordField; }
            set { this.passwordField = value; this.RaisePropertyChanged("Password"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class GetUserNamesRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class GetUserRequest : RequestBase {
        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class RegisterUserRequest : RequestBase {
        private string usernameField;

        private string passwordField;

        private string nameField;

        private string emailField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Username {
            get { return this.usernameField; }
            set { this.usernameField = value; this.RaisePropertyChanged("Username"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Password {
            get { return this.passwordField; }
            set { this.passwordField = value; this.RaisePropertyChanged("Password"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Name {
            get { return this.nameField; }
            set { this.nameField = value; this.RaisePropertyChanged("Name"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Email {
            get { return this.emailField; }
            set { this.emailField = value; this.RaisePropertyChanged("Email"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class ChangePasswordRequest : RequestBase {
        private string oldPasswordField;

        private string newPasswordField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string OldPassword {
            get { return this.oldPasswordField; }
            set { this.oldPasswordField = value; this.RaisePropertyChanged("OldPassword"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string NewPassword {
            get { return this.newPasswordField; }
            set { this.newPasswordField = value; this.RaisePropertyChanged("NewPassword"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class ForgotPasswordRequest : RequestBase {
        private string emailField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Email {
            get { return this.emailField; }
            set { this.emailField = value; this.RaisePropertyChanged("Email"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class GetUserProfileRequest : RequestBase {
        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class UpdateUserProfileRequest : RequestBase {
        private UserProfileObject profileField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public UserProfileObject Profile {
            get { return this.profileField; }
            set { this.profileField = value; this.RaisePropertyChanged("Profile"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class UploadAvatarRequest : RequestBase {
        private byte[] dataField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
        public byte[] Data {
            get { return this.dataField; }
            set { this.dataField = value; this.RaisePropertyChanged("Data"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class ClearAvatarRequest : RequestBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class LoginResponse : ResponseBase {
        private System.Guid sessionIDField;

        private UserObject userField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.Guid SessionID {
            get { return this.sessionIDField; }
            set { this.sessionIDField = value; this.RaisePropertyChanged("SessionID"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public UserObject User {
            get { return this.userField; }
            set { this.userField = value; this.RaisePropertyChanged("User"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class GetUserNamesResponse : ResponseBase {
        private string[] userNamesField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public string[] UserNames {
            get { return this.userNamesField; }
            set { this.userNamesField = value; this.RaisePropertyChanged("UserNames"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class GetUserResponse : ResponseBase {
        private UserObject userField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public UserObject User {
            get { return this.userField; }
            set { this.userField = value; this.RaisePropertyChanged("User"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class RegisterUserResponse : ResponseBase {
        private int userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int UserID {
            get { return this.userIDField; }
            set { this.userIDField = value; this.RaisePropertyChanged("UserID"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class ChangePasswordResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class ForgotPasswordResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class GetUserProfileResponse : ResponseBase {
        private UserProfileObject profileField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public UserProfileObject Profile {
            get { return this.profileField; }
            set { this.profileField = value; this.RaisePropertyChanged("Profile"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class UpdateUserProfileResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class UploadAvatarResponse : ResponseBase {
        private string avatarField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Avatar {
            get { return this.avatarField; }
            set { this.avatarField = value; this.RaisePropertyChanged("Avatar"); }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class ClearAvatarResponse : ResponseBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class UserObject : object, System.ComponentModel.INotifyPropertyChanged {
        private int iDField;

        private string usernameField;

        private string avatarField;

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bikeportal.example/UserPortal")]
    public class UserProfileObject : object, System.ComponentModel.INotifyPropertyChanged {
        private string nameField;

        private string emailField;

        private string birthField;

        private string avatarField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name {
            get { return this.nameField; }
            set { this.nameField = value; this.RaisePropertyChanged("Name"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Email {
            get { return this.emailField; }
            set { this.emailField = value; this.RaisePropertyChanged("Email"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Birth {
            get { return this.birthField; }
            set { this.birthField = value; this.RaisePropertyChanged("Birth"); }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Avatar {
            get { return this.avatarField; }
            set { this.avatarField = value; this.RaisePropertyChanged("Avatar"); }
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
    public class loginCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public loginCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public LoginResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LoginResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class getUsernamesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public getUsernamesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUserNamesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUserNamesResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class getUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public getUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUserResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUserResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class registerUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public registerUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public RegisterUserResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((RegisterUserResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ChangePasswordCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public ChangePasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ChangePasswordResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ChangePasswordResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class forgotPasswordCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public forgotPasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ForgotPasswordResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ForgotPasswordResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetUserProfileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public GetUserProfileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public GetUserProfileResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetUserProfileResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateUserProfileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UpdateUserProfileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UpdateUserProfileResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateUserProfileResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UploadAvatarCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public UploadAvatarCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public UploadAvatarResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UploadAvatarResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ClearAvatarCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        public ClearAvatarCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ClearAvatarResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ClearAvatarResponse)(this.results[0]));
            }
        }
    }
}
