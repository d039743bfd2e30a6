namespace EvvoVan.RaceData {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RaceDataPortalSoapClient : System.ServiceModel.ClientBase<RaceDataPortalSoap>, RaceDataPortalSoap {
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate onBeginGetRaceDataDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate onEndGetRaceDataDelegate;
        
        private System.Threading.SendOrPostCallback onGetRaceDataCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate onBeginGetRaceRecorderDataDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate onEndGetRaceRecorderDataDelegate;
        
        private System.Threading.SendOrPostCallback onGetRaceRecorderDataCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate onBeginGetRacesDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate onEndGetRacesDelegate;
        
        private System.Threading.SendOrPostCallback onGetRacesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate onBeginGetPossibleBotsDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate onEndGetPossibleBotsDelegate;
        
        private System.Threading.SendOrPostCallback onGetPossibleBotsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate onBeginGetRecorderFileDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate onEndGetRecorderFileDelegate;
        
        private System.Threading.SendOrPostCallback onGetRecorderFileCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public RaceDataPortalSoapClient() : 
                base(RaceDataPortalSoapClient.GetDefaultBinding(), RaceDataPortalSoapClient.GetDefaultEndpointAddress()) {
        }
        
        public RaceDataPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(RaceDataPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), RaceDataPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        public RaceDataPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(RaceDataPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public RaceDataPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(RaceDataPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        public RaceDataPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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
        
        public event System.EventHandler<GetRaceDataCompletedEventArgs> GetRaceDataCompleted;
        
        public event System.EventHandler<GetRaceRecorderDataCompletedEventArgs> GetRaceRecorderDataCompleted;
        
        public event System.EventHandler<GetRacesCompletedEventArgs> GetRacesCompleted;
        
        public event System.EventHandler<GetPossibleBotsCompletedEventArgs> GetPossibleBotsCompleted;
        
        public event System.EventHandler<GetRecorderFileCompletedEventArgs> GetRecorderFileCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RaceDataPortalSoap.BeginGetRaceData(GetRaceDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRaceData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRaceDataResponse RaceDataPortalSoap.EndGetRaceData(System.IAsyncResult result) {
            return base.Channel.EndGetRaceData(result);
        }
        
        private System.IAsyncResult OnBeginGetRaceData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRaceDataRequest req_indexer = ((GetRaceDataRequest)(inValues[0]));
            return ((RaceDataPortalSoap)(this)).BeginGetRaceData(req_indexer, callback, asyncState);
        }
        
        private object[] OnEndGetRaceData(System.IAsyncResult result) {
            GetRaceDataResponse retVal = ((RaceDataPortalSoap)(this)).EndGetRaceData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRaceDataCompleted(object state) {
            if ((this.GetRaceDataCompleted != null)) {
                System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRaceDataCompleted(this, new GetRaceDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRaceDataAsync(GetRaceDataRequest req) {
            this.GetRaceDataAsync(req, null);
        }
        
        public void GetRaceDataAsync(GetRaceDataRequest req, object userState) {
            if ((this.onBeginGetRaceDataDelegate == null)) {
                this.onBeginGetRaceDataDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate(this.OnBeginGetRaceData);
            }
            if ((this.onEndGetRaceDataDelegate == null)) {
                this.onEndGetRaceDataDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate(this.OnEndGetRaceData);
            }
            if ((this.onGetRaceDataCompletedDelegate == null)) {
                this.onGetRaceDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRaceDataCompleted);
            }
            base.InvokeAsync(this.onBeginGetRaceDataDelegate, new object[] {
                        req}, this.onEndGetRaceDataDelegate, this.onGetRaceDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RaceDataPortalSoap.BeginGetRaceRecorderData(GetRaceRecorderDataRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRaceRecorderData(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRaceRecorderDataResponse RaceDataPortalSoap.EndGetRaceRecorderData(System.IAsyncResult result) {
            return base.Channel.EndGetRaceRecorderData(result);
        }
        
        private System.IAsyncResult OnBeginGetRaceRecorderData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRaceRecorderDataRequest req_indexer = ((GetRaceRecorderDataRequest)(inValues[0]));
            return ((RaceDataPortalSoap)(this)).BeginGetRaceRecorderData(req_indexer, callback, asyncState);
        }
        
        private object[] OnEndGetRaceRecorderData(System.IAsyncResult result) {
            GetRaceRecorderDataResponse retVal = ((RaceDataPortalSoap)(this)).EndGetRaceRecorderData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRaceRecorderDataCompleted(object state) {
            if ((this.GetRaceRecorderDataCompleted != null)) {
                System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRaceRecorderDataCompleted(this, new GetRaceRecorderDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRaceRecorderDataAsync(GetRaceRecorderDataRequest req) {
            this.GetRaceRecorderDataAsync(req, null);
        }
        
        public void GetRaceRecorderDataAsync(GetRaceRecorderDataRequest req, object userState) {
            if ((this.onBeginGetRaceRecorderDataDelegate == null)) {
                this.onBeginGetRaceRecorderDataDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate(this.OnBeginGetRaceRecorderData);
            }
            if ((this.onEndGetRaceRecorderDataDelegate == null)) {
                this.onEndGetRaceRecorderDataDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate(this.OnEndGetRaceRecorderData);
            }
            if ((this.onGetRaceRecorderDataCompletedDelegate == null)) {
                this.onGetRaceRecorderDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRaceRecorderDataCompleted);
            }
            base.InvokeAsync(this.onBeginGetRaceRecorderDataDelegate, new object[] {
                        req}, this.onEndGetRaceRecorderDataDelegate, this.onGetRaceRecorderDataCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RaceDataPortalSoap.BeginGetRaces(GetRecordedRacesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRaces(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRecordedRacesResponse RaceDataPortalSoap.EndGetRaces(System.IAsyncResult result) {
            return base.Channel.EndGetRaces(result);
        }
        
        private System.IAsyncResult OnBeginGetRaces(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRecordedRacesRequest req_indexer = ((GetRecordedRacesRequest)(inValues[0]));
            return ((RaceDataPortalSoap)(this)).BeginGetRaces(req_indexer, callback, asyncState);
        }
        
        private object[] OnEndGetRaces(System.IAsyncResult result) {
            GetRecordedRacesResponse retVal = ((RaceDataPortalSoap)(this)).EndGetRaces(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRacesCompleted(object state) {
            if ((this.GetRacesCompleted != null)) {
                System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRacesCompleted(this, new GetRacesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRacesAsync(GetRecordedRacesRequest req) {
            this.GetRacesAsync(req, null);
        }
        
        public void GetRacesAsync(GetRecordedRacesRequest req, object userState) {
            if ((this.onBeginGetRacesDelegate == null)) {
                this.onBeginGetRacesDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate(this.OnBeginGetRaces);
            }
            if ((this.onEndGetRacesDelegate == null)) {
                this.onEndGetRacesDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate(this.OnEndGetRaces);
            }
            if ((this.onGetRacesCompletedDelegate == null)) {
                this.onGetRacesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRacesCompleted);
            }
            base.InvokeAsync(this.onBeginGetRacesDelegate, new object[] {
                        req}, this.onEndGetRacesDelegate, this.onGetRacesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RaceDataPortalSoap.BeginGetPossibleBots(GetPossibleBotsRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPossibleBots(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetPossibleBotsResponse RaceDataPortalSoap.EndGetPossibleBots(System.IAsyncResult result) {
            return base.Channel.EndGetPossibleBots(result);
        }
        
        private System.IAsyncResult OnBeginGetPossibleBots(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetPossibleBotsRequest req_indexer = ((GetPossibleBotsRequest)(inValues[0]));
            return ((RaceDataPortalSoap)(this)).BeginGetPossibleBots(req_indexer, callback, asyncState);
        }
        
        private object[] OnEndGetPossibleBots(System.IAsyncResult result) {
            GetPossibleBotsResponse retVal = ((RaceDataPortalSoap)(this)).EndGetPossibleBots(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetPossibleBotsCompleted(object state) {
            if ((this.GetPossibleBotsCompleted != null)) {
                System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetPossibleBotsCompleted(this, new GetPossibleBotsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetPossibleBotsAsync(GetPossibleBotsRequest req) {
            this.GetPossibleBotsAsync(req, null);
        }
        
        public void GetPossibleBotsAsync(GetPossibleBotsRequest req, object userState) {
            if ((this.onBeginGetPossibleBotsDelegate == null)) {
                this.onBeginGetPossibleBotsDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate(this.OnBeginGetPossibleBots);
            }
            if ((this.onEndGetPossibleBotsDelegate == null)) {
                this.onEndGetPossibleBotsDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate(this.OnEndGetPossibleBots);
            }
            if ((this.onGetPossibleBotsCompletedDelegate == null)) {
                this.onGetPossibleBotsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPossibleBotsCompleted);
            }
            base.InvokeAsync(this.onBeginGetPossibleBotsDelegate, new object[] {
                        req}, this.onEndGetPossibleBotsDelegate, this.onGetPossibleBotsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RaceDataPortalSoap.BeginGetRecorderFile(GetRecorderFileRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRecorderFile(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRecorderFileResponse RaceDataPortalSoap.EndGetRecorderFile(System.IAsyncResult result) {
            return base.Channel.EndGetRecorderFile(result);
        }
        
        private System.IAsyncResult OnBeginGetRecorderFile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetRecorderFileRequest req_indexer = ((GetRecorderFileRequest)(inValues[0]));
            return ((RaceDataPortalSoap)(this)).BeginGetRecorderFile(req_indexer, callback, asyncState);
        }
        
        private object[] OnEndGetRecorderFile(System.IAsyncResult result) {
            GetRecorderFileResponse retVal = ((RaceDataPortalSoap)(this)).EndGetRecorderFile(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRecorderFileCompleted(object state) {
            if ((this.GetRecorderFileCompleted != null)) {
                System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRecorderFileCompleted(this, new GetRecorderFileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRecorderFileAsync(GetRecorderFileRequest req) {
            this.GetRecorderFileAsync(req, null);
        }
        
        public void GetRecorderFileAsync(GetRecorderFileRequest req, object userState) {
            if ((this.onBeginGetRecorderFileDelegate == null)) {
                this.onBeginGetRecorderFileDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate(this.OnBeginGetRecorderFile);
            }
            if ((this.onEndGetRecorderFileDelegate == null)) {
                this.onEndGetRecorderFileDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate(this.OnEndGetRecorderFile);
            }
            if ((this.onGetRecorderFileCompletedDelegate == null)) {
                this.onGetRecorderFileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRecorderFileCompleted);
            }
            base.InvokeAsync(this.onBeginGetRecorderFileDelegate, new object[] {
                        req}, this.onEndGetRecorderFileDelegate, this.onGetRecorderFileCompletedDelegate, userState);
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
                System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate(this.OnEndOpen);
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
                System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RaceDataPortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<RaceDataPortalSoap>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override RaceDataPortalSoap CreateChannel() {
            return new RaceDataPortalSoapClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.RaceDataPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.RaceDataPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://server.example/portal/RaceDataPortal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return RaceDataPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.RaceDataPortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return RaceDataPortalSoapClient.GetEndpointAddress(EndpointConfiguration.RaceDataPortalSoap);
        }
        
        private class RaceDataPortalSoapClientChannel : System.ServiceModel.ClientBase<RaceDataPortalSoap>.ChannelBase<RaceDataPortalSoap>, RaceDataPortalSoap {
            
            public RaceDataPortalSoapClientChannel(System.ServiceModel.ClientBase<RaceDataPortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetRaceData(GetRaceDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetRaceData", _args, callback, asyncState);
                return _result;
            }
            
            public GetRaceDataResponse EndGetRaceData(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetRaceDataResponse _result = ((GetRaceDataResponse)(base.EndInvoke("GetRaceData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetRaceRecorderData(GetRaceRecorderDataRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetRaceRecorderData", _args, callback, asyncState);
                return _result;
            }
            
            public GetRaceRecorderDataResponse EndGetRaceRecorderData(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetRaceRecorderDataResponse _result = ((GetRaceRecorderDataResponse)(base.EndInvoke("GetRaceRecorderData", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetRaces(GetRecordedRacesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetRaces", _args, callback, asyncState);
                return _result;
            }
            
            public GetRecordedRacesResponse EndGetRaces(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetRecordedRacesResponse _result = ((GetRecordedRacesResponse)(base.EndInvoke("GetRaces", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetPossibleBots(GetPossibleBotsRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetPossibleBots", _args, callback, asyncState);
                return _result;
            }
            
            public GetPossibleBotsResponse EndGetPossibleBots(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetPossibleBotsResponse _result = ((GetPossibleBotsResponse)(base.EndInvoke("GetPossibleBots", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetRecorderFile(GetRecorderFileRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetRecorderFile", _args, callback, asyncState);
                return _result;
            }
            
            public GetRecorderFileResponse EndGetRecorderFile(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetRecorderFileResponse _result = ((GetRecorderFileResponse)(base.EndInvoke("GetRecorderFile", _args, result)));
                return _result;
            }
        }
        
        public enum EndpointConfiguration {
            
            RaceDataPortalSoap,
        }
    }
}
