namespace EvvoVan.Track {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TrackPortalSoapClient : System.ServiceModel.ClientBase<TrackPortalSoap>, TrackPortalSoap {
        
        private BeginOperationDelegate onBeginGetTracksDelegate;
        
        private EndOperationDelegate onEndGetTracksDelegate;
        
        private System.Threading.SendOrPostCallback onGetTracksCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTracksUpdateDelegate;
        
        private EndOperationDelegate onEndGetTracksUpdateDelegate;
        
        private System.Threading.SendOrPostCallback onGetTracksUpdateCompletedDelegate;
        
        private BeginOperationDelegate onBeginSearchTracksDelegate;
        
        private EndOperationDelegate onEndSearchTracksDelegate;
        
        private System.Threading.SendOrPostCallback onSearchTracksCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetMyTracksDelegate;
        
        private EndOperationDelegate onEndGetMyTracksDelegate;
        
        private System.Threading.SendOrPostCallback onGetMyTracksCompletedDelegate;
        
        private BeginOperationDelegate onBeginUploadTrackDelegate;
        
        private EndOperationDelegate onEndUploadTrackDelegate;
        
        private System.Threading.SendOrPostCallback onUploadTrackCompletedDelegate;
        
        private BeginOperationDelegate onBeginHideTrackDelegate;
        
        private EndOperationDelegate onEndHideTrackDelegate;
        
        private System.Threading.SendOrPostCallback onHideTrackCompletedDelegate;
        
        private BeginOperationDelegate onBeginHasTrackDelegate;
        
        private EndOperationDelegate onEndHasTrackDelegate;
        
        private System.Threading.SendOrPostCallback onHasTrackCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTrackDelegate;
        
        private EndOperationDelegate onEndGetTrackDelegate;
        
        private System.Threading.SendOrPostCallback onGetTrackCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetTrackDataDelegate;
        
        private EndOperationDelegate onEndGetTrackDataDelegate;
        
        private System.Threading.SendOrPostCallback onGetTrackDataCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCountryDelegate;
        
        private EndOperationDelegate onEndGetCountryDelegate;
        
        private System.Threading.SendOrPostCallback onGetCountryCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetCountriesDelegate;
        
        private EndOperationDelegate onEndGetCountriesDelegate;
        
        private System.Threading.SendOrPostCallback onGetCountriesCompletedDelegate;
        
        private BeginOperationDelegate onBeginRecalculateCourseDelegate;
        
        private EndOperationDelegate onEndRecalculateCourseDelegate;
        
        private System.Threading.SendOrPostCallback onRecalculateCourseCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public TrackPortalSoapClient() : 
                base(TrackPortalSoapClient.GetDefaultBinding(), TrackPortalSoapClient.GetDefaultEndpointAddress()) {
        }
        
        public TrackPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(TrackPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), TrackPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        public TrackPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(TrackPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public TrackPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(TrackPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        public TrackPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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
                    throw new System.InvalidOperationException("Der CookieContainer kann nicht festgelegt werden. Stellen Sie sicher, dass die Bindung ein HttpCookieContainerBindingElement enthält.");
                }
            }
        }
        
        public event System.EventHandler<GetTracksCompletedEventArgs> GetTracksCompleted;
        
        public event System.EventHandler<GetTracksUpdateCompletedEventArgs> GetTracksUpdateCompleted;
        
        public event System.EventHandler<SearchTracksCompletedEventArgs> SearchTracksCompleted;
        
        public event System.EventHandler<GetMyTracksCompletedEventArgs> GetMyTracksCompleted;
        
        public event System.EventHandler<UploadTrackCompletedEventArgs> UploadTrackCompleted;
        
        public event System.EventHandler<HideTrackCompletedEventArgs> HideTrackCompleted;
        
        public event System.EventHandler<HasTrackCompletedEventArgs> HasTrackCompleted;
        
        public event System.EventHandler<GetTrackCompletedEventArgs> GetTrackCompleted;
        
        public event System.EventHandler<GetTrackDataCompletedEventArgs> GetTrackDataCompleted;
        
        public event System.EventHandler<GetCountryCompletedEventArgs> GetCountryCompleted;
        
        public event System.EventHandler<GetCountriesCompletedEventArgs> GetCountriesCompleted;
        
        public event System.EventHandler<RecalculateCourseCompletedEventArgs> RecalculateCourseCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginGetTracks(GetTracksRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTracks(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTracksResponse TrackPortalSoap.EndGetTracks(System.IAsyncResult result) {
            return base.Channel.EndGetTracks(result);
        }
        
        private System.IAsyncResult OnBeginGetTracks(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTracksRequest req = ((GetTracksRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginGetTracks(req, callback, asyncState);
        }
        
        private object[] OnEndGetTracks(System.IAsyncResult result) {
            GetTracksResponse retVal = ((TrackPortalSoap)(this)).EndGetTracks(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTracksCompleted(object state) {
            if ((this.GetTracksCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTracksCompleted(this, new GetTracksCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTracksAsync(GetTracksRequest req) {
            this.GetTracksAsync(req, null);
        }
        
        public void GetTracksAsync(GetTracksRequest req, object userState) {
            if ((this.onBeginGetTracksDelegate == null)) {
                this.onBeginGetTracksDelegate = new BeginOperationDelegate(this.OnBeginGetTracks);
            }
            if ((this.onEndGetTracksDelegate == null)) {
                this.onEndGetTracksDelegate = new EndOperationDelegate(this.OnEndGetTracks);
            }
            if ((this.onGetTracksCompletedDelegate == null)) {
                this.onGetTracksCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTracksCompleted);
            }
            base.InvokeAsync(this.onBeginGetTracksDelegate, new object[] {
                        req}, this.onEndGetTracksDelegate, this.onGetTracksCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginGetTracksUpdate(GetTracksUpdateRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTracksUpdate(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTracksUpdateResponse TrackPortalSoap.EndGetTracksUpdate(System.IAsyncResult result) {
            return base.Channel.EndGetTracksUpdate(result);
        }
        
        private System.IAsyncResult OnBeginGetTracksUpdate(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTracksUpdateRequest req = ((GetTracksUpdateRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginGetTracksUpdate(req, callback, asyncState);
        }
        
        private object[] OnEndGetTracksUpdate(System.IAsyncResult result) {
            GetTracksUpdateResponse retVal = ((TrackPortalSoap)(this)).EndGetTracksUpdate(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTracksUpdateCompleted(object state) {
            if ((this.GetTracksUpdateCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTracksUpdateCompleted(this, new GetTracksUpdateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTracksUpdateAsync(GetTracksUpdateRequest req) {
            this.GetTracksUpdateAsync(req, null);
        }
        
        public void GetTracksUpdateAsync(GetTracksUpdateRequest req, object userState) {
            if ((this.onBeginGetTracksUpdateDelegate == null)) {
                this.onBeginGetTracksUpdateDelegate = new BeginOperationDelegate(this.OnBeginGetTracksUpdate);
            }
            if ((this.onEndGetTracksUpdateDelegate == null)) {
                this.onEndGetTracksUpdateDelegate = new EndOperationDelegate(this.OnEndGetTracksUpdate);
            }
            if ((this.onGetTracksUpdateCompletedDelegate == null)) {
                this.onGetTracksUpdateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTracksUpdateCompleted);
            }
            base.InvokeAsync(this.onBeginGetTracksUpdateDelegate, new object[] {
                        req}, this.onEndGetTracksUpdateDelegate, this.onGetTracksUpdateCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginSearchTracks(SearchTracksRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSearchTracks(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SearchTracksResponse TrackPortalSoap.EndSearchTracks(System.IAsyncResult result) {
            return base.Channel.EndSearchTracks(result);
        }
        
        private System.IAsyncResult OnBeginSearchTracks(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SearchTracksRequest req = ((SearchTracksRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginSearchTracks(req, callback, asyncState);
        }
        
        private object[] OnEndSearchTracks(System.IAsyncResult result) {
            SearchTracksResponse retVal = ((TrackPortalSoap)(this)).EndSearchTracks(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSearchTracksCompleted(object state) {
            if ((this.SearchTracksCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SearchTracksCompleted(this, new SearchTracksCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SearchTracksAsync(SearchTracksRequest req) {
            this.SearchTracksAsync(req, null);
        }
        
        public void SearchTracksAsync(SearchTracksRequest req, object userState) {
            if ((this.onBeginSearchTracksDelegate == null)) {
                this.onBeginSearchTracksDelegate = new BeginOperationDelegate(this.OnBeginSearchTracks);
            }
            if ((this.onEndSearchTracksDelegate == null)) {
                this.onEndSearchTracksDelegate = new EndOperationDelegate(this.OnEndSearchTracks);
            }
            if ((this.onSearchTracksCompletedDelegate == null)) {
                this.onSearchTracksCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSearchTracksCompleted);
            }
            base.InvokeAsync(this.onBeginSearchTracksDelegate, new object[] {
                        req}, this.onEndSearchTracksDelegate, this.onSearchTracksCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginGetMyTracks(GetMyTracksRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMyTracks(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMyTracksResponse TrackPortalSoap.EndGetMyTracks(System.IAsyncResult result) {
            return base.Channel.EndGetMyTracks(result);
        }
        
        private System.IAsyncResult OnBeginGetMyTracks(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMyTracksRequest req = ((GetMyTracksRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginGetMyTracks(req, callback, asyncState);
        }
        
        private object[] OnEndGetMyTracks(System.IAsyncResult result) {
            GetMyTracksResponse retVal = ((TrackPortalSoap)(this)).EndGetMyTracks(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMyTracksCompleted(object state) {
            if ((this.GetMyTracksCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetMyTracksCompleted(this, new GetMyTracksCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetMyTracksAsync(GetMyTracksRequest req) {
            this.GetMyTracksAsync(req, null);
        }
        
        public void GetMyTracksAsync(GetMyTracksRequest req, object userState) {
            if ((this.onBeginGetMyTracksDelegate == null)) {
                this.onBeginGetMyTracksDelegate = new BeginOperationDelegate(this.OnBeginGetMyTracks);
            }
            if ((this.onEndGetMyTracksDelegate == null)) {
                this.onEndGetMyTracksDelegate = new EndOperationDelegate(this.OnEndGetMyTracks);
            }
            if ((this.onGetMyTracksCompletedDelegate == null)) {
                this.onGetMyTracksCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMyTracksCompleted);
            }
            base.InvokeAsync(this.onBeginGetMyTracksDelegate, new object[] {
                        req}, this.onEndGetMyTracksDelegate, this.onGetMyTracksCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginUploadTrack(UploadTrackRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUploadTrack(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadTrackResponse TrackPortalSoap.EndUploadTrack(System.IAsyncResult result) {
            return base.Channel.EndUploadTrack(result);
        }
        
        private System.IAsyncResult OnBeginUploadTrack(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UploadTrackRequest req = ((UploadTrackRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginUploadTrack(req, callback, asyncState);
        }
        
        private object[] OnEndUploadTrack(System.IAsyncResult result) {
            UploadTrackResponse retVal = ((TrackPortalSoap)(this)).EndUploadTrack(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUploadTrackCompleted(object state) {
            if ((this.UploadTrackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UploadTrackCompleted(this, new UploadTrackCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UploadTrackAsync(UploadTrackRequest req) {
            this.UploadTrackAsync(req, null);
        }
        
        public void UploadTrackAsync(UploadTrackRequest req, object userState) {
            if ((this.onBeginUploadTrackDelegate == null)) {
                this.onBeginUploadTrackDelegate = new BeginOperationDelegate(this.OnBeginUploadTrack);
            }
            if ((this.onEndUploadTrackDelegate == null)) {
                this.onEndUploadTrackDelegate = new EndOperationDelegate(this.OnEndUploadTrack);
            }
            if ((this.onUploadTrackCompletedDelegate == null)) {
                this.onUploadTrackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUploadTrackCompleted);
            }
            base.InvokeAsync(this.onBeginUploadTrackDelegate, new object[] {
                        req}, this.onEndUploadTrackDelegate, this.onUploadTrackCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginHideTrack(HideTrackRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginHideTrack(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        HideTrackResponse TrackPortalSoap.EndHideTrack(System.IAsyncResult result) {
            return base.Channel.EndHideTrack(result);
        }
        
        private System.IAsyncResult OnBeginHideTrack(object[] inValues, System.AsyncCallback callback, object asyncState) {
            HideTrackRequest req = ((HideTrackRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginHideTrack(req, callback, asyncState);
        }
        
        private object[] OnEndHideTrack(System.IAsyncResult result) {
            HideTrackResponse retVal = ((TrackPortalSoap)(this)).EndHideTrack(result);
            return new object[] {
                    retVal};
        }
        
        private void OnHideTrackCompleted(object state) {
            if ((this.HideTrackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.HideTrackCompleted(this, new HideTrackCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void HideTrackAsync(HideTrackRequest req) {
            this.HideTrackAsync(req, null);
        }
        
        public void HideTrackAsync(HideTrackRequest req, object userState) {
            if ((this.onBeginHideTrackDelegate == null)) {
                this.onBeginHideTrackDelegate = new BeginOperationDelegate(this.OnBeginHideTrack);
            }
            if ((this.onEndHideTrackDelegate == null)) {
                this.onEndHideTrackDelegate = new EndOperationDelegate(this.OnEndHideTrack);
            }
            if ((this.onHideTrackCompletedDelegate == null)) {
                this.onHideTrackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnHideTrackCompleted);
            }
            base.InvokeAsync(this.onBeginHideTrackDelegate, new object[] {
                        req}, this.onEndHideTrackDelegate, this.onHideTrackCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginHasTrack(HasTrackRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginHasTrack(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        HasTrackResponse TrackPortalSoap.EndHasTrack(System.IAsyncResult result) {
            return base.Channel.EndHasTrack(result);
        }
        
        private System.IAsyncResult OnBeginHasTrack(object[] inValues, System.AsyncCallback callback, object asyncState) {
            HasTrackRequest req = ((HasTrackRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginHasTrack(req, callback, asyncState);
        }
        
        private object[] OnEndHasTrack(System.IAsyncResult result) {
            HasTrackResponse retVal = ((TrackPortalSoap)(this)).EndHasTrack(result);
            return new object[] {
                    retVal};
        }
        
        private void OnHasTrackCompleted(object state) {
            if ((this.HasTrackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.HasTrackCompleted(this, new HasTrackCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void HasTrackAsync(HasTrackRequest req) {
            this.HasTrackAsync(req, null);
        }
        
        public void HasTrackAsync(HasTrackRequest req, object userState) {
            if ((this.onBeginHasTrackDelegate == null)) {
                this.onBeginHasTrackDelegate = new BeginOperationDelegate(this.OnBeginHasTrack);
            }
            if ((this.onEndHasTrackDelegate == null)) {
                this.onEndHasTrackDelegate = new EndOperationDelegate(this.OnEndHasTrack);
            }
            if ((this.onHasTrackCompletedDelegate == null)) {
                this.onHasTrackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnHasTrackCompleted);
            }
            base.InvokeAsync(this.onBeginHasTrackDelegate, new object[] {
                        req}, this.onEndHasTrackDelegate, this.onHasTrackCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginGetTrack(GetTrackRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTrack(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTrackResponse TrackPortalSoap.EndGetTrack(System.IAsyncResult result) {
            return base.Channel.EndGetTrack(result);
        }
        
        private System.IAsyncResult OnBeginGetTrack(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTrackRequest req = ((GetTrackRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginGetTrack(req, callback, asyncState);
        }
        
        private object[] OnEndGetTrack(System.IAsyncResult result) {
            GetTrackResponse retVal = ((TrackPortalSoap)(this)).EndGetTrack(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTrackCompleted(object state) {
            if ((this.GetTrackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTrackCompleted(this, new GetTrackCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTrackAsync(GetTrackRequest req) {
            this.GetTrackAsync(req, null);
        }
        
        public void GetTrackAsync(GetTrackRequest req, object userState) {
            if ((this.onBeginGetTrackDelegate == null)) {
                this.onBeginGetTrackDelegate = new BeginOperationDelegate(this.OnBeginGetTrack);
            }
            if ((this.onEndGetTrackDelegate == null)) {
                this.onEndGetTrackDelegate = new EndOperationDelegate(this.OnEndGetTrack);
            }
            if ((this.onGetTrackCompletedDelegate == null)) {
                this.onGetTrackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTrackCompleted);
            }
            base.InvokeAsync(this.onBeginGetTrackDelegate, new object[] {
                        req}, this.onEndGetTrackDelegate, this.onGetTrackCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginGetTrackData(GetTrackDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetTrackData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTrackDataResponse TrackPortalSoap.EndGetTrackData(System.IAsyncResult result) {
            return base.Channel.EndGetTrackData(result);
        }
        
        private System.IAsyncResult OnBeginGetTrackData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetTrackDataRequest req = ((GetTrackDataRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginGetTrackData(req, callback, asyncState);
        }
        
        private object[] OnEndGetTrackData(System.IAsyncResult result) {
            GetTrackDataResponse retVal = ((TrackPortalSoap)(this)).EndGetTrackData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetTrackDataCompleted(object state) {
            if ((this.GetTrackDataCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetTrackDataCompleted(this, new GetTrackDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetTrackDataAsync(GetTrackDataRequest req) {
            this.GetTrackDataAsync(req, null);
        }
        
        public void GetTrackDataAsync(GetTrackDataRequest req, object userState) {
            if ((this.onBeginGetTrackDataDelegate == null)) {
                this.onBeginGetTrackDataDelegate = new BeginOperationDelegate(this.OnBeginGetTrackData);
            }
            if ((this.onEndGetTrackDataDelegate == null)) {
                this.onEndGetTrackDataDelegate = new EndOperationDelegate(this.OnEndGetTrackData);
            }
            if ((this.onGetTrackDataCompletedDelegate == null)) {
                this.onGetTrackDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetTrackDataCompleted);
            }
            base.InvokeAsync(this.onBeginGetTrackDataDelegate, new object[] {
                        req}, this.onEndGetTrackDataDelegate, this.onGetTrackDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginGetCountry(GetCountryRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCountry(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCountryResponse TrackPortalSoap.EndGetCountry(System.IAsyncResult result) {
            return base.Channel.EndGetCountry(result);
        }
        
        private System.IAsyncResult OnBeginGetCountry(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCountryRequest req = ((GetCountryRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginGetCountry(req, callback, asyncState);
        }
        
        private object[] OnEndGetCountry(System.IAsyncResult result) {
            GetCountryResponse retVal = ((TrackPortalSoap)(this)).EndGetCountry(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCountryCompleted(object state) {
            if ((this.GetCountryCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCountryCompleted(this, new GetCountryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCountryAsync(GetCountryRequest req) {
            this.GetCountryAsync(req, null);
        }
        
        public void GetCountryAsync(GetCountryRequest req, object userState) {
            if ((this.onBeginGetCountryDelegate == null)) {
                this.onBeginGetCountryDelegate = new BeginOperationDelegate(this.OnBeginGetCountry);
            }
            if ((this.onEndGetCountryDelegate == null)) {
                this.onEndGetCountryDelegate = new EndOperationDelegate(this.OnEndGetCountry);
            }
            if ((this.onGetCountryCompletedDelegate == null)) {
                this.onGetCountryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCountryCompleted);
            }
            base.InvokeAsync(this.onBeginGetCountryDelegate, new object[] {
                        req}, this.onEndGetCountryDelegate, this.onGetCountryCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginGetCountries(GetCountriesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCountries(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCountriesResponse TrackPortalSoap.EndGetCountries(System.IAsyncResult result) {
            return base.Channel.EndGetCountries(result);
        }
        
        private System.IAsyncResult OnBeginGetCountries(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCountriesRequest req = ((GetCountriesRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginGetCountries(req, callback, asyncState);
        }
        
        private object[] OnEndGetCountries(System.IAsyncResult result) {
            GetCountriesResponse retVal = ((TrackPortalSoap)(this)).EndGetCountries(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCountriesCompleted(object state) {
            if ((this.GetCountriesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCountriesCompleted(this, new GetCountriesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCountriesAsync(GetCountriesRequest req) {
            this.GetCountriesAsync(req, null);
        }
        
        public void GetCountriesAsync(GetCountriesRequest req, object userState) {
            if ((this.onBeginGetCountriesDelegate == null)) {
                this.onBeginGetCountriesDelegate = new BeginOperationDelegate(this.OnBeginGetCountries);
            }
            if ((this.onEndGetCountriesDelegate == null)) {
                this.onEndGetCountriesDelegate = new EndOperationDelegate(this.OnEndGetCountries);
            }
            if ((this.onGetCountriesCompletedDelegate == null)) {
                this.onGetCountriesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCountriesCompleted);
            }
            base.InvokeAsync(this.onBeginGetCountriesDelegate, new object[] {
                        req}, this.onEndGetCountriesDelegate, this.onGetCountriesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrackPortalSoap.BeginRecalculateCourse(RecalculateCourseRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRecalculateCourse(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecalculateCourseResponse TrackPortalSoap.EndRecalculateCourse(System.IAsyncResult result) {
            return base.Channel.EndRecalculateCourse(result);
        }
        
        private System.IAsyncResult OnBeginRecalculateCourse(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RecalculateCourseRequest req = ((RecalculateCourseRequest)(inValues[0]));
            return ((TrackPortalSoap)(this)).BeginRecalculateCourse(req, callback, asyncState);
        }
        
        private object[] OnEndRecalculateCourse(System.IAsyncResult result) {
            RecalculateCourseResponse retVal = ((TrackPortalSoap)(this)).EndRecalculateCourse(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRecalculateCourseCompleted(object state) {
            if ((this.RecalculateCourseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RecalculateCourseCompleted(this, new RecalculateCourseCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RecalculateCourseAsync(RecalculateCourseRequest req) {
            this.RecalculateCourseAsync(req, null);
        }
        
        public void RecalculateCourseAsync(RecalculateCourseRequest req, object userState) {
            if ((this.onBeginRecalculateCourseDelegate == null)) {
                this.onBeginRecalculateCourseDelegate = new BeginOperationDelegate(this.OnBeginRecalculateCourse);
            }
            if ((this.onEndRecalculateCourseDelegate == null)) {
                this.onEndRecalculateCourseDelegate = new EndOperationDelegate(this.OnEndRecalculateCourse);
            }
            if ((this.onRecalculateCourseCompletedDelegate == null)) {
                this.onRecalculateCourseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRecalculateCourseCompleted);
            }
            base.InvokeAsync(this.onBeginRecalculateCourseDelegate, new object[] {
                        req}, this.onEndRecalculateCourseDelegate, this.onRecalculateCourseCompletedDelegate, userState);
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
        
        protected override TrackPortalSoap CreateChannel() {
            return new TrackPortalSoapClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.TrackPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.TrackPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://tracks.example/portal2/trackportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return TrackPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.TrackPortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return TrackPortalSoapClient.GetEndpointAddress(EndpointConfiguration.TrackPortalSoap);
        }
        
        private class TrackPortalSoapClientChannel : ChannelBase<TrackPortalSoap>, TrackPortalSoap {
            
            public TrackPortalSoapClientChannel(System.ServiceModel.ClientBase<TrackPortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetTracks(GetTracksRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTracks", _args, callback, asyncState);
                return _result;
            }
            
            public GetTracksResponse EndGetTracks(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTracksResponse _result = ((GetTracksResponse)(base.EndInvoke("GetTracks", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTracksUpdate(GetTracksUpdateRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTracksUpdate", _args, callback, asyncState);
                return _result;
            }
            
            public GetTracksUpdateResponse EndGetTracksUpdate(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTracksUpdateResponse _result = ((GetTracksUpdateResponse)(base.EndInvoke("GetTracksUpdate", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSearchTracks(SearchTracksRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SearchTracks", _args, callback, asyncState);
                return _result;
            }
            
            public SearchTracksResponse EndSearchTracks(System.IAsyncResult result) {
                object[] _args = new object[0];
                SearchTracksResponse _result = ((SearchTracksResponse)(base.EndInvoke("SearchTracks", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetMyTracks(GetMyTracksRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetMyTracks", _args, callback, asyncState);
                return _result;
            }
            
            public GetMyTracksResponse EndGetMyTracks(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetMyTracksResponse _result = ((GetMyTracksResponse)(base.EndInvoke("GetMyTracks", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginUploadTrack(UploadTrackRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UploadTrack", _args, callback, asyncState);
                return _result;
            }
            
            public UploadTrackResponse EndUploadTrack(System.IAsyncResult result) {
                object[] _args = new object[0];
                UploadTrackResponse _result = ((UploadTrackResponse)(base.EndInvoke("UploadTrack", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginHideTrack(HideTrackRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("HideTrack", _args, callback, asyncState);
                return _result;
            }
            
            public HideTrackResponse EndHideTrack(System.IAsyncResult result) {
                object[] _args = new object[0];
                HideTrackResponse _result = ((HideTrackResponse)(base.EndInvoke("HideTrack", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginHasTrack(HasTrackRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("HasTrack", _args, callback, asyncState);
                return _result;
            }
            
            public HasTrackResponse EndHasTrack(System.IAsyncResult result) {
                object[] _args = new object[0];
                HasTrackResponse _result = ((HasTrackResponse)(base.EndInvoke("HasTrack", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTrack(GetTrackRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTrack", _args, callback, asyncState);
                return _result;
            }
            
            public GetTrackResponse EndGetTrack(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTrackResponse _result = ((GetTrackResponse)(base.EndInvoke("GetTrack", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetTrackData(GetTrackDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetTrackData", _args, callback, asyncState);
                return _result;
            }
            
            public GetTrackDataResponse EndGetTrackData(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetTrackDataResponse _result = ((GetTrackDataResponse)(base.EndInvoke("GetTrackData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCountry(GetCountryRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetCountry", _args, callback, asyncState);
                return _result;
            }
            
            public GetCountryResponse EndGetCountry(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetCountryResponse _result = ((GetCountryResponse)(base.EndInvoke("GetCountry", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCountries(GetCountriesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetCountries", _args, callback, asyncState);
                return _result;
            }
            
            public GetCountriesResponse EndGetCountries(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetCountriesResponse _result = ((GetCountriesResponse)(base.EndInvoke("GetCountries", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginRecalculateCourse(RecalculateCourseRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("RecalculateCourse", _args, callback, asyncState);
                return _result;
            }
            
            public RecalculateCourseResponse EndRecalculateCourse(System.IAsyncResult result) {
                object[] _args = new object[0];
                RecalculateCourseResponse _result = ((RecalculateCourseResponse)(base.EndInvoke("RecalculateCourse", _args, result)));
                return _result;
            }
        }
        
        public enum EndpointConfiguration {
            
            TrackPortalSoap,
        }
    }
}
