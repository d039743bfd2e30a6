namespace EvvoVan.RLV
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using EvvoVan.RLV;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.example/RLVPortal/")]
    public enum RLVItemState
    {
        
        risOk,
        
        risInitial,
        
        risUploading,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://portal.example/RLVPortal/", ConfigurationName="RLV.RLVPortalSoap")]
    public interface RLVPortalSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/RLVPortal/GetRLVList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetRLVList(GetRLVListRequest req, System.AsyncCallback callback, object asyncState);
        
        GetRLVListResponse EndGetRLVList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/RLVPortal/GetMyRLVList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetMyRLVList(GetMyRLVListRequest req, System.AsyncCallback callback, object asyncState);
        
        GetMyRLVListResponse EndGetMyRLVList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/RLVPortal/InsertRLVItem", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginInsertRLVItem(InsertRLVItemRequest req, System.AsyncCallback callback, object asyncState);
        
        InsertRLVItemResponse EndInsertRLVItem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/RLVPortal/UpdateRLVItem", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginUpdateRLVItem(UpdateRLVItemRequest req, System.AsyncCallback callback, object asyncState);
        
        UpdateRLVItemResponse EndUpdateRLVItem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/RLVPortal/DeleteRLVItem", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginDeleteRLVItem(DeleteRLVItemRequest req, System.AsyncCallback callback, object asyncState);
        
        DeleteRLVItemResponse EndDeleteRLVItem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/RLVPortal/DownloadRLV", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginDownloadRLV(DownloadRLVRequest req, System.AsyncCallback callback, object asyncState);
        
        DownloadRLVResponse EndDownloadRLV(System.IAsyncResult result);
    }
    
}
