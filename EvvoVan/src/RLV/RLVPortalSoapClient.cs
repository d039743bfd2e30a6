namespace EvvoVan.RLV {
    using System;

    #pragma warning disable 1591

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RLVPortalSoapClient : System.ServiceModel.ClientBase<EvvoVan.RLV.RLVPortalSoap>, EvvoVan.RLV.RLVPortalSoap {
        
        private BeginOperationDelegate onBeginGetRLVListDelegate;
        
        private EndOperationDelegate onEndGetRLVListDelegate;
        
        private System.Threading.SendOrPostCallback onGetRLVListCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetMyRLVListDelegate;
        
        private EndOperationDelegate onEndGetMyRLVListDelegate;
        
        private System.Threading.SendOrPostCallback onGetMyRLVListCompletedDelegate;
        
        private BeginOperationDelegate onBeginInsertRLVItemDelegate;
        
        private EndOperationDelegate onEndInsertRLVItemDelegate;
        
        private System.Threading.SendOrPostCallback onInsertRLVItemCompletedDelegate;
        
        private BeginOperationDelegate onBeginUpdateRLVItemDelegate;
        
        private EndOperationDelegate onEndUpdateRLVItemDelegate;
        
        private System.Threading.SendOrPostCallback onUpdateRLVItemCompletedDelegate;
        
        private BeginOperationDelegate onBeginDeleteRLVItemDelegate;
        
        private EndOperationDelegate onEndDeleteRLVItemDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteRLVItemCompletedDelegate;
        
        private BeginOperationDelegate onBeginDownloadRLVDelegate;
        
        private EndOperationDelegate onEndDownloadRLVDelegate;
        
        private System.Threading.SendOrPostCallback onDownloadRLVCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RLVPortalSoapClient"/> class.
        /// </summary>
        public RLVPortalSoapClient() : 
                base(RLVPortalSoapClient.GetDefaultBinding(), RLVPortalSoapClient.GetDefaultEndpointAddress()) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RLVPortalSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        public RLVPortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(RLVPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), RLVPortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RLVPortalSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public RLVPortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(RLVPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RLVPortalSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public RLVPortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(RLVPortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RLVPortalSoapClient"/> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public RLVPortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Gets or sets the cookie container.
        /// </summary>
        /// <value>The cookie container.</value>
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
        
        /// <summary>
        /// Occurs when the GetRLVList operation completes.
        /// </summary>
        public event System.EventHandler<GetRLVListCompletedEventArgs> GetRLVListCompleted;
        
        /// <summary>
        /// Occurs when the GetMyRLVList operation completes.
        /// </summary>
        public event System.EventHandler<GetMyRLVListCompletedEventArgs> GetMyRLVListCompleted;
        
        /// <summary>
        /// Occurs when the InsertRLVItem operation completes.
        /// </summary>
        public event System.EventHandler<InsertRLVItemCompletedEventArgs> InsertRLVItemCompleted;
        
        /// <summary>
        /// Occurs when the UpdateRLVItem operation completes.
        /// </summary>
        public event System.EventHandler<UpdateRLVItemCompletedEventArgs> UpdateRLVItemCompleted;
        
        /// <summary>
        /// Occurs when the DeleteRLVItem operation completes.
        /// </summary>
        public event System.EventHandler<DeleteRLVItemCompletedEventArgs> DeleteRLVItemCompleted;
        
        /// <summary>
        /// Occurs when the DownloadRLV operation completes.
        /// </summary>
        public event System.EventHandler<DownloadRLVCompletedEventArgs> DownloadRLVCompleted;
        
        /// <summary>
        /// Occurs when the Open operation completes.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        /// <summary>
        /// Occurs when the Close operation completes.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult EvvoVan.RLV.RLVPortalSoap.BeginGetRLVList(EvvoVan.RLV.GetRLVListRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRLVList(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EvvoVan.RLV.GetRLVListResponse EvvoVan.RLV.RLVPortalSoap.EndGetRLVList(System.IAsyncResult result) {
            return base.Channel.EndGetRLVList(result);
        }
        
        private System.IAsyncResult OnBeginGetRLVList(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EvvoVan.RLV.GetRLVListRequest inValue = ((EvvoVan.RLV.GetRLVListRequest)(inValues[0]));
            return ((EvvoVan.RLV.RLVPortalSoap)(this)).BeginGetRLVList(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetRLVList(System.IAsyncResult result) {
            EvvoVan.RLV.GetRLVListResponse retVal = ((EvvoVan.RLV.RLVPortalSoap)(this)).EndGetRLVList(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRLVListCompleted(object state) {
            if ((this.GetRLVListCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetRLVListCompleted(this, new GetRLVListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <param name="req"></param>
        public void GetRLVListAsync(EvvoVan.RLV.GetRLVListRequest req) {
            this.GetRLVListAsync(req, null);
        }
        
        /// <param name="req"></param>
        /// <param name="userState"></param>
        public void GetRLVListAsync(EvvoVan.RLV.GetRLVListRequest req, object userState) {
            if ((this.onBeginGetRLVListDelegate == null)) {
                this.onBeginGetRLVListDelegate = new BeginOperationDelegate(this.OnBeginGetRLVList);
            }
            if ((this.onEndGetRLVListDelegate == null)) {
                this.onEndGetRLVListDelegate = new EndOperationDelegate(this.OnEndGetRLVList);
            }
            if ((this.onGetRLVListCompletedDelegate == null)) {
                this.onGetRLVListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRLVListCompleted);
            }
            base.InvokeAsync(this.onBeginGetRLVListDelegate, new object[] {
                        req}, this.onEndGetRLVListDelegate, this.onGetRLVListCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult EvvoVan.RLV.RLVPortalSoap.BeginGetMyRLVList(EvvoVan.RLV.GetMyRLVListRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMyRLVList(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EvvoVan.RLV.GetMyRLVListResponse EvvoVan.RLV.RLVPortalSoap.EndGetMyRLVList(System.IAsyncResult result) {
            return base.Channel.EndGetMyRLVList(result);
        }
        
        private System.IAsyncResult OnBeginGetMyRLVList(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EvvoVan.RLV.GetMyRLVListRequest inValue = ((EvvoVan.RLV.GetMyRLVListRequest)(inValues[0]));
            return ((EvvoVan.RLV.RLVPortalSoap)(this)).BeginGetMyRLVList(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetMyRLVList(System.IAsyncResult result) {
            EvvoVan.RLV.GetMyRLVListResponse retVal = ((EvvoVan.RLV.RLVPortalSoap)(this)).EndGetMyRLVList(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMyRLVListCompleted(object state) {
            if ((this.GetMyRLVListCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetMyRLVListCompleted(this, new GetMyRLVListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <param name="req"></param>
        public void GetMyRLVListAsync(EvvoVan.RLV.GetMyRLVListRequest req) {
            this.GetMyRLVListAsync(req, null);
        }
        
        /// <param name="req"></param>
        /// <param name="userState"></param>
        public void GetMyRLVListAsync(EvvoVan.RLV.GetMyRLVListRequest req, object userState) {
            if ((this.onBeginGetMyRLVListDelegate == null)) {
                this.onBeginGetMyRLVListDelegate = new BeginOperationDelegate(this.OnBeginGetMyRLVList);
            }
            if ((this.onEndGetMyRLVListDelegate == null)) {
                this.onEndGetMyRLVListDelegate = new EndOperationDelegate(this.OnEndGetMyRLVList);
            }
            if ((this.onGetMyRLVListCompletedDelegate == null)) {
                this.onGetMyRLVListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMyRLVListCompleted);
            }
            base.InvokeAsync(this.onBeginGetMyRLVListDelegate, new object[] {
                        req}, this.onEndGetMyRLVListDelegate, this.onGetMyRLVListCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult EvvoVan.RLV.RLVPortalSoap.BeginInsertRLVItem(EvvoVan.RLV.InsertRLVItemRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginInsertRLVItem(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EvvoVan.RLV.InsertRLVItemResponse EvvoVan.RLV.RLVPortalSoap.EndInsertRLVItem(System.IAsyncResult result) {
            return base.Channel.EndInsertRLVItem(result);
        }
        
        private System.IAsyncResult OnBeginInsertRLVItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EvvoVan.RLV.InsertRLVItemRequest inValue = ((EvvoVan.RLV.InsertRLVItemRequest)(inValues[0]));
            return ((EvvoVan.RLV.RLVPortalSoap)(this)).BeginInsertRLVItem(inValue, callback, asyncState);
        }
        
        private object[] OnEndInsertRLVItem(System.IAsyncResult result) {
            EvvoVan.RLV.InsertRLVItemResponse retVal = ((EvvoVan.RLV.RLVPortalSoap)(this)).EndInsertRLVItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnInsertRLVItemCompleted(object state) {
            if ((this.InsertRLVItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.InsertRLVItemCompleted(this, new InsertRLVItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <param name="req"></param>
        public void InsertRLVItemAsync(EvvoVan.RLV.InsertRLVItemRequest req) {
            this.InsertRLVItemAsync(req, null);
        }
        
        /// <param name="req"></param>
        /// <param name="userState"></param>
        public void InsertRLVItemAsync(EvvoVan.RLV.InsertRLVItemRequest req, object userState) {
            if ((this.onBeginInsertRLVItemDelegate == null)) {
                this.onBeginInsertRLVItemDelegate = new BeginOperationDelegate(this.OnBeginInsertRLVItem);
            }
            if ((this.onEndInsertRLVItemDelegate == null)) {
                this.onEndInsertRLVItemDelegate = new EndOperationDelegate(this.OnEndInsertRLVItem);
            }
            if ((this.onInsertRLVItemCompletedDelegate == null)) {
                this.onInsertRLVItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnInsertRLVItemCompleted);
            }
            base.InvokeAsync(this.onBeginInsertRLVItemDelegate, new object[] {
                        req}, this.onEndInsertRLVItemDelegate, this.onInsertRLVItemCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult EvvoVan.RLV.RLVPortalSoap.BeginUpdateRLVItem(EvvoVan.RLV.UpdateRLVItemRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdateRLVItem(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EvvoVan.RLV.UpdateRLVItemResponse EvvoVan.RLV.RLVPortalSoap.EndUpdateRLVItem(System.IAsyncResult result) {
            return base.Channel.EndUpdateRLVItem(result);
        }
        
        private System.IAsyncResult OnBeginUpdateRLVItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EvvoVan.RLV.UpdateRLVItemRequest inValue = ((EvvoVan.RLV.UpdateRLVItemRequest)(inValues[0]));
            return ((EvvoVan.RLV.RLVPortalSoap)(this)).BeginUpdateRLVItem(inValue, callback, asyncState);
        }
        
        private object[] OnEndUpdateRLVItem(System.IAsyncResult result) {
            EvvoVan.RLV.UpdateRLVItemResponse retVal = ((EvvoVan.RLV.RLVPortalSoap)(this)).EndUpdateRLVItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUpdateRLVItemCompleted(object state) {
            if ((this.UpdateRLVItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdateRLVItemCompleted(this, new UpdateRLVItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <param name="req"></param>
        public void UpdateRLVItemAsync(EvvoVan.RLV.UpdateRLVItemRequest req) {
            this.UpdateRLVItemAsync(req, null);
        }
        
        /// <param name="req"></param>
        /// <param name="userState"></param>
        public void UpdateRLVItemAsync(EvvoVan.RLV.UpdateRLVItemRequest req, object userState) {
            if ((this.onBeginUpdateRLVItemDelegate == null)) {
                this.onBeginUpdateRLVItemDelegate = new BeginOperationDelegate(this.OnBeginUpdateRLVItem);
            }
            if ((this.onEndUpdateRLVItemDelegate == null)) {
                this.onEndUpdateRLVItemDelegate = new EndOperationDelegate(this.OnEndUpdateRLVItem);
            }
            if ((this.onUpdateRLVItemCompletedDelegate == null)) {
                this.onUpdateRLVItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdateRLVItemCompleted);
            }
            base.InvokeAsync(this.onBeginUpdateRLVItemDelegate, new object[] {
                        req}, this.onEndUpdateRLVItemDelegate, this.onUpdateRLVItemCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult EvvoVan.RLV.RLVPortalSoap.BeginDeleteRLVItem(EvvoVan.RLV.DeleteRLVItemRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteRLVItem(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EvvoVan.RLV.DeleteRLVItemResponse EvvoVan.RLV.RLVPortalSoap.EndDeleteRLVItem(System.IAsyncResult result) {
            return base.Channel.EndDeleteRLVItem(result);
        }
        
        private System.IAsyncResult OnBeginDeleteRLVItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EvvoVan.RLV.DeleteRLVItemRequest inValue = ((EvvoVan.RLV.DeleteRLVItemRequest)(inValues[0]));
            return ((EvvoVan.RLV.RLVPortalSoap)(this)).BeginDeleteRLVItem(inValue, callback, asyncState);
        }
        
        private object[] OnEndDeleteRLVItem(System.IAsyncResult result) {
            EvvoVan.RLV.DeleteRLVItemResponse retVal = ((EvvoVan.RLV.RLVPortalSoap)(this)).EndDeleteRLVItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteRLVItemCompleted(object state) {
            if ((this.DeleteRLVItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteRLVItemCompleted(this, new DeleteRLVItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <param name="req"></param>
        public void DeleteRLVItemAsync(EvvoVan.RLV.DeleteRLVItemRequest req) {
            this.DeleteRLVItemAsync(req, null);
        }
        
        /// <param name="req"></param>
        /// <param name="userState"></param>
        public void DeleteRLVItemAsync(EvvoVan.RLV.DeleteRLVItemRequest req, object userState) {
            if ((this.onBeginDeleteRLVItemDelegate == null)) {
                this.onBeginDeleteRLVItemDelegate = new BeginOperationDelegate(this.OnBeginDeleteRLVItem);
            }
            if ((this.onEndDeleteRLVItemDelegate == null)) {
                this.onEndDeleteRLVItemDelegate = new EndOperationDelegate(this.OnEndDeleteRLVItem);
            }
            if ((this.onDeleteRLVItemCompletedDelegate == null)) {
                this.onDeleteRLVItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteRLVItemCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteRLVItemDelegate, new object[] {
                        req}, this.onEndDeleteRLVItemDelegate, this.onDeleteRLVItemCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult EvvoVan.RLV.RLVPortalSoap.BeginDownloadRLV(EvvoVan.RLV.DownloadRLVRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDownloadRLV(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EvvoVan.RLV.DownloadRLVResponse EvvoVan.RLV.RLVPortalSoap.EndDownloadRLV(System.IAsyncResult result) {
            return base.Channel.EndDownloadRLV(result);
        }
        
        private System.IAsyncResult OnBeginDownloadRLV(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EvvoVan.RLV.DownloadRLVRequest inValue = ((EvvoVan.RLV.DownloadRLVRequest)(inValues[0]));
            return ((EvvoVan.RLV.RLVPortalSoap)(this)).BeginDownloadRLV(inValue, callback, asyncState);
        }
        
        private object[] OnEndDownloadRLV(System.IAsyncResult result) {
            EvvoVan.RLV.DownloadRLVResponse retVal = ((EvvoVan.RLV.RLVPortalSoap)(this)).EndDownloadRLV(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDownloadRLVCompleted(object state) {
            if ((this.DownloadRLVCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DownloadRLVCompleted(this, new DownloadRLVCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <param name="req"></param>
        public void DownloadRLVAsync(EvvoVan.RLV.DownloadRLVRequest req) {
            this.DownloadRLVAsync(req, null);
        }
        
        /// <param name="req"></param>
        /// <param name="userState"></param>
        public void DownloadRLVAsync(EvvoVan.RLV.DownloadRLVRequest req, object userState) {
            if ((this.onBeginDownloadRLVDelegate == null)) {
                this.onBeginDownloadRLVDelegate = new BeginOperationDelegate(this.OnBeginDownloadRLV);
            }
            if ((this.onEndDownloadRLVDelegate == null)) {
                this.onEndDownloadRLVDelegate = new EndOperationDelegate(this.OnEndDownloadRLV);
            }
            if ((this.onDownloadRLVCompletedDelegate == null)) {
                this.onDownloadRLVCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDownloadRLVCompleted);
            }
            base.InvokeAsync(this.onBeginDownloadRLVDelegate, new object[] {
                        req}, this.onEndDownloadRLVDelegate, this.onDownloadRLVCompletedDelegate, userState);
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
        
        /// <summary>
        /// Begins an asynchronous operation to open a communication object.
        /// </summary>
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        /// <summary>
        /// Begins an asynchronous operation to open a communication object.
        /// </summary>
        /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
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
        
        /// <summary>
        /// Begins an asynchronous operation to close a communication object.
        /// </summary>
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        /// <summary>
        /// Begins an asynchronous operation to close a communication object.
        /// </summary>
        /// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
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
        
        /// <remarks/>
        protected override EvvoVan.RLV.RLVPortalSoap CreateChannel() {
            return new RLVPortalSoapClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.RLVPortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.RLVPortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://portalhost.example/portal2/rlvportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return RLVPortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.RLVPortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return RLVPortalSoapClient.GetEndpointAddress(EndpointConfiguration.RLVPortalSoap);
        }
        
        private class RLVPortalSoapClientChannel : ChannelBase<RLVPortalSoap>, RLVPortalSoap {
            
            public RLVPortalSoapClientChannel(System.ServiceModel.ClientBase<RLVPortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetRLVList(EvvoVan.RLV.GetRLVListRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetRLVList", _args, callback, asyncState);
                return _result;
            }
            
            public EvvoVan.RLV.GetRLVListResponse EndGetRLVList(System.IAsyncResult result) {
                object[] _args = new object[0];
                EvvoVan.RLV.GetRLVListResponse _result = ((EvvoVan.RLV.GetRLVListResponse)(base.EndInvoke("GetRLVList", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetMyRLVList(EvvoVan.RLV.GetMyRLVListRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetMyRLVList", _args, callback, asyncState);
                return _result;
            }
            
            public EvvoVan.RLV.GetMyRLVListResponse EndGetMyRLVList(System.IAsyncResult result) {
                object[] _args = new object[0];
                EvvoVan.RLV.GetMyRLVListResponse _result = ((EvvoVan.RLV.GetMyRLVListResponse)(base.EndInvoke("GetMyRLVList", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginInsertRLVItem(EvvoVan.RLV.InsertRLVItemRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("InsertRLVItem", _args, callback, asyncState);
                return _result;
            }
            
            public EvvoVan.RLV.InsertRLVItemResponse EndInsertRLVItem(System.IAsyncResult result) {
                object[] _args = new object[0];
                EvvoVan.RLV.InsertRLVItemResponse _result = ((EvvoVan.RLV.InsertRLVItemResponse)(base.EndInvoke("InsertRLVItem", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginUpdateRLVItem(EvvoVan.RLV.UpdateRLVItemRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("UpdateRLVItem", _args, callback, asyncState);
                return _result;
            }
            
            public EvvoVan.RLV.UpdateRLVItemResponse EndUpdateRLVItem(System.IAsyncResult result) {
                object[] _args = new object[0];
                EvvoVan.RLV.UpdateRLVItemResponse _result = ((EvvoVan.RLV.UpdateRLVItemResponse)(base.EndInvoke("UpdateRLVItem", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginDeleteRLVItem(EvvoVan.RLV.DeleteRLVItemRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteRLVItem", _args, callback, asyncState);
                return _result;
            }
            
            public EvvoVan.RLV.DeleteRLVItemResponse EndDeleteRLVItem(System.IAsyncResult result) {
                object[] _args = new object[0];
                EvvoVan.RLV.DeleteRLVItemResponse _result = ((EvvoVan.RLV.DeleteRLVItemResponse)(base.EndInvoke("DeleteRLVItem", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginDownloadRLV(EvvoVan.RLV.DownloadRLVRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DownloadRLV", _args, callback, asyncState);
                return _result;
            }
            
            public EvvoVan.RLV.DownloadRLVResponse EndDownloadRLV(System.IAsyncResult result) {
                object[] _args = new object[0];
                EvvoVan.RLV.DownloadRLVResponse _result = ((EvvoVan.RLV.DownloadRLVResponse)(base.EndInvoke("DownloadRLV", _args, result)));
                return _result;
            }
        }
        
        /// <remarks/>
        public enum EndpointConfiguration {
            
            /// <remarks/>
            RLVPortalSoap,
        }
    }

    #pragma warning restore 1591
}
