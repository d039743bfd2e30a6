namespace EvvoVan.Activation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using EvvoVan.Activation;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://portal.example/ActivationPortal/", ConfigurationName="Activation.ActivationPortalSoap")]
    public interface ActivationPortalSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/ActivationPortal/ActivateSoftware", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginActivateSoftware(ActivateSoftwareRequest req, System.AsyncCallback callback, object asyncState);
        
        ActivateSoftwareResponse EndActivateSoftware(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/ActivationPortal/ExtendLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginExtendLicense(ExtendLicenseRequest req, System.AsyncCallback callback, object asyncState);
        
        ExtendLicenseResponse EndExtendLicense(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/ActivationPortal/ActivateDemo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginActivateDemo(ActivateDemoRequest req, System.AsyncCallback callback, object asyncState);
        
        ActivateDemoResponse EndActivateDemo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/ActivationPortal/ExtendDemo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginExtendDemo(ExtendDemoRequest req, System.AsyncCallback callback, object asyncState);
        
        ExtendDemoResponse EndExtendDemo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/ActivationPortal/CheckSerialNumber", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginCheckSerialNumber(CheckSerialNumberRequest req, System.AsyncCallback callback, object asyncState);
        
        CheckSerialNumberResponse EndCheckSerialNumber(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/ActivationPortal/getServerTime", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BegingetServerTime(GetServerTimeRequest req, System.AsyncCallback callback, object asyncState);
        
        GetServerTimeResponse EndgetServerTime(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/ActivationPortal/RegisterDevices", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginRegisterDevices(RegisterDevicesRequest req, System.AsyncCallback callback, object asyncState);
        
        RegisterDevicesResponse EndRegisterDevices(System.IAsyncResult result);
    }
    
}
