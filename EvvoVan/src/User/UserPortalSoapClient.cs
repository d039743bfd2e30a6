namespace EvvoVan.User {
    using System;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UserPortalSoapClient : System.ServiceModel.ClientBase<UserPortalSoap>, UserPortalSoap {
        private BeginOperationDelegate onBeginloginDelegate;

        private EndOperationDelegate onEndloginDelegate;

        private System.Threading.SendOrPostCallback onloginCompletedDelegate;

        private BeginOperationDelegate onBegingetUsernamesDelegate;

        private EndOperationDelegate onEndgetUsernamesDelegate;

        private System.Threading.SendOrPostCallback ongetUsernamesCompletedDelegate;

        private BeginOperationDelegate onBegingetUserDelegate;

        private EndOperationDelegate onEndgetUserDelegate;

        private System.Threading.SendOrPostCallback ongetUserCompletedDelegate;

        private BeginOperationDelegate onBeginregisterUserDelegate;

        private EndOperationDelegate onEndregisterUserDelegate;

        private System.Threading.SendOrPostCallback onregisterUserCompletedDelegate;

        private BeginOperationDelegate onBeginChangePasswordDelegate;

        private EndOperationDelegate onEndChangePasswordDelegate;

        private System.Threading.SendOrPostCallback onChangePasswordCompletedDelegate;

        private BeginOperationDelegate onBeginforgotPasswordDelegate;

        private EndOperationDelegate onEndforgotPasswordDelegate;

        private System.Threading.SendOrPostCallback onforgotPasswordCompletedDelegate;

        private BeginOperationDelegate onBeginGetUserProfileDelegate;

        private EndOperationDelegate onEndGetUserProfileDelegate;

        private System.Threading.SendOrPostCallback onGetUserProfileCompletedDelegate;

        private BeginOperationDelegate onBeginUpdateUserProfileDelegate;

        private EndOperationDelegate onEndUpdateUserProfileDelegate;

        private System.Threading.SendOrPostCallback onUpdateUserProfileCompletedDelegate;

        private BeginOperationDelegate onBeginUploadAvatarDelegate;

        private EndOperationDelegate onEndUploadAvatarDelegate;

        private System.Threading.SendOrPostCallback onUploadAvatarCompletedDelegate;

        private BeginOperationDelegate onBeginClearAvatarDelegate;

        private EndOperationDelegate onEndClearAvatarDelegate;

        private System.Threading.SendOrPostCallback onClearAvatarCompletedDelegate;

        private BeginOperationDelegate onBeginOpenDelegate;

        private EndOperationDelegate onEndOpenDelegate;

        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;

        private BeginOperationDelegate onBeginCloseDelegate;

        private EndOperationDelegate onEndCloseDelegate;

        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public UserPortalSoapClient() : 
                base(UserPortalSoapClient.GetDefaultBinding(), UserPortalSoapClient.GetDefaultEndpointAddress()) {
        }

        public UserPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(UserPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), UserPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }

        public UserPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(UserPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }

        public UserPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(UserPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }

        public UserPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Der CookieContainer kann nicht festgelegt werden. Stellen Sie sicher, d" +
                            "ass die Bindung ein HttpCookieContainerBindingElement enth\u00e4lt.");
                }
            }
        }

        public event System.EventHandler<loginCompletedEventArgs> loginCompleted;

        public event System.EventHandler<getUsernamesCompletedEventArgs> getUsernamesCompleted;

        public event System.EventHandler<getUserCompletedEventArgs> getUserCompleted;

        public event System.EventHandler<registerUserCompletedEventArgs> registerUserCompleted;

        public event System.EventHandler<ChangePasswordCompletedEventArgs> ChangePasswordCompleted;

        public event System.EventHandler<forgotPasswordCompletedEventArgs> forgotPasswordCompleted;

        public event System.EventHandler<GetUserProfileCompletedEventArgs> GetUserProfileCompleted;

        public event System.EventHandler<UpdateUserProfileCompletedEventArgs> UpdateUserProfileCompleted;

        public event System.EventHandler<UploadAvatarCompletedEventArgs> UploadAvatarCompleted;

        public event System.EventHandler<ClearAvatarCompletedEventArgs> ClearAvatarCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.Beginlogin(LoginRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.Beginlogin(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LoginResponse UserPortalSoap.Endlogin(System.IAsyncResult result) {
            return base.Channel.Endlogin(result);
        }

        private System.IAsyncResult OnBeginlogin(object[] inValues, System.AsyncCallback callback, object asyncState) {
            LoginRequest req = ((LoginRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).Beginlogin(req, callback, asyncState);
        }

        private object[] OnEndlogin(System.IAsyncResult result) {
            LoginResponse retVal = ((UserPortalSoap)(this)).Endlogin(result);
            return new object[] {
                    retVal};
        }

        private void OnloginCompleted(object state) {
            if ((this.loginCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.loginCompleted(this, new loginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void loginAsync(LoginRequest req) {
            this.loginAsync(req, null);
        }

        public void loginAsync(LoginRequest req, object userState) {
            if ((this.onBeginloginDelegate == null)) {
                this.onBeginloginDelegate = new BeginOperationDelegate(this.OnBeginlogin);
            }
            if ((this.onEndloginDelegate == null)) {
                this.onEndloginDelegate = new EndOperationDelegate(this.OnEndlogin);
            }
            if ((this.onloginCompletedDelegate == null)) {
                this.onloginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnloginCompleted);
            }
            base.InvokeAsync(this.onBeginloginDelegate, new object[] {
                        req}, this.onEndloginDelegate, this.onloginCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BegingetUsernames(GetUserNamesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetUsernames(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUserNamesResponse UserPortalSoap.EndgetUsernames(System.IAsyncResult result) {
            return base.Channel.EndgetUsernames(result);
        }

        private System.IAsyncResult OnBegingetUsernames(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUserNamesRequest req = ((GetUserNamesRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BegingetUsernames(req, callback, asyncState);
        }

        private object[] OnEndgetUsernames(System.IAsyncResult result) {
            GetUserNamesResponse retVal = ((UserPortalSoap)(this)).EndgetUsernames(result);
            return new object[] {
                    retVal};
        }

        private void OngetUsernamesCompleted(object state) {
            if ((this.getUsernamesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getUsernamesCompleted(this, new getUsernamesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void getUsernamesAsync(GetUserNamesRequest req) {
            this.getUsernamesAsync(req, null);
        }

        public void getUsernamesAsync(GetUserNamesRequest req, object userState) {
            if ((this.onBegingetUsernamesDelegate == null)) {
                this.onBegingetUsernamesDelegate = new BeginOperationDelegate(this.OnBegingetUsernames);
            }
            if ((this.onEndgetUsernamesDelegate == null)) {
                this.onEndgetUsernamesDelegate = new EndOperationDelegate(this.OnEndgetUsernames);
            }
            if ((this.ongetUsernamesCompletedDelegate == null)) {
                this.ongetUsernamesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetUsernamesCompleted);
            }
            base.InvokeAsync(this.onBegingetUsernamesDelegate, new object[] {
                        req}, this.onEndgetUsernamesDelegate, this.ongetUsernamesCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BegingetUser(GetUserRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetUser(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUserResponse UserPortalSoap.EndgetUser(System.IAsyncResult result) {
            return base.Channel.EndgetUser(result);
        }

        private System.IAsyncResult OnBegingetUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUserRequest req = ((GetUserRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BegingetUser(req, callback, asyncState);
        }

        private object[] OnEndgetUser(System.IAsyncResult result) {
            GetUserResponse retVal = ((UserPortalSoap)(this)).EndgetUser(result);
            return new object[] {
                    retVal};
        }

        private void OngetUserCompleted(object state) {
            if ((this.getUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getUserCompleted(this, new getUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void getUserAsync(GetUserRequest req) {
            this.getUserAsync(req, null);
        }

        public void getUserAsync(GetUserRequest req, object userState) {
            if ((this.onBegingetUserDelegate == null)) {
                this.onBegingetUserDelegate = new BeginOperationDelegate(this.OnBegingetUser);
            }
            if ((this.onEndgetUserDelegate == null)) {
                this.onEndgetUserDelegate = new EndOperationDelegate(this.OnEndgetUser);
            }
            if ((this.ongetUserCompletedDelegate == null)) {
                this.ongetUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetUserCompleted);
            }
            base.InvokeAsync(this.onBegingetUserDelegate, new object[] {
                        req}, this.onEndgetUserDelegate, this.ongetUserCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BeginregisterUser(RegisterUserRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginregisterUser(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterUserResponse UserPortalSoap.EndregisterUser(System.IAsyncResult result) {
            return base.Channel.EndregisterUser(result);
        }

        private System.IAsyncResult OnBeginregisterUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RegisterUserRequest req = ((RegisterUserRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BeginregisterUser(req, callback, asyncState);
        }

        private object[] OnEndregisterUser(System.IAsyncResult result) {
            RegisterUserResponse retVal = ((UserPortalSoap)(this)).EndregisterUser(result);
            return new object[] {
                    retVal};
        }

        private void OnregisterUserCompleted(object state) {
            if ((this.registerUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.registerUserCompleted(this, new registerUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void registerUserAsync(RegisterUserRequest req) {
            this.registerUserAsync(req, null);
        }

        public void registerUserAsync(RegisterUserRequest req, object userState) {
            if ((this.onBeginregisterUserDelegate == null)) {
                this.onBeginregisterUserDelegate = new BeginOperationDelegate(this.OnBeginregisterUser);
            }
            if ((this.onEndregisterUserDelegate == null)) {
                this.onEndregisterUserDelegate = new EndOperationDelegate(this.OnEndregisterUser);
            }
            if ((this.onregisterUserCompletedDelegate == null)) {
                this.onregisterUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnregisterUserCompleted);
            }
            base.InvokeAsync(this.onBeginregisterUserDelegate, new object[] {
                        req}, this.onEndregisterUserDelegate, this.onregisterUserCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BeginChangePassword(ChangePasswordRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginChangePassword(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ChangePasswordResponse UserPortalSoap.EndChangePassword(System.IAsyncResult result) {
            return base.Channel.EndChangePassword(result);
        }

        private System.IAsyncResult OnBeginChangePassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ChangePasswordRequest req = ((ChangePasswordRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BeginChangePassword(req, callback, asyncState);
        }

        private object[] OnEndChangePassword(System.IAsyncResult result) {
            ChangePasswordResponse retVal = ((UserPortalSoap)(this)).EndChangePassword(result);
            return new object[] {
                    retVal};
        }

        private void OnChangePasswordCompleted(object state) {
            if ((this.ChangePasswordCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ChangePasswordCompleted(this, new ChangePasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void ChangePasswordAsync(ChangePasswordRequest req) {
            this.ChangePasswordAsync(req, null);
        }

        public void ChangePasswordAsync(ChangePasswordRequest req, object userState) {
            if ((this.onBeginChangePasswordDelegate == null)) {
                this.onBeginChangePasswordDelegate = new BeginOperationDelegate(this.OnBeginChangePassword);
            }
            if ((this.onEndChangePasswordDelegate == null)) {
                this.onEndChangePasswordDelegate = new EndOperationDelegate(this.OnEndChangePassword);
            }
            if ((this.onChangePasswordCompletedDelegate == null)) {
                this.onChangePasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnChangePasswordCompleted);
            }
            base.InvokeAsync(this.onBeginChangePasswordDelegate, new object[] {
                        req}, this.onEndChangePasswordDelegate, this.onChangePasswordCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BeginforgotPassword(ForgotPasswordRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginforgotPassword(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ForgotPasswordResponse UserPortalSoap.EndforgotPassword(System.IAsyncResult result) {
            return base.Channel.EndforgotPassword(result);
        }

        private System.IAsyncResult OnBeginforgotPassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ForgotPasswordRequest req = ((ForgotPasswordRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BeginforgotPassword(req, callback, asyncState);
        }

        private object[] OnEndforgotPassword(System.IAsyncResult result) {
            ForgotPasswordResponse retVal = ((UserPortalSoap)(this)).EndforgotPassword(result);
            return new object[] {
                    retVal};
        }

        private void OnforgotPasswordCompleted(object state) {
            if ((this.forgotPasswordCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.forgotPasswordCompleted(this, new forgotPasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void forgotPasswordAsync(ForgotPasswordRequest req) {
            this.forgotPasswordAsync(req, null);
        }

        public void forgotPasswordAsync(ForgotPasswordRequest req, object userState) {
            if ((this.onBeginforgotPasswordDelegate == null)) {
                this.onBeginforgotPasswordDelegate = new BeginOperationDelegate(this.OnBeginforgotPassword);
            }
            if ((this.onEndforgotPasswordDelegate == null)) {
                this.onEndforgotPasswordDelegate = new EndOperationDelegate(this.OnEndforgotPassword);
            }
            if ((this.onforgotPasswordCompletedDelegate == null)) {
                this.onforgotPasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnforgotPasswordCompleted);
            }
            base.InvokeAsync(this.onBeginforgotPasswordDelegate, new object[] {
                        req}, this.onEndforgotPasswordDelegate, this.onforgotPasswordCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BeginGetUserProfile(GetUserProfileRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserProfile(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUserProfileResponse UserPortalSoap.EndGetUserProfile(System.IAsyncResult result) {
            return base.Channel.EndGetUserProfile(result);
        }

        private System.IAsyncResult OnBeginGetUserProfile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUserProfileRequest req = ((GetUserProfileRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BeginGetUserProfile(req, callback, asyncState);
        }

        private object[] OnEndGetUserProfile(System.IAsyncResult result) {
            GetUserProfileResponse retVal = ((UserPortalSoap)(this)).EndGetUserProfile(result);
            return new object[] {
                    retVal};
        }

        private void OnGetUserProfileCompleted(object state) {
            if ((this.GetUserProfileCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserProfileCompleted(this, new GetUserProfileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetUserProfileAsync(GetUserProfileRequest req) {
            this.GetUserProfileAsync(req, null);
        }

        public void GetUserProfileAsync(GetUserProfileRequest req, object userState) {
            if ((this.onBeginGetUserProfileDelegate == null)) {
                this.onBeginGetUserProfileDelegate = new BeginOperationDelegate(this.OnBeginGetUserProfile);
            }
            if ((this.onEndGetUserProfileDelegate == null)) {
                this.onEndGetUserProfileDelegate = new EndOperationDelegate(this.OnEndGetUserProfile);
            }
            if ((this.onGetUserProfileCompletedDelegate == null)) {
                this.onGetUserProfileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserProfileCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserProfileDelegate, new object[] {
                        req}, this.onEndGetUserProfileDelegate, this.onGetUserProfileCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BeginUpdateUserProfile(UpdateUserProfileRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateUserProfile(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateUserProfileResponse UserPortalSoap.EndUpdateUserProfile(System.IAsyncResult result) {
            return base.Channel.EndUpdateUserProfile(result);
        }

        private System.IAsyncResult OnBeginUpdateUserProfile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UpdateUserProfileRequest req = ((UpdateUserProfileRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BeginUpdateUserProfile(req, callback, asyncState);
        }

        private object[] OnEndUpdateUserProfile(System.IAsyncResult result) {
            UpdateUserProfileResponse retVal = ((UserPortalSoap)(this)).EndUpdateUserProfile(result);
            return new object[] {
                    retVal};
        }

        private void OnUpdateUserProfileCompleted(object state) {
            if ((this.UpdateUserProfileCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateUserProfileCompleted(this, new UpdateUserProfileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void UpdateUserProfileAsync(UpdateUserProfileRequest req) {
            this.UpdateUserProfileAsync(req, null);
        }

        public void UpdateUserProfileAsync(UpdateUserProfileRequest req, object userState) {
            if ((this.onBeginUpdateUserProfileDelegate == null)) {
                this.onBeginUpdateUserProfileDelegate = new BeginOperationDelegate(this.OnBeginUpdateUserProfile);
            }
            if ((this.onEndUpdateUserProfileDelegate == null)) {
                this.onEndUpdateUserProfileDelegate = new EndOperationDelegate(this.OnEndUpdateUserProfile);
            }
            if ((this.onUpdateUserProfileCompletedDelegate == null)) {
                this.onUpdateUserProfileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateUserProfileCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateUserProfileDelegate, new object[] {
                        req}, this.onEndUpdateUserProfileDelegate, this.onUpdateUserProfileCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BeginUploadAvatar(UploadAvatarRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUploadAvatar(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadAvatarResponse UserPortalSoap.EndUploadAvatar(System.IAsyncResult result) {
            return base.Channel.EndUploadAvatar(result);
        }

        private System.IAsyncResult OnBeginUploadAvatar(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UploadAvatarRequest req = ((UploadAvatarRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BeginUploadAvatar(req, callback, asyncState);
        }

        private object[] OnEndUploadAvatar(System.IAsyncResult result) {
            UploadAvatarResponse retVal = ((UserPortalSoap)(this)).EndUploadAvatar(result);
            return new object[] {
                    retVal};
        }

        private void OnUploadAvatarCompleted(object state) {
            if ((this.UploadAvatarCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UploadAvatarCompleted(this, new UploadAvatarCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void UploadAvatarAsync(UploadAvatarRequest req) {
            this.UploadAvatarAsync(req, null);
        }

        public void UploadAvatarAsync(UploadAvatarRequest req, object userState) {
            if ((this.onBeginUploadAvatarDelegate == null)) {
                this.onBeginUploadAvatarDelegate = new BeginOperationDelegate(this.OnBeginUploadAvatar);
            }
            if ((this.onEndUploadAvatarDelegate == null)) {
                this.onEndUploadAvatarDelegate = new EndOperationDelegate(this.OnEndUploadAvatar);
            }
            if ((this.onUploadAvatarCompletedDelegate == null)) {
                this.onUploadAvatarCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUploadAvatarCompleted);
            }
            base.InvokeAsync(this.onBeginUploadAvatarDelegate, new object[] {
                        req}, this.onEndUploadAvatarDelegate, this.onUploadAvatarCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult UserPortalSoap.BeginClearAvatar(ClearAvatarRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClearAvatar(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ClearAvatarResponse UserPortalSoap.EndClearAvatar(System.IAsyncResult result) {
            return base.Channel.EndClearAvatar(result);
        }

        private System.IAsyncResult OnBeginClearAvatar(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ClearAvatarRequest req = ((ClearAvatarRequest)(inValues[0]));
            return ((UserPortalSoap)(this)).BeginClearAvatar(req, callback, asyncState);
        }

        private object[] OnEndClearAvatar(System.IAsyncResult result) {
            ClearAvatarResponse retVal = ((UserPortalSoap)(this)).EndClearAvatar(result);
            return new object[] {
                    retVal};
        }

        private void OnClearAvatarCompleted(object state) {
            if ((this.ClearAvatarCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ClearAvatarCompleted(this, new ClearAvatarCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void ClearAvatarAsync(ClearAvatarRequest req) {
            this.ClearAvatarAsync(req, null);
        }

        public void ClearAvatarAsync(ClearAvatarRequest req, object userState) {
            if ((this.onBeginClearAvatarDelegate == null)) {
                this.onBeginClearAvatarDelegate = new BeginOperationDelegate(this.OnBeginClearAvatar);
            }
            if ((this.onEndClearAvatarDelegate == null)) {
                this.onEndClearAvatarDelegate = new EndOperationDelegate(this.OnEndClearAvatar);
            }
            if ((this.onClearAvatarCompletedDelegate == null)) {
                this.onClearAvatarCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnClearAvatarCompleted);
            }
            base.InvokeAsync(this.onBeginClearAvatarDelegate, new object[] {
                        req}, this.onEndClearAvatarDelegate, this.onClearAvatarCompletedDelegate, userState);
        }

        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }

        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }

        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void OpenAsync() {
            this.OpenAsync(null);
        }

        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }

        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }

        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }

        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void CloseAsync() {
            this.CloseAsync(null);
        }

        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }

        protected override UserPortalSoap CreateChannel() {
            return new UserPortalSoapClientChannel(this);
        }

        private class UserPortalSoapClientChannel : ChannelBase<UserPortalSoap>, UserPortalSoap {

            public UserPortalSoapClientChannel(System.ServiceModel.ClientBase<UserPortalSoap> client) : 
                    base(client) {
            }

            public System.IAsyncResult Beginlogin(LoginRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("login", _args, callback, asyncState);
                return _result;
            }

            public LoginResponse Endlogin(System.IAsyncResult result) {
                object[] _args = new object[0];
                LoginResponse _result = ((LoginResponse)(base.EndInvoke("login", _args, result)));
                return _result;
            }

            public System.IAsyncResult BegingetUsernames(GetUserNamesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("getUsernames", _args, callback, asyncState);
                return _result;
            }

            public GetUserNamesResponse EndgetUsernames(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUserNamesResponse _result = ((GetUserNamesResponse)(base.EndInvoke("getUsernames", _args, result)));
                return _result;
            }

            public System.IAsyncResult BegingetUser(GetUserRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("getUser", _args, callback, asyncState);
                return _result;
            }

            public GetUserResponse EndgetUser(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUserResponse _result = ((GetUserResponse)(base.EndInvoke("getUser", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginregisterUser(RegisterUserRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("registerUser", _args, callback, asyncState);
                return _result;
            }

            public RegisterUserResponse EndregisterUser(System.IAsyncResult result) {
                object[] _args = new object[0];
                RegisterUserResponse _result = ((RegisterUserResponse)(base.EndInvoke("registerUser", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginChangePassword(ChangePasswordRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("ChangePassword", _args, callback, asyncState);
                return _result;
            }

            public ChangePasswordResponse EndChangePassword(System.IAsyncResult result) {
                object[] _args = new object[0];
                ChangePasswordResponse _result = ((ChangePasswordResponse)(base.EndInvoke("ChangePassword", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginforgotPassword(ForgotPasswordRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("forgotPassword", _args, callback, asyncState);
                return _result;
            }

            public ForgotPasswordResponse EndforgotPassword(System.IAsyncResult result) {
                object[] _args = new object[0];
                ForgotPasswordResponse _result = ((ForgotPasswordResponse)(base.EndInvoke("forgotPassword", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetUserProfile(GetUserProfileRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUserProfile", _args, callback, asyncState);
                return _result;
            }

            public GetUserProfileResponse EndGetUserProfile(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUserProfileResponse _result = ((GetUserProfileResponse)(base.EndInvoke("GetUserProfile", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginUpdateUserProfile(UpdateUserProfileRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UpdateUserProfile", _args, callback, asyncState);
                return _result;
            }

            public UpdateUserProfileResponse EndUpdateUserProfile(System.IAsyncResult result) {
                object[] _args = new object[0];
                UpdateUserProfileResponse _result = ((UpdateUserProfileResponse)(base.EndInvoke("UpdateUserProfile", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginUploadAvatar(UploadAvatarRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UploadAvatar", _args, callback, asyncState);
                return _result;
            }

            public UploadAvatarResponse EndUploadAvatar(System.IAsyncResult result) {
                object[] _args = new object[0];
                UploadAvatarResponse _result = ((UploadAvatarResponse)(base.EndInvoke("UploadAvatar", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginClearAvatar(ClearAvatarRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("ClearAvatar", _args, callback, asyncState);
                return _result;
            }

            public ClearAvatarResponse EndClearAvatar(System.IAsyncResult result) {
                object[] _args = new object[0];
                ClearAvatarResponse _result = ((ClearAvatarResponse)(base.EndInvoke("ClearAvatar", _args, result)));
                return _result;
            }
        }

        public enum EndpointConfiguration {

            UserPortalSoap,
        }

        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.UserPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = 2147483647;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.UserPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://portal.example/evvovan2/userportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return UserPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.UserPortalSoap);
        }

        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return UserPortalSoapClient.GetEndpointAddress(EndpointConfiguration.UserPortalSoap);
        }
    }
}
