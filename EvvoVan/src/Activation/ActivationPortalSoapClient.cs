namespace EvvoVan.Activation {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActivationPortalSoapClient : System.ServiceModel.ClientBase<ActivationPortalSoap>, ActivationPortalSoap {
        
        private BeginOperationDelegate onBeginActivateSoftwareDelegate;
        
        private EndOperationDelegate onEndActivateSoftwareDelegate;
        
        private System.Threading.SendOrPostCallback onActivateSoftwareCompletedDelegate;
        
        private BeginOperationDelegate onBeginExtendLicenseDelegate;
        
        private EndOperationDelegate onEndExtendLicenseDelegate;
        
        private System.Threading.SendOrPostCallback onExtendLicenseCompletedDelegate;
        
        private BeginOperationDelegate onBeginActivateDemoDelegate;
        
        private EndOperationDelegate onEndActivateDemoDelegate;
        
        private System.Threading.SendOrPostCallback onActivateDemoCompletedDelegate;
        
        private BeginOperationDelegate onBeginExtendDemoDelegate;
        
        private EndOperationDelegate onEndExtendDemoDelegate;
        
        private System.Threading.SendOrPostCallback onExtendDemoCompletedDelegate;
        
        private BeginOperationDelegate onBeginCheckSerialNumberDelegate;
        
        private EndOperationDelegate onEndCheckSerialNumberDelegate;
        
        private System.Threading.SendOrPostCallback onCheckSerialNumberCompletedDelegate;
        
        private BeginOperationDelegate onBegingetServerTimeDelegate;
        
        private EndOperationDelegate onEndgetServerTimeDelegate;
        
        private System.Threading.SendOrPostCallback ongetServerTimeCompletedDelegate;
        
        private BeginOperationDelegate onBeginRegisterDevicesDelegate;
        
        private EndOperationDelegate onEndRegisterDevicesDelegate;
        
        private System.Threading.SendOrPostCallback onRegisterDevicesCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public ActivationPortalSoapClient() : 
                base(ActivationPortalSoapClient.GetDefaultBinding(), ActivationPortalSoapClient.GetDefaultEndpointAddress()) {
        }
        
        public ActivationPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(ActivationPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), ActivationPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        public ActivationPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ActivationPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public ActivationPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ActivationPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        public ActivationPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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
        
        public event System.EventHandler<ActivateSoftwareCompletedEventArgs> ActivateSoftwareCompleted;
        
        public event System.EventHandler<ExtendLicenseCompletedEventArgs> ExtendLicenseCompleted;
        
        public event System.EventHandler<ActivateDemoCompletedEventArgs> ActivateDemoCompleted;
        
        public event System.EventHandler<ExtendDemoCompletedEventArgs> ExtendDemoCompleted;
        
        public event System.EventHandler<CheckSerialNumberCompletedEventArgs> CheckSerialNumberCompleted;
        
        public event System.EventHandler<getServerTimeCompletedEventArgs> getServerTimeCompleted;
        
        public event System.EventHandler<RegisterDevicesCompletedEventArgs> RegisterDevicesCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ActivationPortalSoap.BeginActivateSoftware(ActivateSoftwareRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginActivateSoftware(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateSoftwareResponse ActivationPortalSoap.EndActivateSoftware(System.IAsyncResult result) {
            return base.Channel.EndActivateSoftware(result);
        }
        
        private System.IAsyncResult OnBeginActivateSoftware(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ActivateSoftwareRequest req = ((ActivateSoftwareRequest)(inValues[0]));
            return ((ActivationPortalSoap)(this)).BeginActivateSoftware(req, callback, asyncState);
        }
        
        private object[] OnEndActivateSoftware(System.IAsyncResult result) {
            ActivateSoftwareResponse retVal = ((ActivationPortalSoap)(this)).EndActivateSoftware(result);
            return new object[] {
                    retVal};
        }
        
        private void OnActivateSoftwareCompleted(object state) {
            if ((this.ActivateSoftwareCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ActivateSoftwareCompleted(this, new ActivateSoftwareCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ActivateSoftwareAsync(ActivateSoftwareRequest req) {
            this.ActivateSoftwareAsync(req, null);
        }
        
        public void ActivateSoftwareAsync(ActivateSoftwareRequest req, object userState) {
            if ((this.onBeginActivateSoftwareDelegate == null)) {
                this.onBeginActivateSoftwareDelegate = new BeginOperationDelegate(this.OnBeginActivateSoftware);
            }
            if ((this.onEndActivateSoftwareDelegate == null)) {
                this.onEndActivateSoftwareDelegate = new EndOperationDelegate(this.OnEndActivateSoftware);
            }
            if ((this.onActivateSoftwareCompletedDelegate == null)) {
                this.onActivateSoftwareCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnActivateSoftwareCompleted);
            }
            base.InvokeAsync(this.onBeginActivateSoftwareDelegate, new object[] {
                        req}, this.onEndActivateSoftwareDelegate, this.onActivateSoftwareCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ActivationPortalSoap.BeginExtendLicense(ExtendLicenseRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExtendLicense(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ExtendLicenseResponse ActivationPortalSoap.EndExtendLicense(System.IAsyncResult result) {
            return base.Channel.EndExtendLicense(result);
        }
        
        private System.IAsyncResult OnBeginExtendLicense(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ExtendLicenseRequest req = ((ExtendLicenseRequest)(inValues[0]));
            return ((ActivationPortalSoap)(this)).BeginExtendLicense(req, callback, asyncState);
        }
        
        private object[] OnEndExtendLicense(System.IAsyncResult result) {
            ExtendLicenseResponse retVal = ((ActivationPortalSoap)(this)).EndExtendLicense(result);
            return new object[] {
                    retVal};
        }
        
        private void OnExtendLicenseCompleted(object state) {
            if ((this.ExtendLicenseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ExtendLicenseCompleted(this, new ExtendLicenseCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExtendLicenseAsync(ExtendLicenseRequest req) {
            this.ExtendLicenseAsync(req, null);
        }
        
        public void ExtendLicenseAsync(ExtendLicenseRequest req, object userState) {
            if ((this.onBeginExtendLicenseDelegate == null)) {
                this.onBeginExtendLicenseDelegate = new BeginOperationDelegate(this.OnBeginExtendLicense);
            }
            if ((this.onEndExtendLicenseDelegate == null)) {
                this.onEndExtendLicenseDelegate = new EndOperationDelegate(this.OnEndExtendLicense);
            }
            if ((this.onExtendLicenseCompletedDelegate == null)) {
                this.onExtendLicenseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExtendLicenseCompleted);
            }
            base.InvokeAsync(this.onBeginExtendLicenseDelegate, new object[] {
                        req}, this.onEndExtendLicenseDelegate, this.onExtendLicenseCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ActivationPortalSoap.BeginActivateDemo(ActivateDemoRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginActivateDemo(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateDemoResponse ActivationPortalSoap.EndActivateDemo(System.IAsyncResult result) {
            return base.Channel.EndActivateDemo(result);
        }
        
        private System.IAsyncResult OnBeginActivateDemo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ActivateDemoRequest req = ((ActivateDemoRequest)(inValues[0]));
            return ((ActivationPortalSoap)(this)).BeginActivateDemo(req, callback, asyncState);
        }
        
        private object[] OnEndActivateDemo(System.IAsyncResult result) {
            ActivateDemoResponse retVal = ((ActivationPortalSoap)(this)).EndActivateDemo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnActivateDemoCompleted(object state) {
            if ((this.ActivateDemoCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ActivateDemoCompleted(this, new ActivateDemoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ActivateDemoAsync(ActivateDemoRequest req) {
            this.ActivateDemoAsync(req, null);
        }
        
        public void ActivateDemoAsync(ActivateDemoRequest req, object userState) {
            if ((this.onBeginActivateDemoDelegate == null)) {
                this.onBeginActivateDemoDelegate = new BeginOperationDelegate(this.OnBeginActivateDemo);
            }
            if ((this.onEndActivateDemoDelegate == null)) {
                this.onEndActivateDemoDelegate = new EndOperationDelegate(this.OnEndActivateDemo);
            }
            if ((this.onActivateDemoCompletedDelegate == null)) {
                this.onActivateDemoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnActivateDemoCompleted);
            }
            base.InvokeAsync(this.onBeginActivateDemoDelegate, new object[] {
                        req}, this.onEndActivateDemoDelegate, this.onActivateDemoCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ActivationPortalSoap.BeginExtendDemo(ExtendDemoRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExtendDemo(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ExtendDemoResponse ActivationPortalSoap.EndExtendDemo(System.IAsyncResult result) {
            return base.Channel.EndExtendDemo(result);
        }
        
        private System.IAsyncResult OnBeginExtendDemo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ExtendDemoRequest req = ((ExtendDemoRequest)(inValues[0]));
            return ((ActivationPortalSoap)(this)).BeginExtendDemo(req, callback, asyncState);
        }
        
        private object[] OnEndExtendDemo(System.IAsyncResult result) {
            ExtendDemoResponse retVal = ((ActivationPortalSoap)(this)).EndExtendDemo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnExtendDemoCompleted(object state) {
            if ((this.ExtendDemoCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ExtendDemoCompleted(this, new ExtendDemoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExtendDemoAsync(ExtendDemoRequest req) {
            this.ExtendDemoAsync(req, null);
        }
        
        public void ExtendDemoAsync(ExtendDemoRequest req, object userState) {
            if ((this.onBeginExtendDemoDelegate == null)) {
                this.onBeginExtendDemoDelegate = new BeginOperationDelegate(this.OnBeginExtendDemo);
            }
            if ((this.onEndExtendDemoDelegate == null)) {
                this.onEndExtendDemoDelegate = new EndOperationDelegate(this.OnEndExtendDemo);
            }
            if ((this.onExtendDemoCompletedDelegate == null)) {
                this.onExtendDemoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExtendDemoCompleted);
            }
            base.InvokeAsync(this.onBeginExtendDemoDelegate, new object[] {
                        req}, this.onEndExtendDemoDelegate, this.onExtendDemoCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ActivationPortalSoap.BeginCheckSerialNumber(CheckSerialNumberRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckSerialNumber(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckSerialNumberResponse ActivationPortalSoap.EndCheckSerialNumber(System.IAsyncResult result) {
            return base.Channel.EndCheckSerialNumber(result);
        }
        
        private System.IAsyncResult OnBeginCheckSerialNumber(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CheckSerialNumberRequest req = ((CheckSerialNumberRequest)(inValues[0]));
            return ((ActivationPortalSoap)(this)).BeginCheckSerialNumber(req, callback, asyncState);
        }
        
        private object[] OnEndCheckSerialNumber(System.IAsyncResult result) {
            CheckSerialNumberResponse retVal = ((ActivationPortalSoap)(this)).EndCheckSerialNumber(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCheckSerialNumberCompleted(object state) {
            if ((this.CheckSerialNumberCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CheckSerialNumberCompleted(this, new CheckSerialNumberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CheckSerialNumberAsync(CheckSerialNumberRequest req) {
            this.CheckSerialNumberAsync(req, null);
        }
        
        public void CheckSerialNumberAsync(CheckSerialNumberRequest req, object userState) {
            if ((this.onBeginCheckSerialNumberDelegate == null)) {
                this.onBeginCheckSerialNumberDelegate = new BeginOperationDelegate(this.OnBeginCheckSerialNumber);
            }
            if ((this.onEndCheckSerialNumberDelegate == null)) {
                this.onEndCheckSerialNumberDelegate = new EndOperationDelegate(this.OnEndCheckSerialNumber);
            }
            if ((this.onCheckSerialNumberCompletedDelegate == null)) {
                this.onCheckSerialNumberCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckSerialNumberCompleted);
            }
            base.InvokeAsync(this.onBeginCheckSerialNumberDelegate, new object[] {
                        req}, this.onEndCheckSerialNumberDelegate, this.onCheckSerialNumberCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ActivationPortalSoap.BegingetServerTime(GetServerTimeRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetServerTime(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetServerTimeResponse ActivationPortalSoap.EndgetServerTime(System.IAsyncResult result) {
            return base.Channel.EndgetServerTime(result);
        }
        
        private System.IAsyncResult OnBegingetServerTime(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetServerTimeRequest req = ((GetServerTimeRequest)(inValues[0]));
            return ((ActivationPortalSoap)(this)).BegingetServerTime(req, callback, asyncState);
        }
        
        private object[] OnEndgetServerTime(System.IAsyncResult result) {
            GetServerTimeResponse retVal = ((ActivationPortalSoap)(this)).EndgetServerTime(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetServerTimeCompleted(object state) {
            if ((this.getServerTimeCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getServerTimeCompleted(this, new getServerTimeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getServerTimeAsync(GetServerTimeRequest req) {
            this.getServerTimeAsync(req, null);
        }
        
        public void getServerTimeAsync(GetServerTimeRequest req, object userState) {
            if ((this.onBegingetServerTimeDelegate == null)) {
                this.onBegingetServerTimeDelegate = new BeginOperationDelegate(this.OnBegingetServerTime);
            }
            if ((this.onEndgetServerTimeDelegate == null)) {
                this.onEndgetServerTimeDelegate = new EndOperationDelegate(this.OnEndgetServerTime);
            }
            if ((this.ongetServerTimeCompletedDelegate == null)) {
                this.ongetServerTimeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetServerTimeCompleted);
            }
            base.InvokeAsync(this.onBegingetServerTimeDelegate, new object[] {
                        req}, this.onEndgetServerTimeDelegate, this.ongetServerTimeCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ActivationPortalSoap.BeginRegisterDevices(RegisterDevicesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRegisterDevices(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterDevicesResponse ActivationPortalSoap.EndRegisterDevices(System.IAsyncResult result) {
            return base.Channel.EndRegisterDevices(result);
        }
        
        private System.IAsyncResult OnBeginRegisterDevices(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RegisterDevicesRequest req = ((RegisterDevicesRequest)(inValues[0]));
            return ((ActivationPortalSoap)(this)).BeginRegisterDevices(req, callback, asyncState);
        }
        
        private object[] OnEndRegisterDevices(System.IAsyncResult result) {
            RegisterDevicesResponse retVal = ((ActivationPortalSoap)(this)).EndRegisterDevices(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRegisterDevicesCompleted(object state) {
            if ((this.RegisterDevicesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RegisterDevicesCompleted(this, new RegisterDevicesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RegisterDevicesAsync(RegisterDevicesRequest req) {
            this.RegisterDevicesAsync(req, null);
        }
        
        public void RegisterDevicesAsync(RegisterDevicesRequest req, object userState) {
            if ((this.onBeginRegisterDevicesDelegate == null)) {
                this.onBeginRegisterDevicesDelegate = new BeginOperationDelegate(this.OnBeginRegisterDevices);
            }
            if ((this.onEndRegisterDevicesDelegate == null)) {
                this.onEndRegisterDevicesDelegate = new EndOperationDelegate(this.OnEndRegisterDevices);
            }
            if ((this.onRegisterDevicesCompletedDelegate == null)) {
                this.onRegisterDevicesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRegisterDevicesCompleted);
            }
            base.InvokeAsync(this.onBeginRegisterDevicesDelegate, new object[] {
                        req}, this.onEndRegisterDevicesDelegate, this.onRegisterDevicesCompletedDelegate, userState);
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
        
        protected override ActivationPortalSoap CreateChannel() {
            return new ActivationPortalSoapClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ActivationPortalSoap)) {
                System.ServiceModel.BasicHttpBinding binding = new System.ServiceModel.BasicHttpBinding();
                binding.MaxBufferSize = int.MaxValue;
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return binding;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ActivationPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://licensing.example/service/activationPortal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return ActivationPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.ActivationPortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return ActivationPortalSoapClient.GetEndpointAddress(EndpointConfiguration.ActivationPortalSoap);
        }
        
        private class ActivationPortalSoapClientChannel : ChannelBase<ActivationPortalSoap>, ActivationPortalSoap {
            
            public ActivationPortalSoapClientChannel(System.ServiceModel.ClientBase<ActivationPortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginActivateSoftware(ActivateSoftwareRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("ActivateSoftware", _args, callback, asyncState);
                return _result;
            }
            
            public ActivateSoftwareResponse EndActivateSoftware(System.IAsyncResult result) {
                object[] _args = new object[0];
                ActivateSoftwareResponse _result = ((ActivateSoftwareResponse)(base.EndInvoke("ActivateSoftware", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginExtendLicense(ExtendLicenseRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("ExtendLicense", _args, callback, asyncState);
                return _result;
            }
            
            public ExtendLicenseResponse EndExtendLicense(System.IAsyncResult result) {
                object[] _args = new object[0];
                ExtendLicenseResponse _result = ((ExtendLicenseResponse)(base.EndInvoke("ExtendLicense", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginActivateDemo(ActivateDemoRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("ActivateDemo", _args, callback, asyncState);
                return _result;
            }
            
            public ActivateDemoResponse EndActivateDemo(System.IAsyncResult result) {
                object[] _args = new object[0];
                ActivateDemoResponse _result = ((ActivateDemoResponse)(base.EndInvoke("ActivateDemo", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginExtendDemo(ExtendDemoRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("ExtendDemo", _args, callback, asyncState);
                return _result;
            }
            
            public ExtendDemoResponse EndExtendDemo(System.IAsyncResult result) {
                object[] _args = new object[0];
                ExtendDemoResponse _result = ((ExtendDemoResponse)(base.EndInvoke("ExtendDemo", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginCheckSerialNumber(CheckSerialNumberRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("CheckSerialNumber", _args, callback, asyncState);
                return _result;
            }
            
            public CheckSerialNumberResponse EndCheckSerialNumber(System.IAsyncResult result) {
                object[] _args = new object[0];
                CheckSerialNumberResponse _result = ((CheckSerialNumberResponse)(base.EndInvoke("CheckSerialNumber", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BegingetServerTime(GetServerTimeRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("getServerTime", _args, callback, asyncState);
                return _result;
            }
            
            public GetServerTimeResponse EndgetServerTime(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetServerTimeResponse _result = ((GetServerTimeResponse)(base.EndInvoke("getServerTime", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginRegisterDevices(RegisterDevicesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("RegisterDevices", _args, callback, asyncState);
                return _result;
            }
            
            public RegisterDevicesResponse EndRegisterDevices(System.IAsyncResult result) {
                object[] _args = new object[0];
                RegisterDevicesResponse _result = ((RegisterDevicesResponse)(base.EndInvoke("RegisterDevices", _args, result)));
                return _result;
            }
        }
        
        public enum EndpointConfiguration {
            
            ActivationPortalSoap,
        }
    }
}
