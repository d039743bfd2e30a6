#pragma warning disable 1591

namespace EvvoVan.Race {
    using System.Diagnostics;
    using System;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RacePortalSoapClient : System.ServiceModel.ClientBase<RacePortalSoap>, RacePortalSoap {

        private BeginOperationDelegate onBeginGetNextRacesDelegate;
        
        private EndOperationDelegate onEndGetNextRacesDelegate;
        
        private System.Threading.SendOrPostCallback onGetNextRacesCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetGroupRacesDelegate;
        
        private EndOperationDelegate onEndGetGroupRacesDelegate;
        
        private System.Threading.SendOrPostCallback onGetGroupRacesCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetUserRacesDelegate;
        
        private EndOperationDelegate onEndGetUserRacesDelegate;
        
        private System.Threading.SendOrPostCallback onGetUserRacesCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetRaceDelegate;
        
        private EndOperationDelegate onEndGetRaceDelegate;
        
        private System.Threading.SendOrPostCallback onGetRaceCompletedDelegate;
        
        private BeginOperationDelegate onBeginCreateRaceDelegate;
        
        private EndOperationDelegate onEndCreateRaceDelegate;
        
        private System.Threading.SendOrPostCallback onCreateRaceCompletedDelegate;
        
        private BeginOperationDelegate onBeginUpdateRaceDelegate;
        
        private EndOperationDelegate onEndUpdateRaceDelegate;
        
        private System.Threading.SendOrPostCallback onUpdateRaceCompletedDelegate;
        
        private BeginOperationDelegate onBeginDeleteRaceDelegate;
        
        private EndOperationDelegate onEndDeleteRaceDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteRaceCompletedDelegate;
        
        private BeginOperationDelegate onBeginIsAnnouncedDelegate;
        
        private EndOperationDelegate onEndIsAnnouncedDelegate;
        
        private System.Threading.SendOrPostCallback onIsAnnouncedCompletedDelegate;
        
        private BeginOperationDelegate onBeginAddAnnouncementDelegate;
        
        private EndOperationDelegate onEndAddAnnouncementDelegate;
        
        private System.Threading.SendOrPostCallback onAddAnnouncementCompletedDelegate;
        
        private BeginOperationDelegate onBeginRemoveAnnouncementDelegate;
        
        private EndOperationDelegate onEndRemoveAnnouncementDelegate;
        
        private System.Threading.SendOrPostCallback onRemoveAnnouncementCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetAnnouncementsDelegate;
        
        private EndOperationDelegate onEndGetAnnouncementsDelegate;
        
        private System.Threading.SendOrPostCallback onGetAnnouncementsCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetRaceMembersDelegate;
        
        private EndOperationDelegate onEndGetRaceMembersDelegate;
        
        private System.Threading.SendOrPostCallback onGetRaceMembersCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCupHighscoreDelegate;
        
        private EndOperationDelegate onEndGetCupHighscoreDelegate;
        
        private System.Threading.SendOrPostCallback onGetCupHighscoreCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetSummerCupHighscoreDelegate;
        
        private EndOperationDelegate onEndGetSummerCupHighscoreDelegate;
        
        private System.Threading.SendOrPostCallback onGetSummerCupHighscoreCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetSummerCupHighscoreAvailableDelegate;
        
        private EndOperationDelegate onEndGetSummerCupHighscoreAvailableDelegate;
        
        private System.Threading.SendOrPostCallback onGetSummerCupHighscoreAvailableCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCupTeamHighscoreDelegate;
        
        private EndOperationDelegate onEndGetCupTeamHighscoreDelegate;
        
        private System.Threading.SendOrPostCallback onGetCupTeamHighscoreCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCupTeamHighscoreByTrackNumberDelegate;
        
        private EndOperationDelegate onEndGetCupTeamHighscoreByTrackNumberDelegate;
        
        private System.Threading.SendOrPostCallback onGetCupTeamHighscoreByTrackNumberCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCupSprintHighscoreDelegate;
        
        private EndOperationDelegate onEndGetCupSprintHighscoreDelegate;
        
        private System.Threading.SendOrPostCallback onGetCupSprintHighscoreCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTotalCupTeamHighscoreDelegate;
        
        private EndOperationDelegate onEndGetTotalCupTeamHighscoreDelegate;
        
        private System.Threading.SendOrPostCallback onGetTotalCupTeamHighscoreCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTotalCupSprintHighscoreDelegate;
        
        private EndOperationDelegate onEndGetTotalCupSprintHighscoreDelegate;
        
        private System.Threading.SendOrPostCallback onGetTotalCupSprintHighscoreCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCupTeamsDelegate;
        
        private EndOperationDelegate onEndGetCupTeamsDelegate;
        
        private System.Threading.SendOrPostCallback onGetCupTeamsCompletedDelegate;
        
        private BeginOperationDelegate onBeginSetCupTeamDelegate;
        
        private EndOperationDelegate onEndSetCupTeamDelegate;
        
        private System.Threading.SendOrPostCallback onSetCupTeamCompletedDelegate;
        
        private BeginOperationDelegate onBeginDeleteCupTeamDelegate;
        
        private EndOperationDelegate onEndDeleteCupTeamDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteCupTeamCompletedDelegate;
        
        private BeginOperationDelegate onBeginSendTeamCreationMessageDelegate;
        
        private EndOperationDelegate onEndSendTeamCreationMessageDelegate;
        
        private System.Threading.SendOrPostCallback onSendTeamCreationMessageCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        /// <remarks/>
        public event System.EventHandler<GetNextRacesCompletedEventArgs> GetNextRacesCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetGroupRacesCompletedEventArgs> GetGroupRacesCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetUserRacesCompletedEventArgs> GetUserRacesCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetRaceCompletedEventArgs> GetRaceCompleted;
        
        /// <remarks/>
        public event System.EventHandler<CreateRaceCompletedEventArgs> CreateRaceCompleted;
        
        /// <remarks/>
        public event System.EventHandler<UpdateRaceCompletedEventArgs> UpdateRaceCompleted;
        
        /// <remarks/>
        public event System.EventHandler<DeleteRaceCompletedEventArgs> DeleteRaceCompleted;
        
        /// <remarks/>
        public event System.EventHandler<IsAnnouncedCompletedEventArgs> IsAnnouncedCompleted;
        
        /// <remarks/>
        public event System.EventHandler<AddAnnouncementCompletedEventArgs> AddAnnouncementCompleted;
        
        /// <remarks/>
        public event System.EventHandler<RemoveAnnouncementCompletedEventArgs> RemoveAnnouncementCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetAnnouncementsCompletedEventArgs> GetAnnouncementsCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetRaceMembersCompletedEventArgs> GetRaceMembersCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetCupHighscoreCompletedEventArgs> GetCupHighscoreCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetSummerCupHighscoreCompletedEventArgs> GetSummerCupHighscoreCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetSummerCupHighscoreAvailableCompletedEventArgs> GetSummerCupHighscoreAvailableCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetCupTeamHighscoreCompletedEventArgs> GetCupTeamHighscoreCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetCupTeamHighscoreByTrackNumberCompletedEventArgs> GetCupTeamHighscoreByTrackNumberCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetCupSprintHighscoreCompletedEventArgs> GetCupSprintHighscoreCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetTotalCupTeamHighscoreCompletedEventArgs> GetTotalCupTeamHighscoreCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetTotalCupSprintHighscoreCompletedEventArgs> GetTotalCupSprintHighscoreCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetCupTeamsCompletedEventArgs> GetCupTeamsCompleted;
        
        /// <remarks/>
        public event System.EventHandler<SetCupTeamCompletedEventArgs> SetCupTeamCompleted;
        
        /// <remarks/>
        public event System.EventHandler<DeleteCupTeamCompletedEventArgs> DeleteCupTeamCompleted;
        
        /// <remarks/>
        public event System.EventHandler<SendTeamCreationMessageCompletedEventArgs> SendTeamCreationMessageCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        /// <remarks/>
        public RacePortalSoapClient() : 
                base(GetDefaultBinding(), GetDefaultEndpointAddress()) {
        }
        
        /// <remarks/>
        public RacePortalSoapClient(RacePortalSoapClient.EndpointConfiguration endpointConfiguration) : 
                base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration)) {
        }
        
        /// <remarks/>
        public RacePortalSoapClient(RacePortalSoapClient.EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        /// <remarks/>
        public RacePortalSoapClient(RacePortalSoapClient.EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        /// <remarks/>
        public RacePortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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
                    throw new System.InvalidOperationException("Der CookieContainer kann nicht festgelegt werden. Stellen Sie sicher, dass die B" +
                            "indung ein HttpCookieContainerBindingElement enthält.");
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetNextRaces(GetNextRacesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNextRaces(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetNextRacesResponse RacePortalSoap.EndGetNextRaces(System.IAsyncResult result) {
            return base.Channel.EndGetNextRaces(result);
        }

        private System.IAsyncResult OnBeginGetNextRaces(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetNextRacesRequest req = ((GetNextRacesRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetNextRaces(req, callback, asyncState);
        }
        
        private object[] OnEndGetNextRaces(System.IAsyncResult result) {
            GetNextRacesResponse retVal = ((RacePortalSoap)(this)).EndGetNextRaces(result);
            return new object[] {
                    retVal};
        }

        private void OnGetNextRacesCompleted(object state) {
            if ((this.GetNextRacesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetNextRacesCompleted(this, new GetNextRacesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNextRacesAsync(GetNextRacesRequest req) {
            this.GetNextRacesAsync(req, null);
        }
        
        public void GetNextRacesAsync(GetNextRacesRequest req, object userState) {
            if ((this.onBeginGetNextRacesDelegate == null)) {
                this.onBeginGetNextRacesDelegate = new BeginOperationDelegate(this.OnBeginGetNextRaces);
            }
            if ((this.onEndGetNextRacesDelegate == null)) {
                this.onEndGetNextRacesDelegate = new EndOperationDelegate(this.OnEndGetNextRaces);
            }
            if ((this.onGetNextRacesCompletedDelegate == null)) {
                this.onGetNextRacesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNextRacesCompleted);
            }
            base.InvokeAsync(this.onBeginGetNextRacesDelegate, new object[] {
                        req}, this.onEndGetNextRacesDelegate, this.onGetNextRacesCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetGroupRaces(GetGroupRacesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetGroupRaces(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetGroupRacesResponse RacePortalSoap.EndGetGroupRaces(System.IAsyncResult result) {
            return base.Channel.EndGetGroupRaces(result);
        }
        
        private System.IAsyncResult OnBeginGetGroupRaces(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetGroupRacesRequest req = ((GetGroupRacesRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetGroupRaces(req, callback, asyncState);
        }
        
        private object[] OnEndGetGroupRaces(System.IAsyncResult result) {
            GetGroupRacesResponse retVal = ((RacePortalSoap)(this)).EndGetGroupRaces(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetGroupRacesCompleted(object state) {
            if ((this.GetGroupRacesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetGroupRacesCompleted(this, new GetGroupRacesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetGroupRacesAsync(GetGroupRacesRequest req) {
            this.GetGroupRacesAsync(req, null);
        }
        
        public void GetGroupRacesAsync(GetGroupRacesRequest req, object userState) {
            if ((this.onBeginGetGroupRacesDelegate == null)) {
                this.onBeginGetGroupRacesDelegate = new BeginOperationDelegate(this.OnBeginGetGroupRaces);
            }
            if ((this.onEndGetGroupRacesDelegate == null)) {
                this.onEndGetGroupRacesDelegate = new EndOperationDelegate(this.OnEndGetGroupRaces);
            }
            if ((this.onGetGroupRacesCompletedDelegate == null)) {
                this.onGetGroupRacesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetGroupRacesCompleted);
            }
            base.InvokeAsync(this.onBeginGetGroupRacesDelegate, new object[] {
                        req}, this.onEndGetGroupRacesDelegate, this.onGetGroupRacesCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetUserRaces(GetUserRacesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserRaces(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetUserRacesResponse RacePortalSoap.EndGetUserRaces(System.IAsyncResult result) {
            return base.Channel.EndGetUserRaces(result);
        }
        
        private System.IAsyncResult OnBeginGetUserRaces(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUserRacesRequest req = ((GetUserRacesRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetUserRaces(req, callback, asyncState);
        }
        
        private object[] OnEndGetUserRaces(System.IAsyncResult result) {
            GetUserRacesResponse retVal = ((RacePortalSoap)(this)).EndGetUserRaces(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserRacesCompleted(object state) {
            if ((this.GetUserRacesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserRacesCompleted(this, new GetUserRacesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserRacesAsync(GetUserRacesRequest req) {
            this.GetUserRacesAsync(req, null);
        }
        
        public void GetUserRacesAsync(GetUserRacesRequest req, object userState) {
            if ((this.onBeginGetUserRacesDelegate == null)) {
                this.onBeginGetUserRacesDelegate = new BeginOperationDelegate(this.OnBeginGetUserRaces);
            }
            if ((this.onEndGetUserRacesDelegate == null)) {
                this.onEndGetUserRacesDelegate = new EndOperationDelegate(this.OnEndGetUserRaces);
            }
            if ((this.onGetUserRacesCompletedDelegate == null)) {
                this.onGetUserRacesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserRacesCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserRacesDelegate, new object[] {
                        req}, this.onEndGetUserRacesDelegate, this.onGetUserRacesCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetRace(GetRaceRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRace(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetRaceResponse RacePortalSoap.EndGetRace(System.IAsyncResult result) {
            return base.Channel.EndGetRace(result);
        }
        
        private System.IAsyncResult OnBeginGetRace(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRaceRequest req = ((GetRaceRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetRace(req, callback, asyncState);
        }
        
        private object[] OnEndGetRace(System.IAsyncResult result) {
            GetRaceResponse retVal = ((RacePortalSoap)(this)).EndGetRace(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRaceCompleted(object state) {
            if ((this.GetRaceCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetRaceCompleted(this, new GetRaceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRaceAsync(GetRaceRequest req) {
            this.GetRaceAsync(req, null);
        }
        
        public void GetRaceAsync(GetRaceRequest req, object userState) {
            if ((this.onBeginGetRaceDelegate == null)) {
                this.onBeginGetRaceDelegate = new BeginOperationDelegate(this.OnBeginGetRace);
            }
            if ((this.onEndGetRaceDelegate == null)) {
                this.onEndGetRaceDelegate = new EndOperationDelegate(this.OnEndGetRace);
            }
            if ((this.onGetRaceCompletedDelegate == null)) {
                this.onGetRaceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRaceCompleted);
            }
            base.InvokeAsync(this.onBeginGetRaceDelegate, new object[] {
                        req}, this.onEndGetRaceDelegate, this.onGetRaceCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginCreateRace(CreateRaceRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateRace(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        CreateRaceResponse RacePortalSoap.EndCreateRace(System.IAsyncResult result) {
            return base.Channel.EndCreateRace(result);
        }
        
        private System.IAsyncResult OnBeginCreateRace(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CreateRaceRequest req = ((CreateRaceRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginCreateRace(req, callback, asyncState);
        }
        
        private object[] OnEndCreateRace(System.IAsyncResult result) {
            CreateRaceResponse retVal = ((RacePortalSoap)(this)).EndCreateRace(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCreateRaceCompleted(object state) {
            if ((this.CreateRaceCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CreateRaceCompleted(this, new CreateRaceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateRaceAsync(CreateRaceRequest req) {
            this.CreateRaceAsync(req, null);
        }
        
        public void CreateRaceAsync(CreateRaceRequest req, object userState) {
            if ((this.onBeginCreateRaceDelegate == null)) {
                this.onBeginCreateRaceDelegate = new BeginOperationDelegate(this.OnBeginCreateRace);
            }
            if ((this.onEndCreateRaceDelegate == null)) {
                this.onEndCreateRaceDelegate = new EndOperationDelegate(this.OnEndCreateRace);
            }
            if ((this.onCreateRaceCompletedDelegate == null)) {
                this.onCreateRaceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateRaceCompleted);
            }
            base.InvokeAsync(this.onBeginCreateRaceDelegate, new object[] {
                        req}, this.onEndCreateRaceDelegate, this.onCreateRaceCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginUpdateRace(UpdateRaceRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateRace(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        UpdateRaceResponse RacePortalSoap.EndUpdateRace(System.IAsyncResult result) {
            return base.Channel.EndUpdateRace(result);
        }
        
        private System.IAsyncResult OnBeginUpdateRace(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UpdateRaceRequest req = ((UpdateRaceRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginUpdateRace(req, callback, asyncState);
        }
        
        private object[] OnEndUpdateRace(System.IAsyncResult result) {
            UpdateRaceResponse retVal = ((RacePortalSoap)(this)).EndUpdateRace(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUpdateRaceCompleted(object state) {
            if ((this.UpdateRaceCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateRaceCompleted(this, new UpdateRaceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpdateRaceAsync(UpdateRaceRequest req) {
            this.UpdateRaceAsync(req, null);
        }
        
        public void UpdateRaceAsync(UpdateRaceRequest req, object userState) {
            if ((this.onBeginUpdateRaceDelegate == null)) {
                this.onBeginUpdateRaceDelegate = new BeginOperationDelegate(this.OnBeginUpdateRace);
            }
            if ((this.onEndUpdateRaceDelegate == null)) {
                this.onEndUpdateRaceDelegate = new EndOperationDelegate(this.OnEndUpdateRace);
            }
            if ((this.onUpdateRaceCompletedDelegate == null)) {
                this.onUpdateRaceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateRaceCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateRaceDelegate, new object[] {
                        req}, this.onEndUpdateRaceDelegate, this.onUpdateRaceCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginDeleteRace(DeleteRaceRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteRace(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        DeleteRaceResponse RacePortalSoap.EndDeleteRace(System.IAsyncResult result) {
            return base.Channel.EndDeleteRace(result);
        }
        
        private System.IAsyncResult OnBeginDeleteRace(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteRaceRequest req = ((DeleteRaceRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginDeleteRace(req, callback, asyncState);
        }
        
        private object[] OnEndDeleteRace(System.IAsyncResult result) {
            DeleteRaceResponse retVal = ((RacePortalSoap)(this)).EndDeleteRace(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteRaceCompleted(object state) {
            if ((this.DeleteRaceCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteRaceCompleted(this, new DeleteRaceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteRaceAsync(DeleteRaceRequest req) {
            this.DeleteRaceAsync(req, null);
        }
        
        public void DeleteRaceAsync(DeleteRaceRequest req, object userState) {
            if ((this.onBeginDeleteRaceDelegate == null)) {
                this.onBeginDeleteRaceDelegate = new BeginOperationDelegate(this.OnBeginDeleteRace);
            }
            if ((this.onEndDeleteRaceDelegate == null)) {
                this.onEndDeleteRaceDelegate = new EndOperationDelegate(this.OnEndDeleteRace);
            }
            if ((this.onDeleteRaceCompletedDelegate == null)) {
                this.onDeleteRaceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteRaceCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteRaceDelegate, new object[] {
                        req}, this.onEndDeleteRaceDelegate, this.onDeleteRaceCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginIsAnnounced(IsAnnouncedRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsAnnounced(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IsAnnouncedResponse RacePortalSoap.EndIsAnnounced(System.IAsyncResult result) {
            return base.Channel.EndIsAnnounced(result);
        }
        
        private System.IAsyncResult OnBeginIsAnnounced(object[] inValues, System.AsyncCallback callback, object asyncState) {
            IsAnnouncedRequest req = ((IsAnnouncedRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginIsAnnounced(req, callback, asyncState);
        }
        
        private object[] OnEndIsAnnounced(System.IAsyncResult result) {
            IsAnnouncedResponse retVal = ((RacePortalSoap)(this)).EndIsAnnounced(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIsAnnouncedCompleted(object state) {
            if ((this.IsAnnouncedCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.IsAnnouncedCompleted(this, new IsAnnouncedCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IsAnnouncedAsync(IsAnnouncedRequest req) {
            this.IsAnnouncedAsync(req, null);
        }
        
        public void IsAnnouncedAsync(IsAnnouncedRequest req, object userState) {
            if ((this.onBeginIsAnnouncedDelegate == null)) {
                this.onBeginIsAnnouncedDelegate = new BeginOperationDelegate(this.OnBeginIsAnnounced);
            }
            if ((this.onEndIsAnnouncedDelegate == null)) {
                this.onEndIsAnnouncedDelegate = new EndOperationDelegate(this.OnEndIsAnnounced);
            }
            if ((this.onIsAnnouncedCompletedDelegate == null)) {
                this.onIsAnnouncedCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsAnnouncedCompleted);
            }
            base.InvokeAsync(this.onBeginIsAnnouncedDelegate, new object[] {
                        req}, this.onEndIsAnnouncedDelegate, this.onIsAnnouncedCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginAddAnnouncement(AddAnnouncementRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddAnnouncement(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        AddAnnouncementResponse RacePortalSoap.EndAddAnnouncement(System.IAsyncResult result) {
            return base.Channel.EndAddAnnouncement(result);
        }
        
        private System.IAsyncResult OnBeginAddAnnouncement(object[] inValues, System.AsyncCallback callback, object asyncState) {
            AddAnnouncementRequest req = ((AddAnnouncementRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginAddAnnouncement(req, callback, asyncState);
        }
        
        private object[] OnEndAddAnnouncement(System.IAsyncResult result) {
            AddAnnouncementResponse retVal = ((RacePortalSoap)(this)).EndAddAnnouncement(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAddAnnouncementCompleted(object state) {
            if ((this.AddAnnouncementCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.AddAnnouncementCompleted(this, new AddAnnouncementCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddAnnouncementAsync(AddAnnouncementRequest req) {
            this.AddAnnouncementAsync(req, null);
        }
        
        public void AddAnnouncementAsync(AddAnnouncementRequest req, object userState) {
            if ((this.onBeginAddAnnouncementDelegate == null)) {
                this.onBeginAddAnnouncementDelegate = new BeginOperationDelegate(this.OnBeginAddAnnouncement);
            }
            if ((this.onEndAddAnnouncementDelegate == null)) {
                this.onEndAddAnnouncementDelegate = new EndOperationDelegate(this.OnEndAddAnnouncement);
            }
            if ((this.onAddAnnouncementCompletedDelegate == null)) {
                this.onAddAnnouncementCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddAnnouncementCompleted);
            }
            base.InvokeAsync(this.onBeginAddAnnouncementDelegate, new object[] {
                        req}, this.onEndAddAnnouncementDelegate, this.onAddAnnouncementCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginRemoveAnnouncement(RemoveAnnouncementRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemoveAnnouncement(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        RemoveAnnouncementResponse RacePortalSoap.EndRemoveAnnouncement(System.IAsyncResult result) {
            return base.Channel.EndRemoveAnnouncement(result);
        }
        
        private System.IAsyncResult OnBeginRemoveAnnouncement(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RemoveAnnouncementRequest req = ((RemoveAnnouncementRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginRemoveAnnouncement(req, callback, asyncState);
        }
        
        private object[] OnEndRemoveAnnouncement(System.IAsyncResult result) {
            RemoveAnnouncementResponse retVal = ((RacePortalSoap)(this)).EndRemoveAnnouncement(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRemoveAnnouncementCompleted(object state) {
            if ((this.RemoveAnnouncementCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RemoveAnnouncementCompleted(this, new RemoveAnnouncementCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RemoveAnnouncementAsync(RemoveAnnouncementRequest req) {
            this.RemoveAnnouncementAsync(req, null);
        }
        
        public void RemoveAnnouncementAsync(RemoveAnnouncementRequest req, object userState) {
            if ((this.onBeginRemoveAnnouncementDelegate == null)) {
                this.onBeginRemoveAnnouncementDelegate = new BeginOperationDelegate(this.OnBeginRemoveAnnouncement);
            }
            if ((this.onEndRemoveAnnouncementDelegate == null)) {
                this.onEndRemoveAnnouncementDelegate = new EndOperationDelegate(this.OnEndRemoveAnnouncement);
            }
            if ((this.onRemoveAnnouncementCompletedDelegate == null)) {
                this.onRemoveAnnouncementCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemoveAnnouncementCompleted);
            }
            base.InvokeAsync(this.onBeginRemoveAnnouncementDelegate, new object[] {
                        req}, this.onEndRemoveAnnouncementDelegate, this.onRemoveAnnouncementCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetAnnouncements(GetAnnouncementsRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAnnouncements(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetAnnouncementsResponse RacePortalSoap.EndGetAnnouncements(System.IAsyncResult result) {
            return base.Channel.EndGetAnnouncements(result);
        }
        
        private System.IAsyncResult OnBeginGetAnnouncements(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetAnnouncementsRequest req = ((GetAnnouncementsRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetAnnouncements(req, callback, asyncState);
        }
        
        private object[] OnEndGetAnnouncements(System.IAsyncResult result) {
            GetAnnouncementsResponse retVal = ((RacePortalSoap)(this)).EndGetAnnouncements(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAnnouncementsCompleted(object state) {
            if ((this.GetAnnouncementsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetAnnouncementsCompleted(this, new GetAnnouncementsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAnnouncementsAsync(GetAnnouncementsRequest req) {
            this.GetAnnouncementsAsync(req, null);
        }
        
        public void GetAnnouncementsAsync(GetAnnouncementsRequest req, object userState) {
            if ((this.onBeginGetAnnouncementsDelegate == null)) {
                this.onBeginGetAnnouncementsDelegate = new BeginOperationDelegate(this.OnBeginGetAnnouncements);
            }
            if ((this.onEndGetAnnouncementsDelegate == null)) {
                this.onEndGetAnnouncementsDelegate = new EndOperationDelegate(this.OnEndGetAnnouncements);
            }
            if ((this.onGetAnnouncementsCompletedDelegate == null)) {
                this.onGetAnnouncementsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAnnouncementsCompleted);
            }
            base.InvokeAsync(this.onBeginGetAnnouncementsDelegate, new object[] {
                        req}, this.onEndGetAnnouncementsDelegate, this.onGetAnnouncementsCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetRaceMembers(GetRaceMembersRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRaceMembers(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetRaceMembersResponse RacePortalSoap.EndGetRaceMembers(System.IAsyncResult result) {
            return base.Channel.EndGetRaceMembers(result);
        }
        
        private System.IAsyncResult OnBeginGetRaceMembers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRaceMembersRequest req = ((GetRaceMembersRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetRaceMembers(req, callback, asyncState);
        }
        
        private object[] OnEndGetRaceMembers(System.IAsyncResult result) {
            GetRaceMembersResponse retVal = ((RacePortalSoap)(this)).EndGetRaceMembers(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRaceMembersCompleted(object state) {
            if ((this.GetRaceMembersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetRaceMembersCompleted(this, new GetRaceMembersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRaceMembersAsync(GetRaceMembersRequest req) {
            this.GetRaceMembersAsync(req, null);
        }
        
        public void GetRaceMembersAsync(GetRaceMembersRequest req, object userState) {
            if ((this.onBeginGetRaceMembersDelegate == null)) {
                this.onBeginGetRaceMembersDelegate = new BeginOperationDelegate(this.OnBeginGetRaceMembers);
            }
            if ((this.onEndGetRaceMembersDelegate == null)) {
                this.onEndGetRaceMembersDelegate = new EndOperationDelegate(this.OnEndGetRaceMembers);
            }
            if ((this.onGetRaceMembersCompletedDelegate == null)) {
                this.onGetRaceMembersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRaceMembersCompleted);
            }
            base.InvokeAsync(this.onBeginGetRaceMembersDelegate, new object[] {
                        req}, this.onEndGetRaceMembersDelegate, this.onGetRaceMembersCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetCupHighscore(GetCupHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCupHighscore(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetCupHighscoreResponse RacePortalSoap.EndGetCupHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetCupHighscore(result);
        }
        
        private System.IAsyncResult OnBeginGetCupHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCupHighscoreRequest req = ((GetCupHighscoreRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetCupHighscore(req, callback, asyncState);
        }
        
        private object[] OnEndGetCupHighscore(System.IAsyncResult result) {
            GetCupHighscoreResponse retVal = ((RacePortalSoap)(this)).EndGetCupHighscore(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCupHighscoreCompleted(object state) {
            if ((this.GetCupHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCupHighscoreCompleted(this, new GetCupHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCupHighscoreAsync(GetCupHighscoreRequest req) {
            this.GetCupHighscoreAsync(req, null);
        }
        
        public void GetCupHighscoreAsync(GetCupHighscoreRequest req, object userState) {
            if ((this.onBeginGetCupHighscoreDelegate == null)) {
                this.onBeginGetCupHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetCupHighscore);
            }
            if ((this.onEndGetCupHighscoreDelegate == null)) {
                this.onEndGetCupHighscoreDelegate = new EndOperationDelegate(this.OnEndGetCupHighscore);
            }
            if ((this.onGetCupHighscoreCompletedDelegate == null)) {
                this.onGetCupHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCupHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetCupHighscoreDelegate, new object[] {
                        req}, this.onEndGetCupHighscoreDelegate, this.onGetCupHighscoreCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetSummerCupHighscore(GetSummerCupHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetSummerCupHighscore(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetSummerCupHighscoreResponse RacePortalSoap.EndGetSummerCupHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetSummerCupHighscore(result);
        }
        
        private System.IAsyncResult OnBeginGetSummerCupHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetSummerCupHighscoreRequest req = ((GetSummerCupHighscoreRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetSummerCupHighscore(req, callback, asyncState);
        }
        
        private object[] OnEndGetSummerCupHighscore(System.IAsyncResult result) {
            GetSummerCupHighscoreResponse retVal = ((RacePortalSoap)(this)).EndGetSummerCupHighscore(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetSummerCupHighscoreCompleted(object state) {
            if ((this.GetSummerCupHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetSummerCupHighscoreCompleted(this, new GetSummerCupHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetSummerCupHighscoreAsync(GetSummerCupHighscoreRequest req) {
            this.GetSummerCupHighscoreAsync(req, null);
        }
        
        public void GetSummerCupHighscoreAsync(GetSummerCupHighscoreRequest req, object userState) {
            if ((this.onBeginGetSummerCupHighscoreDelegate == null)) {
                this.onBeginGetSummerCupHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetSummerCupHighscore);
            }
            if ((this.onEndGetSummerCupHighscoreDelegate == null)) {
                this.onEndGetSummerCupHighscoreDelegate = new EndOperationDelegate(this.OnEndGetSummerCupHighscore);
            }
            if ((this.onGetSummerCupHighscoreCompletedDelegate == null)) {
                this.onGetSummerCupHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetSummerCupHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetSummerCupHighscoreDelegate, new object[] {
                        req}, this.onEndGetSummerCupHighscoreDelegate, this.onGetSummerCupHighscoreCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetSummerCupHighscoreAvailable(getSummerCupHighscoreAvailableRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetSummerCupHighscoreAvailable(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        getSummerCupHighscoreAvailableResponse RacePortalSoap.EndGetSummerCupHighscoreAvailable(System.IAsyncResult result) {
            return base.Channel.EndGetSummerCupHighscoreAvailable(result);
        }
        
        private System.IAsyncResult OnBeginGetSummerCupHighscoreAvailable(object[] inValues, System.AsyncCallback callback, object asyncState) {
            getSummerCupHighscoreAvailableRequest req = ((getSummerCupHighscoreAvailableRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetSummerCupHighscoreAvailable(req, callback, asyncState);
        }
        
        private object[] OnEndGetSummerCupHighscoreAvailable(System.IAsyncResult result) {
            getSummerCupHighscoreAvailableResponse retVal = ((RacePortalSoap)(this)).EndGetSummerCupHighscoreAvailable(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetSummerCupHighscoreAvailableCompleted(object state) {
            if ((this.GetSummerCupHighscoreAvailableCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetSummerCupHighscoreAvailableCompleted(this, new GetSummerCupHighscoreAvailableCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetSummerCupHighscoreAvailableAsync(getSummerCupHighscoreAvailableRequest req) {
            this.GetSummerCupHighscoreAvailableAsync(req, null);
        }
        
        public void GetSummerCupHighscoreAvailableAsync(getSummerCupHighscoreAvailableRequest req, object userState) {
            if ((this.onBeginGetSummerCupHighscoreAvailableDelegate == null)) {
                this.onBeginGetSummerCupHighscoreAvailableDelegate = new BeginOperationDelegate(this.OnBeginGetSummerCupHighscoreAvailable);
            }
            if ((this.onEndGetSummerCupHighscoreAvailableDelegate == null)) {
                this.onEndGetSummerCupHighscoreAvailableDelegate = new EndOperationDelegate(this.OnEndGetSummerCupHighscoreAvailable);
            }
            if ((this.onGetSummerCupHighscoreAvailableCompletedDelegate == null)) {
                this.onGetSummerCupHighscoreAvailableCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetSummerCupHighscoreAvailableCompleted);
            }
            base.InvokeAsync(this.onBeginGetSummerCupHighscoreAvailableDelegate, new object[] {
                        req}, this.onEndGetSummerCupHighscoreAvailableDelegate, this.onGetSummerCupHighscoreAvailableCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetCupTeamHighscore(GetCupTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCupTeamHighscore(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetCupTeamHighscoreResponse RacePortalSoap.EndGetCupTeamHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetCupTeamHighscore(result);
        }
        
        private System.IAsyncResult OnBeginGetCupTeamHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCupTeamHighscoreRequest req = ((GetCupTeamHighscoreRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetCupTeamHighscore(req, callback, asyncState);
        }
        
        private object[] OnEndGetCupTeamHighscore(System.IAsyncResult result) {
            GetCupTeamHighscoreResponse retVal = ((RacePortalSoap)(this)).EndGetCupTeamHighscore(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCupTeamHighscoreCompleted(object state) {
            if ((this.GetCupTeamHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCupTeamHighscoreCompleted(this, new GetCupTeamHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCupTeamHighscoreAsync(GetCupTeamHighscoreRequest req) {
            this.GetCupTeamHighscoreAsync(req, null);
        }
        
        public void GetCupTeamHighscoreAsync(GetCupTeamHighscoreRequest req, object userState) {
            if ((this.onBeginGetCupTeamHighscoreDelegate == null)) {
                this.onBeginGetCupTeamHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetCupTeamHighscore);
            }
            if ((this.onEndGetCupTeamHighscoreDelegate == null)) {
                this.onEndGetCupTeamHighscoreDelegate = new EndOperationDelegate(this.OnEndGetCupTeamHighscore);
            }
            if ((this.onGetCupTeamHighscoreCompletedDelegate == null)) {
                this.onGetCupTeamHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCupTeamHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetCupTeamHighscoreDelegate, new object[] {
                        req}, this.onEndGetCupTeamHighscoreDelegate, this.onGetCupTeamHighscoreCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetCupTeamHighscoreByTrackNumber(GetCupTeamHighscoreByTrackNumberRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCupTeamHighscoreByTrackNumber(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetCupTeamHighscoreByTrackNumberResponse RacePortalSoap.EndGetCupTeamHighscoreByTrackNumber(System.IAsyncResult result) {
            return base.Channel.EndGetCupTeamHighscoreByTrackNumber(result);
        }
        
        private System.IAsyncResult OnBeginGetCupTeamHighscoreByTrackNumber(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCupTeamHighscoreByTrackNumberRequest req = ((GetCupTeamHighscoreByTrackNumberRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetCupTeamHighscoreByTrackNumber(req, callback, asyncState);
        }
        
        private object[] OnEndGetCupTeamHighscoreByTrackNumber(System.IAsyncResult result) {
            GetCupTeamHighscoreByTrackNumberResponse retVal = ((RacePortalSoap)(this)).EndGetCupTeamHighscoreByTrackNumber(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCupTeamHighscoreByTrackNumberCompleted(object state) {
            if ((this.GetCupTeamHighscoreByTrackNumberCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCupTeamHighscoreByTrackNumberCompleted(this, new GetCupTeamHighscoreByTrackNumberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCupTeamHighscoreByTrackNumberAsync(GetCupTeamHighscoreByTrackNumberRequest req) {
            this.GetCupTeamHighscoreByTrackNumberAsync(req, null);
        }
        
        public void GetCupTeamHighscoreByTrackNumberAsync(GetCupTeamHighscoreByTrackNumberRequest req, object userState) {
            if ((this.onBeginGetCupTeamHighscoreByTrackNumberDelegate == null)) {
                this.onBeginGetCupTeamHighscoreByTrackNumberDelegate = new BeginOperationDelegate(this.OnBeginGetCupTeamHighscoreByTrackNumber);
            }
            if ((this.onEndGetCupTeamHighscoreByTrackNumberDelegate == null)) {
                this.onEndGetCupTeamHighscoreByTrackNumberDelegate = new EndOperationDelegate(this.OnEndGetCupTeamHighscoreByTrackNumber);
            }
            if ((this.onGetCupTeamHighscoreByTrackNumberCompletedDelegate == null)) {
                this.onGetCupTeamHighscoreByTrackNumberCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCupTeamHighscoreByTrackNumberCompleted);
            }
            base.InvokeAsync(this.onBeginGetCupTeamHighscoreByTrackNumberDelegate, new object[] {
                        req}, this.onEndGetCupTeamHighscoreByTrackNumberDelegate, this.onGetCupTeamHighscoreByTrackNumberCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetCupSprintHighscore(GetCupSprintHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCupSprintHighscore(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetCupSprintHighscoreResponse RacePortalSoap.EndGetCupSprintHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetCupSprintHighscore(result);
        }
        
        private System.IAsyncResult OnBeginGetCupSprintHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCupSprintHighscoreRequest req = ((GetCupSprintHighscoreRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetCupSprintHighscore(req, callback, asyncState);
        }
        
        private object[] OnEndGetCupSprintHighscore(System.IAsyncResult result) {
            GetCupSprintHighscoreResponse retVal = ((RacePortalSoap)(this)).EndGetCupSprintHighscore(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCupSprintHighscoreCompleted(object state) {
            if ((this.GetCupSprintHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCupSprintHighscoreCompleted(this, new GetCupSprintHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCupSprintHighscoreAsync(GetCupSprintHighscoreRequest req) {
            this.GetCupSprintHighscoreAsync(req, null);
        }
        
        public void GetCupSprintHighscoreAsync(GetCupSprintHighscoreRequest req, object userState) {
            if ((this.onBeginGetCupSprintHighscoreDelegate == null)) {
                this.onBeginGetCupSprintHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetCupSprintHighscore);
            }
            if ((this.onEndGetCupSprintHighscoreDelegate == null)) {
                this.onEndGetCupSprintHighscoreDelegate = new EndOperationDelegate(this.OnEndGetCupSprintHighscore);
            }
            if ((this.onGetCupSprintHighscoreCompletedDelegate == null)) {
                this.onGetCupSprintHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCupSprintHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetCupSprintHighscoreDelegate, new object[] {
                        req}, this.onEndGetCupSprintHighscoreDelegate, this.onGetCupSprintHighscoreCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetTotalCupTeamHighscore(GetTotalCupTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTotalCupTeamHighscore(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetTotalCupTeamHighscoreResponse RacePortalSoap.EndGetTotalCupTeamHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetTotalCupTeamHighscore(result);
        }
        
        private System.IAsyncResult OnBeginGetTotalCupTeamHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTotalCupTeamHighscoreRequest req = ((GetTotalCupTeamHighscoreRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetTotalCupTeamHighscore(req, callback, asyncState);
        }
        
        private object[] OnEndGetTotalCupTeamHighscore(System.IAsyncResult result) {
            GetTotalCupTeamHighscoreResponse retVal = ((RacePortalSoap)(this)).EndGetTotalCupTeamHighscore(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTotalCupTeamHighscoreCompleted(object state) {
            if ((this.GetTotalCupTeamHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTotalCupTeamHighscoreCompleted(this, new GetTotalCupTeamHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTotalCupTeamHighscoreAsync(GetTotalCupTeamHighscoreRequest req) {
            this.GetTotalCupTeamHighscoreAsync(req, null);
        }
        
        public void GetTotalCupTeamHighscoreAsync(GetTotalCupTeamHighscoreRequest req, object userState) {
            if ((this.onBeginGetTotalCupTeamHighscoreDelegate == null)) {
                this.onBeginGetTotalCupTeamHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetTotalCupTeamHighscore);
            }
            if ((this.onEndGetTotalCupTeamHighscoreDelegate == null)) {
                this.onEndGetTotalCupTeamHighscoreDelegate = new EndOperationDelegate(this.OnEndGetTotalCupTeamHighscore);
            }
            if ((this.onGetTotalCupTeamHighscoreCompletedDelegate == null)) {
                this.onGetTotalCupTeamHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTotalCupTeamHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetTotalCupTeamHighscoreDelegate, new object[] {
                        req}, this.onEndGetTotalCupTeamHighscoreDelegate, this.onGetTotalCupTeamHighscoreCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetTotalCupSprintHighscore(GetTotalCupSprintHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTotalCupSprintHighscore(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetTotalCupSprintHighscoreResponse RacePortalSoap.EndGetTotalCupSprintHighscore(System.IAsyncResult result) {
            return base.Channel.EndGetTotalCupSprintHighscore(result);
        }
        
        private System.IAsyncResult OnBeginGetTotalCupSprintHighscore(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTotalCupSprintHighscoreRequest req = ((GetTotalCupSprintHighscoreRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetTotalCupSprintHighscore(req, callback, asyncState);
        }
        
        private object[] OnEndGetTotalCupSprintHighscore(System.IAsyncResult result) {
            GetTotalCupSprintHighscoreResponse retVal = ((RacePortalSoap)(this)).EndGetTotalCupSprintHighscore(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTotalCupSprintHighscoreCompleted(object state) {
            if ((this.GetTotalCupSprintHighscoreCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTotalCupSprintHighscoreCompleted(this, new GetTotalCupSprintHighscoreCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTotalCupSprintHighscoreAsync(GetTotalCupSprintHighscoreRequest req) {
            this.GetTotalCupSprintHighscoreAsync(req, null);
        }
        
        public void GetTotalCupSprintHighscoreAsync(GetTotalCupSprintHighscoreRequest req, object userState) {
            if ((this.onBeginGetTotalCupSprintHighscoreDelegate == null)) {
                this.onBeginGetTotalCupSprintHighscoreDelegate = new BeginOperationDelegate(this.OnBeginGetTotalCupSprintHighscore);
            }
            if ((this.onEndGetTotalCupSprintHighscoreDelegate == null)) {
                this.onEndGetTotalCupSprintHighscoreDelegate = new EndOperationDelegate(this.OnEndGetTotalCupSprintHighscore);
            }
            if ((this.onGetTotalCupSprintHighscoreCompletedDelegate == null)) {
                this.onGetTotalCupSprintHighscoreCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTotalCupSprintHighscoreCompleted);
            }
            base.InvokeAsync(this.onBeginGetTotalCupSprintHighscoreDelegate, new object[] {
                        req}, this.onEndGetTotalCupSprintHighscoreDelegate, this.onGetTotalCupSprintHighscoreCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginGetCupTeams(GetCupTeamsRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCupTeams(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        GetCupTeamsResponse RacePortalSoap.EndGetCupTeams(System.IAsyncResult result) {
            return base.Channel.EndGetCupTeams(result);
        }
        
        private System.IAsyncResult OnBeginGetCupTeams(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCupTeamsRequest req = ((GetCupTeamsRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginGetCupTeams(req, callback, asyncState);
        }
        
        private object[] OnEndGetCupTeams(System.IAsyncResult result) {
            GetCupTeamsResponse retVal = ((RacePortalSoap)(this)).EndGetCupTeams(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCupTeamsCompleted(object state) {
            if ((this.GetCupTeamsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCupTeamsCompleted(this, new GetCupTeamsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCupTeamsAsync(GetCupTeamsRequest req) {
            this.GetCupTeamsAsync(req, null);
        }
        
        public void GetCupTeamsAsync(GetCupTeamsRequest req, object userState) {
            if ((this.onBeginGetCupTeamsDelegate == null)) {
                this.onBeginGetCupTeamsDelegate = new BeginOperationDelegate(this.OnBeginGetCupTeams);
            }
            if ((this.onEndGetCupTeamsDelegate == null)) {
                this.onEndGetCupTeamsDelegate = new EndOperationDelegate(this.OnEndGetCupTeams);
            }
            if ((this.onGetCupTeamsCompletedDelegate == null)) {
                this.onGetCupTeamsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCupTeamsCompleted);
            }
            base.InvokeAsync(this.onBeginGetCupTeamsDelegate, new object[] {
                        req}, this.onEndGetCupTeamsDelegate, this.onGetCupTeamsCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginSetCupTeam(SetCupTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetCupTeam(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        SetCupTeamResponse RacePortalSoap.EndSetCupTeam(System.IAsyncResult result) {
            return base.Channel.EndSetCupTeam(result);
        }
        
        private System.IAsyncResult OnBeginSetCupTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetCupTeamRequest req = ((SetCupTeamRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginSetCupTeam(req, callback, asyncState);
        }
        
        private object[] OnEndSetCupTeam(System.IAsyncResult result) {
            SetCupTeamResponse retVal = ((RacePortalSoap)(this)).EndSetCupTeam(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetCupTeamCompleted(object state) {
            if ((this.SetCupTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetCupTeamCompleted(this, new SetCupTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetCupTeamAsync(SetCupTeamRequest req) {
            this.SetCupTeamAsync(req, null);
        }
        
        public void SetCupTeamAsync(SetCupTeamRequest req, object userState) {
            if ((this.onBeginSetCupTeamDelegate == null)) {
                this.onBeginSetCupTeamDelegate = new BeginOperationDelegate(this.OnBeginSetCupTeam);
            }
            if ((this.onEndSetCupTeamDelegate == null)) {
                this.onEndSetCupTeamDelegate = new EndOperationDelegate(this.OnEndSetCupTeam);
            }
            if ((this.onSetCupTeamCompletedDelegate == null)) {
                this.onSetCupTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetCupTeamCompleted);
            }
            base.InvokeAsync(this.onBeginSetCupTeamDelegate, new object[] {
                        req}, this.onEndSetCupTeamDelegate, this.onSetCupTeamCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginDeleteCupTeam(DeleteCupTeamRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteCupTeam(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        DeleteCupTeamResponse RacePortalSoap.EndDeleteCupTeam(System.IAsyncResult result) {
            return base.Channel.EndDeleteCupTeam(result);
        }
        
        private System.IAsyncResult OnBeginDeleteCupTeam(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteCupTeamRequest req = ((DeleteCupTeamRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginDeleteCupTeam(req, callback, asyncState);
        }
        
        private object[] OnEndDeleteCupTeam(System.IAsyncResult result) {
            DeleteCupTeamResponse retVal = ((RacePortalSoap)(this)).EndDeleteCupTeam(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteCupTeamCompleted(object state) {
            if ((this.DeleteCupTeamCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteCupTeamCompleted(this, new DeleteCupTeamCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteCupTeamAsync(DeleteCupTeamRequest req) {
            this.DeleteCupTeamAsync(req, null);
        }
        
        public void DeleteCupTeamAsync(DeleteCupTeamRequest req, object userState) {
            if ((this.onBeginDeleteCupTeamDelegate == null)) {
                this.onBeginDeleteCupTeamDelegate = new BeginOperationDelegate(this.OnBeginDeleteCupTeam);
            }
            if ((this.onEndDeleteCupTeamDelegate == null)) {
                this.onEndDeleteCupTeamDelegate = new EndOperationDelegate(this.OnEndDeleteCupTeam);
            }
            if ((this.onDeleteCupTeamCompletedDelegate == null)) {
                this.onDeleteCupTeamCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteCupTeamCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteCupTeamDelegate, new object[] {
                        req}, this.onEndDeleteCupTeamDelegate, this.onDeleteCupTeamCompletedDelegate, userState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        System.IAsyncResult RacePortalSoap.BeginSendTeamCreationMessage(SendTeamCreationMessageRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendTeamCreationMessage(req, callback, asyncState);
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        SendTeamCreationMessageResponse RacePortalSoap.EndSendTeamCreationMessage(System.IAsyncResult result) {
            return base.Channel.EndSendTeamCreationMessage(result);
        }
        
        private System.IAsyncResult OnBeginSendTeamCreationMessage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SendTeamCreationMessageRequest req = ((SendTeamCreationMessageRequest)(inValues[0]));
            return ((RacePortalSoap)(this)).BeginSendTeamCreationMessage(req, callback, asyncState);
        }
        
        private object[] OnEndSendTeamCreationMessage(System.IAsyncResult result) {
            SendTeamCreationMessageResponse retVal = ((RacePortalSoap)(this)).EndSendTeamCreationMessage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendTeamCreationMessageCompleted(object state) {
            if ((this.SendTeamCreationMessageCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SendTeamCreationMessageCompleted(this, new SendTeamCreationMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendTeamCreationMessageAsync(SendTeamCreationMessageRequest req) {
            this.SendTeamCreationMessageAsync(req, null);
        }
        
        public void SendTeamCreationMessageAsync(SendTeamCreationMessageRequest req, object userState) {
            if ((this.onBeginSendTeamCreationMessageDelegate == null)) {
                this.onBeginSendTeamCreationMessageDelegate = new BeginOperationDelegate(this.OnBeginSendTeamCreationMessage);
            }
            if ((this.onEndSendTeamCreationMessageDelegate == null)) {
                this.onEndSendTeamCreationMessageDelegate = new EndOperationDelegate(this.OnEndSendTeamCreationMessage);
            }
            if ((this.onSendTeamCreationMessageCompletedDelegate == null)) {
                this.onSendTeamCreationMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendTeamCreationMessageCompleted);
            }
            base.InvokeAsync(this.onBeginSendTeamCreationMessageDelegate, new object[] {
                        req}, this.onEndSendTeamCreationMessageDelegate, this.onSendTeamCreationMessageCompletedDelegate, userState);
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

        protected override RacePortalSoap CreateChannel() {
            return new RacePortalSoapClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.RacePortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.RacePortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://portal.example/evvovan2/raceportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return RacePortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.RacePortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return RacePortalSoapClient.GetEndpointAddress(EndpointConfiguration.RacePortalSoap);
        }
        
        private class RacePortalSoapClientChannel : ChannelBase<RacePortalSoap>, RacePortalSoap {
            
            public RacePortalSoapClientChannel(System.ServiceModel.ClientBase<RacePortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetNextRaces(GetNextRacesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetNextRaces", _args, callback, asyncState);
                return _result;
            }
            
            public GetNextRacesResponse EndGetNextRaces(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetNextRacesResponse _result = ((GetNextRacesResponse)(base.EndInvoke("GetNextRaces", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetGroupRaces(GetGroupRacesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetGroupRaces", _args, callback, asyncState);
                return _result;
            }
            
            public GetGroupRacesResponse EndGetGroupRaces(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetGroupRacesResponse _result = ((GetGroupRacesResponse)(base.EndInvoke("GetGroupRaces", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetUserRaces(GetUserRacesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUserRaces", _args, callback, asyncState);
                return _result;
            }
            
            public GetUserRacesResponse EndGetUserRaces(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUserRacesResponse _result = ((GetUserRacesResponse)(base.EndInvoke("GetUserRaces", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetRace(GetRaceRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetRace", _args, callback, asyncState);
                return _result;
            }
            
            public GetRaceResponse EndGetRace(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetRaceResponse _result = ((GetRaceResponse)(base.EndInvoke("GetRace", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginCreateRace(CreateRaceRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("CreateRace", _args, callback, asyncState);
                return _result;
            }
            
            public CreateRaceResponse EndCreateRace(System.IAsyncResult result) {
                object[] _args = new object[0];
                CreateRaceResponse _result = ((CreateRaceResponse)(base.EndInvoke("CreateRace", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginUpdateRace(UpdateRaceRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UpdateRace", _args, callback, asyncState);
                return _result;
            }
            
            public UpdateRaceResponse EndUpdateRace(System.IAsyncResult result) {
                object[] _args = new object[0];
                UpdateRaceResponse _result = ((UpdateRaceResponse)(base.EndInvoke("UpdateRace", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginDeleteRace(DeleteRaceRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteRace", _args, callback, asyncState);
                return _result;
            }
            
            public DeleteRaceResponse EndDeleteRace(System.IAsyncResult result) {
                object[] _args = new object[0];
                DeleteRaceResponse _result = ((DeleteRaceResponse)(base.EndInvoke("DeleteRace", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginIsAnnounced(IsAnnouncedRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("IsAnnounced", _args, callback, asyncState);
                return _result;
            }
            
            public IsAnnouncedResponse EndIsAnnounced(System.IAsyncResult result) {
                object[] _args = new object[0];
                IsAnnouncedResponse _result = ((IsAnnouncedResponse)(base.EndInvoke("IsAnnounced", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginAddAnnouncement(AddAnnouncementRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("AddAnnouncement", _args, callback, asyncState);
                return _result;
            }
            
            public AddAnnouncementResponse EndAddAnnouncement(System.IAsyncResult result) {
                object[] _args = new object[0];
                AddAnnouncementResponse _result = ((AddAnnouncementResponse)(base.EndInvoke("AddAnnouncement", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginRemoveAnnouncement(RemoveAnnouncementRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("RemoveAnnouncement", _args, callback, asyncState);
                return _result;
            }
            
            public RemoveAnnouncementResponse EndRemoveAnnouncement(System.IAsyncResult result) {
                object[] _args = new object[0];
                RemoveAnnouncementResponse _result = ((RemoveAnnouncementResponse)(base.EndInvoke("RemoveAnnouncement", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetAnnouncements(GetAnnouncementsRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetAnnouncements", _args, callback, asyncState);
                return _result;
            }
            
            public GetAnnouncementsResponse EndGetAnnouncements(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetAnnouncementsResponse _result = ((GetAnnouncementsResponse)(base.EndInvoke("GetAnnouncements", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetRaceMembers(GetRaceMembersRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetRaceMembers", _args, callback, asyncState);
                return _result;
            }
            
            public GetRaceMembersResponse EndGetRaceMembers(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetRaceMembersResponse _result = ((GetRaceMembersResponse)(base.EndInvoke("GetRaceMembers", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCupHighscore(GetCupHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetCupHighscore", _args, callback, asyncState);
                return _result;
            }
            
            public GetCupHighscoreResponse EndGetCupHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetCupHighscoreResponse _result = ((GetCupHighscoreResponse)(base.EndInvoke("GetCupHighscore", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetSummerCupHighscore(GetSummerCupHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetSummerCupHighscore", _args, callback, asyncState);
                return _result;
            }
            
            public GetSummerCupHighscoreResponse EndGetSummerCupHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetSummerCupHighscoreResponse _result = ((GetSummerCupHighscoreResponse)(base.EndInvoke("GetSummerCupHighscore", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetSummerCupHighscoreAvailable(getSummerCupHighscoreAvailableRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetSummerCupHighscoreAvailable", _args, callback, asyncState);
                return _result;
            }
            
            public getSummerCupHighscoreAvailableResponse EndGetSummerCupHighscoreAvailable(System.IAsyncResult result) {
                object[] _args = new object[0];
                getSummerCupHighscoreAvailableResponse _result = ((getSummerCupHighscoreAvailableResponse)(base.EndInvoke("GetSummerCupHighscoreAvailable", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCupTeamHighscore(GetCupTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetCupTeamHighscore", _args, callback, asyncState);
                return _result;
            }
            
            public GetCupTeamHighscoreResponse EndGetCupTeamHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetCupTeamHighscoreResponse _result = ((GetCupTeamHighscoreResponse)(base.EndInvoke("GetCupTeamHighscore", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCupTeamHighscoreByTrackNumber(GetCupTeamHighscoreByTrackNumberRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetCupTeamHighscoreByTrackNumber", _args, callback, asyncState);
                return _result;
            }
            
            public GetCupTeamHighscoreByTrackNumberResponse EndGetCupTeamHighscoreByTrackNumber(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetCupTeamHighscoreByTrackNumberResponse _result = ((GetCupTeamHighscoreByTrackNumberResponse)(base.EndInvoke("GetCupTeamHighscoreByTrackNumber", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCupSprintHighscore(GetCupSprintHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetCupSprintHighscore", _args, callback, asyncState);
                return _result;
            }
            
            public GetCupSprintHighscoreResponse EndGetCupSprintHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetCupSprintHighscoreResponse _result = ((GetCupSprintHighscoreResponse)(base.EndInvoke("GetCupSprintHighscore", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTotalCupTeamHighscore(GetTotalCupTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTotalCupTeamHighscore", _args, callback, asyncState);
                return _result;
            }
            
            public GetTotalCupTeamHighscoreResponse EndGetTotalCupTeamHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTotalCupTeamHighscoreResponse _result = ((GetTotalCupTeamHighscoreResponse)(base.EndInvoke("GetTotalCupTeamHighscore", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTotalCupSprintHighscore(GetTotalCupSprintHighscoreRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTotalCupSprintHighscore", _args, callback, asyncState);
                return _result;
            }
            
            public GetTotalCupSprintHighscoreResponse EndGetTotalCupSprintHighscore(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTotalCupSprintHighscoreResponse _result = ((GetTotalCupSprintHighscoreResponse)(base.EndInvoke("GetTotalCupSprintHighscore", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCupTeams(GetCupTeamsRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetCupTeams", _args, callback, asyncState);
                return _result;
            }
            
            public GetCupTeamsResponse EndGetCupTeams(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetCupTeamsResponse _result = ((GetCupTeamsResponse)(base.EndInvoke("GetCupTeams", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSetCupTeam(SetCupTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SetCupTeam", _args, callback, asyncState);
                return _result;
            }
            
            public SetCupTeamResponse EndSetCupTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                SetCupTeamResponse _result = ((SetCupTeamResponse)(base.EndInvoke("SetCupTeam", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginDeleteCupTeam(DeleteCupTeamRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteCupTeam", _args, callback, asyncState);
                return _result;
            }
            
            public DeleteCupTeamResponse EndDeleteCupTeam(System.IAsyncResult result) {
                object[] _args = new object[0];
                DeleteCupTeamResponse _result = ((DeleteCupTeamResponse)(base.EndInvoke("DeleteCupTeam", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSendTeamCreationMessage(SendTeamCreationMessageRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SendTeamCreationMessage", _args, callback, asyncState);
                return _result;
            }
            
            public SendTeamCreationMessageResponse EndSendTeamCreationMessage(System.IAsyncResult result) {
                object[] _args = new object[0];
                SendTeamCreationMessageResponse _result = ((SendTeamCreationMessageResponse)(base.EndInvoke("SendTeamCreationMessage", _args, result)));
                return _result;
            }
        }
        
        /// <remarks/>
        public enum EndpointConfiguration {
            
            /// <remarks/>
            RacePortalSoap,
        }
    }
}
#pragma warning restore 1591
