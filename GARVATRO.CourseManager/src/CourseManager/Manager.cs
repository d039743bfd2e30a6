using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using GARVATRO.Database;
using PELLERIX.CommonPCL;
using WMGeo;
using static GARVATRO.Database.Common;

namespace GARVATRO.CourseManager
{
	/// <summary>
	/// The course library. It keeps a header for every course file on disk: the library in
	/// DataFolder/Courses, each user's own courses in DataFolder/UserCourses/&lt;user id&gt; and the
	/// courses saved from the portal in DataFolder/OnlineCourses. Every course it knows is also
	/// listed in the database's track index (Tracks).
	/// </summary>
	public class Manager : PropertyNotifyBase
	{
		// texts of the course chooser, set by the program from its resources
		public static string COURSE_PORTAL = "Portal";
		public static string COURSE_ONLINE = "Online";
		public static string COURSE_USER = "User";
		public static string IPN_WEEK = "Week";
		public static string IPN_PROGRAM = "Program";
		public static string IPN_PROGRAM_HEALTH = "Health";
		public static string IPN_PROGRAM_PERFORMANCE = "Performance";
		public static string IPN_COURSE_COMMENT = "";
		public static string COURSETYPE_COACHING = "Coaching";
		public static string COURSETYPE_PROGRAMS = "Programs";
		public static string COURSETYPE_TOURS = "Tours";
		public static string COURSETYPE_TESTS = "Tests";

		/// <summary>
		/// Windows language ID of the texts shown (1031 German, 1033 English ...).
		/// </summary>
		public static int LANG_CODE = 1031;

		public static string DataFolder = "";
		public static string ConfigFolder = "";
		public static string VideoFolder = "";
		public static string ProgramFolderGARVATRO20 = "";
		public static string ProgramFolderELLATOR = "";

		private const string LibraryFolderName = "Courses";
		private const string UserFolderName = "UserCourses";
		private const string OnlineFolderName = "OnlineCourses";
		private const string CourseFileExtension = ".xml";

		private static IPlatform _platform;
		private static INativeProvider _nativeImplementation;
		private static Manager _instance;

		private readonly object _headersLock = new object();
		private List<CourseHeader> _headers = new List<CourseHeader>();
		private bool _indexing;

		public static IPlatform Platform
		{
			get
			{
				if (_platform == null)
				{
					_platform = new PELLERIX.Platform.Platform();
				}
				return _platform;
			}
			set { _platform = value; }
		}

		/// <summary>
		/// Compression and coders of the platform, handed in by the program.
		/// </summary>
		public static INativeProvider NativeImplementation
		{
			get { return _nativeImplementation; }
		}

		public static void SetNativeImplementation(INativeProvider nativeImplementation)
		{
			_nativeImplementation = nativeImplementation;
		}

		public static Manager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Manager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// A new positive course ID.
		/// </summary>
		public static long GenerateID()
		{
			return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0) & long.MaxValue;
		}

		/// <summary>
		/// Makes the UTM zone of the course's first point the current one and recomputes the
		/// planar positions of all its points in that zone.
		/// </summary>
		public static void changeCoordSystem(Course course)
		{
			if (course == null || course.Points.Count == 0)
			{
				return;
			}
			CoordConvert.CurrentUTMZone = CoordConvert.getZoneFromGeo(course.Points[0].GeoPosition);
			course.PointsMutex.AcquireWriterLock();
			try
			{
				changeCoordSystem(course.Points);
				foreach (List<CoursePoint> alternative in course.AlternatePoints)
				{
					changeCoordSystem(alternative);
				}
				foreach (CourseSegment segment in course.RouteSegments)
				{
					changeCoordSystem(segment.Points);
				}
				foreach (CourseRoutePoint routePoint in course.RoutePoints)
				{
					routePoint.GeoPosition = routePoint.GeoPosition;
				}
			}
			finally
			{
				course.PointsMutex.ReleaseWriterLock();
			}
		}

		private static void changeCoordSystem(List<CoursePoint> points)
		{
			for (int i = 0; i < points.Count; i++)
			{
				CoursePoint cp = points[i];
				if (cp.HasPosition)
				{
					cp.GeoPosition = cp.GeoPosition;
					points[i] = cp;
				}
			}
		}

		/// <summary>
		/// True while ReloadCourseInformations reads the course files.
		/// </summary>
		public bool Indexing
		{
			get { return _indexing; }
			private set
			{
				_indexing = value;
				OnPropertyChanged("Indexing");
			}
		}

		/// <summary>
		/// The library's courses of the given type.
		/// </summary>
		public List<CourseHeader> getCourses(CourseType ctype, PulseType ptype)
		{
			return findHeaders(h => h.UserID < 0 && !h.OnlineCourse && h.CourseType == ctype);
		}

		/// <summary>
		/// The courses of the given type that the user made.
		/// </summary>
		public List<CourseHeader> getUserCourses(CourseType ctype, User user, PulseType ptype)
		{
			return findHeaders(h => h.UserID == user.ID && !h.OnlineCourse && h.CourseType == ctype);
		}

		/// <summary>
		/// The courses of the given type saved from the portal.
		/// </summary>
		public List<CourseHeader> getOnlineCourses(CourseType ctype, PulseType ptype)
		{
			return findHeaders(h => h.OnlineCourse && h.CourseType == ctype);
		}

		public bool hasCourse(ulong courseID)
		{
			return findHeader(courseID) != null;
		}

		/// <summary>
		/// A copy of the course with this ID, or null.
		/// </summary>
		public Course getCourse(ulong courseID)
		{
			CourseHeader h = findHeader(courseID);
			if (h == null || h.CourseObj == null)
			{
				return null;
			}
			return new Course(h.CourseObj);
		}

		public void SaveUserCourse(Course course, User user)
		{
			string folder = Path.Combine(DataFolder, UserFolderName, user.ID.ToString());
			saveCourse(course, folder, user.ID, false);
		}

		/// <summary>
		/// Writes a changed user course back to its file. A file date given (by the sync) becomes
		/// the file's write time.
		/// </summary>
		public void UpdateUserCourse(Course course, DateTime fileDate = default(DateTime))
		{
			CourseHeader h = findHeader((ulong)course.ID);
			if (h == null)
			{
				return;
			}
			course.Filename = h.Filename;
			if (CourseLoader.savePath(course, h.Filename))
			{
				if (fileDate != default(DateTime))
				{
					File.SetLastWriteTimeUtc(h.Filename, fileDate);
				}
				replaceHeader(createHeader(course, h.Filename, h.UserID, h.OnlineCourse));
			}
		}

		public void DeleteUserCourse(Course course, User user)
		{
			CourseHeader h = findHeader((ulong)course.ID);
			if (h != null && h.UserID == user.ID && !h.OnlineCourse)
			{
				deleteCourse(h);
			}
		}

		public void SaveOnlineCourse(Course course)
		{
			saveCourse(course, Path.Combine(DataFolder, OnlineFolderName), -1, true);
		}

		public void DeleteOnlineCourse(Course course)
		{
			CourseHeader h = findHeader((ulong)course.ID);
			if (h != null && h.OnlineCourse)
			{
				deleteCourse(h);
			}
		}

		public void DeleteOnlineCourses()
		{
			foreach (CourseHeader h in findHeaders(x => x.OnlineCourse))
			{
				deleteCourse(h);
			}
		}

		/// <summary>
		/// Reads all course files again in the background and writes them to the track index.
		/// Indexing is true until the new headers are in place.
		/// </summary>
		public void ReloadCourseInformations()
		{
			Indexing = true;
			Task.Run(() =>
			{
				try
				{
					List<CourseHeader> headers = new List<CourseHeader>();
					readFolder(Path.Combine(DataFolder, LibraryFolderName), -1, false, headers);
					DirectoryInfo users = new DirectoryInfo(Path.Combine(DataFolder, UserFolderName));
					if (users.Exists)
					{
						foreach (DirectoryInfo d in users.GetDirectories())
						{
							int userID;
							if (int.TryParse(d.Name, out userID))
							{
								readFolder(d.FullName, userID, false, headers);
							}
						}
					}
					readFolder(Path.Combine(DataFolder, OnlineFolderName), -1, true, headers);
					foreach (CourseHeader h in headers)
					{
						indexTrack(h);
					}
					lock (_headersLock)
					{
						_headers = headers;
					}
				}
				catch (Exception ex)
				{
					Platform.TraceWriteLine("Manager::ReloadCourseInformations: " + ex.Message);
				}
				finally
				{
					Indexing = false;
				}
			});
		}

		/// <summary>
		/// Takes over the courses of an older installation (WORLD TOURS 2.0) that the library does
		/// not have yet.
		/// </summary>
		public void CheckOldInstallation()
		{
			try
			{
				DirectoryInfo old = new DirectoryInfo(Path.Combine(ProgramFolderGARVATRO20, LibraryFolderName));
				if (!old.Exists)
				{
					return;
				}
				string library = Path.Combine(DataFolder, LibraryFolderName);
				Directory.CreateDirectory(library);
				foreach (FileInfo f in old.GetFiles("*" + CourseFileExtension))
				{
					string target = Path.Combine(library, f.Name);
					if (!File.Exists(target))
					{
						f.CopyTo(target);
					}
				}
			}
			catch (Exception ex)
			{
				Platform.TraceWriteLine("Manager::CheckOldInstallation: " + ex.Message);
			}
		}

		/// <summary>
		/// The countries the local courses lie in.
		/// </summary>
		public List<string> GetLocalCountries()
		{
			List<string> res = new List<string>();
			foreach (CourseHeader h in findHeaders(x => !string.IsNullOrEmpty(x.Country)))
			{
				if (!res.Contains(h.Country))
				{
					res.Add(h.Country);
				}
			}
			return res;
		}

		private void readFolder(string folder, int userID, bool online, List<CourseHeader> headers)
		{
			DirectoryInfo di = new DirectoryInfo(folder);
			if (!di.Exists)
			{
				return;
			}
			foreach (FileInfo f in di.GetFiles("*" + CourseFileExtension))
			{
				Course c = CourseLoader.loadPath(f.FullName);
				if (c != null)
				{
					headers.Add(createHeader(c, f.FullName, userID, online));
				}
			}
		}

		private void saveCourse(Course course, string folder, int userID, bool online)
		{
			Directory.CreateDirectory(folder);
			if (course.GUID == Guid.Empty)
			{
				course.GUID = Guid.NewGuid();
			}
			string filename = Path.Combine(folder, ((ulong)course.ID).ToString() + CourseFileExtension);
			course.Filename = filename;
			if (CourseLoader.savePath(course, filename))
			{
				replaceHeader(createHeader(course, filename, userID, online));
			}
		}

		private void deleteCourse(CourseHeader h)
		{
			Platform.DeleteFile(h.Filename);
			lock (_headersLock)
			{
				_headers.Remove(h);
			}
			if (DB.Instance.isOpen())
			{
				Track t = new Track();
				t.getByCourseID(h.CourseID);
				if (t.TrackID > 0)
				{
					t.deleteTrack();
				}
			}
		}

		private CourseHeader createHeader(Course c, string filename, int userID, bool online)
		{
			c.calculateDistances();
			CourseHeader h = new CourseHeader();
			h.CourseID = (ulong)c.ID;
			h.GUID = c.GUID;
			h.Name = c.Name;
			h.CourseType = c.CourseType;
			h.UserID = userID;
			h.Customizable = c.Customizable;
			h.Filename = filename;
			h.VirtualDirectory = c.VirtualDirectory;
			h.Comment1 = c.Comment1;
			h.Comment2 = c.Comment2;
			h.Country = c.Country;
			h.OnlineCourse = online;
			h.Length = c.IsTimeBased ? c.getLengthFromStepLength() : c.getLengthInMeter();
			h.CourseObj = c;
			h.HasRLV = c.HasRLV;
			h.RLVVideoName = c.HasRLV ? c.RLVCourse.VideoFileName : "";
			if (c.Points.Count > 0)
			{
				h.Start = c.Points[0].GeoPosition;
				h.MinGrade = c.MinPitch;
				h.MaxGrade = c.MaxPitch;
				h.HeightDifference = c.HeightDiff;
				h.HeightUp = c.HeightUp;
				h.HeightDown = c.HeightDown;
			}
			return h;
		}

		private void replaceHeader(CourseHeader h)
		{
			lock (_headersLock)
			{
				_headers.RemoveAll(x => x.CourseID == h.CourseID);
				_headers.Add(h);
			}
			indexTrack(h);
		}

		/// <summary>
		/// Writes the header to the database's track index, if the database is open.
		/// </summary>
		private void indexTrack(CourseHeader h)
		{
			if (!DB.Instance.isOpen())
			{
				return;
			}
			Track t = new Track();
			t.getByCourseID(h.CourseID);
			t.CourseID = h.CourseID;
			t.UserID = h.UserID;
			t.GUID = h.GUID.ToString();
			t.Name = h.Name;
			t.CourseType = h.CourseType;
			t.Length = h.Length;
			t.Comment1 = h.Comment1;
			t.Comment2 = h.Comment2;
			t.Country = h.Country;
			t.FilePath = h.Filename;
			t.Start = h.Start;
			t.Modified = Platform.GetFileInfo(h.Filename).LastWriteTimeUtc;
			t.OnlineCourse = h.OnlineCourse;
			t.VirtualDirectory = h.VirtualDirectory;
			t.Customizable = h.Customizable;
			t.HasRLV = h.HasRLV;
			t.RLVVideoName = h.RLVVideoName;
			t.MinGrade = h.MinGrade;
			t.MaxGrade = h.MaxGrade;
			t.HeightDifference = h.HeightDifference;
			t.HeightUp = h.HeightUp;
			t.HeightDown = h.HeightDown;
			if (t.TrackID > 0)
			{
				t.updateTrack();
			}
			else
			{
				t.createTrack();
			}
		}

		private CourseHeader findHeader(ulong courseID)
		{
			lock (_headersLock)
			{
				return _headers.Find(h => h.CourseID == courseID);
			}
		}

		private List<CourseHeader> findHeaders(Predicate<CourseHeader> match)
		{
			lock (_headersLock)
			{
				return _headers.FindAll(match);
			}
		}
	}
}
