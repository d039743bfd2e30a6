using System;
using System.ServiceModel;

namespace EvvoVan.Team {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.bikeportal.example/TeamPortal/", ConfigurationName="Team.TeamPortalSoap")]
    public interface TeamPortalSoap {

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/GetAllTeams", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetAllTeams(GetAllTeamsRequest req, System.AsyncCallback callback, object asyncState);
        GetAllTeamsResponse EndGetAllTeams(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/GetMyTeam", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetMyTeam(GetMyTeamRequest req, System.AsyncCallback callback, object asyncState);
        GetMyTeamResponse EndGetMyTeam(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/JoinTeam", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginJoinTeam(JoinTeamRequest req, System.AsyncCallback callback, object asyncState);
        JoinTeamResponse EndJoinTeam(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/LeaveTeam", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginLeaveTeam(LeaveTeamRequest req, System.AsyncCallback callback, object asyncState);
        LeaveTeamResponse EndLeaveTeam(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/AgreeMembership", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginAgreeMembership(AgreeTeamMembershipRequest req, System.AsyncCallback callback, object asyncState);
        AgreeTeamMembershipResponse EndAgreeMembership(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/TeamMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginTeamMessages(TeamMessagesRequest req, System.AsyncCallback callback, object asyncState);
        TeamMessagesResponse EndTeamMessages(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/AddTeamMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginAddTeamMessage(AddTeamMessageRequest req, System.AsyncCallback callback, object asyncState);
        AddTeamMessageResponse EndAddTeamMessage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/GetTeamHighscore", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetTeamHighscore(GetTeamHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        GetTeamHighscoreResponse EndGetTeamHighscore(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/CreateTeam", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginCreateTeam(CreateTeamRequest req, System.AsyncCallback callback, object asyncState);
        CreateTeamResponse EndCreateTeam(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/UpdateTeam", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginUpdateTeam(UpdateTeamRequest req, System.AsyncCallback callback, object asyncState);
        UpdateTeamResponse EndUpdateTeam(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/DeleteTeam", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginDeleteTeam(DeleteTeamRequest req, System.AsyncCallback callback, object asyncState);
        DeleteTeamResponse EndDeleteTeam(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/BanUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginBanUser(BanTeamUserRequest req, System.AsyncCallback callback, object asyncState);
        BanTeamUserResponse EndBanUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/RemoveMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginRemoveMember(RemoveTeamMemberRequest req, System.AsyncCallback callback, object asyncState);
        RemoveTeamMemberResponse EndRemoveMember(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TeamPortal/GetBannedMembers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetBannedMembers(GetBannedTeamMembersRequest req, System.AsyncCallback callback, object asyncState);
        GetBannedTeamMembersResponse EndGetBannedMembers(System.IAsyncResult result);
    }
}

namespace EvvoVan.Track {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.bikeportal.example/TrackPortal/", ConfigurationName="Track.TrackPortalSoap")]
    public interface TrackPortalSoap {

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/GetTracks", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetTracks(GetTracksRequest req, System.AsyncCallback callback, object asyncState);
        GetTracksResponse EndGetTracks(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/GetTracksUpdate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetTracksUpdate(GetTracksUpdateRequest req, System.AsyncCallback callback, object asyncState);
        GetTracksUpdateResponse EndGetTracksUpdate(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/SearchTracks", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginSearchTracks(SearchTracksRequest req, System.AsyncCallback callback, object asyncState);
        SearchTracksResponse EndSearchTracks(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/GetMyTracks", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetMyTracks(GetMyTracksRequest req, System.AsyncCallback callback, object asyncState);
        GetMyTracksResponse EndGetMyTracks(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/UploadTrack", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginUploadTrack(UploadTrackRequest req, System.AsyncCallback callback, object asyncState);
        UploadTrackResponse EndUploadTrack(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/HideTrack", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginHideTrack(HideTrackRequest req, System.AsyncCallback callback, object asyncState);
        HideTrackResponse EndHideTrack(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/HasTrack", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginHasTrack(HasTrackRequest req, System.AsyncCallback callback, object asyncState);
        HasTrackResponse EndHasTrack(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/GetTrack", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetTrack(GetTrackRequest req, System.AsyncCallback callback, object asyncState);
        GetTrackResponse EndGetTrack(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/GetTrackData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetTrackData(GetTrackDataRequest req, System.AsyncCallback callback, object asyncState);
        GetTrackDataResponse EndGetTrackData(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/GetCountry", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetCountry(GetCountryRequest req, System.AsyncCallback callback, object asyncState);
        GetCountryResponse EndGetCountry(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/GetCountries", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetCountries(GetCountriesRequest req, System.AsyncCallback callback, object asyncState);
        GetCountriesResponse EndGetCountries(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrackPortal/RecalculateCourse", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginRecalculateCourse(RecalculateCourseRequest req, System.AsyncCallback callback, object asyncState);
        RecalculateCourseResponse EndRecalculateCourse(System.IAsyncResult result);
    }
}

namespace EvvoVan.User {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.bikeportal.example/UserPortal", ConfigurationName="User.UserPortalSoap")]
    public interface UserPortalSoap {

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/login", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult Beginlogin(LoginRequest req, System.AsyncCallback callback, object asyncState);
        LoginResponse Endlogin(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/getUsernames", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BegingetUsernames(GetUserNamesRequest req, System.AsyncCallback callback, object asyncState);
        GetUserNamesResponse EndgetUsernames(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/getUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BegingetUser(GetUserRequest req, System.AsyncCallback callback, object asyncState);
        GetUserResponse EndgetUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/registerUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginregisterUser(RegisterUserRequest req, System.AsyncCallback callback, object asyncState);
        RegisterUserResponse EndregisterUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/ChangePassword", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginChangePassword(ChangePasswordRequest req, System.AsyncCallback callback, object asyncState);
        ChangePasswordResponse EndChangePassword(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/forgotPassword", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginforgotPassword(ForgotPasswordRequest req, System.AsyncCallback callback, object asyncState);
        ForgotPasswordResponse EndforgotPassword(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/GetUserProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetUserProfile(GetUserProfileRequest req, System.AsyncCallback callback, object asyncState);
        GetUserProfileResponse EndGetUserProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/UpdateUserProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginUpdateUserProfile(UpdateUserProfileRequest req, System.AsyncCallback callback, object asyncState);
        UpdateUserProfileResponse EndUpdateUserProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/UploadAvatar", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginUploadAvatar(UploadAvatarRequest req, System.AsyncCallback callback, object asyncState);
        UploadAvatarResponse EndUploadAvatar(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/UserPortal/ClearAvatar", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginClearAvatar(ClearAvatarRequest req, System.AsyncCallback callback, object asyncState);
        ClearAvatarResponse EndClearAvatar(System.IAsyncResult result);
    }
}

namespace EvvoVan.UserTraining {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.bikeportal.example/TrainingPortal/", ConfigurationName="UserTraining.TrainingPortalSoap")]
    public interface TrainingPortalSoap {

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrainingPortal/GetUserTrainings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetUserTrainings(GetUserTrainingsRequest req, System.AsyncCallback callback, object asyncState);
        GetUserTrainingsResponse EndGetUserTrainings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrainingPortal/GetUserTraining", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetUserTraining(GetUserTrainingRequest req, System.AsyncCallback callback, object asyncState);
        GetUserTrainingResponse EndGetUserTraining(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.bikeportal.example/TrainingPortal/SendUserTraining", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginSendUserTraining(SendUserTrainingRequest req, System.AsyncCallback callback, object asyncState);
        SendUserTrainingResponse EndSendUserTraining(System.IAsyncResult result);
    }
}
