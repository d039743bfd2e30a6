namespace EvvoVan.RaceData {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.elnerioworldtours.net/RaceDataPortal/", ConfigurationName="RaceData.RaceDataPortalSoap")]
    public interface RaceDataPortalSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RaceDataPortal/GetRaceData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetRaceData(GetRaceDataRequest req, System.AsyncCallback callback, object asyncState);
        
        GetRaceDataResponse EndGetRaceData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RaceDataPortal/GetRaceRecorderData", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetRaceRecorderData(GetRaceRecorderDataRequest req, System.AsyncCallback callback, object asyncState);
        
        GetRaceRecorderDataResponse EndGetRaceRecorderData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RaceDataPortal/GetRaces", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetRaces(GetRecordedRacesRequest req, System.AsyncCallback callback, object asyncState);
        
        GetRecordedRacesResponse EndGetRaces(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RaceDataPortal/GetPossibleBots", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetPossibleBots(GetPossibleBotsRequest req, System.AsyncCallback callback, object asyncState);
        
        GetPossibleBotsResponse EndGetPossibleBots(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RaceDataPortal/GetRecorderFile", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetRecorderFile(GetRecorderFileRequest req, System.AsyncCallback callback, object asyncState);
        
        GetRecorderFileResponse EndGetRecorderFile(System.IAsyncResult result);
    }
}
