namespace EvvoVan.Message
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using EvvoVan.Message;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://portal.example/MessagePortal/", ConfigurationName="Message.MessagePortalSoap")]
    public interface MessagePortalSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/MessagePortal/GetMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetMessages(GetMessagesRequest req, System.AsyncCallback callback, object asyncState);
        
        GetMessagesResponse EndGetMessages(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/MessagePortal/GetMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetMessage(GetMessageRequest req, System.AsyncCallback callback, object asyncState);
        
        GetMessageResponse EndGetMessage(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/MessagePortal/GetUnreadMessageCount", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetUnreadMessageCount(GetUnreadMessageCountRequest req, System.AsyncCallback callback, object asyncState);
        
        GetUnreadMessageCountResponse EndGetUnreadMessageCount(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/MessagePortal/DeleteMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginDeleteMessage(DeleteMessageRequest req, System.AsyncCallback callback, object asyncState);
        
        DeleteMessageResponse EndDeleteMessage(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/MessagePortal/MoveToArchive", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginMoveToArchive(MoveToArchiveRequest req, System.AsyncCallback callback, object asyncState);
        
        MoveToArchiveResponse EndMoveToArchive(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/MessagePortal/SetMessageRead", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginSetMessageRead(SetMessageReadRequest req, System.AsyncCallback callback, object asyncState);
        
        SetMessageReadResponse EndSetMessageRead(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/MessagePortal/SendMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginSendMessage(SendMessageRequest req, System.AsyncCallback callback, object asyncState);
        
        SendMessageResponse EndSendMessage(System.IAsyncResult result);
    }
    
}
