using System;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using WMGeo;

namespace GARVATRO.CourseManager 
{
	/// <summary>
	/// Summary record for one course in the catalogue. It holds the name, type, owner, file, start
	/// point, length, climbing figures and resume state, and it can hold the loaded course object.
	/// </summary>
	public class CourseHeader
	{
		private System.Guid guid;
		private bool _canContinue;
		private bool _continueBaseIsTime;
		private Training _continuableTraining;
		private ulong courseID;
		private string name;
		private CourseType type;
		private int userID;
		private bool customizable;
		private string filename;
		private string vdir;
		private Point2D start;
		private string comment1;
		private string comment2;
		private string country;
		private bool onlineCourse;
		private long trackID;
		private double length;
		private Course course;
		private bool wasVisible;
		private bool hasRLV;
		private string rlvVideoName;
		private bool fromPortal;
		private int fcountTrainings;
		private int fcountOwnTrainings;

		private double minGrade;
		private double maxGrade;
		private double heightDiff;
		private double heightUp;
		private double heightDown;

		/// <summary>
		/// An EmptyConstructor
		/// </summary>
		public CourseHeader()
		{
			// -1 means there is no track ID to show to users.
			this.trackID = -1;
			course = null;
			// -1 means the header has no owning user.
			userID = -1;
			onlineCourse = false; //default!
			_canContinue = false;
			_continueBaseIsTime = false;
			_continuableTraining = null;
			fromPortal = false;
			rlvVideoName = "";
			this.fcountTrainings = 0;
			this.fcountOwnTrainings = 0;

			// NaN means the climbing figures have not been computed. Callers have to test with
			// double.IsNaN, because NaN never compares equal, not even to itself.
			minGrade = double.NaN;
			maxGrade = double.NaN;
			heightDiff = double.NaN;
			heightUp = double.NaN;
			heightDown = double.NaN;
		}

		/// <summary>
		/// Private copy constructor. OnlineCourse, TrackID and Length are reset to false, -1 and 0
		/// rather than copied, and ContinuableTraining starts as null. CourseObj is copied as a
		/// reference, so the copy and the source share one Course.
		/// </summary>
		private CourseHeader(CourseHeader c)
		{
			this.guid = c.guid;
			this.name = c.name;
			this.type = c.type;
			this.userID = c.userID;
			this.customizable = c.customizable;
			this.filename = c.filename;
			this.vdir = c.vdir;
			this.start = c.start;
			this.comment1 = c.comment1;
			this.comment2 = c.comment2;
			this.country = c.country;
			this.onlineCourse = false;
			this.trackID = -1;
			this.length = 0.0;
			this.course = c.course;
			this.wasVisible = c.wasVisible;
			this.courseID = c.courseID;
			_canContinue = c._canContinue;
			_continueBaseIsTime = c._continueBaseIsTime;
			_continuableTraining = null; //must be set by caller with new parameters!
			this.hasRLV = c.hasRLV;
			this.rlvVideoName = c.rlvVideoName;
			this.fromPortal = c.fromPortal;
			this.fcountTrainings = c.fcountTrainings;
			this.fcountOwnTrainings = c.fcountOwnTrainings;

			this.minGrade = c.minGrade;
			this.maxGrade = c.maxGrade;
			this.heightDiff = c.heightDiff;
			this.heightUp = c.heightUp;
			this.heightDown = c.heightDown;
		}

		public ulong CourseID
		{
			get { return this.courseID; }
			set { this.courseID = value; }
		}

		/// <summary>
		/// Gets or sets the GUID associated with the course header.
		/// </summary>
		public System.Guid GUID
		{
			get { return this.guid; }
			set { this.guid = value; }
		}

		/// <summary>
		/// Gets or sets the Name associated with the course header.
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Gets or sets the type flag (see CourseType class) for this course.
		/// </summary>
		public CourseType CourseType
		{
			get { return this.type; }
			set { this.type = value; }
		}

		/// <summary>
		/// Gets or sets the UserID associated with the header.
		/// </summary>
		public int UserID
		{
			get { return this.userID; }
			set { this.userID = value; }
		}

		/// <summary>
		/// Gets or sets the Customizable flag.
		/// </summary>
		public bool Customizable
		{
			get { return this.customizable; }
			set { this.customizable = value; }
		}

		/// <summary>
		/// Sets or gets the (absolute!) filename of the course.
		/// </summary>
		public string Filename
		{
			get { return this.filename; }
			set { this.filename = value; }
		}

		/// <summary>
		/// The filename without its path.
		/// </summary>
		public string Filename2
		{
			get
			{
				if (!string.IsNullOrEmpty(Filename))
				{
					// Filename is expected to be absolute. The platform file info supplies the
					// bare name, for example "track.dat" from a full path.
					return Manager.Platform.GetFileInfo(Filename).Name;
				}
				return "";
			}
		}

		/// <summary>
		/// A virtual directory of the course (typicall year - date - coursename)
		/// </summary>
		public string VirtualDirectory
		{
			get { return this.vdir; }
			set { this.vdir = value; }
		}

		/// <summary>
		/// Gets or sets the start point for a straight line or rectangular course.
		/// </summary>
		public Point2D Start
		{
			get { return this.start; }
			set { this.start = value; }
		}

		/// <summary>
		/// Gets or sets comment.
		/// </summary>
		public string Comment1
		{
			get
			{
				if (!string.IsNullOrEmpty(comment1))
				{
					// Outer whitespace is trimmed first, then every line break is removed. So "
					// a\r\nb " gives "ab", and the text always comes back on one line.
					return comment1.Trim().Replace("\n", "").Replace("\r", "");
				}
				return "";
			}
			set { this.comment1 = value; }
		}

		/// <summary>
		/// Gets or sets an additional comment.
		/// </summary>
		public string Comment2
		{
			get
			{
				if (!string.IsNullOrEmpty(comment2))
				{
					// Normalized the same way as Comment1. A null or empty value reads back as "".
					return comment2.Trim().Replace("\n", "").Replace("\r", "");
				}
				return "";
			}
			set { this.comment2 = value; }
		}

		/// <summary>
		/// Country where this course exists.
		/// </summary>
		public string Country
		{
			get { return this.country; }
			set { this.country = value; }
		}

		/// <summary>
		/// Indicates if this course was downloaded from the portal or if it's from the server itself
		/// </summary>
		public bool OnlineCourse
		{
			get { return this.onlineCourse; }
			set { this.onlineCourse = value; }
		}

		/// <summary>
		/// Company track ID, set to -1 to not show it to the users.
		/// </summary>
		public long TrackID
		{
			get { return this.trackID; }
			set { this.trackID = value; }
		}

		/// <summary>
		/// The length of this course in metres.
		/// </summary>
		public double Length
		{
			get { return this.length; }
			set { this.length = value; }
		}

		/// <summary>
		/// The actual pre-loaded course object or null if not loaded.
		/// </summary>
		public Course CourseObj
		{
			get { return this.course; }
			set { this.course = value; }
		}

		/// <summary>
		/// Gets or sets if this course object was already visible in the execution.
		/// </summary>
		public bool WasVisible
		{
			get { return this.wasVisible; }
			set { this.wasVisible = value; }
		}

		/// <summary>
		/// Gets a boolean value if this course is an animation course without a simulated driver.
		/// </summary>
		public bool IsAnimation
		{
			get
			{
				// These animation types have no simulated driver.
				return this.type == CourseType.ctVideoTour ||
					this.type == CourseType.AnimationTourRLV ||
					this.type == CourseType.AnimationTourRLRV ||
					this.type == CourseType.ActiveSlideShow;
			}
		}

		public bool CanContinue
		{
			get { return _canContinue; }
			set { _canContinue = value; }
		}

		/// <summary>
		/// Resume is possible by distance only when continuing is allowed and the resume base is
		/// not time.
		/// </summary>
		public bool CanContinueDistance
		{
			get { return _canContinue && !_continueBaseIsTime; }
		}

		/// <summary>
		/// Resume by time needs both flags set. CanContinueDistance and CanContinueTime are never
		/// both true.
		/// </summary>
		public bool CanContinueTime
		{
			get { return _canContinue && _continueBaseIsTime; }
		}

		public bool ContinueBaseIsTime
		{
			get { return _continueBaseIsTime; }
			set { _continueBaseIsTime = value; }
		}

		public Training ContinuableTraining
		{
			get { return _continuableTraining; }
			set { _continuableTraining = value; }
		}

		public bool HasRLV
		{
			get { return hasRLV; }
			set { hasRLV = value; }
		}

		public string RLVVideoName
		{
			get { return rlvVideoName; }
			set { rlvVideoName = value; }
		}

		public bool FromPortal
		{
			get { return fromPortal; }
			set { fromPortal = value; }
		}

		public int TrainingCount
		{
			get { return fcountTrainings; }
			set { fcountTrainings = value; }
		}

		public int OwnTrainingCount
		{
			get { return fcountOwnTrainings; }
			set { fcountOwnTrainings = value; }
		}

		/// <summary>
		/// A course counts as having pacers as soon as any training is recorded for it, including
		/// other users' trainings.
		/// </summary>
		public bool HasPacers
		{
			get { return fcountTrainings > 0; }
		}

		public double MinGrade
		{
			get { return minGrade; }
			set { minGrade = value; }
		}

		public double MaxGrade
		{
			get { return maxGrade; }
			set { maxGrade = value; }
		}

		public double HeightDifference
		{
			get { return heightDiff; }
			set { heightDiff = value; }
		}

		public double HeightUp
		{
			get { return heightUp; }
			set { heightUp = value; }
		}

		public double HeightDown
		{
			get { return heightDown; }
			set { heightDown = value; }
		}

	} //class
} //namespace
