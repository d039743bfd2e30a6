using System;

namespace GARVATRO.CourseManager
{
	/// <summary>
	/// A course in the course chooser's tree. Selecting it makes it the tree's selected item.
	/// </summary>
	public class CourseTreeItem
	{
		private CourseHeader _item;
		private CourseTree _tree;
		private CourseTreeFolder _parent;
		private bool _isSelected;
		private int _intendLevel;

		public CourseTreeItem(CourseHeader item, CourseTree tree, CourseTreeFolder parent)
		{
			_item = item;
			_tree = tree;
			_parent = parent;
			_isSelected = false;
			_intendLevel = 0;
		}

		public CourseHeader Item
		{
			get { return _item; }
		}

		public string Name
		{
			get { return _item.Name; }
		}

		/// <summary>
		/// Indentation depth in the tree.
		/// </summary>
		public int IntendLevel
		{
			get { return _intendLevel; }
			set { _intendLevel = value; }
		}

		/// <summary>
		/// Setting true selects the item in its tree (and there its twin in the flat list);
		/// setting false only clears the mark.
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				if (value && _tree != null)
				{
					_tree.SelectedItem = this;
				}
			}
		}
	}
}
