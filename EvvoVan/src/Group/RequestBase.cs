using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;

namespace EvvoVan.Group
{
	[GeneratedCode("System.Xml", "4.8.9032.0")]
	[DebuggerStepThrough]  
	[XmlIncludeAttribute(typeof(SendGroupMailRequest))]  
	[XmlIncludeAttribute(typeof(DeleteGroupRequest))]  
	[XmlIncludeAttribute(typeof(UpdateGroupRequest))]  
	[XmlIncludeAttribute(typeof(CreateGroupRequest))]  
	[XmlIncludeAttribute(typeof(GetGroupHighscoreRequest))]  
	[XmlIncludeAttribute(typeof(AddGroupMessageRequest))]  
	[XmlIncludeAttribute(typeof(GroupMessagesRequest))]  
	[XmlIncludeAttribute(typeof(GetBannedMembersRequest))]  
	[XmlIncludeAttribute(typeof(RemoveMemberRequest))]  
	[XmlIncludeAttribute(typeof(BanUserRequest))]  
	[XmlIncludeAttribute(typeof(AgreeMembershipRequest))]  
	[XmlIncludeAttribute(typeof(LeaveGroupRequest))]  
	[XmlIncludeAttribute(typeof(JoinGroupRequest))]  
	[XmlIncludeAttribute(typeof(GetGroupRequest))]  
	[XmlIncludeAttribute(typeof(GetMyGroupsRequest))]  
	[XmlIncludeAttribute(typeof(GetAllGroupsRequest))]  
	[XmlType(Namespace="http://www.portal.example/GroupPortal/")]  
	public abstract class RequestBase : INotifyPropertyChanged
	{

		private string aPI_KEYField;

		private Guid sessionIDField;

		[XmlElementAttribute(Order=0)]  
		public string API_KEY
		{
			get
			{
				return this.aPI_KEYField;
			}
			set
			{
				this.aPI_KEYField = value;
				this.RaisePropertyChanged("API_KEY");
			}
		}

		[XmlElementAttribute(Order=1)]  
		public Guid SessionID
		{
			get
			{
				return this.sessionIDField;
			}
			set
			{
				this.sessionIDField = value;
				this.RaisePropertyChanged("SessionID");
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
