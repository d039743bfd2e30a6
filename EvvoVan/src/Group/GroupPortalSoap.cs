namespace EvvoVan.Group
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using EvvoVan.Group;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://portal.example/GroupPortal/", ConfigurationName="Group.GroupPortalSoap")]
    public interface GroupPortalSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/GetAllGroups", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetAllGroups(GetAllGroupsRequest req, System.AsyncCallback callback, object asyncState);
        
        GetAllGroupsResponse EndGetAllGroups(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/GetMyGroups", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetMyGroups(GetMyGroupsRequest req, System.AsyncCallback callback, object asyncState);
        
        GetMyGroupsResponse EndGetMyGroups(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/GetGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetGroup(GetGroupRequest req, System.AsyncCallback callback, object asyncState);
        
        GetGroupResponse EndGetGroup(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/JoinGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginJoinGroup(JoinGroupRequest req, System.AsyncCallback callback, object asyncState);
        
        JoinGroupResponse EndJoinGroup(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/LeaveGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginLeaveGroup(LeaveGroupRequest req, System.AsyncCallback callback, object asyncState);
        
        LeaveGroupResponse EndLeaveGroup(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/AgreeMembership", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginAgreeMembership(AgreeMembershipRequest req, System.AsyncCallback callback, object asyncState);
        
        AgreeMembershipResponse EndAgreeMembership(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/BanUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginBanUser(BanUserRequest req, System.AsyncCallback callback, object asyncState);
        
        BanUserResponse EndBanUser(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/RemoveMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginRemoveMember(RemoveMemberRequest req, System.AsyncCallback callback, object asyncState);
        
        RemoveMemberResponse EndRemoveMember(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/GetBannedMembers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetBannedMembers(GetBannedMembersRequest req, System.AsyncCallback callback, object asyncState);
        
        GetBannedMembersResponse EndGetBannedMembers(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/GroupMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGroupMessages(GroupMessagesRequest req, System.AsyncCallback callback, object asyncState);
        
        GroupMessagesResponse EndGroupMessages(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/AddGroupMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginAddGroupMessage(AddGroupMessageRequest req, System.AsyncCallback callback, object asyncState);
        
        AddGroupMessageResponse EndAddGroupMessage(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/GetGroupHighscore", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginGetGroupHighscore(GetGroupHighscoreRequest req, System.AsyncCallback callback, object asyncState);
        
        GetGroupHighscoreResponse EndGetGroupHighscore(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/CreateGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginCreateGroup(CreateGroupRequest req, System.AsyncCallback callback, object asyncState);
        
        CreateGroupResponse EndCreateGroup(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/UpdateGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginUpdateGroup(UpdateGroupRequest req, System.AsyncCallback callback, object asyncState);
        
        UpdateGroupResponse EndUpdateGroup(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/DeleteGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginDeleteGroup(DeleteGroupRequest req, System.AsyncCallback callback, object asyncState);
        
        DeleteGroupResponse EndDeleteGroup(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://portal.example/GroupPortal/SendGroupMail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestBase))]
        System.IAsyncResult BeginSendGroupMail(SendGroupMailRequest req, System.AsyncCallback callback, object asyncState);
        
        SendGroupMailResponse EndSendGroupMail(System.IAsyncResult result);
    }
    
}
