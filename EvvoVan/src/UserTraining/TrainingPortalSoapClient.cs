namespace EvvoVan.UserTraining {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ComponentModel;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TrainingPortalSoapClient : System.ServiceModel.ClientBase<TrainingPortalSoap>, TrainingPortalSoap {
        
        private BeginOperationDelegate onBeginGetUserTrainingsDelegate;
        
        private EndOperationDelegate onEndGetUserTrainingsDelegate;
        
        private System.Threading.SendOrPostCallback onGetUserTrainingsCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetUserTrainingDelegate;
        
        private EndOperationDelegate onEndGetUserTrainingDelegate;
        
        private System.Threading.SendOrPostCallback onGetUserTrainingCompletedDelegate;
        
        private BeginOperationDelegate onBeginSendUserTrainingDelegate;
        
        private EndOperationDelegate onEndSendUserTrainingDelegate;
        
        private System.Threading.SendOrPostCallback onSendUserTrainingCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public TrainingPortalSoapClient() : 
                base(TrainingPortalSoapClient.GetDefaultBinding(), TrainingPortalSoapClient.GetDefaultEndpointAddress()) {
        }
        
        public TrainingPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(TrainingPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), TrainingPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        public TrainingPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(TrainingPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public TrainingPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(TrainingPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        public TrainingPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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
                    throw new System.InvalidOperationException("Der CookieContainer kann nicht festgelegt werden. Stellen Sie sicher, dass die " +
                            "Bindung ein HttpCookieContainerBindingElement enthält.");
                }
            }
        }
        
        public event System.EventHandler<GetUserTrainingsCompletedEventArgs> GetUserTrainingsCompleted;
        
        public event System.EventHandler<GetUserTrainingCompletedEventArgs> GetUserTrainingCompleted;
        
        public event System.EventHandler<SendUserTrainingCompletedEventArgs> SendUserTrainingCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrainingPortalSoap.BeginGetUserTrainings(GetUserTrainingsRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserTrainings(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUserTrainingsResponse TrainingPortalSoap.EndGetUserTrainings(System.IAsyncResult result) {
            return base.Channel.EndGetUserTrainings(result);
        }
        
        private System.IAsyncResult OnBeginGetUserTrainings(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUserTrainingsRequest req = ((GetUserTrainingsRequest)(inValues[0]));
            return ((TrainingPortalSoap)(this)).BeginGetUserTrainings(req, callback, asyncState);
        }
        
        private object[] OnEndGetUserTrainings(System.IAsyncResult result) {
            GetUserTrainingsResponse retVal = ((TrainingPortalSoap)(this)).EndGetUserTrainings(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserTrainingsCompleted(object state) {
            if ((this.GetUserTrainingsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserTrainingsCompleted(this, new GetUserTrainingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserTrainingsAsync(GetUserTrainingsRequest req) {
            this.GetUserTrainingsAsync(req, null);
        }
        
        public void GetUserTrainingsAsync(GetUserTrainingsRequest req, object userState) {
            if ((this.onBeginGetUserTrainingsDelegate == null)) {
                this.onBeginGetUserTrainingsDelegate = new BeginOperationDelegate(this.OnBeginGetUserTrainings);
            }
            if ((this.onEndGetUserTrainingsDelegate == null)) {
                this.onEndGetUserTrainingsDelegate = new EndOperationDelegate(this.OnEndGetUserTrainings);
            }
            if ((this.onGetUserTrainingsCompletedDelegate == null)) {
                this.onGetUserTrainingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserTrainingsCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserTrainingsDelegate, new object[] {
                        req}, this.onEndGetUserTrainingsDelegate, this.onGetUserTrainingsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrainingPortalSoap.BeginGetUserTraining(GetUserTrainingRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUserTraining(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUserTrainingResponse TrainingPortalSoap.EndGetUserTraining(System.IAsyncResult result) {
            return base.Channel.EndGetUserTraining(result);
        }
        
        private System.IAsyncResult OnBeginGetUserTraining(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUserTrainingRequest req = ((GetUserTrainingRequest)(inValues[0]));
            return ((TrainingPortalSoap)(this)).BeginGetUserTraining(req, callback, asyncState);
        }
        
        private object[] OnEndGetUserTraining(System.IAsyncResult result) {
            GetUserTrainingResponse retVal = ((TrainingPortalSoap)(this)).EndGetUserTraining(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUserTrainingCompleted(object state) {
            if ((this.GetUserTrainingCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetUserTrainingCompleted(this, new GetUserTrainingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetUserTrainingAsync(GetUserTrainingRequest req) {
            this.GetUserTrainingAsync(req, null);
        }
        
        public void GetUserTrainingAsync(GetUserTrainingRequest req, object userState) {
            if ((this.onBeginGetUserTrainingDelegate == null)) {
                this.onBeginGetUserTrainingDelegate = new BeginOperationDelegate(this.OnBeginGetUserTraining);
            }
            if ((this.onEndGetUserTrainingDelegate == null)) {
                this.onEndGetUserTrainingDelegate = new EndOperationDelegate(this.OnEndGetUserTraining);
            }
            if ((this.onGetUserTrainingCompletedDelegate == null)) {
                this.onGetUserTrainingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUserTrainingCompleted);
            }
            base.InvokeAsync(this.onBeginGetUserTrainingDelegate, new object[] {
                        req}, this.onEndGetUserTrainingDelegate, this.onGetUserTrainingCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult TrainingPortalSoap.BeginSendUserTraining(SendUserTrainingRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendUserTraining(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SendUserTrainingResponse TrainingPortalSoap.EndSendUserTraining(System.IAsyncResult result) {
            return base.Channel.EndSendUserTraining(result);
        }
        
        private System.IAsyncResult OnBeginSendUserTraining(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SendUserTrainingRequest req = ((SendUserTrainingRequest)(inValues[0]));
            return ((TrainingPortalSoap)(this)).BeginSendUserTraining(req, callback, asyncState);
        }
        
        private object[] OnEndSendUserTraining(System.IAsyncResult result) {
            SendUserTrainingResponse retVal = ((TrainingPortalSoap)(this)).EndSendUserTraining(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendUserTrainingCompleted(object state) {
            if ((this.SendUserTrainingCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SendUserTrainingCompleted(this, new SendUserTrainingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendUserTrainingAsync(SendUserTrainingRequest req) {
            this.SendUserTrainingAsync(req, null);
        }
        
        public void SendUserTrainingAsync(SendUserTrainingRequest req, object userState) {
            if ((this.onBeginSendUserTrainingDelegate == null)) {
                this.onBeginSendUserTrainingDelegate = new BeginOperationDelegate(this.OnBeginSendUserTraining);
            }
            if ((this.onEndSendUserTrainingDelegate == null)) {
                this.onEndSendUserTrainingDelegate = new EndOperationDelegate(this.OnEndSendUserTraining);
            }
            if ((this.onSendUserTrainingCompletedDelegate == null)) {
                this.onSendUserTrainingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendUserTrainingCompleted);
            }
            base.InvokeAsync(this.onBeginSendUserTrainingDelegate, new object[] {
                        req}, this.onEndSendUserTrainingDelegate, this.onSendUserTrainingCompletedDelegate, userState);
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
        
        protected override TrainingPortalSoap CreateChannel() {
            return new TrainingPortalSoapClientChannel(this);
        }
        
        private class TrainingPortalSoapClientChannel : ChannelBase<TrainingPortalSoap>, TrainingPortalSoap {
            
            public TrainingPortalSoapClientChannel(System.ServiceModel.ClientBase<TrainingPortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetUserTrainings(GetUserTrainingsRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUserTrainings", _args, callback, asyncState);
                return _result;
            }
            
            public GetUserTrainingsResponse EndGetUserTrainings(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUserTrainingsResponse _result = ((GetUserTrainingsResponse)(base.EndInvoke("GetUserTrainings", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetUserTraining(GetUserTrainingRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUserTraining", _args, callback, asyncState);
                return _result;
            }
            
            public GetUserTrainingResponse EndGetUserTraining(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUserTrainingResponse _result = ((GetUserTrainingResponse)(base.EndInvoke("GetUserTraining", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSendUserTraining(SendUserTrainingRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SendUserTraining", _args, callback, asyncState);
                return _result;
            }
            
            public SendUserTrainingResponse EndSendUserTraining(System.IAsyncResult result) {
                object[] _args = new object[0];
                SendUserTrainingResponse _result = ((SendUserTrainingResponse)(base.EndInvoke("SendUserTraining", _args, result)));
                return _result;
            }
        }
        
        public enum EndpointConfiguration {
            
            TrainingPortalSoap,
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.TrainingPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = 2147483647;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.TrainingPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://portal.example/portal2/trainingportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return TrainingPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.TrainingPortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return TrainingPortalSoapClient.GetEndpointAddress(EndpointConfiguration.TrainingPortalSoap);
        }
    }
}
