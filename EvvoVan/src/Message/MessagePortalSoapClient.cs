namespace EvvoVan.Message {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MessagePortalSoapClient : System.ServiceModel.ClientBase<MessagePortalSoap>, MessagePortalSoap {
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginGetMessagesDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndGetMessagesDelegate;
        
        private System.Threading.SendOrPostCallback onGetMessagesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginGetMessageDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndGetMessageDelegate;
        
        private System.Threading.SendOrPostCallback onGetMessageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginGetUnreadMessageCountDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndGetUnreadMessageCountDelegate;
        
        private System.Threading.SendOrPostCallback onGetUnreadMessageCountCompletedDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginDeleteMessageDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndDeleteMessageDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteMessageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginMoveToArchiveDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndMoveToArchiveDelegate;
        
        private System.Threading.SendOrPostCallback onMoveToArchiveCompletedDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginSetMessageReadDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndSetMessageReadDelegate;
        
        private System.Threading.SendOrPostCallback onSetMessageReadCompletedDelegate;

        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginSendMessageDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndSendMessageDelegate;
        
        private System.Threading.SendOrPostCallback onSendMessageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        /// <summary>
        /// Erstellen Sie einen neuen MessagePortalSoapClient-Endpunkt.
        /// </summary>
        public MessagePortalSoapClient() : 
                base(MessagePortalSoapClient.GetDefaultBinding(), MessagePortalSoapClient.GetDefaultEndpointAddress()) {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen MessagePortalSoapClient-Endpunkt.
        /// </summary>
        public MessagePortalSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(MessagePortalSoapClient.GetBindingForEndpoint(endpointConfiguration), MessagePortalSoapClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen MessagePortalSoapClient-Endpunkt.
        /// </summary>
        public MessagePortalSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(MessagePortalSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen MessagePortalSoapClient-Endpunkt.
        /// </summary>
        public MessagePortalSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(MessagePortalSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        /// <summary>
        /// Erstellen Sie einen neuen MessagePortalSoapClient-Endpunkt.
        /// </summary>
        public MessagePortalSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Ruft den CookieContainer (oder legt diesen fest) der in einer HTTP-Clientverbindung verwendet wird.
        /// </summary>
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
                    throw new System.InvalidOperationException("Der CookieContainer kann nicht festgelegt werden. Stellen Sie sicher, dass " +
                            "die Bindung ein HttpCookieContainerBindingElement enthält.");
                }
            }
        }
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<GetMessagesCompletedEventArgs> GetMessagesCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<GetMessageCompletedEventArgs> GetMessageCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<GetUnreadMessageCountCompletedEventArgs> GetUnreadMessageCountCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<DeleteMessageCompletedEventArgs> DeleteMessageCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<MoveToArchiveCompletedEventArgs> MoveToArchiveCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<SetMessageReadCompletedEventArgs> SetMessageReadCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<SendMessageCompletedEventArgs> SendMessageCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        /// <summary>
        /// Ereignis, das beim Abschluss der asynchronen Operation auftritt.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult MessagePortalSoap.BeginGetMessages(GetMessagesRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMessages(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMessagesResponse MessagePortalSoap.EndGetMessages(System.IAsyncResult result) {
            return base.Channel.EndGetMessages(result);
        }
        
        private System.IAsyncResult OnBeginGetMessages(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMessagesRequest req = ((GetMessagesRequest)(inValues[0]));
            return ((MessagePortalSoap)(this)).BeginGetMessages(req, callback, asyncState);
        }
        
        private object[] OnEndGetMessages(System.IAsyncResult result) {
            GetMessagesResponse retVal = ((MessagePortalSoap)(this)).EndGetMessages(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMessagesCompleted(object state) {
            if ((this.GetMessagesCompleted != null)) {
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetMessagesCompleted(this, new GetMessagesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void GetMessagesAsync(GetMessagesRequest req) {
            this.GetMessagesAsync(req, null);
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void GetMessagesAsync(GetMessagesRequest req, object userState) {
            if ((this.onBeginGetMessagesDelegate == null)) {
                this.onBeginGetMessagesDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginGetMessages);
            }
            if ((this.onEndGetMessagesDelegate == null)) {
                this.onEndGetMessagesDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndGetMessages);
            }
            if ((this.onGetMessagesCompletedDelegate == null)) {
                this.onGetMessagesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMessagesCompleted);
            }
            base.InvokeAsync(this.onBeginGetMessagesDelegate, new object[] {
                        req}, this.onEndGetMessagesDelegate, this.onGetMessagesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult MessagePortalSoap.BeginGetMessage(GetMessageRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMessage(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMessageResponse MessagePortalSoap.EndGetMessage(System.IAsyncResult result) {
            return base.Channel.EndGetMessage(result);
        }
        
        private System.IAsyncResult OnBeginGetMessage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetMessageRequest req = ((GetMessageRequest)(inValues[0]));
            return ((MessagePortalSoap)(this)).BeginGetMessage(req, callback, asyncState);
        }
        
        private object[] OnEndGetMessage(System.IAsyncResult result) {
            GetMessageResponse retVal = ((MessagePortalSoap)(this)).EndGetMessage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMessageCompleted(object state) {
            if ((this.GetMessageCompleted != null)) {
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetMessageCompleted(this, new GetMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void GetMessageAsync(GetMessageRequest req) {
            this.GetMessageAsync(req, null);
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void GetMessageAsync(GetMessageRequest req, object userState) {
            if ((this.onBeginGetMessageDelegate == null)) {
                this.onBeginGetMessageDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginGetMessage);
            }
            if ((this.onEndGetMessageDelegate == null)) {
                this.onEndGetMessageDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndGetMessage);
            }
            if ((this.onGetMessageCompletedDelegate == null)) {
                this.onGetMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMessageCompleted);
            }
            base.InvokeAsync(this.onBeginGetMessageDelegate, new object[] {
                        req}, this.onEndGetMessageDelegate, this.onGetMessageCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult MessagePortalSoap.BeginGetUnreadMessageCount(GetUnreadMessageCountRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetUnreadMessageCount(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUnreadMessageCountResponse MessagePortalSoap.EndGetUnreadMessageCount(System.IAsyncResult result) {
            return base.Channel.EndGetUnreadMessageCount(result);
        }
        
        private System.IAsyncResult OnBeginGetUnreadMessageCount(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetUnreadMessageCountRequest req = ((GetUnreadMessageCountRequest)(inValues[0]));
            return ((MessagePortalSoap)(this)).BeginGetUnreadMessageCount(req, callback, asyncState);
        }
        
        private object[] OnEndGetUnreadMessageCount(System.IAsyncResult result) {
            GetUnreadMessageCountResponse retVal = ((MessagePortalSoap)(this)).EndGetUnreadMessageCount(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetUnreadMessageCountCompleted(object state) {
            if ((this.GetUnreadMessageCountCompleted != null)) {
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetUnreadMessageCountCompleted(this, new GetUnreadMessageCountCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void GetUnreadMessageCountAsync(GetUnreadMessageCountRequest req) {
            this.GetUnreadMessageCountAsync(req, null);
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void GetUnreadMessageCountAsync(GetUnreadMessageCountRequest req, object userState) {
            if ((this.onBeginGetUnreadMessageCountDelegate == null)) {
                this.onBeginGetUnreadMessageCountDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginGetUnreadMessageCount);
            }
            if ((this.onEndGetUnreadMessageCountDelegate == null)) {
                this.onEndGetUnreadMessageCountDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndGetUnreadMessageCount);
            }
            if ((this.onGetUnreadMessageCountCompletedDelegate == null)) {
                this.onGetUnreadMessageCountCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetUnreadMessageCountCompleted);
            }
            base.InvokeAsync(this.onBeginGetUnreadMessageCountDelegate, new object[] {
                        req}, this.onEndGetUnreadMessageCountDelegate, this.onGetUnreadMessageCountCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult MessagePortalSoap.BeginDeleteMessage(DeleteMessageRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteMessage(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteMessageResponse MessagePortalSoap.EndDeleteMessage(System.IAsyncResult result) {
            return base.Channel.EndDeleteMessage(result);
        }
        
        private System.IAsyncResult OnBeginDeleteMessage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            DeleteMessageRequest req = ((DeleteMessageRequest)(inValues[0]));
            return ((MessagePortalSoap)(this)).BeginDeleteMessage(req, callback, asyncState);
        }
        
        private object[] OnEndDeleteMessage(System.IAsyncResult result) {
            DeleteMessageResponse retVal = ((MessagePortalSoap)(this)).EndDeleteMessage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteMessageCompleted(object state) {
            if ((this.DeleteMessageCompleted != null)) {
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteMessageCompleted(this, new DeleteMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void DeleteMessageAsync(DeleteMessageRequest req) {
            this.DeleteMessageAsync(req, null);
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void DeleteMessageAsync(DeleteMessageRequest req, object userState) {
            if ((this.onBeginDeleteMessageDelegate == null)) {
                this.onBeginDeleteMessageDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginDeleteMessage);
            }
            if ((this.onEndDeleteMessageDelegate == null)) {
                this.onEndDeleteMessageDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndDeleteMessage);
            }
            if ((this.onDeleteMessageCompletedDelegate == null)) {
                this.onDeleteMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteMessageCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteMessageDelegate, new object[] {
                        req}, this.onEndDeleteMessageDelegate, this.onDeleteMessageCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult MessagePortalSoap.BeginMoveToArchive(MoveToArchiveRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginMoveToArchive(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MoveToArchiveResponse MessagePortalSoap.EndMoveToArchive(System.IAsyncResult result) 
        {
            return base.Channel.EndMoveToArchive(result);
        }
        
        private System.IAsyncResult OnBeginMoveToArchive(object[] inValues, System.AsyncCallback callback, object asyncState) 
        {
            MoveToArchiveRequest req = ((MoveToArchiveRequest)(inValues[0]));
            return ((MessagePortalSoap)(this)).BeginMoveToArchive(req, callback, asyncState);
        }
        
        private object[] OnEndMoveToArchive(System.IAsyncResult result) 
        {
            MoveToArchiveResponse retVal = ((MessagePortalSoap)(this)).EndMoveToArchive(result);
            return new object[] {
                    retVal};
        }
        
        private void OnMoveToArchiveCompleted(object state) 
        {
            if ((this.MoveToArchiveCompleted != null)) 
            {
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.MoveToArchiveCompleted(this, new MoveToArchiveCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void MoveToArchiveAsync(MoveToArchiveRequest req) 
        {
            this.MoveToArchiveAsync(req, null);
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void MoveToArchiveAsync(MoveToArchiveRequest req, object userState) 
        {
            if ((this.onBeginMoveToArchiveDelegate == null)) 
            {
                this.onBeginMoveToArchiveDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginMoveToArchive);
            }
            if ((this.onEndMoveToArchiveDelegate == null)) 
            {
                this.onEndMoveToArchiveDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndMoveToArchive);
            }
            if ((this.onMoveToArchiveCompletedDelegate == null)) 
            {
                this.onMoveToArchiveCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnMoveToArchiveCompleted);
            }
            base.InvokeAsync(this.onBeginMoveToArchiveDelegate, new object[] {
                        req}, this.onEndMoveToArchiveDelegate, this.onMoveToArchiveCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult MessagePortalSoap.BeginSetMessageRead(SetMessageReadRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSetMessageRead(req, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetMessageReadResponse MessagePortalSoap.EndSetMessageRead(System.IAsyncResult result) {
            return base.Channel.EndSetMessageRead(result);
        }
        
        private System.IAsyncResult OnBeginSetMessageRead(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SetMessageReadRequest req = ((SetMessageReadRequest)(inValues[0]));
            return ((MessagePortalSoap)(this)).BeginSetMessageRead(req, callback, asyncState);
        }
        
        private object[] OnEndSetMessageRead(System.IAsyncResult result) {
            SetMessageReadResponse retVal = ((MessagePortalSoap)(this)).EndSetMessageRead(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSetMessageReadCompleted(object state) {
            if ((this.SetMessageReadCompleted != null)) {
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SetMessageReadCompleted(this, new SetMessageReadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void SetMessageReadAsync(SetMessageReadRequest req) {
            this.SetMessageReadAsync(req, null);
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void SetMessageReadAsync(SetMessageReadRequest req, object userState) {
            if ((this.onBeginSetMessageReadDelegate == null)) {
                this.onBeginSetMessageReadDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginSetMessageRead);
            }
            if ((this.onEndSetMessageReadDelegate == null)) {
                this.onEndSetMessageReadDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndSetMessageRead);
            }
            if ((this.onSetMessageReadCompletedDelegate == null)) {
                this.onSetMessageReadCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetMessageReadCompleted);
            }
            base.InvokeAsync(this.onBeginSetMessageReadDelegate, new object[] {
                        req}, this.onEndSetMessageReadDelegate, this.onSetMessageReadCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult MessagePortalSoap.BeginSendMessage(SendMessageRequest req, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendMessage(req, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SendMessageResponse MessagePortalSoap.EndSendMessage(System.IAsyncResult result) {
            return base.Channel.EndSendMessage(result);
        }
        
        private System.IAsyncResult OnBeginSendMessage(object[] inValues, System.AsyncCallback callback, object asyncState) { SendMessageRequest req = ((SendMessageRequest)(inValues[0]));
            return ((MessagePortalSoap)(this)).BeginSendMessage(req, callback, asyncState);
        }
        
        private object[] OnEndSendMessage(System.IAsyncResult result) {
            SendMessageResponse retVal = ((MessagePortalSoap)(this)).EndSendMessage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendMessageCompleted(object state) {
            if ((this.SendMessageCompleted != null)) {
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.SendMessageCompleted(this, new SendMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void SendMessageAsync(SendMessageRequest req) {
            this.SendMessageAsync(req, null);
        }
        
        /// <summary>
        /// <remarks/>
        /// </summary>
        public void SendMessageAsync(SendMessageRequest req, object userState) {
            if ((this.onBeginSendMessageDelegate == null)) {
                this.onBeginSendMessageDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginSendMessage);
            }
            if ((this.onEndSendMessageDelegate == null)) {
                this.onEndSendMessageDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndSendMessage);
            }
            if ((this.onSendMessageCompletedDelegate == null)) {
                this.onSendMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendMessageCompleted);
            }
            base.InvokeAsync(this.onBeginSendMessageDelegate, new object[] {
                        req}, this.onEndSendMessageDelegate, this.onSendMessageCompletedDelegate, userState);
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
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Startet einen asynchronen Aufruf für Open.
        /// </summary>
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        /// <summary>
        /// Startet einen asynchronen Aufruf für Open.
        /// </summary>
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndOpen);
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
                System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<MessagePortalSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Startet einen asynchronen Aufruf für Close.
        /// </summary>
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        /// <summary>
        /// Startet einen asynchronen Aufruf für Close.
        /// </summary>
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<MessagePortalSoap>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override MessagePortalSoap CreateChannel() {
            return new MessagePortalSoapClientChannel(this);
        }
        
        private class MessagePortalSoapClientChannel : System.ServiceModel.ClientBase<MessagePortalSoap>.ChannelBase<MessagePortalSoap>, MessagePortalSoap {
            
            public MessagePortalSoapClientChannel(System.ServiceModel.ClientBase<MessagePortalSoap> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetMessages(GetMessagesRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetMessages", _args, callback, asyncState);
                return _result;
            }
            
            public GetMessagesResponse EndGetMessages(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetMessagesResponse _result = ((GetMessagesResponse)(base.EndInvoke("GetMessages", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetMessage(GetMessageRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetMessage", _args, callback, asyncState);
                return _result;
            }
            
            public GetMessageResponse EndGetMessage(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetMessageResponse _result = ((GetMessageResponse)(base.EndInvoke("GetMessage", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetUnreadMessageCount(GetUnreadMessageCountRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("GetUnreadMessageCount", _args, callback, asyncState);
                return _result;
            }
            
            public GetUnreadMessageCountResponse EndGetUnreadMessageCount(System.IAsyncResult result) {
                object[] _args = new object[0];
                GetUnreadMessageCountResponse _result = ((GetUnreadMessageCountResponse)(base.EndInvoke("GetUnreadMessageCount", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginDeleteMessage(DeleteMessageRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("DeleteMessage", _args, callback, asyncState);
                return _result;
            }
            
            public DeleteMessageResponse EndDeleteMessage(System.IAsyncResult result) {
                object[] _args = new object[0];
                DeleteMessageResponse _result = ((DeleteMessageResponse)(base.EndInvoke("DeleteMessage", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginMoveToArchive(MoveToArchiveRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("MoveToArchive", _args, callback, asyncState);
                return _result;
            }
            
            public MoveToArchiveResponse EndMoveToArchive(System.IAsyncResult result) {
                object[] _args = new object[0];
                MoveToArchiveResponse _result = ((MoveToArchiveResponse)(base.EndInvoke("MoveToArchive", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSetMessageRead(SetMessageReadRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SetMessageRead", _args, callback, asyncState);
                return _result;
            }
            
            public SetMessageReadResponse EndSetMessageRead(System.IAsyncResult result) {
                object[] _args = new object[0];
                SetMessageReadResponse _result = ((SetMessageReadResponse)(base.EndInvoke("SetMessageRead", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSendMessage(SendMessageRequest req, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = req;
                System.IAsyncResult _result = base.BeginInvoke("SendMessage", _args, callback, asyncState);
                return _result;
            }
            
            public SendMessageResponse EndSendMessage(System.IAsyncResult result) {
                object[] _args = new object[0];
                SendMessageResponse _result = ((SendMessageResponse)(base.EndInvoke("SendMessage", _args, result)));
                return _result;
            }
        }
        
        /// <summary>
        /// Listet alle Endpunkte in der Datei der Clientkonfiguration auf.
        /// </summary>
        public enum EndpointConfiguration {
            
            /// <remarks/>
            MessagePortalSoap,
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.MessagePortalSoap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = 2147483647;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.MessagePortalSoap)) {
                return new System.ServiceModel.EndpointAddress("https://portal.example/evvovan2/messageportal.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return MessagePortalSoapClient.GetBindingForEndpoint(EndpointConfiguration.MessagePortalSoap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return MessagePortalSoapClient.GetEndpointAddress(EndpointConfiguration.MessagePortalSoap);
        }
    }
}
