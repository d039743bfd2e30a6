using System;
using System.Collections.Generic;
using System.IO;

namespace GARVATRO.CourseManager
{
	/// <summary>
	/// A folder of the course chooser's tree. Its ItemChildren are its courses that pass the
	/// tree's search word and filters.
	/// </summary>
	public class CourseTreeFolder
	{
		/// <summary>
		/// Folders searched for the videos of RLV courses (FilterRLVPresent).
		/// </summary>
		public static List<string> VideoFolders = new List<string>();

		private CourseTree _tree;
		private CourseTreeFolder _parent;
		private string _name;
		private string _directory;
		private bool _isExpanded;
		private int _intendLevel;
		private List<CourseTreeFolder> _folders;
		private List<CourseTreeItem> _courses;

		public CourseTreeFolder(CourseTree tree, CourseTreeFolder parent, string name, string directory)
		{
			_tree = tree;
			_parent = parent;
			_name = name;
			_directory = directory;
			_isExpanded = true;
			_intendLevel = 0;
			_folders = new List<CourseTreeFolder>();
			_courses = new List<CourseTreeItem>();
		}

		public string Name
		{
			get { return _name; }
		}

		public string Directory
		{
			get { return _directory; }
		}

		public int IntendLevel
		{
			get { return _intendLevel; }
			set { _intendLevel = value; }
		}

		public List<CourseTreeFolder> Folders
		{
			get { return _folders; }
		}

		public List<CourseTreeItem> Courses
		{
			get { return _courses; }
		}

		public bool HasChildren
		{
			get { return _folders.Count > 0 || _courses.Count > 0; }
		}

		/// <summary>
		/// Setting it tells CourseTree.ItemExpandedChanged; setIsExpanded does not.
		/// </summary>
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				_isExpanded = value;
				CourseTree.raiseItemExpandedChanged();
			}
		}

		public void setIsExpanded(bool value)
		{
			_isExpanded = value;
		}

		/// <summary>
		/// The names from the root folder down to this one, joined by "/".
		/// </summary>
		public string GetFullName()
		{
			return _parent == null ? _name : _parent.GetFullName() + "/" + _name;
		}

		/// <summary>
		/// The courses that pass the tree's search word and filters.
		/// </summary>
		public List<CourseTreeItem> ItemChildren
		{
			get
			{
				List<CourseTreeItem> res = new List<CourseTreeItem>();
				foreach (CourseTreeItem i in _courses)
				{
					if (_tree == null || passes(i.Item))
					{
						res.Add(i);
					}
				}
				return res;
			}
		}

		/// <summary>
		/// Sorts folders and courses by name, down the whole tree; rower courses by length.
		/// </summary>
		public void sortChildren(bool isRower)
		{
			_folders.Sort((a, b) => a.Name.CompareTo(b.Name));
			if (isRower)
			{
				_courses.Sort((a, b) => a.Item.Length.CompareTo(b.Item.Length));
			}
			else
			{
				_courses.Sort((a, b) => string.Compare(a.Name, b.Name));
			}
			foreach (CourseTreeFolder f in _folders)
			{
				f.sortChildren(isRower);
			}
		}

		private bool passes(CourseHeader h)
		{
			if (!string.IsNullOrEmpty(_tree.SearchWord) && (h.Name == null || h.Name.IndexOf(_tree.SearchWord, StringComparison.CurrentCultureIgnoreCase) < 0))
				return false;
			if (_tree.FilterUserDefined && h.UserID <= 0)
				return false;
			if (_tree.FilterOnline && !h.OnlineCourse && !h.FromPortal)
				return false;
			if (_tree.FilterContinuable && !h.CanContinue)
				return false;
			if (_tree.FilterTrainingCount && h.TrainingCount <= 0)
				return false;
			if (_tree.FilterRLVPresent && !(h.HasRLV && videoPresent(h.RLVVideoName)))
				return false;
			if (_tree.FilterCountry != null && (h.Country ?? "") != _tree.FilterCountry)
				return false;
			return inRange(h.Length, _tree.FilterMinLength, _tree.FilterMaxLength)
				&& inRange(h.HeightUp, _tree.FilterMinHeightUp, _tree.FilterMaxHeightUp)
				&& inRange(h.HeightDown, _tree.FilterMinHeightDown, _tree.FilterMaxHeightDown)
				&& inRange(h.MinGrade, _tree.FilterMinGrade, double.NaN)
				&& inRange(h.MaxGrade, double.NaN, _tree.FilterMaxGrade);
		}

		/// <summary>
		/// A NaN bound is not set.
		/// </summary>
		private static bool inRange(double value, double min, double max)
		{
			return (double.IsNaN(min) || value >= min) && (double.IsNaN(max) || value <= max);
		}

		private static bool videoPresent(string videoName)
		{
			if (string.IsNullOrEmpty(videoName))
				return false;
			foreach (string folder in VideoFolders)
			{
				if (File.Exists(Path.Combine(folder, videoName)))
					return true;
			}
			return false;
		}
	}
}
