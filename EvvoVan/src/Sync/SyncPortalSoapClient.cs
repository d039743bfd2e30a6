namespace EvvoVan.Sync {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SyncPortalSoapClient : System.ServiceModel.ClientBase<SyncPortalSoap>, SyncPortalSoap {
        private BeginOperationDelegate onBeginGetUserSyncStatusDelegate;
        
        private EndOperationDelegate onEndGetUserSyncStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetUserSyncStatusCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetUsersDelegate;
        
        private EndOperationDelegate onEndGetUsersDelegate;
        
        private System.Threading.SendOrPostCallback onGetUsersCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetUserDataDelegate;
        
        private EndOperationDelegate onEndGetUserDataDelegate;
        
        private System.Threading.SendOrPostCallback onGetUserDataCompletedDelegate;
        
        private BeginOperationDelegate onBeginSetUserDataDelegate;
        
        private EndOperationDelegate onEndSetUserDataDelegate;
        
        private System.Threading.SendOrPostCallback onSetUserDataCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTrainingDataDelegate;
        
        private EndOperationDelegate onEndGetTrainingDataDelegate;
        
        private System.Threading.SendOrPostCallback onGetTrainingDataCompletedDelegate;
        
        private BeginOperationDelegate onBeginSetTrainingDataDelegate;
        
        private EndOperationDelegate onEndSetTrainingDataDelegate;
        
        private System.Threading.SendOrPostCallback onSetTrainingDataCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTrainingSyncStatusDelegate;
        
        private EndOperationDelegate onEndGetTrainingSyncStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetTrainingSyncStatusCompletedDelegate;

        private BeginOperationDelegate onBeginDeleteTrainingDelegate;
        
        private EndOperationDelegate onEndDeleteTrainingDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteTrainingCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetSyncTrackDelegate;
        
        private EndOperationDelegate onEndGetSyncTrackDelegate;
        
        private System.Threading.SendOrPostCallback onGetSyncTrackCompletedDelegate;
        
        private BeginOperationDelegate onBeginSetTrackDataDelegate;
        
        private EndOperationDelegate onEndSetTrackDataDelegate;
        
        private System.Threading.SendOrPostCallback onSetTrackDataCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTrackSyncStatusDelegate;
        
        private EndOperationDelegate onEndGetTrackSyncStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetTrackSyncStatusCompletedDelegate;
        
        private BeginOperationDelegate onBeginDeleteTrackDelegate;
        
        private EndOperationDelegate onEndDeleteTrackDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteTrackCompletedDelegate;
        
        private BeginOperationDelegate onBeginLockUserDelegate;
        
        private EndOperationDelegate onEndLockUserDelegate;
        
        private System.Threading.SendOrPostCallback onLockUserCompletedDelegate;
        
        private BeginOperationDelegate onBeginUnlockUserDelegate;
        
        private EndOperationDelegate onEndUnlockUserDelegate;
        
        private System.Threading.SendOrPostCallback onUnlockUserCompletedDelegate;
        
        private BeginOperationDelegate onBeginIncreaseVersionDelegate;
        
        private EndOperationDelegate onEndIncreaseVersionDelegate;
        
        private System.Threading.SendOrPostCallback onIncreaseVersionCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetStorageSizeDelegate;
        
        private EndOperationDelegate onEndGetStorageSizeDelegate;
        
        private System.Threading.SendOrPostCallback onGetStorageSizeCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public SyncPortalSoapClient() : 
                base(SyncPortalSoapClient.GetDefaultBinding(), SyncPortalSoapClient.GetDefaultEndpointAddress()) {
        }
        
        public SyncPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(SyncPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), SyncPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        public SyncPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(SyncPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public SyncPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(SyncPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        public SyncPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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
                    throw new System.InvalidOperationException("Der CookieContainer kann nicht festgelegt werden. Stellen Sie sicher, dass die Bindung ei" +
                            "n HttpCookieContainerBindingElement enthält.");
                }
            }
        }
        
        public event System.EventHandler<GetUserSyncStatusCompletedEventArgs> GetUserSyncStatusCompleted;
        
        public event System.EventHandler<GetUsersCompletedEventArgs> GetUsersCompleted;
        
        public event System.EventHandler<GetUserDataCompletedEventArgs> GetUserDataCompleted;
        
        public event System.EventHandler<SetUserDataCompletedEventArgs> SetUserDataCompleted;
        
        public event System.EventHandler<GetTrainingDataCompletedEventArgs> GetTrainingDataCompleted;
        
        public event System.EventHandler<SetTrainingDataCompletedEventArgs> SetTrainingDataCompleted;
        
        public event System.EventHandler<GetTrainingSyncStatusCompletedEventArgs> GetTrainingSyncStatusCompleted;
        
        public event System.EventHandler<DeleteTrainingCompletedEventArgs> DeleteTrainingCompleted;
        
        public event System.EventHandler<GetSyncTrackCompletedEventArgs> GetSyncTrackCompleted;
        
        public event System.EventHandler<SetTrackDataCompletedEventArgs> SetTrackDataCompleted;
        
        public event System.EventHandler<GetTrackSyncStatusCompletedEventArgs> GetTrackSyncStatusCompleted;
        
        public event System.EventHandler<DeleteTrackCompletedEventArgs> DeleteTrackCompleted;
        
        public event System.EventHandler<LockUserCompletedEventArgs> LockUserCompleted;
        
        public event System.EventHandler<UnlockUserCompletedEventArgs> UnlockUserCompleted;
        
        public event System.EventHandler<IncreaseVersionCompletedEventArgs> IncreaseVersionCompleted;
        
        public event System.EventHandler<GetStorageSizeCompletedEventArgs> GetStorageSizeCompleted;
        
        public event System.EventHandler<AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetUserSyncStatus(UserSyncStatusRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserSyncStatus(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UserSyncStatusResponse SyncPortalSoap.EndGetUserSyncStatus(System.IAsyncResult result) {
            return base.Channel.EndGetUserSyncStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetUserSyncStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UserSyncStatusRequest req = ((UserSyncStatusRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetUserSyncStatus(req, callback, asyncState);
        }
        
        private object[] OnEndGetUserSyncStatus(System.IAsyncResult result) {
            UserSyncStatusResponse retVal = ((SyncPortalSoap)(this)).EndGetUserSyncStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserSyncStatusCompleted(object state) {
            if ((this.GetUserSyncStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserSyncStatusCompleted(this, new GetUserSyncStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserSyncStatusAsync(UserSyncStatusRequest req) {
            this.GetUserSyncStatusAsync(req, null);
        }
        
        public void GetUserSyncStatusAsync(UserSyncStatusRequest req, object userState) {
            if ((this.onBeginGetUserSyncStatusDelegate == null)) {
                this.onBeginGetUserSyncStatusDelegate = new BeginOperationDelegate(this.OnBeginGetUserSyncStatus);
            }
            if ((this.onEndGetUserSyncStatusDelegate == null)) {
                this.onEndGetUserSyncStatusDelegate = new EndOperationDelegate(this.OnEndGetUserSyncStatus);
            }
            if ((this.onGetUserSyncStatusCompletedDelegate == null)) {
                this.onGetUserSyncStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserSyncStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserSyncStatusDelegate, new object[] {
                        req}, this.onEndGetUserSyncStatusDelegate, this.onGetUserSyncStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetUsers(GetUsersRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUsers(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetUsersResponse SyncPortalSoap.EndGetUsers(System.IAsyncResult result) {
            return base.Channel.EndGetUsers(result);
        }
        
        private System.IAsyncResult OnBeginGetUsers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUsersRequest req = ((GetUsersRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetUsers(req, callback, asyncState);
        }
        
        private object[] OnEndGetUsers(System.IAsyncResult result) {
            GetUsersResponse retVal = ((SyncPortalSoap)(this)).EndGetUsers(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUsersCompleted(object state) {
            if ((this.GetUsersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUsersCompleted(this, new GetUsersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUsersAsync(GetUsersRequest req) {
            this.GetUsersAsync(req, null);
        }
        
        public void GetUsersAsync(GetUsersRequest req, object userState) {
            if ((this.onBeginGetUsersDelegate == null)) {
                this.onBeginGetUsersDelegate = new BeginOperationDelegate(this.OnBeginGetUsers);
            }
            if ((this.onEndGetUsersDelegate == null)) {
                this.onEndGetUsersDelegate = new EndOperationDelegate(this.OnEndGetUsers);
            }
            if ((this.onGetUsersCompletedDelegate == null)) {
                this.onGetUsersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUsersCompleted);
            }
            base.InvokeAsync(this.onBeginGetUsersDelegate, new object[] {
                        req}, this.onEndGetUsersDelegate, this.onGetUsersCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetUserData(GetUserDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetUserDataResponse SyncPortalSoap.EndGetUserData(System.IAsyncResult result) {
            return base.Channel.EndGetUserData(result);
        }
        
        private System.IAsyncResult OnBeginGetUserData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUserDataRequest req = ((GetUserDataRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetUserData(req, callback, asyncState);
        }
        
        private object[] OnEndGetUserData(System.IAsyncResult result) {
            GetUserDataResponse retVal = ((SyncPortalSoap)(this)).EndGetUserData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserDataCompleted(object state) {
            if ((this.GetUserDataCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserDataCompleted(this, new GetUserDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserDataAsync(GetUserDataRequest req) {
            this.GetUserDataAsync(req, null);
        }
        
        public void GetUserDataAsync(GetUserDataRequest req, object userState) {
            if ((this.onBeginGetUserDataDelegate == null)) {
                this.onBeginGetUserDataDelegate = new BeginOperationDelegate(this.OnBeginGetUserData);
            }
            if ((this.onEndGetUserDataDelegate == null)) {
                this.onEndGetUserDataDelegate = new EndOperationDelegate(this.OnEndGetUserData);
            }
            if ((this.onGetUserDataCompletedDelegate == null)) {
                this.onGetUserDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserDataCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserDataDelegate, new object[] {
                        req}, this.onEndGetUserDataDelegate, this.onGetUserDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginSetUserData(SetUserDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetUserData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SetUserDataResponse SyncPortalSoap.EndSetUserData(System.IAsyncResult result) {
            return base.Channel.EndSetUserData(result);
        }
        
        private System.IAsyncResult OnBeginSetUserData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetUserDataRequest req = ((SetUserDataRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginSetUserData(req, callback, asyncState);
        }
        
        private object[] OnEndSetUserData(System.IAsyncResult result) {
            SetUserDataResponse retVal = ((SyncPortalSoap)(this)).EndSetUserData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetUserDataCompleted(object state) {
            if ((this.SetUserDataCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetUserDataCompleted(this, new SetUserDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetUserDataAsync(SetUserDataRequest req) {
            this.SetUserDataAsync(req, null);
        }
        
        public void SetUserDataAsync(SetUserDataRequest req, object userState) {
            if ((this.onBeginSetUserDataDelegate == null)) {
                this.onBeginSetUserDataDelegate = new BeginOperationDelegate(this.OnBeginSetUserData);
            }
            if ((this.onEndSetUserDataDelegate == null)) {
                this.onEndSetUserDataDelegate = new EndOperationDelegate(this.OnEndSetUserData);
            }
            if ((this.onSetUserDataCompletedDelegate == null)) {
                this.onSetUserDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetUserDataCompleted);
            }
            base.InvokeAsync(this.onBeginSetUserDataDelegate, new object[] {
                        req}, this.onEndSetUserDataDelegate, this.onSetUserDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetTrainingData(GetTrainingDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTrainingData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetTrainingDataResponse SyncPortalSoap.EndGetTrainingData(System.IAsyncResult result) {
            return base.Channel.EndGetTrainingData(result);
        }
        
        private System.IAsyncResult OnBeginGetTrainingData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTrainingDataRequest req = ((GetTrainingDataRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetTrainingData(req, callback, asyncState);
        }
        
        private object[] OnEndGetTrainingData(System.IAsyncResult result) {
            GetTrainingDataResponse retVal = ((SyncPortalSoap)(this)).EndGetTrainingData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTrainingDataCompleted(object state) {
            if ((this.GetTrainingDataCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTrainingDataCompleted(this, new GetTrainingDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTrainingDataAsync(GetTrainingDataRequest req) {
            this.GetTrainingDataAsync(req, null);
        }
        
        public void GetTrainingDataAsync(GetTrainingDataRequest req, object userState) {
            if ((this.onBeginGetTrainingDataDelegate == null)) {
                this.onBeginGetTrainingDataDelegate = new BeginOperationDelegate(this.OnBeginGetTrainingData);
            }
            if ((this.onEndGetTrainingDataDelegate == null)) {
                this.onEndGetTrainingDataDelegate = new EndOperationDelegate(this.OnEndGetTrainingData);
            }
            if ((this.onGetTrainingDataCompletedDelegate == null)) {
                this.onGetTrainingDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTrainingDataCompleted);
            }
            base.InvokeAsync(this.onBeginGetTrainingDataDelegate, new object[] {
                        req}, this.onEndGetTrainingDataDelegate, this.onGetTrainingDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginSetTrainingData(SetTrainingDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetTrainingData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SetTrainingDataResponse SyncPortalSoap.EndSetTrainingData(System.IAsyncResult result) {
            return base.Channel.EndSetTrainingData(result);
        }
        
        private System.IAsyncResult OnBeginSetTrainingData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetTrainingDataRequest req = ((SetTrainingDataRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginSetTrainingData(req, callback, asyncState);
        }
        
        private object[] OnEndSetTrainingData(System.IAsyncResult result) {
            SetTrainingDataResponse retVal = ((SyncPortalSoap)(this)).EndSetTrainingData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetTrainingDataCompleted(object state) {
            if ((this.SetTrainingDataCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetTrainingDataCompleted(this, new SetTrainingDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetTrainingDataAsync(SetTrainingDataRequest req) {
            this.SetTrainingDataAsync(req, null);
        }

        public void SetTrainingDataAsync(SetTrainingDataRequest req, object userState) {
            if ((this.onBeginSetTrainingDataDelegate == null)) {
                this.onBeginSetTrainingDataDelegate = new BeginOperationDelegate(this.OnBeginSetTrainingData);
            }
            if ((this.onEndSetTrainingDataDelegate == null)) {
                this.onEndSetTrainingDataDelegate = new EndOperationDelegate(this.OnEndSetTrainingData);
            }
            if ((this.onSetTrainingDataCompletedDelegate == null)) {
                this.onSetTrainingDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetTrainingDataCompleted);
            }
            base.InvokeAsync(this.onBeginSetTrainingDataDelegate, new object[] {
                        req}, this.onEndSetTrainingDataDelegate, this.onSetTrainingDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetTrainingSyncStatus(TrainingSyncStatusRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTrainingSyncStatus(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TrainingSyncStatusResponse SyncPortalSoap.EndGetTrainingSyncStatus(System.IAsyncResult result) {
            return base.Channel.EndGetTrainingSyncStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetTrainingSyncStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            TrainingSyncStatusRequest req = ((TrainingSyncStatusRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetTrainingSyncStatus(req, callback, asyncState);
        }
        
        private object[] OnEndGetTrainingSyncStatus(System.IAsyncResult result) {
            TrainingSyncStatusResponse retVal = ((SyncPortalSoap)(this)).EndGetTrainingSyncStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTrainingSyncStatusCompleted(object state) {
            if ((this.GetTrainingSyncStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTrainingSyncStatusCompleted(this, new GetTrainingSyncStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTrainingSyncStatusAsync(TrainingSyncStatusRequest req) {
            this.GetTrainingSyncStatusAsync(req, null);
        }
        
        public void GetTrainingSyncStatusAsync(TrainingSyncStatusRequest req, object userState) {
            if ((this.onBeginGetTrainingSyncStatusDelegate == null)) {
                this.onBeginGetTrainingSyncStatusDelegate = new BeginOperationDelegate(this.OnBeginGetTrainingSyncStatus);
            }
            if ((this.onEndGetTrainingSyncStatusDelegate == null)) {
                this.onEndGetTrainingSyncStatusDelegate = new EndOperationDelegate(this.OnEndGetTrainingSyncStatus);
            }
            if ((this.onGetTrainingSyncStatusCompletedDelegate == null)) {
                this.onGetTrainingSyncStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTrainingSyncStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetTrainingSyncStatusDelegate, new object[] {
                        req}, this.onEndGetTrainingSyncStatusDelegate, this.onGetTrainingSyncStatusCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginDeleteTraining(DeleteTrainingRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteTraining(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteTrainingResponse SyncPortalSoap.EndDeleteTraining(System.IAsyncResult result) {
            return base.Channel.EndDeleteTraining(result);
        }
        
        private System.IAsyncResult OnBeginDeleteTraining(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteTrainingRequest req = ((DeleteTrainingRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginDeleteTraining(req, callback, asyncState);
        }
        
        private object[] OnEndDeleteTraining(System.IAsyncResult result) {
            DeleteTrainingResponse retVal = ((SyncPortalSoap)(this)).EndDeleteTraining(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteTrainingCompleted(object state) {
            if ((this.DeleteTrainingCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteTrainingCompleted(this, new DeleteTrainingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteTrainingAsync(DeleteTrainingRequest req) {
            this.DeleteTrainingAsync(req, null);
        }
        
        public void DeleteTrainingAsync(DeleteTrainingRequest req, object userState) {
            if ((this.onBeginDeleteTrainingDelegate == null)) {
                this.onBeginDeleteTrainingDelegate = new BeginOperationDelegate(this.OnBeginDeleteTraining);
            }
            if ((this.onEndDeleteTrainingDelegate == null)) {
                this.onEndDeleteTrainingDelegate = new EndOperationDelegate(this.OnEndDeleteTraining);
            }
            if ((this.onDeleteTrainingCompletedDelegate == null)) {
                this.onDeleteTrainingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteTrainingCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteTrainingDelegate, new object[] {
                        req}, this.onEndDeleteTrainingDelegate, this.onDeleteTrainingCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetSyncTrack(GetSyncTrackRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetSyncTrack(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetSyncTrackResponse SyncPortalSoap.EndGetSyncTrack(System.IAsyncResult result) {
            return base.Channel.EndGetSyncTrack(result);
        }
        
        private System.IAsyncResult OnBeginGetSyncTrack(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetSyncTrackRequest req = ((GetSyncTrackRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetSyncTrack(req, callback, asyncState);
        }
        
        private object[] OnEndGetSyncTrack(System.IAsyncResult result) {
            GetSyncTrackResponse retVal = ((SyncPortalSoap)(this)).EndGetSyncTrack(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetSyncTrackCompleted(object state) {
            if ((this.GetSyncTrackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetSyncTrackCompleted(this, new GetSyncTrackCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetSyncTrackAsync(GetSyncTrackRequest req) {
            this.GetSyncTrackAsync(req, null);
        }
        
        public void GetSyncTrackAsync(GetSyncTrackRequest req, object userState) {
            if ((this.onBeginGetSyncTrackDelegate == null)) {
                this.onBeginGetSyncTrackDelegate = new BeginOperationDelegate(this.OnBeginGetSyncTrack);
            }
            if ((this.onEndGetSyncTrackDelegate == null)) {
                this.onEndGetSyncTrackDelegate = new EndOperationDelegate(this.OnEndGetSyncTrack);
            }
            if ((this.onGetSyncTrackCompletedDelegate == null)) {
                this.onGetSyncTrackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetSyncTrackCompleted);
            }
            base.InvokeAsync(this.onBeginGetSyncTrackDelegate, new object[] {
                        req}, this.onEndGetSyncTrackDelegate, this.onGetSyncTrackCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginSetTrackData(SetTrackDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetTrackData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SetTrackDataResponse SyncPortalSoap.EndSetTrackData(System.IAsyncResult result) {
            return base.Channel.EndSetTrackData(result);
        }
        
        private System.IAsyncResult OnBeginSetTrackData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetTrackDataRequest req = ((SetTrackDataRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginSetTrackData(req, callback, asyncState);
        }
        
        private object[] OnEndSetTrackData(System.IAsyncResult result) {
            SetTrackDataResponse retVal = ((SyncPortalSoap)(this)).EndSetTrackData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetTrackDataCompleted(object state) {
            if ((this.SetTrackDataCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SetTrackDataCompleted(this, new SetTrackDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SetTrackDataAsync(SetTrackDataRequest req) {
            this.SetTrackDataAsync(req, null);
        }
        
        public void SetTrackDataAsync(SetTrackDataRequest req, object userState) {
            if ((this.onBeginSetTrackDataDelegate == null)) {
                this.onBeginSetTrackDataDelegate = new BeginOperationDelegate(this.OnBeginSetTrackData);
            }
            if ((this.onEndSetTrackDataDelegate == null)) {
                this.onEndSetTrackDataDelegate = new EndOperationDelegate(this.OnEndSetTrackData);
            }
            if ((this.onSetTrackDataCompletedDelegate == null)) {
                this.onSetTrackDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetTrackDataCompleted);
            }
            base.InvokeAsync(this.onBeginSetTrackDataDelegate, new object[] {
                        req}, this.onEndSetTrackDataDelegate, this.onSetTrackDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetTrackSyncStatus(TrackSyncStatusRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTrackSyncStatus(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        TrackSyncStatusResponse SyncPortalSoap.EndGetTrackSyncStatus(System.IAsyncResult result) {
            return base.Channel.EndGetTrackSyncStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetTrackSyncStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            TrackSyncStatusRequest req = ((TrackSyncStatusRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetTrackSyncStatus(req, callback, asyncState);
        }
        
        private object[] OnEndGetTrackSyncStatus(System.IAsyncResult result) {
            TrackSyncStatusResponse retVal = ((SyncPortalSoap)(this)).EndGetTrackSyncStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTrackSyncStatusCompleted(object state) {
            if ((this.GetTrackSyncStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTrackSyncStatusCompleted(this, new GetTrackSyncStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTrackSyncStatusAsync(TrackSyncStatusRequest req) {
            this.GetTrackSyncStatusAsync(req, null);
        }
        
        public void GetTrackSyncStatusAsync(TrackSyncStatusRequest req, object userState) {
            if ((this.onBeginGetTrackSyncStatusDelegate == null)) {
                this.onBeginGetTrackSyncStatusDelegate = new BeginOperationDelegate(this.OnBeginGetTrackSyncStatus);
            }
            if ((this.onEndGetTrackSyncStatusDelegate == null)) {
                this.onEndGetTrackSyncStatusDelegate = new EndOperationDelegate(this.OnEndGetTrackSyncStatus);
            }
            if ((this.onGetTrackSyncStatusCompletedDelegate == null)) {
                this.onGetTrackSyncStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTrackSyncStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetTrackSyncStatusDelegate, new object[] {
                        req}, this.onEndGetTrackSyncStatusDelegate, this.onGetTrackSyncStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginDeleteTrack(DeleteTrackRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteTrack(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        DeleteTrackResponse SyncPortalSoap.EndDeleteTrack(System.IAsyncResult result) {
            return base.Channel.EndDeleteTrack(result);
        }
        
        private System.IAsyncResult OnBeginDeleteTrack(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteTrackRequest req = ((DeleteTrackRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginDeleteTrack(req, callback, asyncState);
        }
        
        private object[] OnEndDeleteTrack(System.IAsyncResult result) {
            DeleteTrackResponse retVal = ((SyncPortalSoap)(this)).EndDeleteTrack(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteTrackCompleted(object state) {
            if ((this.DeleteTrackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteTrackCompleted(this, new DeleteTrackCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteTrackAsync(DeleteTrackRequest req) {
            this.DeleteTrackAsync(req, null);
        }
        
        public void DeleteTrackAsync(DeleteTrackRequest req, object userState) {
            if ((this.onBeginDeleteTrackDelegate == null)) {
                this.onBeginDeleteTrackDelegate = new BeginOperationDelegate(this.OnBeginDeleteTrack);
            }
            if ((this.onEndDeleteTrackDelegate == null)) {
                this.onEndDeleteTrackDelegate = new EndOperationDelegate(this.OnEndDeleteTrack);
            }
            if ((this.onDeleteTrackCompletedDelegate == null)) {
                this.onDeleteTrackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteTrackCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteTrackDelegate, new object[] {
                        req}, this.onEndDeleteTrackDelegate, this.onDeleteTrackCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginLockUser(LockUserRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLockUser(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        LockUserResponse SyncPortalSoap.EndLockUser(System.IAsyncResult result) {
            return base.Channel.EndLockUser(result);
        }
        
        private System.IAsyncResult OnBeginLockUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            LockUserRequest req = ((LockUserRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginLockUser(req, callback, asyncState);
        }
        
        private object[] OnEndLockUser(System.IAsyncResult result) {
            LockUserResponse retVal = ((SyncPortalSoap)(this)).EndLockUser(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLockUserCompleted(object state) {
            if ((this.LockUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LockUserCompleted(this, new LockUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LockUserAsync(LockUserRequest req) {
            this.LockUserAsync(req, null);
        }
        
        public void LockUserAsync(LockUserRequest req, object userState) {
            if ((this.onBeginLockUserDelegate == null)) {
                this.onBeginLockUserDelegate = new BeginOperationDelegate(this.OnBeginLockUser);
            }
            if ((this.onEndLockUserDelegate == null)) {
                this.onEndLockUserDelegate = new EndOperationDelegate(this.OnEndLockUser);
            }
            if ((this.onLockUserCompletedDelegate == null)) {
                this.onLockUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLockUserCompleted);
            }
            base.InvokeAsync(this.onBeginLockUserDelegate, new object[] {
                        req}, this.onEndLockUserDelegate, this.onLockUserCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginUnlockUser(UnlockUserRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUnlockUser(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        UnlockUserResponse SyncPortalSoap.EndUnlockUser(System.IAsyncResult result) {
            return base.Channel.EndUnlockUser(result);
        }
        
        private System.IAsyncResult OnBeginUnlockUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UnlockUserRequest req = ((UnlockUserRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginUnlockUser(req, callback, asyncState);
        }
        
        private object[] OnEndUnlockUser(System.IAsyncResult result) {
            UnlockUserResponse retVal = ((SyncPortalSoap)(this)).EndUnlockUser(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUnlockUserCompleted(object state) {
            if ((this.UnlockUserCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UnlockUserCompleted(this, new UnlockUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UnlockUserAsync(UnlockUserRequest req) {
            this.UnlockUserAsync(req, null);
        }
        
        public void UnlockUserAsync(UnlockUserRequest req, object userState) {
            if ((this.onBeginUnlockUserDelegate == null)) {
                this.onBeginUnlockUserDelegate = new BeginOperationDelegate(this.OnBeginUnlockUser);
            }
            if ((this.onEndUnlockUserDelegate == null)) {
                this.onEndUnlockUserDelegate = new EndOperationDelegate(this.OnEndUnlockUser);
            }
            if ((this.onUnlockUserCompletedDelegate == null)) {
                this.onUnlockUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUnlockUserCompleted);
            }
            base.InvokeAsync(this.onBeginUnlockUserDelegate, new object[] {
                        req}, this.onEndUnlockUserDelegate, this.onUnlockUserCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginIncreaseVersion(IncreaseVersionRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIncreaseVersion(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        IncreaseVersionResponse SyncPortalSoap.EndIncreaseVersion(System.IAsyncResult result) {
            return base.Channel.EndIncreaseVersion(result);
        }
        
        private System.IAsyncResult OnBeginIncreaseVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            IncreaseVersionRequest req = ((IncreaseVersionRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginIncreaseVersion(req, callback, asyncState);
        }
        
        private object[] OnEndIncreaseVersion(System.IAsyncResult result) {
            IncreaseVersionResponse retVal = ((SyncPortalSoap)(this)).EndIncreaseVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIncreaseVersionCompleted(object state) {
            if ((this.IncreaseVersionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.IncreaseVersionCompleted(this, new IncreaseVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IncreaseVersionAsync(IncreaseVersionRequest req) {
            this.IncreaseVersionAsync(req, null);
        }
        
        public void IncreaseVersionAsync(IncreaseVersionRequest req, object userState) {
            if ((this.onBeginIncreaseVersionDelegate == null)) {
                this.onBeginIncreaseVersionDelegate = new BeginOperationDelegate(this.OnBeginIncreaseVersion);
            }
            if ((this.onEndIncreaseVersionDelegate == null)) {
                this.onEndIncreaseVersionDelegate = new EndOperationDelegate(this.OnEndIncreaseVersion);
            }
            if ((this.onIncreaseVersionCompletedDelegate == null)) {
                this.onIncreaseVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIncreaseVersionCompleted);
            }
            base.InvokeAsync(this.onBeginIncreaseVersionDelegate, new object[] {
                        req}, this.onEndIncreaseVersionDelegate, this.onIncreaseVersionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        System.IAsyncResult SyncPortalSoap.BeginGetStorageSize(GetStorageSizeRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetStorageSize(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        GetStorageSizeResponse SyncPortalSoap.EndGetStorageSize(System.IAsyncResult result) {
            return base.Channel.EndGetStorageSize(result);
        }
        
        private System.IAsyncResult OnBeginGetStorageSize(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetStorageSizeRequest req = ((GetStorageSizeRequest)(inValues[0]));
            return ((SyncPortalSoap)(this)).BeginGetStorageSize(req, callback, asyncState);
        }
        
        private object[] OnEndGetStorageSize(System.IAsyncResult result) {
            GetStorageSizeResponse retVal = ((SyncPortalSoap)(this)).EndGetStorageSize(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetStorageSizeCompleted(object state) {
            if ((this.GetStorageSizeCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetStorageSizeCompleted(this, new GetStorageSizeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetStorageSizeAsync(GetStorageSizeRequest req) {
            this.GetStorageSizeAsync(req, null);
        }
        
        public void GetStorageSizeAsync(GetStorageSizeRequest req, object userState) {
            if ((this.onBeginGetStorageSizeDelegate == null)) {
                this.onBeginGetStorageSizeDelegate = new BeginOperationDelegate(this.OnBeginGetStorageSize);
            }
            if ((this.onEndGetStorageSizeDelegate == null)) {
                this.onEndGetStorageSizeDelegate = new EndOperationDelegate(this.OnEndGetStorageSize);
            }
            if ((this.onGetStorageSizeCompletedDelegate == null)) {
                this.onGetStorageSizeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetStorageSizeCompleted);
            }
            base.InvokeAsync(this.onBeginGetStorageSizeDelegate, new object[] {
                        req}, this.onEndGetStorageSizeDelegate, this.onGetStorageSizeCompletedDelegate, userState);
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
                this.OpenCompleted(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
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
                this.CloseCompleted(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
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
        
        protected override SyncPortalSoap CreateChannel() {
            return new SyncPortalSoapClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.SyncPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = 2147483647;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.SyncPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://portal-host.example/EvvoVan2/SyncPortal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return SyncPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.SyncPortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return SyncPortalSoapClient.GetEndpointAddress(EndpointConfiguration.SyncPortalSoap);
        }
        
        public enum EndpointConfiguration {
            
            SyncPortalSoap,
        }
        
        private class SyncPortalSoapClientChannel : ChannelBase<SyncPortalSoap>, SyncPortalSoap {
            
            public SyncPortalSoapClientChannel(System.ServiceModel.ClientBase<SyncPortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetUserSyncStatus(UserSyncStatusRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUserSyncStatus", _args, callback, asyncState);
                return _result;
            }
            
            public UserSyncStatusResponse EndGetUserSyncStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                UserSyncStatusResponse _result = ((UserSyncStatusResponse)(base.EndInvoke("GetUserSyncStatus", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetUsers(GetUsersRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUsers", _args, callback, asyncState);
                return _result;
            }
            
            public GetUsersResponse EndGetUsers(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUsersResponse _result = ((GetUsersResponse)(base.EndInvoke("GetUsers", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetUserData(GetUserDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUserData", _args, callback, asyncState);
                return _result;
            }
            
            public GetUserDataResponse EndGetUserData(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUserDataResponse _result = ((GetUserDataResponse)(base.EndInvoke("GetUserData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSetUserData(SetUserDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SetUserData", _args, callback, asyncState);
                return _result;
            }
            
            public SetUserDataResponse EndSetUserData(System.IAsyncResult result) {
                object[] _args = new object[0];
                SetUserDataResponse _result = ((SetUserDataResponse)(base.EndInvoke("SetUserData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTrainingData(GetTrainingDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTrainingData", _args, callback, asyncState);
                return _result;
            }
            
            public GetTrainingDataResponse EndGetTrainingData(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTrainingDataResponse _result = ((GetTrainingDataResponse)(base.EndInvoke("GetTrainingData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSetTrainingData(SetTrainingDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SetTrainingData", _args, callback, asyncState);
                return _result;
            }
            
            public SetTrainingDataResponse EndSetTrainingData(System.IAsyncResult result) {
                object[] _args = new object[0];
                SetTrainingDataResponse _result = ((SetTrainingDataResponse)(base.EndInvoke("SetTrainingData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTrainingSyncStatus(TrainingSyncStatusRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTrainingSyncStatus", _args, callback, asyncState);
                return _result;
            }
            
            public TrainingSyncStatusResponse EndGetTrainingSyncStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                TrainingSyncStatusResponse _result = ((TrainingSyncStatusResponse)(base.EndInvoke("GetTrainingSyncStatus", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginDeleteTraining(DeleteTrainingRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteTraining", _args, callback, asyncState);
                return _result;
            }
            
            public DeleteTrainingResponse EndDeleteTraining(System.IAsyncResult result) {
                object[] _args = new object[0];
                DeleteTrainingResponse _result = ((DeleteTrainingResponse)(base.EndInvoke("DeleteTraining", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetSyncTrack(GetSyncTrackRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetSyncTrack", _args, callback, asyncState);
                return _result;
            }
            
            public GetSyncTrackResponse EndGetSyncTrack(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetSyncTrackResponse _result = ((GetSyncTrackResponse)(base.EndInvoke("GetSyncTrack", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSetTrackData(SetTrackDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SetTrackData", _args, callback, asyncState);
                return _result;
            }
            
            public SetTrackDataResponse EndSetTrackData(System.IAsyncResult result) {
                object[] _args = new object[0];
                SetTrackDataResponse _result = ((SetTrackDataResponse)(base.EndInvoke("SetTrackData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTrackSyncStatus(TrackSyncStatusRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTrackSyncStatus", _args, callback, asyncState);
                return _result;
            }
            
            public TrackSyncStatusResponse EndGetTrackSyncStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                TrackSyncStatusResponse _result = ((TrackSyncStatusResponse)(base.EndInvoke("GetTrackSyncStatus", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginDeleteTrack(DeleteTrackRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteTrack", _args, callback, asyncState);
                return _result;
            }
            
            public DeleteTrackResponse EndDeleteTrack(System.IAsyncResult result) {
                object[] _args = new object[0];
                DeleteTrackResponse _result = ((DeleteTrackResponse)(base.EndInvoke("DeleteTrack", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginLockUser(LockUserRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("LockUser", _args, callback, asyncState);
                return _result;
            }
            
            public LockUserResponse EndLockUser(System.IAsyncResult result) {
                object[] _args = new object[0];
                LockUserResponse _result = ((LockUserResponse)(base.EndInvoke("LockUser", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginUnlockUser(UnlockUserRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UnlockUser", _args, callback, asyncState);
                return _result;
            }
            
            public UnlockUserResponse EndUnlockUser(System.IAsyncResult result) {
                object[] _args = new object[0];
                UnlockUserResponse _result = ((UnlockUserResponse)(base.EndInvoke("UnlockUser", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginIncreaseVersion(IncreaseVersionRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("IncreaseVersion", _args, callback, asyncState);
                return _result;
            }
            
            public IncreaseVersionResponse EndIncreaseVersion(System.IAsyncResult result) {
                object[] _args = new object[0];
                IncreaseVersionResponse _result = ((IncreaseVersionResponse)(base.EndInvoke("IncreaseVersion", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetStorageSize(GetStorageSizeRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetStorageSize", _args, callback, asyncState);
                return _result;
            }
            
            public GetStorageSizeResponse EndGetStorageSize(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetStorageSizeResponse _result = ((GetStorageSizeResponse)(base.EndInvoke("GetStorageSize", _args, result)));
                return _result;
            }
        }
    }
}
