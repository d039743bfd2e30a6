namespace EvvoVan.Race {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.elnerioworldtours.net/RacePortal/", ConfigurationName="Race.RacePortalSoap")]
    public interface RacePortalSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetNextRaces", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetNextRaces(GetNextRacesRequest req, System.AsyncCallback callback, object asyncState);
        
        GetNextRacesResponse EndGetNextRaces(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetGroupRaces", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetGroupRaces(GetGroupRacesRequest req, System.AsyncCallback callback, object asyncState);
        
        GetGroupRacesResponse EndGetGroupRaces(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetUserRaces", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetUserRaces(GetUserRacesRequest req, System.AsyncCallback callback, object asyncState);
        
        GetUserRacesResponse EndGetUserRaces(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetRace", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetRace(GetRaceRequest req, System.AsyncCallback callback, object asyncState);
        
        GetRaceResponse EndGetRace(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/CreateRace", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginCreateRace(CreateRaceRequest req, System.AsyncCallback callback, object asyncState);
        
        CreateRaceResponse EndCreateRace(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/UpdateRace", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginUpdateRace(UpdateRaceRequest req, System.AsyncCallback callback, object asyncState);
        
        UpdateRaceResponse EndUpdateRace(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/DeleteRace", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginDeleteRace(DeleteRaceRequest req, System.AsyncCallback callback, object asyncState);
        
        DeleteRaceResponse EndDeleteRace(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/IsAnnounced", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginIsAnnounced(IsAnnouncedRequest req, System.AsyncCallback callback, object asyncState);
        
        IsAnnouncedResponse EndIsAnnounced(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/AddAnnouncement", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginAddAnnouncement(AddAnnouncementRequest req, System.AsyncCallback callback, object asyncState);
        
        AddAnnouncementResponse EndAddAnnouncement(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/RemoveAnnouncement", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginRemoveAnnouncement(RemoveAnnouncementRequest req, System.AsyncCallback callback, object asyncState);
        
        RemoveAnnouncementResponse EndRemoveAnnouncement(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetAnnouncements", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetAnnouncements(GetAnnouncementsRequest req, System.AsyncCallback callback, object asyncState);
        
        GetAnnouncementsResponse EndGetAnnouncements(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetRaceMembers", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetRaceMembers(GetRaceMembersRequest req, System.AsyncCallback callback, object asyncState);
        
        GetRaceMembersResponse EndGetRaceMembers(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.elnerioworldtours.net/RacePortal/GetCupHighscore", ReplyAction = "*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetCupHighscore(GetCupHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        
        GetCupHighscoreResponse EndGetCupHighscore(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetSummerCupHighscore", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetSummerCupHighscore(GetSummerCupHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        
        GetSummerCupHighscoreResponse EndGetSummerCupHighscore(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetSummerCupHighscoreAvailable", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetSummerCupHighscoreAvailable(getSummerCupHighscoreAvailableRequest req, System.AsyncCallback callback, object asyncState);
        
        getSummerCupHighscoreAvailableResponse EndGetSummerCupHighscoreAvailable(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetCupTeamHighscore", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetCupTeamHighscore(GetCupTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        
        GetCupTeamHighscoreResponse EndGetCupTeamHighscore(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetCupTeamHighscoreByTrackNumber", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetCupTeamHighscoreByTrackNumber(GetCupTeamHighscoreByTrackNumberRequest req, System.AsyncCallback callback, object asyncState);
        
        GetCupTeamHighscoreByTrackNumberResponse EndGetCupTeamHighscoreByTrackNumber(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetCupSprintHighscore", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetCupSprintHighscore(GetCupSprintHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        
        GetCupSprintHighscoreResponse EndGetCupSprintHighscore(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetTotalCupTeamHighscore", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetTotalCupTeamHighscore(GetTotalCupTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        
        GetTotalCupTeamHighscoreResponse EndGetTotalCupTeamHighscore(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetTotalCupSprintHighscore", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetTotalCupSprintHighscore(GetTotalCupSprintHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        
        GetTotalCupSprintHighscoreResponse EndGetTotalCupSprintHighscore(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/GetCupTeams", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginGetCupTeams(GetCupTeamsRequest req, System.AsyncCallback callback, object asyncState);
        
        GetCupTeamsResponse EndGetCupTeams(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/SetCupTeam", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginSetCupTeam(SetCupTeamRequest req, System.AsyncCallback callback, object asyncState);
        
        SetCupTeamResponse EndSetCupTeam(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/DeleteCupTeam", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginDeleteCupTeam(DeleteCupTeamRequest req, System.AsyncCallback callback, object asyncState);
        
        DeleteCupTeamResponse EndDeleteCupTeam(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.elnerioworldtours.net/RacePortal/SendTeamCreationMessage", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.IAsyncResult BeginSendTeamCreationMessage(SendTeamCreationMessageRequest req, System.AsyncCallback callback, object asyncState);
        
        SendTeamCreationMessageResponse EndSendTeamCreationMessage(System.IAsyncResult result);
    }
}
