/*
 * Holds the navigation state of the online group and team screens: which control is shown in each
 * of the two view slots and which group, race and team are current. Each screen control is created
 * on first access and then reused, so a control keeps its state when the views switch back to it.
 * Views and objects are bindable properties that raise change notifications through
 * PropertyNotifyBase. Init picks the first team view from whether the signed-in user already has a
 * team.
 */
using System.Windows;
using System.Windows.Controls;
using PELLERIX.Common;
using EvvoVan.Group;
using EvvoVan.Race;

namespace GARVATRO
{
	public class OnlineModel : PropertyNotifyBase
	{
		private UserControl _currentView = null;
		private UserControl _currentTeamView = null;

		private GroupList _GroupListControl = null;
		private SearchGroup _SearchGroupControl = null;
		private GroupControl _GroupControl = null;
		private EditGroupControl _EditGroupControl = null;
		private WriteGroupMessageControl _WriteGroupMessageControl = null;
		private GroupRaces _GroupRacesControl = null;
		private RaceViewControl _RaceViewControl = null;
		private GroupHighScoreControl _GroupHighScoreControl = null;

		private SearchTeam _SearchTeamControl = null;
		private TeamControl _TeamControl = null;
		private TeamHighScoreControl _TeamHighScoreControl = null;
		private EditTeamControl _EditTeamControl = null;

		private GroupObject _currentGroupObject = null;
		private RaceObject _currentRaceObject = null;
		private EvvoVan.Team.TeamObject _currentTeamObject = null;

		/// <summary>
		/// A user without a team starts on the team search, which is initialized here; otherwise
		/// the user's team becomes current before its view is shown, so listeners to the view
		/// change already find the team.
		/// </summary>
		public void Init() 
		{
			if (GARVATROModel.Instance.DataModel.Services.UserTeam == null)
			{
				CurrentTeamView = SearchTeamControl;
				SearchTeamControl.initSearch();
			}
			else
			{
				CurrentTeamObject = GARVATROModel.Instance.DataModel.Services.UserTeam;
				CurrentTeamView = this.TeamControl;
			}
		}

		/// <summary>
		/// Setters notify only when the reference changes, so assigning the current control again
		/// raises nothing.
		/// </summary>
		public UserControl CurrentView
		{
			get { return _currentView; }
			set
			{
				if (_currentView != value)
				{
					_currentView = value;
					OnPropertyChanged("CurrentView", false);
				}
			}
		}

		public UserControl CurrentTeamView
		{
			get { return _currentTeamView; }
			set
			{
				if (_currentTeamView != value)
				{
					_currentTeamView = value;
					OnPropertyChanged("CurrentTeamView", false);
				}
			}
		}

		public GroupObject CurrentGroupObject
		{
			get { return _currentGroupObject; }
			set
			{
				if (_currentGroupObject != value)
				{
					_currentGroupObject = value;
					OnPropertyChanged("CurrentGroupObject", false);
				}
			}
		}

		public EvvoVan.Team.TeamObject CurrentTeamObject
		{
			get { return _currentTeamObject; }
			set
			{
				if (_currentTeamObject != value)
				{
					_currentTeamObject = value;
					OnPropertyChanged("CurrentTeamObject", false);
				}
			}
		}

		/// <summary>
		/// Lets callers announce edits made inside the current group object; the setter would not
		/// notify, since the reference stays the same.
		/// </summary>
		public void CurrentGroupObjectChanged()
		{
			OnPropertyChanged("CurrentGroupObject", false);
		}

		/// <summary>
		/// Same as CurrentGroupObjectChanged, for the current team.
		/// </summary>
		public void CurrentTeamObjectChanged()
		{
			OnPropertyChanged("CurrentTeamObject", false);
		}

		public RaceObject CurrentRaceObject
		{
			get { return _currentRaceObject; }
			// Unlike the other setters, this notifies on every assignment, including the same race
			// object again.
			set
			{
				_currentRaceObject = value;
				OnPropertyChanged("CurrentRaceObject", false);
			}
		}

		public GroupList GroupListControl
		{
			// Created on first access and kept for the life of the model; the other control
			// getters follow the same pattern.
			get { if (_GroupListControl == null) _GroupListControl = new GroupList(); return _GroupListControl; }
		}

		public SearchGroup SearchGroupControl
		{
			get { if (_SearchGroupControl == null) _SearchGroupControl = new SearchGroup(); return _SearchGroupControl; }
		}

		public GroupControl GroupControl
		{
			get { if (_GroupControl == null) _GroupControl = new GroupControl(); return _GroupControl; }
		}

		public EditGroupControl EditGroupControl
		{
			get { if (_EditGroupControl == null) _EditGroupControl = new EditGroupControl(); return _EditGroupControl; }
		}

		public WriteGroupMessageControl WriteGroupMessageControl
		{
			get
			{
				if (_WriteGroupMessageControl == null) _WriteGroupMessageControl = new WriteGroupMessageControl();
				return _WriteGroupMessageControl;
			}
		}

		public GroupRaces GroupRacesControl
		{
			get { if (_GroupRacesControl == null) _GroupRacesControl = new GroupRaces(); return _GroupRacesControl; }
		}

		public RaceViewControl RaceViewControl
		{
			get { if (_RaceViewControl == null) _RaceViewControl = new RaceViewControl(); return _RaceViewControl; }
		}

		public GroupHighScoreControl GroupHighScoreControl
		{
			get
			{
				if (_GroupHighScoreControl == null) _GroupHighScoreControl = new GroupHighScoreControl();
				return _GroupHighScoreControl;
			}
		}

		public SearchTeam SearchTeamControl
		{
			get { if (_SearchTeamControl == null) _SearchTeamControl = new SearchTeam(); return _SearchTeamControl; }
		}

		public TeamControl TeamControl
		{
			get { if (_TeamControl == null) _TeamControl = new TeamControl(); return _TeamControl; }
		}

		public TeamHighScoreControl TeamHighScoreControl
		{
			get
			{
				if (_TeamHighScoreControl == null) _TeamHighScoreControl = new TeamHighScoreControl();
				return _TeamHighScoreControl;
			}
		}

		public EditTeamControl EditTeamControl
		{
			get
			{
				if (_EditTeamControl == null) _EditTeamControl = new EditTeamControl();
				return _EditTeamControl;
			}
		}
	}
}
