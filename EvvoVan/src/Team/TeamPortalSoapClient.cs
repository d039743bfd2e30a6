namespace EvvoVan.Team {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TeamPortalSoapClient : System.ServiceModel.ClientBase<TeamPortalSoap>, TeamPortalSoap {
        
        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginGetAllTeamsDelegate;
        
        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndGetAllTeamsDelegate;
        
        private System.Threading.SendOrPostCallback onGetAllTeamsCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginGetMyTeamDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndGetMyTeamDelegate;

        private System.Threading.SendOrPostCallback onGetMyTeamCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginJoinTeamDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndJoinTeamDelegate;

        private System.Threading.SendOrPostCallback onJoinTeamCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginLeaveTeamDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndLeaveTeamDelegate;

        private System.Threading.SendOrPostCallback onLeaveTeamCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginAgreeMembershipDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndAgreeMembershipDelegate;

        private System.Threading.SendOrPostCallback onAgreeMembershipCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginTeamMessagesDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndTeamMessagesDelegate;

        private System.Threading.SendOrPostCallback onTeamMessagesCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginAddTeamMessageDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndAddTeamMessageDelegate;

        private System.Threading.SendOrPostCallback onAddTeamMessageCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginGetTeamHighscoreDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndGetTeamHighscoreDelegate;

        private System.Threading.SendOrPostCallback onGetTeamHighscoreCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginCreateTeamDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndCreateTeamDelegate;

        private System.Threading.SendOrPostCallback onCreateTeamCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginUpdateTeamDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndUpdateTeamDelegate;

        private System.Threading.SendOrPostCallback onUpdateTeamCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginDeleteTeamDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndDeleteTeamDelegate;

        private System.Threading.SendOrPostCallback onDeleteTeamCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginBanUserDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndBanUserDelegate;

        private System.Threading.SendOrPostCallback onBanUserCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginRemoveMemberDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndRemoveMemberDelegate;

        private System.Threading.SendOrPostCallback onRemoveMemberCompletedDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginGetBannedMembersDelegate;

        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndGetBannedMembersDelegate;

        private System.Threading.SendOrPostCallback onGetBannedMembersCompletedDelegate;
        
        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<TeamPortalSoap>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<TeamPortalSoap>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        /// <remarks/>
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
                    throw new System.InvalidOperationException("Der CookieContainer kann nicht festgelegt werden. Stellen Sie sicher, dass die Bindung ein HttpCookieContainerBindingElement enthält.");
                }
            }
        }
        
        /// <remarks/>
        public event System.EventHandler<GetAllTeamsCompletedEventArgs> GetAllTeamsCompleted;

        /// <remarks/>
        public event System.EventHandler<GetMyTeamCompletedEventArgs> GetMyTeamCompleted;

        /// <remarks/>
        public event System.EventHandler<JoinTeamCompletedEventArgs> JoinTeamCompleted;

        /// <remarks/>
        public event System.EventHandler<LeaveTeamCompletedEventArgs> LeaveTeamCompleted;

        /// <remarks/>
        public event System.EventHandler<AgreeMembershipCompletedEventArgs> AgreeMembershipCompleted;

        /// <remarks/>
        public event System.EventHandler<TeamMessagesCompletedEventArgs> TeamMessagesCompleted;

        /// <remarks/>
        public event System.EventHandler<AddTeamMessageCompletedEventArgs> AddTeamMessageCompleted;

        /// <remarks/>
        public event System.EventHandler<GetTeamHighscoreCompletedEventArgs> GetTeamHighscoreCompleted;

        /// <remarks/>
        public event System.EventHandler<CreateTeamCompletedEventArgs> CreateTeamCompleted;

        /// <remarks/>
        public event System.EventHandler<UpdateTeamCompletedEventArgs> UpdateTeamCompleted;

        /// <remarks/>
        public event System.EventHandler<DeleteTeamCompletedEventArgs> DeleteTeamCompleted;

        /// <remarks/>
        public event System.EventHandler<BanUserCompletedEventArgs> BanUserCompleted;

        /// <remarks/>
        public event System.EventHandler<RemoveMemberCompletedEventArgs> RemoveMemberCompleted;

        /// <remarks/>
        public event System.EventHandler<GetBannedMembersCompletedEventArgs> GetBannedMembersCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        /// <remarks/>
        public TeamPortalSoapClient() : 
                base(GetDefaultBinding(), GetDefaultEndpointAddress()) {
        }
        
        /// <remarks/>
        public TeamPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration)) {
        }
        
        /// <remarks/>
        public TeamPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        /// <remarks/>
        public TeamPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        /// <remarks/>
        public TeamPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginGetAllTeams(GetAllTeamsRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllTeams(req, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAllTeamsResponse TeamPortalSoap.EndGetAllTeams(System.IAsyncResult result) {
            return base.Channel.EndGetAllTeams(result);
        }
        
        private System.IAsyncResult OnBeginGetAllTeams(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAllTeamsRequest req = ((GetAllTeamsRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginGetAllTeams(req, callback, asyncState);
        }
        
        private object[] OnEndGetAllTeams(System.IAsyncResult result) {
            GetAllTeamsResponse retVal = ((TeamPortalSoap)(this)).EndGetAllTeams(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAllTeamsCompleted(object state) {
            if ((this.GetAllTeamsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAllTeamsCompleted(this, new GetAllTeamsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetAllTeamsAsync(GetAllTeamsRequest req) {
            this.GetAllTeamsAsync(req, null);
        }
        
        /// <remarks/>
        public void GetAllTeamsAsync(GetAllTeamsRequest req, object userState) {
            if ((this.onBeginGetAllTeamsDelegate == null)) {
                this.onBeginGetAllTeamsDelegate = new BeginOperationDelegate(this.OnBeginGetAllTeams);
            }
            if ((this.onEndGetAllTeamsDelegate == null)) {
                this.onEndGetAllTeamsDelegate = new EndOperationDelegate(this.OnEndGetAllTeams);
            }
            if ((this.onGetAllTeamsCompletedDelegate == null)) {
                this.onGetAllTeamsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAllTeamsCompleted);
            }
            base.InvokeAsync(this.onBeginGetAllTeamsDelegate, new object[] {
                        req}, this.onEndGetAllTeamsDelegate, this.onGetAllTeamsCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginGetMyTeam(GetMyTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMyTeam(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMyTeamResponse TeamPortalSoap.EndGetMyTeam(System.IAsyncResult result) {
            return base.Channel.EndGetMyTeam(result);
        }

        private System.IAsyncResult OnBeginGetMyTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMyTeamRequest req = ((GetMyTeamRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginGetMyTeam(req, callback, asyncState);
        }

        private object[] OnEndGetMyTeam(System.IAsyncResult result) {
            GetMyTeamResponse retVal = ((TeamPortalSoap)(this)).EndGetMyTeam(result);
            return new object[] {
                    retVal};
        }

        private void OnGetMyTeamCompleted(object state) {
            if ((this.GetMyTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetMyTeamCompleted(this, new GetMyTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void GetMyTeamAsync(GetMyTeamRequest req) {
            this.GetMyTeamAsync(req, null);
        }

        /// <remarks/>
        public void GetMyTeamAsync(GetMyTeamRequest req, object userState) {
            if ((this.onBeginGetMyTeamDelegate == null)) {
                this.onBeginGetMyTeamDelegate = new BeginOperationDelegate(this.OnBeginGetMyTeam);
            }
            if ((this.onEndGetMyTeamDelegate == null)) {
                this.onEndGetMyTeamDelegate = new EndOperationDelegate(this.OnEndGetMyTeam);
            }
            if ((this.onGetMyTeamCompletedDelegate == null)) {
                this.onGetMyTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMyTeamCompleted);
            }
            base.InvokeAsync(this.onBeginGetMyTeamDelegate, new object[] {
                        req}, this.onEndGetMyTeamDelegate, this.onGetMyTeamCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginJoinTeam(JoinTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginJoinTeam(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        JoinTeamResponse TeamPortalSoap.EndJoinTeam(System.IAsyncResult result) {
            return base.Channel.EndJoinTeam(result);
        }

        private System.IAsyncResult OnBeginJoinTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            JoinTeamRequest req = ((JoinTeamRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginJoinTeam(req, callback, asyncState);
        }

        private object[] OnEndJoinTeam(System.IAsyncResult result) {
            JoinTeamResponse retVal = ((TeamPortalSoap)(this)).EndJoinTeam(result);
            return new object[] {
                    retVal};
        }

        private void OnJoinTeamCompleted(object state) {
            if ((this.JoinTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.JoinTeamCompleted(this, new JoinTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void JoinTeamAsync(JoinTeamRequest req) {
            this.JoinTeamAsync(req, null);
        }

        /// <remarks/>
        public void JoinTeamAsync(JoinTeamRequest req, object userState) {
            if ((this.onBeginJoinTeamDelegate == null)) {
                this.onBeginJoinTeamDelegate = new BeginOperationDelegate(this.OnBeginJoinTeam);
            }
            if ((this.onEndJoinTeamDelegate == null)) {
                this.onEndJoinTeamDelegate = new EndOperationDelegate(this.OnEndJoinTeam);
            }
            if ((this.onJoinTeamCompletedDelegate == null)) {
                this.onJoinTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnJoinTeamCompleted);
            }
            base.InvokeAsync(this.onBeginJoinTeamDelegate, new object[] {
                        req}, this.onEndJoinTeamDelegate, this.onJoinTeamCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginLeaveTeam(LeaveTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLeaveTeam(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LeaveTeamResponse TeamPortalSoap.EndLeaveTeam(System.IAsyncResult result) {
            return base.Channel.EndLeaveTeam(result);
        }

        private System.IAsyncResult OnBeginLeaveTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            LeaveTeamRequest req = ((LeaveTeamRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginLeaveTeam(req, callback, asyncState);
        }

        private object[] OnEndLeaveTeam(System.IAsyncResult result) {
            LeaveTeamResponse retVal = ((TeamPortalSoap)(this)).EndLeaveTeam(result);
            return new object[] {
                    retVal};
        }

        private void OnLeaveTeamCompleted(object state) {
            if ((this.LeaveTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LeaveTeamCompleted(this, new LeaveTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void LeaveTeamAsync(LeaveTeamRequest req) {
            this.LeaveTeamAsync(req, null);
        }

        /// <remarks/>
        public void LeaveTeamAsync(LeaveTeamRequest req, object userState) {
            if ((this.onBeginLeaveTeamDelegate == null)) {
                this.onBeginLeaveTeamDelegate = new BeginOperationDelegate(this.OnBeginLeaveTeam);
            }
            if ((this.onEndLeaveTeamDelegate == null)) {
                this.onEndLeaveTeamDelegate = new EndOperationDelegate(this.OnEndLeaveTeam);
            }
            if ((this.onLeaveTeamCompletedDelegate == null)) {
                this.onLeaveTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLeaveTeamCompleted);
            }
            base.InvokeAsync(this.onBeginLeaveTeamDelegate, new object[] {
                        req}, this.onEndLeaveTeamDelegate, this.onLeaveTeamCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginAgreeMembership(AgreeTeamMembershipRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAgreeMembership(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AgreeTeamMembershipResponse TeamPortalSoap.EndAgreeMembership(System.IAsyncResult result) {
            return base.Channel.EndAgreeMembership(result);
        }

        private System.IAsyncResult OnBeginAgreeMembership(object[] inValues, System.AsyncCallback callback, object asyncState) {
            AgreeTeamMembershipRequest req = ((AgreeTeamMembershipRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginAgreeMembership(req, callback, asyncState);
        }

        private object[] OnEndAgreeMembership(System.IAsyncResult result) {
            AgreeTeamMembershipResponse retVal = ((TeamPortalSoap)(this)).EndAgreeMembership(result);
            return new object[] {
                    retVal};
        }

        private void OnAgreeMembershipCompleted(object state) {
            if ((this.AgreeMembershipCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AgreeMembershipCompleted(this, new AgreeMembershipCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void AgreeMembershipAsync(AgreeTeamMembershipRequest req) {
            this.AgreeMembershipAsync(req, null);
        }

        /// <remarks/>
        public void AgreeMembershipAsync(AgreeTeamMembershipRequest req, object userState) {
            if ((this.onBeginAgreeMembershipDelegate == null)) {
                this.onBeginAgreeMembershipDelegate = new BeginOperationDelegate(this.OnBeginAgreeMembership);
            }
            if ((this.onEndAgreeMembershipDelegate == null)) {
                this.onEndAgreeMembershipDelegate = new EndOperationDelegate(this.OnEndAgreeMembership);
            }
            if ((this.onAgreeMembershipCompletedDelegate == null)) {
                this.onAgreeMembershipCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAgreeMembershipCompleted);
            }
            base.InvokeAsync(this.onBeginAgreeMembershipDelegate, new object[] {
                        req}, this.onEndAgreeMembershipDelegate, this.onAgreeMembershipCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginTeamMessages(TeamMessagesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginTeamMessages(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TeamMessagesResponse TeamPortalSoap.EndTeamMessages(System.IAsyncResult result) {
            return base.Channel.EndTeamMessages(result);
        }

        private System.IAsyncResult OnBeginTeamMessages(object[] inValues, System.AsyncCallback callback, object asyncState) {
            TeamMessagesRequest req = ((TeamMessagesRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginTeamMessages(req, callback, asyncState);
        }

        private object[] OnEndTeamMessages(System.IAsyncResult result) {
            TeamMessagesResponse retVal = ((TeamPortalSoap)(this)).EndTeamMessages(result);
            return new object[] {
                    retVal};
        }

        private void OnTeamMessagesCompleted(object state) {
            if ((this.TeamMessagesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.TeamMessagesCompleted(this, new TeamMessagesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void TeamMessagesAsync(TeamMessagesRequest req) {
            this.TeamMessagesAsync(req, null);
        }

        /// <remarks/>
        public void TeamMessagesAsync(TeamMessagesRequest req, object userState) {
            if ((this.onBeginTeamMessagesDelegate == null)) {
                this.onBeginTeamMessagesDelegate = new BeginOperationDelegate(this.OnBeginTeamMessages);
            }
            if ((this.onEndTeamMessagesDelegate == null)) {
                this.onEndTeamMessagesDelegate = new EndOperationDelegate(this.OnEndTeamMessages);
            }
            if ((this.onTeamMessagesCompletedDelegate == null)) {
                this.onTeamMessagesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnTeamMessagesCompleted);
            }
            base.InvokeAsync(this.onBeginTeamMessagesDelegate, new object[] {
                        req}, this.onEndTeamMessagesDelegate, this.onTeamMessagesCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginAddTeamMessage(AddTeamMessageRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddTeamMessage(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddTeamMessageResponse TeamPortalSoap.EndAddTeamMessage(System.IAsyncResult result) {
            return base.Channel.EndAddTeamMessage(result);
        }

        private System.IAsyncResult OnBeginAddTeamMessage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            AddTeamMessageRequest req = ((AddTeamMessageRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginAddTeamMessage(req, callback, asyncState);
        }

        private object[] OnEndAddTeamMessage(System.IAsyncResult result) {
            AddTeamMessageResponse retVal = ((TeamPortalSoap)(this)).EndAddTeamMessage(result);
            return new object[] {
                    retVal};
        }

        private void OnAddTeamMessageCompleted(object state) {
            if ((this.AddTeamMessageCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AddTeamMessageCompleted(this, new AddTeamMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void AddTeamMessageAsync(AddTeamMessageRequest req) {
            this.AddTeamMessageAsync(req, null);
        }

        /// <remarks/>
        public void AddTeamMessageAsync(AddTeamMessageRequest req, object userState) {
            if ((this.onBeginAddTeamMessageDelegate == null)) {
                this.onBeginAddTeamMessageDelegate = new BeginOperationDelegate(this.OnBeginAddTeamMessage);
            }
            if ((this.onEndAddTeamMessageDelegate == null)) {
                this.onEndAddTeamMessageDelegate = new EndOperationDelegate(this.OnEndAddTeamMessage);
            }
            if ((this.onAddTeamMessageCompletedDelegate == null)) {
                this.onAddTeamMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddTeamMessageCompleted);
            }
            base.InvokeAsync(this.onBeginAddTeamMessageDelegate, new object[] {
                        req}, this.onEndAddTeamMessageDelegate, this.onAddTeamMessageCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginGetTeamHighscore(GetTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTeamHighscore(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTeamHighscoreResponse TeamPortalSoap.EndGetTeamHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetTeamHighscore(result);
        }

        private System.IAsyncResult OnBeginGetTeamHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTeamHighscoreRequest req = ((GetTeamHighscoreRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginGetTeamHighscore(req, callback, asyncState);
        }

        private object[] OnEndGetTeamHighscore(System.IAsyncResult result) {
            GetTeamHighscoreResponse retVal = ((TeamPortalSoap)(this)).EndGetTeamHighscore(result);
            return new object[] {
                    retVal};
        }

        private void OnGetTeamHighscoreCompleted(object state) {
            if ((this.GetTeamHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTeamHighscoreCompleted(this, new GetTeamHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void GetTeamHighscoreAsync(GetTeamHighscoreRequest req) {
            this.GetTeamHighscoreAsync(req, null);
        }

        /// <remarks/>
        public void GetTeamHighscoreAsync(GetTeamHighscoreRequest req, object userState) {
            if ((this.onBeginGetTeamHighscoreDelegate == null)) {
                this.onBeginGetTeamHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetTeamHighscore);
            }
            if ((this.onEndGetTeamHighscoreDelegate == null)) {
                this.onEndGetTeamHighscoreDelegate = new EndOperationDelegate(this.OnEndGetTeamHighscore);
            }
            if ((this.onGetTeamHighscoreCompletedDelegate == null)) {
                this.onGetTeamHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTeamHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetTeamHighscoreDelegate, new object[] {
                        req}, this.onEndGetTeamHighscoreDelegate, this.onGetTeamHighscoreCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginCreateTeam(CreateTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateTeam(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateTeamResponse TeamPortalSoap.EndCreateTeam(System.IAsyncResult result) {
            return base.Channel.EndCreateTeam(result);
        }

        private System.IAsyncResult OnBeginCreateTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CreateTeamRequest req = ((CreateTeamRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginCreateTeam(req, callback, asyncState);
        }

        private object[] OnEndCreateTeam(System.IAsyncResult result) {
            CreateTeamResponse retVal = ((TeamPortalSoap)(this)).EndCreateTeam(result);
            return new object[] {
                    retVal};
        }

        private void OnCreateTeamCompleted(object state) {
            if ((this.CreateTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreateTeamCompleted(this, new CreateTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void CreateTeamAsync(CreateTeamRequest req) {
            this.CreateTeamAsync(req, null);
        }

        /// <remarks/>
        public void CreateTeamAsync(CreateTeamRequest req, object userState) {
            if ((this.onBeginCreateTeamDelegate == null)) {
                this.onBeginCreateTeamDelegate = new BeginOperationDelegate(this.OnBeginCreateTeam);
            }
            if ((this.onEndCreateTeamDelegate == null)) {
                this.onEndCreateTeamDelegate = new EndOperationDelegate(this.OnEndCreateTeam);
            }
            if ((this.onCreateTeamCompletedDelegate == null)) {
                this.onCreateTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateTeamCompleted);
            }
            base.InvokeAsync(this.onBeginCreateTeamDelegate, new object[] {
                        req}, this.onEndCreateTeamDelegate, this.onCreateTeamCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginUpdateTeam(UpdateTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateTeam(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateTeamResponse TeamPortalSoap.EndUpdateTeam(System.IAsyncResult result) {
            return base.Channel.EndUpdateTeam(result);
        }

        private System.IAsyncResult OnBeginUpdateTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UpdateTeamRequest req = ((UpdateTeamRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginUpdateTeam(req, callback, asyncState);
        }

        private object[] OnEndUpdateTeam(System.IAsyncResult result) {
            UpdateTeamResponse retVal = ((TeamPortalSoap)(this)).EndUpdateTeam(result);
            return new object[] {
                    retVal};
        }

        private void OnUpdateTeamCompleted(object state) {
            if ((this.UpdateTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateTeamCompleted(this, new UpdateTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void UpdateTeamAsync(UpdateTeamRequest req) {
            this.UpdateTeamAsync(req, null);
        }

        /// <remarks/>
        public void UpdateTeamAsync(UpdateTeamRequest req, object userState) {
            if ((this.onBeginUpdateTeamDelegate == null)) {
                this.onBeginUpdateTeamDelegate = new BeginOperationDelegate(this.OnBeginUpdateTeam);
            }
            if ((this.onEndUpdateTeamDelegate == null)) {
                this.onEndUpdateTeamDelegate = new EndOperationDelegate(this.OnEndUpdateTeam);
            }
            if ((this.onUpdateTeamCompletedDelegate == null)) {
                this.onUpdateTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateTeamCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateTeamDelegate, new object[] {
                        req}, this.onEndUpdateTeamDelegate, this.onUpdateTeamCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginDeleteTeam(DeleteTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteTeam(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteTeamResponse TeamPortalSoap.EndDeleteTeam(System.IAsyncResult result) {
            return base.Channel.EndDeleteTeam(result);
        }

        private System.IAsyncResult OnBeginDeleteTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteTeamRequest req = ((DeleteTeamRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginDeleteTeam(req, callback, asyncState);
        }

        private object[] OnEndDeleteTeam(System.IAsyncResult result) {
            DeleteTeamResponse retVal = ((TeamPortalSoap)(this)).EndDeleteTeam(result);
            return new object[] {
                    retVal};
        }

        private void OnDeleteTeamCompleted(object state) {
            if ((this.DeleteTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteTeamCompleted(this, new DeleteTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void DeleteTeamAsync(DeleteTeamRequest req) {
            this.DeleteTeamAsync(req, null);
        }

        /// <remarks/>
        public void DeleteTeamAsync(DeleteTeamRequest req, object userState) {
            if ((this.onBeginDeleteTeamDelegate == null)) {
                this.onBeginDeleteTeamDelegate = new BeginOperationDelegate(this.OnBeginDeleteTeam);
            }
            if ((this.onEndDeleteTeamDelegate == null)) {
                this.onEndDeleteTeamDelegate = new EndOperationDelegate(this.OnEndDeleteTeam);
            }
            if ((this.onDeleteTeamCompletedDelegate == null)) {
                this.onDeleteTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteTeamCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteTeamDelegate, new object[] {
                        req}, this.onEndDeleteTeamDelegate, this.onDeleteTeamCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginBanUser(BanTeamUserRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginBanUser(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BanTeamUserResponse TeamPortalSoap.EndBanUser(System.IAsyncResult result) {
            return base.Channel.EndBanUser(result);
        }

        private System.IAsyncResult OnBeginBanUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            BanTeamUserRequest req = ((BanTeamUserRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginBanUser(req, callback, asyncState);
        }

        private object[] OnEndBanUser(System.IAsyncResult result) {
            BanTeamUserResponse retVal = ((TeamPortalSoap)(this)).EndBanUser(result);
            return new object[] {
                    retVal};
        }

        private void OnBanUserCompleted(object state) {
            if ((this.BanUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.BanUserCompleted(this, new BanUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void BanUserAsync(BanTeamUserRequest req) {
            this.BanUserAsync(req, null);
        }

        /// <remarks/>
        public void BanUserAsync(BanTeamUserRequest req, object userState) {
            if ((this.onBeginBanUserDelegate == null)) {
                this.onBeginBanUserDelegate = new BeginOperationDelegate(this.OnBeginBanUser);
            }
            if ((this.onEndBanUserDelegate == null)) {
                this.onEndBanUserDelegate = new EndOperationDelegate(this.OnEndBanUser);
            }
            if ((this.onBanUserCompletedDelegate == null)) {
                this.onBanUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnBanUserCompleted);
            }
            base.InvokeAsync(this.onBeginBanUserDelegate, new object[] {
                        req}, this.onEndBanUserDelegate, this.onBanUserCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginRemoveMember(RemoveTeamMemberRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveMember(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveTeamMemberResponse TeamPortalSoap.EndRemoveMember(System.IAsyncResult result) {
            return base.Channel.EndRemoveMember(result);
        }

        private System.IAsyncResult OnBeginRemoveMember(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RemoveTeamMemberRequest req = ((RemoveTeamMemberRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginRemoveMember(req, callback, asyncState);
        }

        private object[] OnEndRemoveMember(System.IAsyncResult result) {
            RemoveTeamMemberResponse retVal = ((TeamPortalSoap)(this)).EndRemoveMember(result);
            return new object[] {
                    retVal};
        }

        private void OnRemoveMemberCompleted(object state) {
            if ((this.RemoveMemberCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RemoveMemberCompleted(this, new RemoveMemberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void RemoveMemberAsync(RemoveTeamMemberRequest req) {
            this.RemoveMemberAsync(req, null);
        }

        /// <remarks/>
        public void RemoveMemberAsync(RemoveTeamMemberRequest req, object userState) {
            if ((this.onBeginRemoveMemberDelegate == null)) {
                this.onBeginRemoveMemberDelegate = new BeginOperationDelegate(this.OnBeginRemoveMember);
            }
            if ((this.onEndRemoveMemberDelegate == null)) {
                this.onEndRemoveMemberDelegate = new EndOperationDelegate(this.OnEndRemoveMember);
            }
            if ((this.onRemoveMemberCompletedDelegate == null)) {
                this.onRemoveMemberCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveMemberCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveMemberDelegate, new object[] {
                        req}, this.onEndRemoveMemberDelegate, this.onRemoveMemberCompletedDelegate, userState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TeamPortalSoap.BeginGetBannedMembers(GetBannedTeamMembersRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetBannedMembers(req, callback, asyncState);
        }

        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetBannedTeamMembersResponse TeamPortalSoap.EndGetBannedMembers(System.IAsyncResult result) {
            return base.Channel.EndGetBannedMembers(result);
        }

        private System.IAsyncResult OnBeginGetBannedMembers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetBannedTeamMembersRequest req = ((GetBannedTeamMembersRequest)(inValues[0]));
            return ((TeamPortalSoap)(this)).BeginGetBannedMembers(req, callback, asyncState);
        }

        private object[] OnEndGetBannedMembers(System.IAsyncResult result) {
            GetBannedTeamMembersResponse retVal = ((TeamPortalSoap)(this)).EndGetBannedMembers(result);
            return new object[] {
                    retVal};
        }

        private void OnGetBannedMembersCompleted(object state) {
            if ((this.GetBannedMembersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetBannedMembersCompleted(this, new GetBannedMembersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void GetBannedMembersAsync(GetBannedTeamMembersRequest req) {
            this.GetBannedMembersAsync(req, null);
        }

        /// <remarks/>
        public void GetBannedMembersAsync(GetBannedTeamMembersRequest req, object userState) {
            if ((this.onBeginGetBannedMembersDelegate == null)) {
                this.onBeginGetBannedMembersDelegate = new BeginOperationDelegate(this.OnBeginGetBannedMembers);
            }
            if ((this.onEndGetBannedMembersDelegate == null)) {
                this.onEndGetBannedMembersDelegate = new EndOperationDelegate(this.OnEndGetBannedMembers);
            }
            if ((this.onGetBannedMembersCompletedDelegate == null)) {
                this.onGetBannedMembersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetBannedMembersCompleted);
            }
            base.InvokeAsync(this.onBeginGetBannedMembersDelegate, new object[] {
                        req}, this.onEndGetBannedMembersDelegate, this.onGetBannedMembersCompletedDelegate, userState);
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
        
        /// <remarks/>
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        /// <remarks/>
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
        
        protected override TeamPortalSoap CreateChannel() {
            return new TeamPortalSoapClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.TeamPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.TeamPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://intranet.example/portal2/teamportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return GetBindingForEndpoint(EndpointConfiguration.TeamPortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return GetEndpointAddress(EndpointConfiguration.TeamPortalSoap);
        }
        
        private class TeamPortalSoapClientChannel : ChannelBase<TeamPortalSoap>, TeamPortalSoap {
            
            public TeamPortalSoapClientChannel(System.ServiceModel.ClientBase<TeamPortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetAllTeams(GetAllTeamsRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetAllTeams", _args, callback, asyncState);
                return _result;
            }
            
            public GetAllTeamsResponse EndGetAllTeams(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetAllTeamsResponse _result = ((GetAllTeamsResponse)(base.EndInvoke("GetAllTeams", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetMyTeam(GetMyTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetMyTeam", _args, callback, asyncState);
                return _result;
            }

            public GetMyTeamResponse EndGetMyTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetMyTeamResponse _result = ((GetMyTeamResponse)(base.EndInvoke("GetMyTeam", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginJoinTeam(JoinTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("JoinTeam", _args, callback, asyncState);
                return _result;
            }

            public JoinTeamResponse EndJoinTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                JoinTeamResponse _result = ((JoinTeamResponse)(base.EndInvoke("JoinTeam", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginLeaveTeam(LeaveTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("LeaveTeam", _args, callback, asyncState);
                return _result;
            }

            public LeaveTeamResponse EndLeaveTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                LeaveTeamResponse _result = ((LeaveTeamResponse)(base.EndInvoke("LeaveTeam", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginAgreeMembership(AgreeTeamMembershipRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("AgreeMembership", _args, callback, asyncState);
                return _result;
            }

            public AgreeTeamMembershipResponse EndAgreeMembership(System.IAsyncResult result) {
                object[] _args = new object[0];
                AgreeTeamMembershipResponse _result = ((AgreeTeamMembershipResponse)(base.EndInvoke("AgreeMembership", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginTeamMessages(TeamMessagesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("TeamMessages", _args, callback, asyncState);
                return _result;
            }

            public TeamMessagesResponse EndTeamMessages(System.IAsyncResult result) {
                object[] _args = new object[0];
                TeamMessagesResponse _result = ((TeamMessagesResponse)(base.EndInvoke("TeamMessages", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginAddTeamMessage(AddTeamMessageRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("AddTeamMessage", _args, callback, asyncState);
                return _result;
            }

            public AddTeamMessageResponse EndAddTeamMessage(System.IAsyncResult result) {
                object[] _args = new object[0];
                AddTeamMessageResponse _result = ((AddTeamMessageResponse)(base.EndInvoke("AddTeamMessage", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetTeamHighscore(GetTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTeamHighscore", _args, callback, asyncState);
                return _result;
            }

            public GetTeamHighscoreResponse EndGetTeamHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTeamHighscoreResponse _result = ((GetTeamHighscoreResponse)(base.EndInvoke("GetTeamHighscore", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginCreateTeam(CreateTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("CreateTeam", _args, callback, asyncState);
                return _result;
            }

            public CreateTeamResponse EndCreateTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                CreateTeamResponse _result = ((CreateTeamResponse)(base.EndInvoke("CreateTeam", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginUpdateTeam(UpdateTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UpdateTeam", _args, callback, asyncState);
                return _result;
            }

            public UpdateTeamResponse EndUpdateTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                UpdateTeamResponse _result = ((UpdateTeamResponse)(base.EndInvoke("UpdateTeam", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginDeleteTeam(DeleteTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteTeam", _args, callback, asyncState);
                return _result;
            }

            public DeleteTeamResponse EndDeleteTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                DeleteTeamResponse _result = ((DeleteTeamResponse)(base.EndInvoke("DeleteTeam", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginBanUser(BanTeamUserRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("BanUser", _args, callback, asyncState);
                return _result;
            }

            public BanTeamUserResponse EndBanUser(System.IAsyncResult result) {
                object[] _args = new object[0];
                BanTeamUserResponse _result = ((BanTeamUserResponse)(base.EndInvoke("BanUser", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginRemoveMember(RemoveTeamMemberRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("RemoveMember", _args, callback, asyncState);
                return _result;
            }

            public RemoveTeamMemberResponse EndRemoveMember(System.IAsyncResult result) {
                object[] _args = new object[0];
                RemoveTeamMemberResponse _result = ((RemoveTeamMemberResponse)(base.EndInvoke("RemoveMember", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetBannedMembers(GetBannedTeamMembersRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetBannedMembers", _args, callback, asyncState);
                return _result;
            }

            public GetBannedTeamMembersResponse EndGetBannedMembers(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetBannedTeamMembersResponse _result = ((GetBannedTeamMembersResponse)(base.EndInvoke("GetBannedMembers", _args, result)));
                return _result;
            }
        }
        
        /// <remarks/>
        public enum EndpointConfiguration {
            TeamPortalSoap,
        }
    }
}
