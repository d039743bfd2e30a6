namespace EvvoVan.Group {
    using System;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GroupPortalSoapClient : System.ServiceModel.ClientBase<GroupPortalSoap>, GroupPortalSoap {
        private BeginOperationDelegate onBeginGetAllGroupsDelegate;

        private EndOperationDelegate onEndGetAllGroupsDelegate;

        private System.Threading.SendOrPostCallback onGetAllGroupsCompletedDelegate;

        private BeginOperationDelegate onBeginGetMyGroupsDelegate;

        private EndOperationDelegate onEndGetMyGroupsDelegate;

        private System.Threading.SendOrPostCallback onGetMyGroupsCompletedDelegate;

        private BeginOperationDelegate onBeginGetGroupDelegate;

        private EndOperationDelegate onEndGetGroupDelegate;

        private System.Threading.SendOrPostCallback onGetGroupCompletedDelegate;

        private BeginOperationDelegate onBeginJoinGroupDelegate;

        private EndOperationDelegate onEndJoinGroupDelegate;

        private System.Threading.SendOrPostCallback onJoinGroupCompletedDelegate;

        private BeginOperationDelegate onBeginLeaveGroupDelegate;

        private EndOperationDelegate onEndLeaveGroupDelegate;

        private System.Threading.SendOrPostCallback onLeaveGroupCompletedDelegate;

        private BeginOperationDelegate onBeginAgreeMembershipDelegate;

        private EndOperationDelegate onEndAgreeMembershipDelegate;

        private System.Threading.SendOrPostCallback onAgreeMembershipCompletedDelegate;

        private BeginOperationDelegate onBeginBanUserDelegate;

        private EndOperationDelegate onEndBanUserDelegate;

        private System.Threading.SendOrPostCallback onBanUserCompletedDelegate;

        private BeginOperationDelegate onBeginRemoveMemberDelegate;

        private EndOperationDelegate onEndRemoveMemberDelegate;

        private System.Threading.SendOrPostCallback onRemoveMemberCompletedDelegate;

        private BeginOperationDelegate onBeginGetBannedMembersDelegate;

        private EndOperationDelegate onEndGetBannedMembersDelegate;

        private System.Threading.SendOrPostCallback onGetBannedMembersCompletedDelegate;

        private BeginOperationDelegate onBeginGroupMessagesDelegate;

        private EndOperationDelegate onEndGroupMessagesDelegate;

        private System.Threading.SendOrPostCallback onGroupMessagesCompletedDelegate;

        private BeginOperationDelegate onBeginAddGroupMessageDelegate;

        private EndOperationDelegate onEndAddGroupMessageDelegate;

        private System.Threading.SendOrPostCallback onAddGroupMessageCompletedDelegate;

        private BeginOperationDelegate onBeginGetGroupHighscoreDelegate;

        private EndOperationDelegate onEndGetGroupHighscoreDelegate;

        private System.Threading.SendOrPostCallback onGetGroupHighscoreCompletedDelegate;

        private BeginOperationDelegate onBeginCreateGroupDelegate;

        private EndOperationDelegate onEndCreateGroupDelegate;

        private System.Threading.SendOrPostCallback onCreateGroupCompletedDelegate;

        private BeginOperationDelegate onBeginUpdateGroupDelegate;

        private EndOperationDelegate onEndUpdateGroupDelegate;

        private System.Threading.SendOrPostCallback onUpdateGroupCompletedDelegate;

        private BeginOperationDelegate onBeginDeleteGroupDelegate;

        private EndOperationDelegate onEndDeleteGroupDelegate;

        private System.Threading.SendOrPostCallback onDeleteGroupCompletedDelegate;

        private BeginOperationDelegate onBeginSendGroupMailDelegate;

        private EndOperationDelegate onEndSendGroupMailDelegate;

        private System.Threading.SendOrPostCallback onSendGroupMailCompletedDelegate;

        private BeginOperationDelegate onBeginOpenDelegate;

        private EndOperationDelegate onEndOpenDelegate;

        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;

        private BeginOperationDelegate onBeginCloseDelegate;

        private EndOperationDelegate onEndCloseDelegate;

        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public GroupPortalSoapClient() : 
                base(GroupPortalSoapClient.GetDefaultBinding(), GroupPortalSoapClient.GetDefaultEndpointAddress()) {
        }

        public GroupPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(GroupPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), GroupPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }

        public GroupPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(GroupPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }

        public GroupPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(GroupPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }

        public GroupPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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

        public event System.EventHandler<GetAllGroupsCompletedEventArgs> GetAllGroupsCompleted;

        public event System.EventHandler<GetMyGroupsCompletedEventArgs> GetMyGroupsCompleted;

        public event System.EventHandler<GetGroupCompletedEventArgs> GetGroupCompleted;

        public event System.EventHandler<JoinGroupCompletedEventArgs> JoinGroupCompleted;

        public event System.EventHandler<LeaveGroupCompletedEventArgs> LeaveGroupCompleted;

        public event System.EventHandler<AgreeMembershipCompletedEventArgs> AgreeMembershipCompleted;

        public event System.EventHandler<BanUserCompletedEventArgs> BanUserCompleted;

        public event System.EventHandler<RemoveMemberCompletedEventArgs> RemoveMemberCompleted;

        public event System.EventHandler<GetBannedMembersCompletedEventArgs> GetBannedMembersCompleted;

        public event System.EventHandler<GroupMessagesCompletedEventArgs> GroupMessagesCompleted;

        public event System.EventHandler<AddGroupMessageCompletedEventArgs> AddGroupMessageCompleted;

        public event System.EventHandler<GetGroupHighscoreCompletedEventArgs> GetGroupHighscoreCompleted;

        public event System.EventHandler<CreateGroupCompletedEventArgs> CreateGroupCompleted;

        public event System.EventHandler<UpdateGroupCompletedEventArgs> UpdateGroupCompleted;

        public event System.EventHandler<DeleteGroupCompletedEventArgs> DeleteGroupCompleted;

        public event System.EventHandler<SendGroupMailCompletedEventArgs> SendGroupMailCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginGetAllGroups(GetAllGroupsRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAllGroups(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAllGroupsResponse GroupPortalSoap.EndGetAllGroups(System.IAsyncResult result) {
            return base.Channel.EndGetAllGroups(result);
        }

        private System.IAsyncResult OnBeginGetAllGroups(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAllGroupsRequest req = ((GetAllGroupsRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginGetAllGroups(req, callback, asyncState);
        }

        private object[] OnEndGetAllGroups(System.IAsyncResult result) {
            GetAllGroupsResponse retVal = ((GroupPortalSoap)(this)).EndGetAllGroups(result);
            return new object[] {
                    retVal};
        }

        private void OnGetAllGroupsCompleted(object state) {
            if ((this.GetAllGroupsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAllGroupsCompleted(this, new GetAllGroupsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetAllGroupsAsync(GetAllGroupsRequest req) {
            this.GetAllGroupsAsync(req, null);
        }

        public void GetAllGroupsAsync(GetAllGroupsRequest req, object userState) {
            if ((this.onBeginGetAllGroupsDelegate == null)) {
                this.onBeginGetAllGroupsDelegate = new BeginOperationDelegate(this.OnBeginGetAllGroups);
            }
            if ((this.onEndGetAllGroupsDelegate == null)) {
                this.onEndGetAllGroupsDelegate = new EndOperationDelegate(this.OnEndGetAllGroups);
            }
            if ((this.onGetAllGroupsCompletedDelegate == null)) {
                this.onGetAllGroupsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAllGroupsCompleted);
            }
            base.InvokeAsync(this.onBeginGetAllGroupsDelegate, new object[] {
                        req}, this.onEndGetAllGroupsDelegate, this.onGetAllGroupsCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginGetMyGroups(GetMyGroupsRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMyGroups(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMyGroupsResponse GroupPortalSoap.EndGetMyGroups(System.IAsyncResult result) {
            return base.Channel.EndGetMyGroups(result);
        }

        private System.IAsyncResult OnBeginGetMyGroups(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMyGroupsRequest req = ((GetMyGroupsRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginGetMyGroups(req, callback, asyncState);
        }

        private object[] OnEndGetMyGroups(System.IAsyncResult result) {
            GetMyGroupsResponse retVal = ((GroupPortalSoap)(this)).EndGetMyGroups(result);
            return new object[] {
                    retVal};
        }

        private void OnGetMyGroupsCompleted(object state) {
            if ((this.GetMyGroupsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetMyGroupsCompleted(this, new GetMyGroupsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetMyGroupsAsync(GetMyGroupsRequest req) {
            this.GetMyGroupsAsync(req, null);
        }

        public void GetMyGroupsAsync(GetMyGroupsRequest req, object userState) {
            if ((this.onBeginGetMyGroupsDelegate == null)) {
                this.onBeginGetMyGroupsDelegate = new BeginOperationDelegate(this.OnBeginGetMyGroups);
            }
            if ((this.onEndGetMyGroupsDelegate == null)) {
                this.onEndGetMyGroupsDelegate = new EndOperationDelegate(this.OnEndGetMyGroups);
            }
            if ((this.onGetMyGroupsCompletedDelegate == null)) {
                this.onGetMyGroupsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMyGroupsCompleted);
            }
            base.InvokeAsync(this.onBeginGetMyGroupsDelegate, new object[] {
                        req}, this.onEndGetMyGroupsDelegate, this.onGetMyGroupsCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginGetGroup(GetGroupRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetGroup(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGroupResponse GroupPortalSoap.EndGetGroup(System.IAsyncResult result) {
            return base.Channel.EndGetGroup(result);
        }

        private System.IAsyncResult OnBeginGetGroup(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetGroupRequest req = ((GetGroupRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginGetGroup(req, callback, asyncState);
        }

        private object[] OnEndGetGroup(System.IAsyncResult result) {
            GetGroupResponse retVal = ((GroupPortalSoap)(this)).EndGetGroup(result);
            return new object[] {
                    retVal};
        }

        private void OnGetGroupCompleted(object state) {
            if ((this.GetGroupCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetGroupCompleted(this, new GetGroupCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetGroupAsync(GetGroupRequest req) {
            this.GetGroupAsync(req, null);
        }

        public void GetGroupAsync(GetGroupRequest req, object userState) {
            if ((this.onBeginGetGroupDelegate == null)) {
                this.onBeginGetGroupDelegate = new BeginOperationDelegate(this.OnBeginGetGroup);
            }
            if ((this.onEndGetGroupDelegate == null)) {
                this.onEndGetGroupDelegate = new EndOperationDelegate(this.OnEndGetGroup);
            }
            if ((this.onGetGroupCompletedDelegate == null)) {
                this.onGetGroupCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetGroupCompleted);
            }
            base.InvokeAsync(this.onBeginGetGroupDelegate, new object[] {
                        req}, this.onEndGetGroupDelegate, this.onGetGroupCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginJoinGroup(JoinGroupRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginJoinGroup(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        JoinGroupResponse GroupPortalSoap.EndJoinGroup(System.IAsyncResult result) {
            return base.Channel.EndJoinGroup(result);
        }

        private System.IAsyncResult OnBeginJoinGroup(object[] inValues, System.AsyncCallback callback, object asyncState) {
            JoinGroupRequest req = ((JoinGroupRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginJoinGroup(req, callback, asyncState);
        }

        private object[] OnEndJoinGroup(System.IAsyncResult result) {
            JoinGroupResponse retVal = ((GroupPortalSoap)(this)).EndJoinGroup(result);
            return new object[] {
                    retVal};
        }

        private void OnJoinGroupCompleted(object state) {
            if ((this.JoinGroupCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.JoinGroupCompleted(this, new JoinGroupCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void JoinGroupAsync(JoinGroupRequest req) {
            this.JoinGroupAsync(req, null);
        }

        public void JoinGroupAsync(JoinGroupRequest req, object userState) {
            if ((this.onBeginJoinGroupDelegate == null)) {
                this.onBeginJoinGroupDelegate = new BeginOperationDelegate(this.OnBeginJoinGroup);
            }
            if ((this.onEndJoinGroupDelegate == null)) {
                this.onEndJoinGroupDelegate = new EndOperationDelegate(this.OnEndJoinGroup);
            }
            if ((this.onJoinGroupCompletedDelegate == null)) {
                this.onJoinGroupCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnJoinGroupCompleted);
            }
            base.InvokeAsync(this.onBeginJoinGroupDelegate, new object[] {
                        req}, this.onEndJoinGroupDelegate, this.onJoinGroupCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginLeaveGroup(LeaveGroupRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLeaveGroup(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LeaveGroupResponse GroupPortalSoap.EndLeaveGroup(System.IAsyncResult result) {
            return base.Channel.EndLeaveGroup(result);
        }

        private System.IAsyncResult OnBeginLeaveGroup(object[] inValues, System.AsyncCallback callback, object asyncState) {
            LeaveGroupRequest req = ((LeaveGroupRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginLeaveGroup(req, callback, asyncState);
        }

        private object[] OnEndLeaveGroup(System.IAsyncResult result) {
            LeaveGroupResponse retVal = ((GroupPortalSoap)(this)).EndLeaveGroup(result);
            return new object[] {
                    retVal};
        }

        private void OnLeaveGroupCompleted(object state) {
            if ((this.LeaveGroupCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LeaveGroupCompleted(this, new LeaveGroupCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void LeaveGroupAsync(LeaveGroupRequest req) {
            this.LeaveGroupAsync(req, null);
        }

        public void LeaveGroupAsync(LeaveGroupRequest req, object userState) {
            if ((this.onBeginLeaveGroupDelegate == null)) {
                this.onBeginLeaveGroupDelegate = new BeginOperationDelegate(this.OnBeginLeaveGroup);
            }
            if ((this.onEndLeaveGroupDelegate == null)) {
                this.onEndLeaveGroupDelegate = new EndOperationDelegate(this.OnEndLeaveGroup);
            }
            if ((this.onLeaveGroupCompletedDelegate == null)) {
                this.onLeaveGroupCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLeaveGroupCompleted);
            }
            base.InvokeAsync(this.onBeginLeaveGroupDelegate, new object[] {
                        req}, this.onEndLeaveGroupDelegate, this.onLeaveGroupCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginAgreeMembership(AgreeMembershipRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAgreeMembership(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AgreeMembershipResponse GroupPortalSoap.EndAgreeMembership(System.IAsyncResult result) {
            return base.Channel.EndAgreeMembership(result);
        }

        private System.IAsyncResult OnBeginAgreeMembership(object[] inValues, System.AsyncCallback callback, object asyncState) {
            AgreeMembershipRequest req = ((AgreeMembershipRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginAgreeMembership(req, callback, asyncState);
        }

        private object[] OnEndAgreeMembership(System.IAsyncResult result) {
            AgreeMembershipResponse retVal = ((GroupPortalSoap)(this)).EndAgreeMembership(result);
            return new object[] {
                    retVal};
        }

        private void OnAgreeMembershipCompleted(object state) {
            if ((this.AgreeMembershipCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AgreeMembershipCompleted(this, new AgreeMembershipCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void AgreeMembershipAsync(AgreeMembershipRequest req) {
            this.AgreeMembershipAsync(req, null);
        }

        public void AgreeMembershipAsync(AgreeMembershipRequest req, object userState) {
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

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginBanUser(BanUserRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginBanUser(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BanUserResponse GroupPortalSoap.EndBanUser(System.IAsyncResult result) {
            return base.Channel.EndBanUser(result);
        }

        private System.IAsyncResult OnBeginBanUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            BanUserRequest req = ((BanUserRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginBanUser(req, callback, asyncState);
        }

        private object[] OnEndBanUser(System.IAsyncResult result) {
            BanUserResponse retVal = ((GroupPortalSoap)(this)).EndBanUser(result);
            return new object[] {
                    retVal};
        }

        private void OnBanUserCompleted(object state) {
            if ((this.BanUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.BanUserCompleted(this, new BanUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void BanUserAsync(BanUserRequest req) {
            this.BanUserAsync(req, null);
        }

        public void BanUserAsync(BanUserRequest req, object userState) {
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

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginRemoveMember(RemoveMemberRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveMember(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveMemberResponse GroupPortalSoap.EndRemoveMember(System.IAsyncResult result) {
            return base.Channel.EndRemoveMember(result);
        }

        private System.IAsyncResult OnBeginRemoveMember(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RemoveMemberRequest req = ((RemoveMemberRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginRemoveMember(req, callback, asyncState);
        }

        private object[] OnEndRemoveMember(System.IAsyncResult result) {
            RemoveMemberResponse retVal = ((GroupPortalSoap)(this)).EndRemoveMember(result);
            return new object[] {
                    retVal};
        }

        private void OnRemoveMemberCompleted(object state) {
            if ((this.RemoveMemberCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RemoveMemberCompleted(this, new RemoveMemberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void RemoveMemberAsync(RemoveMemberRequest req) {
            this.RemoveMemberAsync(req, null);
        }

        public void RemoveMemberAsync(RemoveMemberRequest req, object userState) {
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

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginGetBannedMembers(GetBannedMembersRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetBannedMembers(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetBannedMembersResponse GroupPortalSoap.EndGetBannedMembers(System.IAsyncResult result) {
            return base.Channel.EndGetBannedMembers(result);
        }

        private System.IAsyncResult OnBeginGetBannedMembers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetBannedMembersRequest req = ((GetBannedMembersRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginGetBannedMembers(req, callback, asyncState);
        }

        private object[] OnEndGetBannedMembers(System.IAsyncResult result) {
            GetBannedMembersResponse retVal = ((GroupPortalSoap)(this)).EndGetBannedMembers(result);
            return new object[] {
                    retVal};
        }

        private void OnGetBannedMembersCompleted(object state) {
            if ((this.GetBannedMembersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetBannedMembersCompleted(this, new GetBannedMembersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetBannedMembersAsync(GetBannedMembersRequest req) {
            this.GetBannedMembersAsync(req, null);
        }

        public void GetBannedMembersAsync(GetBannedMembersRequest req, object userState) {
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

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginGroupMessages(GroupMessagesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGroupMessages(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GroupMessagesResponse GroupPortalSoap.EndGroupMessages(System.IAsyncResult result) {
            return base.Channel.EndGroupMessages(result);
        }

        private System.IAsyncResult OnBeginGroupMessages(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GroupMessagesRequest req = ((GroupMessagesRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginGroupMessages(req, callback, asyncState);
        }

        private object[] OnEndGroupMessages(System.IAsyncResult result) {
            GroupMessagesResponse retVal = ((GroupPortalSoap)(this)).EndGroupMessages(result);
            return new object[] {
                    retVal};
        }

        private void OnGroupMessagesCompleted(object state) {
            if ((this.GroupMessagesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GroupMessagesCompleted(this, new GroupMessagesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GroupMessagesAsync(GroupMessagesRequest req) {
            this.GroupMessagesAsync(req, null);
        }

        public void GroupMessagesAsync(GroupMessagesRequest req, object userState) {
            if ((this.onBeginGroupMessagesDelegate == null)) {
                this.onBeginGroupMessagesDelegate = new BeginOperationDelegate(this.OnBeginGroupMessages);
            }
            if ((this.onEndGroupMessagesDelegate == null)) {
                this.onEndGroupMessagesDelegate = new EndOperationDelegate(this.OnEndGroupMessages);
            }
            if ((this.onGroupMessagesCompletedDelegate == null)) {
                this.onGroupMessagesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGroupMessagesCompleted);
            }
            base.InvokeAsync(this.onBeginGroupMessagesDelegate, new object[] {
                        req}, this.onEndGroupMessagesDelegate, this.onGroupMessagesCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginAddGroupMessage(AddGroupMessageRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddGroupMessage(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddGroupMessageResponse GroupPortalSoap.EndAddGroupMessage(System.IAsyncResult result) {
            return base.Channel.EndAddGroupMessage(result);
        }

        private System.IAsyncResult OnBeginAddGroupMessage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            AddGroupMessageRequest req = ((AddGroupMessageRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginAddGroupMessage(req, callback, asyncState);
        }

        private object[] OnEndAddGroupMessage(System.IAsyncResult result) {
            AddGroupMessageResponse retVal = ((GroupPortalSoap)(this)).EndAddGroupMessage(result);
            return new object[] {
                    retVal};
        }

        private void OnAddGroupMessageCompleted(object state) {
            if ((this.AddGroupMessageCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AddGroupMessageCompleted(this, new AddGroupMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void AddGroupMessageAsync(AddGroupMessageRequest req) {
            this.AddGroupMessageAsync(req, null);
        }

        public void AddGroupMessageAsync(AddGroupMessageRequest req, object userState) {
            if ((this.onBeginAddGroupMessageDelegate == null)) {
                this.onBeginAddGroupMessageDelegate = new BeginOperationDelegate(this.OnBeginAddGroupMessage);
            }
            if ((this.onEndAddGroupMessageDelegate == null)) {
                this.onEndAddGroupMessageDelegate = new EndOperationDelegate(this.OnEndAddGroupMessage);
            }
            if ((this.onAddGroupMessageCompletedDelegate == null)) {
                this.onAddGroupMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddGroupMessageCompleted);
            }
            base.InvokeAsync(this.onBeginAddGroupMessageDelegate, new object[] {
                        req}, this.onEndAddGroupMessageDelegate, this.onAddGroupMessageCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginGetGroupHighscore(GetGroupHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetGroupHighscore(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetGroupHighscoreResponse GroupPortalSoap.EndGetGroupHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetGroupHighscore(result);
        }

        private System.IAsyncResult OnBeginGetGroupHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetGroupHighscoreRequest req = ((GetGroupHighscoreRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginGetGroupHighscore(req, callback, asyncState);
        }

        private object[] OnEndGetGroupHighscore(System.IAsyncResult result) {
            GetGroupHighscoreResponse retVal = ((GroupPortalSoap)(this)).EndGetGroupHighscore(result);
            return new object[] {
                    retVal};
        }

        private void OnGetGroupHighscoreCompleted(object state) {
            if ((this.GetGroupHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetGroupHighscoreCompleted(this, new GetGroupHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetGroupHighscoreAsync(GetGroupHighscoreRequest req) {
            this.GetGroupHighscoreAsync(req, null);
        }

        public void GetGroupHighscoreAsync(GetGroupHighscoreRequest req, object userState) {
            if ((this.onBeginGetGroupHighscoreDelegate == null)) {
                this.onBeginGetGroupHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetGroupHighscore);
            }
            if ((this.onEndGetGroupHighscoreDelegate == null)) {
                this.onEndGetGroupHighscoreDelegate = new EndOperationDelegate(this.OnEndGetGroupHighscore);
            }
            if ((this.onGetGroupHighscoreCompletedDelegate == null)) {
                this.onGetGroupHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetGroupHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetGroupHighscoreDelegate, new object[] {
                        req}, this.onEndGetGroupHighscoreDelegate, this.onGetGroupHighscoreCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginCreateGroup(CreateGroupRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateGroup(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateGroupResponse GroupPortalSoap.EndCreateGroup(System.IAsyncResult result) {
            return base.Channel.EndCreateGroup(result);
        }

        private System.IAsyncResult OnBeginCreateGroup(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CreateGroupRequest req = ((CreateGroupRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginCreateGroup(req, callback, asyncState);
        }

        private object[] OnEndCreateGroup(System.IAsyncResult result) {
            CreateGroupResponse retVal = ((GroupPortalSoap)(this)).EndCreateGroup(result);
            return new object[] {
                    retVal};
        }

        private void OnCreateGroupCompleted(object state) {
            if ((this.CreateGroupCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreateGroupCompleted(this, new CreateGroupCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void CreateGroupAsync(CreateGroupRequest req) {
            this.CreateGroupAsync(req, null);
        }

        public void CreateGroupAsync(CreateGroupRequest req, object userState) {
            if ((this.onBeginCreateGroupDelegate == null)) {
                this.onBeginCreateGroupDelegate = new BeginOperationDelegate(this.OnBeginCreateGroup);
            }
            if ((this.onEndCreateGroupDelegate == null)) {
                this.onEndCreateGroupDelegate = new EndOperationDelegate(this.OnEndCreateGroup);
            }
            if ((this.onCreateGroupCompletedDelegate == null)) {
                this.onCreateGroupCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateGroupCompleted);
            }
            base.InvokeAsync(this.onBeginCreateGroupDelegate, new object[] {
                        req}, this.onEndCreateGroupDelegate, this.onCreateGroupCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginUpdateGroup(UpdateGroupRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateGroup(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateGroupResponse GroupPortalSoap.EndUpdateGroup(System.IAsyncResult result) {
            return base.Channel.EndUpdateGroup(result);
        }

        private System.IAsyncResult OnBeginUpdateGroup(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UpdateGroupRequest req = ((UpdateGroupRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginUpdateGroup(req, callback, asyncState);
        }

        private object[] OnEndUpdateGroup(System.IAsyncResult result) {
            UpdateGroupResponse retVal = ((GroupPortalSoap)(this)).EndUpdateGroup(result);
            return new object[] {
                    retVal};
        }

        private void OnUpdateGroupCompleted(object state) {
            if ((this.UpdateGroupCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateGroupCompleted(this, new UpdateGroupCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void UpdateGroupAsync(UpdateGroupRequest req) {
            this.UpdateGroupAsync(req, null);
        }

        public void UpdateGroupAsync(UpdateGroupRequest req, object userState) {
            if ((this.onBeginUpdateGroupDelegate == null)) {
                this.onBeginUpdateGroupDelegate = new BeginOperationDelegate(this.OnBeginUpdateGroup);
            }
            if ((this.onEndUpdateGroupDelegate == null)) {
                this.onEndUpdateGroupDelegate = new EndOperationDelegate(this.OnEndUpdateGroup);
            }
            if ((this.onUpdateGroupCompletedDelegate == null)) {
                this.onUpdateGroupCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateGroupCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateGroupDelegate, new object[] {
                        req}, this.onEndUpdateGroupDelegate, this.onUpdateGroupCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginDeleteGroup(DeleteGroupRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteGroup(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteGroupResponse GroupPortalSoap.EndDeleteGroup(System.IAsyncResult result) {
            return base.Channel.EndDeleteGroup(result);
        }

        private System.IAsyncResult OnBeginDeleteGroup(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteGroupRequest req = ((DeleteGroupRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginDeleteGroup(req, callback, asyncState);
        }

        private object[] OnEndDeleteGroup(System.IAsyncResult result) {
            DeleteGroupResponse retVal = ((GroupPortalSoap)(this)).EndDeleteGroup(result);
            return new object[] {
                    retVal};
        }

        private void OnDeleteGroupCompleted(object state) {
            if ((this.DeleteGroupCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteGroupCompleted(this, new DeleteGroupCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void DeleteGroupAsync(DeleteGroupRequest req) {
            this.DeleteGroupAsync(req, null);
        }

        public void DeleteGroupAsync(DeleteGroupRequest req, object userState) {
            if ((this.onBeginDeleteGroupDelegate == null)) {
                this.onBeginDeleteGroupDelegate = new BeginOperationDelegate(this.OnBeginDeleteGroup);
            }
            if ((this.onEndDeleteGroupDelegate == null)) {
                this.onEndDeleteGroupDelegate = new EndOperationDelegate(this.OnEndDeleteGroup);
            }
            if ((this.onDeleteGroupCompletedDelegate == null)) {
                this.onDeleteGroupCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteGroupCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteGroupDelegate, new object[] {
                        req}, this.onEndDeleteGroupDelegate, this.onDeleteGroupCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult GroupPortalSoap.BeginSendGroupMail(SendGroupMailRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendGroupMail(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SendGroupMailResponse GroupPortalSoap.EndSendGroupMail(System.IAsyncResult result) {
            return base.Channel.EndSendGroupMail(result);
        }

        private System.IAsyncResult OnBeginSendGroupMail(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SendGroupMailRequest req = ((SendGroupMailRequest)(inValues[0]));
            return ((GroupPortalSoap)(this)).BeginSendGroupMail(req, callback, asyncState);
        }

        private object[] OnEndSendGroupMail(System.IAsyncResult result) {
            SendGroupMailResponse retVal = ((GroupPortalSoap)(this)).EndSendGroupMail(result);
            return new object[] {
                    retVal};
        }

        private void OnSendGroupMailCompleted(object state) {
            if ((this.SendGroupMailCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SendGroupMailCompleted(this, new SendGroupMailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SendGroupMailAsync(SendGroupMailRequest req) {
            this.SendGroupMailAsync(req, null);
        }

        public void SendGroupMailAsync(SendGroupMailRequest req, object userState) {
            if ((this.onBeginSendGroupMailDelegate == null)) {
                this.onBeginSendGroupMailDelegate = new BeginOperationDelegate(this.OnBeginSendGroupMail);
            }
            if ((this.onEndSendGroupMailDelegate == null)) {
                this.onEndSendGroupMailDelegate = new EndOperationDelegate(this.OnEndSendGroupMail);
            }
            if ((this.onSendGroupMailCompletedDelegate == null)) {
                this.onSendGroupMailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendGroupMailCompleted);
            }
            base.InvokeAsync(this.onBeginSendGroupMailDelegate, new object[] {
                        req}, this.onEndSendGroupMailDelegate, this.onSendGroupMailCompletedDelegate, userState);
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

        protected override GroupPortalSoap CreateChannel() {
            return new GroupPortalSoapClientChannel(this);
        }

        private class GroupPortalSoapClientChannel : ChannelBase<GroupPortalSoap>, GroupPortalSoap {

            public GroupPortalSoapClientChannel(System.ServiceModel.ClientBase<GroupPortalSoap> client) : 
                    base(client) {
            }

            public System.IAsyncResult BeginGetAllGroups(GetAllGroupsRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetAllGroups", _args, callback, asyncState);
                return _result;
            }

            public GetAllGroupsResponse EndGetAllGroups(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetAllGroupsResponse _result = ((GetAllGroupsResponse)(base.EndInvoke("GetAllGroups", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetMyGroups(GetMyGroupsRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetMyGroups", _args, callback, asyncState);
                return _result;
            }

            public GetMyGroupsResponse EndGetMyGroups(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetMyGroupsResponse _result = ((GetMyGroupsResponse)(base.EndInvoke("GetMyGroups", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetGroup(GetGroupRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetGroup", _args, callback, asyncState);
                return _result;
            }

            public GetGroupResponse EndGetGroup(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetGroupResponse _result = ((GetGroupResponse)(base.EndInvoke("GetGroup", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginJoinGroup(JoinGroupRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("JoinGroup", _args, callback, asyncState);
                return _result;
            }

            public JoinGroupResponse EndJoinGroup(System.IAsyncResult result) {
                object[] _args = new object[0];
                JoinGroupResponse _result = ((JoinGroupResponse)(base.EndInvoke("JoinGroup", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginLeaveGroup(LeaveGroupRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("LeaveGroup", _args, callback, asyncState);
                return _result;
            }

            public LeaveGroupResponse EndLeaveGroup(System.IAsyncResult result) {
                object[] _args = new object[0];
                LeaveGroupResponse _result = ((LeaveGroupResponse)(base.EndInvoke("LeaveGroup", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginAgreeMembership(AgreeMembershipRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("AgreeMembership", _args, callback, asyncState);
                return _result;
            }

            public AgreeMembershipResponse EndAgreeMembership(System.IAsyncResult result) {
                object[] _args = new object[0];
                AgreeMembershipResponse _result = ((AgreeMembershipResponse)(base.EndInvoke("AgreeMembership", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginBanUser(BanUserRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("BanUser", _args, callback, asyncState);
                return _result;
            }

            public BanUserResponse EndBanUser(System.IAsyncResult result) {
                object[] _args = new object[0];
                BanUserResponse _result = ((BanUserResponse)(base.EndInvoke("BanUser", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginRemoveMember(RemoveMemberRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("RemoveMember", _args, callback, asyncState);
                return _result;
            }

            public RemoveMemberResponse EndRemoveMember(System.IAsyncResult result) {
                object[] _args = new object[0];
                RemoveMemberResponse _result = ((RemoveMemberResponse)(base.EndInvoke("RemoveMember", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetBannedMembers(GetBannedMembersRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetBannedMembers", _args, callback, asyncState);
                return _result;
            }

            public GetBannedMembersResponse EndGetBannedMembers(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetBannedMembersResponse _result = ((GetBannedMembersResponse)(base.EndInvoke("GetBannedMembers", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGroupMessages(GroupMessagesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GroupMessages", _args, callback, asyncState);
                return _result;
            }

            public GroupMessagesResponse EndGroupMessages(System.IAsyncResult result) {
                object[] _args = new object[0];
                GroupMessagesResponse _result = ((GroupMessagesResponse)(base.EndInvoke("GroupMessages", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginAddGroupMessage(AddGroupMessageRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("AddGroupMessage", _args, callback, asyncState);
                return _result;
            }

            public AddGroupMessageResponse EndAddGroupMessage(System.IAsyncResult result) {
                object[] _args = new object[0];
                AddGroupMessageResponse _result = ((AddGroupMessageResponse)(base.EndInvoke("AddGroupMessage", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetGroupHighscore(GetGroupHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetGroupHighscore", _args, callback, asyncState);
                return _result;
            }

            public GetGroupHighscoreResponse EndGetGroupHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetGroupHighscoreResponse _result = ((GetGroupHighscoreResponse)(base.EndInvoke("GetGroupHighscore", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginCreateGroup(CreateGroupRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("CreateGroup", _args, callback, asyncState);
                return _result;
            }

            public CreateGroupResponse EndCreateGroup(System.IAsyncResult result) {
                object[] _args = new object[0];
                CreateGroupResponse _result = ((CreateGroupResponse)(base.EndInvoke("CreateGroup", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginUpdateGroup(UpdateGroupRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UpdateGroup", _args, callback, asyncState);
                return _result;
            }

            public UpdateGroupResponse EndUpdateGroup(System.IAsyncResult result) {
                object[] _args = new object[0];
                UpdateGroupResponse _result = ((UpdateGroupResponse)(base.EndInvoke("UpdateGroup", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginDeleteGroup(DeleteGroupRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteGroup", _args, callback, asyncState);
                return _result;
            }

            public DeleteGroupResponse EndDeleteGroup(System.IAsyncResult result) {
                object[] _args = new object[0];
                DeleteGroupResponse _result = ((DeleteGroupResponse)(base.EndInvoke("DeleteGroup", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginSendGroupMail(SendGroupMailRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SendGroupMail", _args, callback, asyncState);
                return _result;
            }

            public SendGroupMailResponse EndSendGroupMail(System.IAsyncResult result) {
                object[] _args = new object[0];
                SendGroupMailResponse _result = ((SendGroupMailResponse)(base.EndInvoke("SendGroupMail", _args, result)));
                return _result;
            }
        }

        public enum EndpointConfiguration {

            GroupPortalSoap,
        }

        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.GroupPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = 2147483647;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.GroupPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://portal.example/evvovan2/groupportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return GroupPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.GroupPortalSoap);
        }

        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return GroupPortalSoapClient.GetEndpointAddress(EndpointConfiguration.GroupPortalSoap);
        }
    }
}
