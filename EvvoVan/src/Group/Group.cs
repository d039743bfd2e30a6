using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;

namespace EvvoVan.Group
{
	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough]  
	[XmlIncludeAttribute(typeof(SendGroupMailResponse))]  
	[XmlIncludeAttribute(typeof(DeleteGroupResponse))]  
	[XmlIncludeAttribute(typeof(UpdateGroupResponse))]  
	[XmlIncludeAttribute(typeof(CreateGroupResponse))]  
	[XmlIncludeAttribute(typeof(GetGroupHighscoreResponse))]  
	[XmlIncludeAttribute(typeof(AddGroupMessageResponse))]  
	[XmlIncludeAttribute(typeof(GroupMessagesResponse))]  
	[XmlIncludeAttribute(typeof(GetBannedMembersResponse))]  
	[XmlIncludeAttribute(typeof(RemoveMemberResponse))]  
	[XmlIncludeAttribute(typeof(BanUserResponse))]  
	[XmlIncludeAttribute(typeof(AgreeMembershipResponse))]  
	[XmlIncludeAttribute(typeof(LeaveGroupResponse))]  
	[XmlIncludeAttribute(typeof(JoinGroupResponse))]  
	[XmlIncludeAttribute(typeof(GetGroupResponse))]  
	[XmlIncludeAttribute(typeof(GetMyGroupsResponse))]  
	[XmlIncludeAttribute(typeof(GetAllGroupsResponse))]  
	[XmlType(Namespace="http://www.portal.example/GroupPortal/")]  
	public abstract class ResponseBase : INotifyPropertyChanged
	{

		private int resultCodeField;

		private string errorMessageField;

		private string stackTraceField;

		[XmlElementAttribute(Order=0)]  
		public int ResultCode
		{
			get
			{
				return this.resultCodeField;
			}
			set
			{
				this.resultCodeField = value;
				this.RaisePropertyChanged("ResultCode");
			}
		}

		[XmlElementAttribute(Order=1)]  
		public string ErrorMessage
		{
			get
			{
				return this.errorMessageField;
			}
			set
			{
				this.errorMessageField = value;
				this.RaisePropertyChanged("ErrorMessage");
			}
		}

		[XmlElementAttribute(Order=2)]  
		public string StackTrace
		{
			get
			{
				return this.stackTraceField;
			}
			set
			{
				this.stackTraceField = value;
				this.RaisePropertyChanged("StackTrace");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough]  
	[XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]  
	public class SendGroupMailResponse : ResponseBase
	{
	}
	
	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough]  
	[XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]  
	public class PinboardMessage : INotifyPropertyChanged
	{

		private long idField;

		private long groupIDField;

		private UserObject authorField;

		private System.DateTime publishDateField;

		private string messageField;

		[XmlElementAttribute(Order=0)]  
		public long ID
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
				this.RaisePropertyChanged("ID");
			}
		}

		[XmlElementAttribute(Order=1)]  
		public long GroupID
		{
			get
			{
				return this.groupIDField;
			}
			set
			{
				this.groupIDField = value;
				this.RaisePropertyChanged("GroupID");
			}
		}

		[XmlElementAttribute(Order=2)]  
		public UserObject Author
		{
			get
			{
				return this.authorField;
			}
			set
			{
				this.authorField = value;
				this.RaisePropertyChanged("Author");
			}
		}

		[XmlElementAttribute(Order=3)]  
		public System.DateTime PublishDate
		{
			get
			{
				return this.publishDateField;
			}
			set
			{
				this.publishDateField = value;
				this.RaisePropertyChanged("PublishDate");
			}
		}

		[XmlElementAttribute(Order=4)]  
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
				this.RaisePropertyChanged("Message");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough]  
	[XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]  
	public class GroupMember : INotifyPropertyChanged
	{

		private long memberIDField;

		private UserObject userField;

		private System.DateTime joinDateField;

		private bool membershipAgreedField;

		[XmlElementAttribute(Order=0)]  
		public long MemberID
		{
			get
			{
				return this.memberIDField;
			}
			set
			{
				this.memberIDField = value;
				this.RaisePropertyChanged("MemberID");
			}
		}

		[XmlElementAttribute(Order=1)]  
		public UserObject User
		{
			get
			{
				return this.userField;
			}
			set
			{
				this.userField = value;
				this.RaisePropertyChanged("User");
			}
		}

		[XmlElementAttribute(Order=2)]  
		public System.DateTime JoinDate
		{
			get
			{
				return this.joinDateField;
			}
			set
			{
				this.joinDateField = value;
				this.RaisePropertyChanged("JoinDate");
			}
		}

		[XmlElementAttribute(Order=3)]  
		public bool MembershipAgreed
		{
			get
			{
				return this.membershipAgreedField;
			}
			set
			{
				this.membershipAgreedField = value;
				this.RaisePropertyChanged("MembershipAgreed");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace = "http://www.portal.example/GroupPortal/")]
	public class GroupHighScore : INotifyPropertyChanged
	{

		private UserObject memberField;

		private int raceCountField;

		private int victoryField;

		private double rankField;

		private double averageSpeedField;

		private double averagePulseField;

		private double averageRPMField;

		private double averagePowerField;

		private int totalTimeField;

		private double totalDistanceField;

		private int totalEnergyField;

		private int totalStrokesField;

		private double averageBrakeLevelField;

		private double averageMaxPowerField;

		private long totalTimeMSField;

		[XmlElementAttribute(Order = 0)]
		public UserObject Member
		{
			get
			{
				return this.memberField;
			}
			set
			{
				this.memberField = value;
				this.RaisePropertyChanged("Member");
			}
		}

		[XmlElementAttribute(Order = 1)]
		public int RaceCount
		{
			get
			{
				return this.raceCountField;
			}
			set
			{
				this.raceCountField = value;
				this.RaisePropertyChanged("RaceCount");
			}
		}

		[XmlElementAttribute(Order = 2)]
		public int Victory
		{
			get
			{
				return this.victoryField;
			}
			set
			{
				this.victoryField = value;
				this.RaisePropertyChanged("Victory");
			}
		}

		[XmlElementAttribute(Order = 3)]
		public double Rank
		{
			get
			{
				return this.rankField;
			}
			set
			{
				this.rankField = value;
				this.RaisePropertyChanged("Rank");
			}
		}

		[XmlElementAttribute(Order = 4)]
		public double AverageSpeed
		{
			get
			{
				return this.averageSpeedField;
			}
			set
			{
				this.averageSpeedField = value;
				this.RaisePropertyChanged("AverageSpeed");
			}
		}

		[XmlElementAttribute(Order = 5)]
		public double AveragePulse
		{
			get
			{
				return this.averagePulseField;
			}
			set
			{
				this.averagePulseField = value;
				this.RaisePropertyChanged("AveragePulse");
			}
		}

		[XmlElementAttribute(Order = 6)]
		public double AverageRPM
		{
			get
			{
				return this.averageRPMField;
			}
			set
			{
				this.averageRPMField = value;
				this.RaisePropertyChanged("AverageRPM");
			}
		}

		[XmlElementAttribute(Order = 7)]
		public double AveragePower
		{
			get
			{
				return this.averagePowerField;
			}
			set
			{
				this.averagePowerField = value;
				this.RaisePropertyChanged("AveragePower");
			}
		}

		[XmlElementAttribute(Order = 8)]
		public int TotalTime
		{
			get
			{
				return this.totalTimeField;
			}
			set
			{
				this.totalTimeField = value;
				this.RaisePropertyChanged("TotalTime");
			}
		}

		[XmlElementAttribute(Order = 9)]
		public double TotalDistance
		{
			get
			{
				return this.totalDistanceField;
			}
			set
			{
				this.totalDistanceField = value;
				this.RaisePropertyChanged("TotalDistance");
			}
		}

		[XmlElementAttribute(Order = 10)]
		public int TotalEnergy
		{
			get
			{
				return this.totalEnergyField;
			}
			set
			{
				this.totalEnergyField = value;
				this.RaisePropertyChanged("TotalEnergy");
			}
		}

		[XmlElementAttribute(Order = 11)]
		public int TotalStrokes
		{
			get
			{
				return this.totalStrokesField;
			}
			set
			{
				this.totalStrokesField = value;
				this.RaisePropertyChanged("TotalStrokes");
			}
		}

		[XmlElementAttribute(Order = 12)]
		public double AverageBrakeLevel
		{
			get
			{
				return this.averageBrakeLevelField;
			}
			set
			{
				this.averageBrakeLevelField = value;
				this.RaisePropertyChanged("AverageBrakeLevel");
			}
		}

		[XmlElementAttribute(Order = 13)]
		public double AverageMaxPower
		{
			get
			{
				return this.averageMaxPowerField;
			}
			set
			{
				this.averageMaxPowerField = value;
				this.RaisePropertyChanged("AverageMaxPower");
			}
		}

		[XmlElementAttribute(Order = 14)]
		public long TotalTimeMS
		{
			get
			{
				return this.totalTimeMSField;
			}
			set
			{
				this.totalTimeMSField = value;
				this.RaisePropertyChanged("TotalTimeMS");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace = "http://www.portal.example/GroupPortal/")]
	public class GroupObject : INotifyPropertyChanged
	{

		private long idField;

		private UserObject creatorField;

		private System.DateTime creationDateField;

		private string titleField;

		private string descriptionField;

		private bool requireAgreementField;

		private GroupMember[] membersField;

		private int pinboardMessageCountField;

		private int memberCountField;

		private bool currentUserIsGroupMemberField;

		[XmlElementAttribute(Order = 0)]
		public long ID
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
				this.RaisePropertyChanged("ID");
			}
		}

		[XmlElementAttribute(Order = 1)]
		public UserObject Creator
		{
			get
			{
				return this.creatorField;
			}
			set
			{
				this.creatorField = value;
				this.RaisePropertyChanged("Creator");
			}
		}

		[XmlElementAttribute(Order = 2)]
		public System.DateTime CreationDate
		{
			get
			{
				return this.creationDateField;
			}
			set
			{
				this.creationDateField = value;
				this.RaisePropertyChanged("CreationDate");
			}
		}

		[XmlElementAttribute(Order = 3)]
		public string Title
		{
			get
			{
				return this.titleField;
			}
			set
			{
				this.titleField = value;
				this.RaisePropertyChanged("Title");
			}
		}

		[XmlElementAttribute(Order = 4)]
		public string Description
		{
			get
			{
				return this.descriptionField;
			}
			set
			{
				this.descriptionField = value;
				this.RaisePropertyChanged("Description");
			}
		}

		[XmlElementAttribute(Order = 5)]
		public bool RequireAgreement
		{
			get
			{
				return this.requireAgreementField;
			}
			set
			{
				this.requireAgreementField = value;
				this.RaisePropertyChanged("RequireAgreement");
			}
		}

		[XmlArrayAttribute(Order = 6)]
		public GroupMember[] Members
		{
			get
			{
				return this.membersField;
			}
			set
			{
				this.membersField = value;
				this.RaisePropertyChanged("Members");
			}
		}

		[XmlElementAttribute(Order = 7)]
		public int PinboardMessageCount
		{
			get
			{
				return this.pinboardMessageCountField;
			}
			set
			{
				this.pinboardMessageCountField = value;
				this.RaisePropertyChanged("PinboardMessageCount");
			}
		}

		[XmlElementAttribute(Order = 8)]
		public int MemberCount
		{
			get
			{
				return this.memberCountField;
			}
			set
			{
				this.memberCountField = value;
				this.RaisePropertyChanged("MemberCount");
			}
		}

		[XmlElementAttribute(Order = 9)]
		public bool CurrentUserIsGroupMember
		{
			get
			{
				return this.currentUserIsGroupMemberField;
			}
			set
			{
				this.currentUserIsGroupMemberField = value;
				this.RaisePropertyChanged("CurrentUserIsGroupMember");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough]  
	[XmlTypeAttribute(Namespace="http://www.portal.example/GroupPortal/")]  
	public class UserObject : INotifyPropertyChanged
	{

		private int idField;

		private string usernameField;

		private string avatarField;

		private string nameField;

		private string teamShortNameField;

		private long teamIDField;

		private int[] userGroupsField;

		private string emailField;

		private bool tx_usertourconcept_mailField;

		private bool tx_usertourconcept_groupmailField;

		private double totalMilageField;

		private int totalTimeField;

		private int totalEnergyField;

		[XmlElementAttribute(Order=0)]  
		public int ID
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
				this.RaisePropertyChanged("ID");
			}
		}

		[XmlElementAttribute(Order=1)]  
		public string Username
		{
			get
			{
				return this.usernameField;
			}
			set
			{
				this.usernameField = value;
				this.RaisePropertyChanged("Username");
			}
		}

		[XmlElementAttribute(Order=2)]  
		public string Avatar
		{
			get
			{
				return this.avatarField;
			}
			set
			{
				this.avatarField = value;
				this.RaisePropertyChanged("Avatar");
			}
		}

		[XmlElementAttribute(Order=3)]  
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
				this.RaisePropertyChanged("Name");
			}
		}

		[XmlElementAttribute(Order=4)]  
		public string TeamShortName
		{
			get
			{
				return this.teamShortNameField;
			}
			set
			{
				this.teamShortNameField = value;
				this.RaisePropertyChanged("TeamShortName");
			}
		}

		[XmlElementAttribute(Order=5)]  
		public long TeamID
		{
			get
			{
				return this.teamIDField;
			}
			set
			{
				this.teamIDField = value;
				this.RaisePropertyChanged("TeamID");
			}
		}

		[XmlArrayAttribute(Order=6)]  
		public int[] UserGroups
		{
			get
			{
				return this.userGroupsField;
			}
			set
			{
				this.userGroupsField = value;
				this.RaisePropertyChanged("UserGroups");
			}
		}

		[XmlElementAttribute(Order=7)]  
		public string Email
		{
			get
			{
				return this.emailField;
			}
			set
			{
				this.emailField = value;
				this.RaisePropertyChanged("Email");
			}
		}

		[XmlElementAttribute(Order=8)]  
		public bool tx_usertourconcept_mail
		{
			get
			{
				return this.tx_usertourconcept_mailField;
			}
			set
			{
				this.tx_usertourconcept_mailField = value;
				this.RaisePropertyChanged("tx_usertourconcept_mail");
			}
		}

		[XmlElementAttribute(Order=9)]  
		public bool tx_usertourconcept_groupmail
		{
			get
			{
				return this.tx_usertourconcept_groupmailField;
			}
			set
			{
				this.tx_usertourconcept_groupmailField = value;
				this.RaisePropertyChanged("tx_usertourconcept_groupmail");
			}
		}

		[XmlElementAttribute(Order=10)]  
		public double TotalMilage
		{
			get
			{
				return this.totalMilageField;
			}
			set
			{
				this.totalMilageField = value;
				this.RaisePropertyChanged("TotalMilage");
			}
		}

		[XmlElementAttribute(Order=11)]  
		public int TotalTime
		{
			get
			{
				return this.totalTimeField;
			}
			set
			{
				this.totalTimeField = value;
				this.RaisePropertyChanged("TotalTime");
			}
		}

		[XmlElementAttribute(Order=12)]  
		public int TotalEnergy
		{
			get
			{
				return this.totalEnergyField;
			}
			set
			{
				this.totalEnergyField = value;
				this.RaisePropertyChanged("TotalEnergy");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
