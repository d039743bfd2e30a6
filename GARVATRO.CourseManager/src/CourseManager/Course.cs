using System;
using System.Collections.Generic;
using System.Linq;
using GARVATRO.Database;
using WMGeo;
using static GARVATRO.Database.Common;
using GARVATRO.RLV;
using PELLERIX.CommonPCL;

namespace GARVATRO.CourseManager
{
	/// <summary>
	/// Die Klasse Course beinhaltet die Struktur und Logik um Kurse zu verwalten.
	/// </summary>
	public class Course
	{
		#region Member

		/// <summary>
		/// Der Kurs verwaltet eine Sequenz von Wegpunkten in einem Streckenkurs
		/// (Distanz-Kurs). Die Wegpunkte sind vom Typ CoursePoint und beinhalten
		/// neben einer Position im dreidimensionalen Raum verschiedene Kursinformationen
		/// wie Zielpuls und/oder Geschwindigkeit.
		///     
		/// Für Zeit-Kurse kann diese Klasse auche eine Folge von Intervallen
		/// verwalten (CourseInterval-Klasse).
		/// </summary>

		private PointsChangedHandler _pointsChanged;

		private string fcomment2;
		private string ffilename;
		private string fvirtualDirectory;
		private string fURLToVideo;
		private string fCountry;
		private CourseType ftype;
		private bool fnoEnd;
		private bool fwithTargetPulse;
		private int ftargetPulse;
		private bool ffixTargetPulse;
		private bool fpulseFreeStep;
		private bool fcustomizable;
		private bool fmaxPulse;
		private bool fNoMap;
		private int fFTPTrainingType;

		private bool fisIPNTest;
		private int fMinRPM;
		private int fMaxRPM;
		private int fhrcStartPower;
		private bool fisIPNCourse;
		private int fslotIndex;
		private bool fisDeviceCourse;
		private int fwarmUpStages;
		private int fcoolDownStages;
		private bool fisChanged;
		private int fTotalStages;
		private int fScaledStages;
		private bool fisUserDeviceCourse;
		private Guid fguid;
		private long fid;
		private RLVCourse _rlvCourse;
		private int fileVersion;

		private double lenInMeter;
		private double maxHeight;
		private double minHeight;
		private double minPitch;
		private double maxPitch;
		private double heightUp;
		private double heightDown;

		private bool geoBoundingBoxCalc;
		private Box2D geoBoundingBox;
		private bool boundingBoxCalc;
		private Box2D boudingBox;


		/// <summary>
		/// Strings der Sprachen die unterstützt werden
		/// </summary>
		private List<CourseLangStrings> langStrings;

		/// <summary>
		/// List aller Labels auf der Strecke (Zieleinlauf, mittlere MHF, Start)
		/// </summary>
		private List<CourseLabel> labels;

		/// <summary>
		/// Liste der Bewertung für Abknickungspunkte
		/// </summary>
		private List<CourseRange> evalRanges;

		/// <summary>
		/// Liste von Etappenzielen, z.B. Mai-Rundfahrt 2019
		/// </summary>
		private List<CourseLeg> legs;

		/// <summary>
		/// Wegpunktvektor
		/// </summary>
		internal List<CoursePoint> points;

		/// <summary>
		/// Alternative Wegpunktvektoren
		/// </summary>
		internal List<List<CoursePoint>> alternatePoints;

		/// <summary>
		/// Mutex für den Zugriff auf Wegpunkte
		/// </summary>
		private IReaderWriterLock pointsMutex;

		/// <summary>
		/// Routing-Segmente statt Punktmenge
		/// </summary>
		private List<CourseSegment> _routeSegments;

		/// <summary>
		/// Routing-Knoten
		/// </summary>
		private List<CourseRoutePoint> _routePoints;

		/// <summary>
		/// Start-PunktID (Routing)
		/// </summary>
		private int _startPointID;

		/// <summary>
		/// End-PunktID (Routing)
		/// </summary>
		private int _endPointID;

		/// <summary>
		/// Routing
		/// </summary>
		private Route _route;

		List<CourseImage> images;
		private string fname;
		private string fcomment1;
		#endregion

		#region public functions

		/// <summary>
		/// Konstruktor
		/// </summary>
		public Course()
		{
			this.langStrings = new List<CourseLangStrings>();
			this.labels = new List<CourseLabel>();
			this.legs = new List<CourseLeg>();
			this.points = new List<CoursePoint>();
			this.alternatePoints = new List<List<CoursePoint>>();
			// Null until calculateDistances builds the ranges.
			this.evalRanges = null;
			this.pointsMutex = Manager.Platform.CreateReaderWriterLock();
			this.images = new List<CourseImage>();
			this._routePoints = new List<CourseRoutePoint>();
			this._routeSegments = new List<CourseSegment>();
			this._route = null;
			init();
		}

		/// <summary>
		/// Kopierkonstruktor
		/// </summary>
		public Course(Course p)
		{
			this.langStrings = new List<CourseLangStrings>();
			this.labels = new List<CourseLabel>();
			this.legs = new List<CourseLeg>();
			this.points = new List<CoursePoint>();
			this.alternatePoints = new List<List<CoursePoint>>();
			this.evalRanges = null;
			this.pointsMutex = Manager.Platform.CreateReaderWriterLock();
			this.images = new List<CourseImage>();
			this._routePoints = new List<CourseRoutePoint>();
			this._routeSegments = new List<CourseSegment>();
			this._route = null;

			// A null source gives the same defaults as the plain constructor.
			if (p != null) {
				cloneObject(p);
			} else {
				init();
			}
		}

		/// <summary>
		/// Löscht alle Sprachdefinitionen
		/// </summary>
		public void clearLanguageStrings() {
			langStrings.Clear();
		}

		/// <summary>
		/// Ermöglicht direkten Zugriff auf die Sprachdefinitionen
		/// </summary>
		public List<CourseLangStrings> LangStrings {
			get {
				return langStrings;
			}
		}

		/// <summary>
		/// Liefert den Titel des Kurses in der aktuellen Sprache
		/// </summary>
		public string getName() {
			return getName((ushort)Manager.LANG_CODE);
		}

		/// <summary>
		/// Liefert den Titel des Kurses in der aktuellen Sprache
		/// </summary>
		public string getName(ushort lang) {
			foreach (CourseLangStrings s in langStrings) {
				if (s.Language == lang) {
					return s.Name;
				}
			}
			// If no entry matches the language, the default-language name is used.
			return fname;
		}

		/// <summary>
		/// Setzt den Titel in der Default-Sprache
		/// </summary>
		public void setName(string name) {
			fname = name;
		}

		/// <summary>
		/// Setzt oder liefert den Titel in der aktuellen Sprache
		/// </summary>
		public string Name {
			get {
				return getName();
			}
			set {
				setName(value);
			}
		}

		/// <summary>
		/// Liefert den Kommentar in der aktuellen Sprache
		/// </summary>
		public string getComment1() {
			return getComment1((ushort)Manager.LANG_CODE);
		}

		/// <summary>
		/// Liefert den Kommentar in der aktuellen Sprache
		/// </summary>
		public string getComment1(ushort lang) {
			foreach (CourseLangStrings s in langStrings) {
				if (s.Language == lang) {
                    // Line breaks are removed so the comment shows on one line.
                    return (s.Comment1.Trim().Replace("\n", "").Replace("\r", ""));
				}
			}
			return fcomment1.Trim().Replace("\n", "").Replace("\r", "");
		}

		/// <summary>
		/// Setzt den den Kommentar in der Default-Sprache
		/// </summary>
		public void setComment1(string comment) {
			fcomment1 = comment;
		}

		/// <summary>
		/// Setzt oder liefert den Kommentar in der aktuellen Sprache
		/// </summary>
		public string Comment1 {
			get {
				return getComment1();
			}
			set {
				setComment1(value);
			}
		}

		/// <summary>
		/// Liefert ein zweiten Kommentar in der aktuellen Sprache
		/// </summary>
		public string getComment2() {
			return getComment2((ushort)Manager.LANG_CODE);
		}

		/// <summary>
		/// Liefert ein zweiten Kommentar in der aktuellen Sprache
		/// </summary>
		public string getComment2(ushort lang) {
			foreach (CourseLangStrings s in langStrings) {
				if (s.Language == lang) {
					return (s.Comment2.Trim().Replace("\n", "").Replace("\r", ""));
				}
			}
			return fcomment2.Trim().Replace("\n", "").Replace("\r", "");
		}

		/// <summary>
		/// Setzt ein zweiten Kommentar in der Default-Sprache
		/// </summary>
		public void setComment2(string comment) {
			fcomment2 = comment;
		}

		/// <summary>
		/// Setzt oder liefert den Kommentar in der aktuellen Sprache
		/// </summary>
		public string Comment2 {
			get {
				return getComment2();
			}
			set {
				setComment2(value);
			}
		}

		/// <summary>
		/// Liefert die Produktzuordnung in der aktuellen Sprache
		/// </summary>
		public string getVirtualDirectory() {
			return getVirtualDirectory((ushort)Manager.LANG_CODE);
		}

		/// <summary>
		/// Liefert die Produktzuordnung in der aktuellen Sprache
		/// </summary>
		public string getVirtualDirectory(ushort lang) {
			foreach (CourseLangStrings s in langStrings) {
				// The language entry is used only when it is non-empty after trimming. Otherwise
				// the default directory is returned.
				if (s.Language == lang && s.VirtualDirectory != null && (s.VirtualDirectory.Trim().Replace("\n", "").Replace("\r", "")) != "") {
					return s.VirtualDirectory.Replace("\n", "").Replace("\r", "");
				}
			}
			return fvirtualDirectory.Replace("\n", "").Replace("\r", "");
		}

		/// <summary>
		/// Setzt die Produktzuordnung in der Default-Sprache
		/// </summary>
		public void setVirtualDirectory(string vdir) {
			fvirtualDirectory = vdir;
		}

		/// <summary>
		/// Setzt oder liefert die Produktzuordnung in der aktuellen Sprache
		/// </summary>
		public string VirtualDirectory {
			get {
				return getVirtualDirectory();
			}
			set {
				setVirtualDirectory(value);
			}
		}

		/// <summary>
		/// Liefert die URL eines Videos zum Kurs
		/// </summary>
		public string GetURLToVideo() {
			return GetURLToVideo((ushort)Manager.LANG_CODE);
		}

		/// <summary>
		/// Liefert die URL eines Videos zum Kurs
		/// </summary>
		public string GetURLToVideo(ushort lang) {
			foreach (CourseLangStrings s in langStrings) {
				// An empty URL for a language falls back to the default URL.
				if (s.Language == lang && s.URLToVideo != null && s.URLToVideo != "") {
					return s.URLToVideo;
				}
			}
			return fURLToVideo;
		}

		/// <summary>
		/// Setzt die URL eines Videos zum Kurs
		/// </summary>
		public void SetURLToVideo(string url) {
			fURLToVideo = url;
		}

		/// <summary>
		/// Liefert true falls der Kurs Etappenziele enthält.
		/// </summary>
		public bool HasCourseLegs
		{
			get
			{
				return legs.Count > 0 || (_rlvCourse != null && _rlvCourse.SegmentInfos != null && _rlvCourse.SegmentInfos.Length > 0);
			}
		}
		/// <summary>
		/// Liefert die Etappenziele des Kurses einschließlich der RLV-Segmente.
		/// </summary>
		public List<CourseLeg> CourseLegs
		{
			get
			{
				// clone current courseLegs
				var resultLegs = new List<CourseLeg>();
				if (legs.Count > 0) {
					resultLegs.AddRange(legs);
				}
				// Add RLV Videosegments Infos
				if (_rlvCourse != null && _rlvCourse.SegmentInfos != null) {
					foreach (var segmentInfo in _rlvCourse.SegmentInfos) {
						resultLegs.Add(new CourseLeg {
							StartDistance = segmentInfo.StartDistance,
							TargetDistance = segmentInfo.EndDistance,
							Name = segmentInfo.SegmentName
						});
					}
				}
				return resultLegs;
			}
		}

		/// <summary>
		/// Setzt oder liefert die URL eines Videos zum Kurs
		/// </summary>
		public string URLToVideo {
			get { return GetURLToVideo(); }
			set { SetURLToVideo(value); }
		}

		/// <summary>
		/// Setzt das Herkunftsland für den Kurs
		/// </summary>
		public string Country {
			get {
				return fCountry;
			}
			set {
				fCountry = value;
			}
		}

		/// <summary>
		/// Liefert den Kurstyp
		/// </summary>
		public GARVATRO.Database.Common.CourseType CourseType {
			get {
				return ftype;
			}
			set {
				this.ftype = value;
			}
		}

		/// <summary>
		/// Setzt die Versionsnummer der Datei
		/// </summary>
		public int FileVersion {
			get {
				return fileVersion;
			}
			set {
				fileVersion = value;
			}
		}

		/// <summary>
		/// Setzt oder liefert die Versionsnummer der Datei
		/// </summary>
		public Guid GUID {
			get {
				return fguid;
			}
			set {
				fguid = value;
			}
		}

		/// <summary>
		/// Setzt oder liefert die ID der Datei
		/// </summary>
		public long ID {
			get {
				return fid;
			}
			set {
				fid = value;
			}
		}

		/// <summary>
		/// Setzt oder liefert den Namen der Datei
		/// </summary>
		public string Filename {
			get {
				return ffilename;
			}
			set {
				ffilename = value;
			}
		}

		/// <summary>
		/// Liefert den Namen für den Kurs als String für Anzeigen
		/// </summary>
		public string statName() {
			// Language 0 is used, not the current language.
			return statName(0);
		}

		/// <summary>
		/// Liefert den Namen für den Kurs als String für Anzeigen
		/// </summary>
		public string statName(ushort lang) {
			string res = "";
            // Each part of the directory path becomes its own element of the name. A Sport course
            // with directory "A/B" and name "N" gives "Sport - A - B - N".
            string[] dirs = fvirtualDirectory.Split('/');

			switch (ftype) {
			case GARVATRO.Database.Common.CourseType.ctFitness:
				res = "Fitness";
				break;
			case GARVATRO.Database.Common.CourseType.ctSport:
				res = "Sport";
				break;
			case GARVATRO.Database.Common.CourseType.ctWalking:
				res = "Walking";
				break;
			case GARVATRO.Database.Common.CourseType.ctRunning:
				res = "Running";
				break;
			case GARVATRO.Database.Common.CourseType.ctPulse:
				res = "Puls";
				break;
            case GARVATRO.Database.Common.CourseType.ctHeightProfile:
                res = "Animation";
                break;
			case GARVATRO.Database.Common.CourseType.ctHeightProfile2:
				res = "Animation";
				break;
			case GARVATRO.Database.Common.CourseType.ctRouteNetwork:
				res = "Animation";
				break;
			default:
				break;
			}
			for (var i = 0; i < dirs.Length; i++) {
				res += " - " + dirs[i];
			}
			res += " - " + getName(lang);
			return res;
		}

		/// <summary>
		/// Fügt ein Label für den Kurs hinzu
		/// </summary>
		public void addLabel(CourseLabel label) {
			labels.Add(new CourseLabel(label));
		}

		/// <summary>
		/// Löscht ein Label vom Kurs
		/// </summary>
		public void removeLabel(int index) {
			labels.RemoveAt(index);
		}

		/// <summary>
		/// Löscht alle Labels vom Kurs
		/// </summary>
		public void clearLabels() {
			labels.Clear();
		}

		/// <summary>
		/// Liefert die Anzahl der Labels
		/// </summary>
		public int getLabelCount() {
			return labels.Count;
		}

		/// <summary>
		/// Liefert das Label mit dem angegebenen Index
		/// </summary>
		public CourseLabel getLabel(int index) {
			return (CourseLabel)(labels[index]);
		}

		/// <summary>
		/// Fügt einen Etappenzielnamen hinzu.
		/// </summary>
		/// <param name="leg"></param>
		public void AddLeg(CourseLeg leg)
		{
			legs.Add(new CourseLeg(leg));
		}

		/// <summary>
		/// Entfernt einen Etappenzielnamen.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveLeg(int index)
		{
			legs.RemoveAt(index);
		}

		/// <summary>
		/// Entfernt alle Etappenzielnamen.
		/// </summary>
		public void ClearLegs()
		{
			legs.Clear();
		}

		/// <summary>
		/// Liefert die Anzahl der Etappenzielnamen.
		/// </summary>
		/// <returns></returns>
		public int GetLegCount()
		{
			return legs.Count;
		}

		/// <summary>
		/// Liefert das Etappenziel mit dem angegebenen Index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public CourseLeg GetLeg(int index)
		{
			return legs[index];
		}

		/// <summary>
		/// Geschwindigkeits- oder Steigungskurs bis Zeitpunkt fortsetzen
		/// </summary>
		public bool NoEnd {
			get {
				return fnoEnd;
			}
			set {
				fnoEnd = value;
			}
		}

		/// <summary>
		/// Kurs mit Zielpuls-unterstuetzung
		/// </summary>
		public bool WithTargetPulse {
			get {
				return fwithTargetPulse;
			}
			set {
				fwithTargetPulse = value;
			}
		}

		/// <summary>
		/// Zielpuls bei Zeitstrecken
		/// </summary>
		public int TargetPulse {
			get {
				return ftargetPulse;
			}
			set {
				ftargetPulse = value;
			}
		}

		/// <summary>
		/// Zielpuls fix bei Zeitstrecken, nur von der Software aus änderbar
		/// </summary>
		public bool FixTargetPulse {
			get {
				return ffixTargetPulse;
			}
			set {
				ffixTargetPulse = value;
			}
		}

		/// <summary>
		/// Schrittweise einstellbarer Zielpuls bei Zeitstrecken
		/// </summary>
		public bool PulseFreeStep {
			get {
				return fpulseFreeStep;
			}
			set {
				fpulseFreeStep = value;
			}
		}

		/// <summary>
		/// Sichtbarkeitsstatus/Browserstatus(Catalog-Kurs) bei manueller Sortierung im Browser
		/// </summary>
		public bool Customizable {
			get {
				return fcustomizable;
			}
			set {
				fcustomizable = value;
			}
		}

		/// <summary>
		/// Berechnung Maxpuls anstatt Zielpuls
		/// </summary>
		public bool MaxPulse {
			get {
				return fmaxPulse;
			}
			set {
				fmaxPulse = value;
			}
		}

		/// <summary>
		/// Test oder Training bei einem IPN-Kurs
		/// </summary>
		public bool IsIPNTest {
			get {
				return fisIPNTest;
			}
			set {
				fisIPNTest = value;
			}
		}

		/// <summary>
		/// Minimalen Trittfrequenz bei einem IPN-Kurs
		/// </summary>
		public int MinRPM {
			get {
				return fMinRPM;
			}
			set {
				fMinRPM = value;
			}
		}

		/// <summary>
		/// Maximalen Trittfrequenz bei einem IPN-Kurs
		/// </summary>
		public int MaxRPM {
			get {
				return fMaxRPM;
			}
			set {
				fMaxRPM = value;
			}
		}

		/// <summary>
		/// Schaltflag für IPN-Kurs
		/// </summary>
		public bool IsIPNCourse {
			get {
				return fisIPNCourse;
			}
			set {
				fisIPNCourse = value;
			}
		}

		/// <summary>
		/// Slotindex für IPN-Kurs in den Kursdispatcher
		/// </summary>
		public int SlotIndex {
			get {
				return fslotIndex;
			}
			set {
				fslotIndex = value;
			}
		}

		/// <summary>
		/// Schaltflag für Device-Kurs
		/// </summary>
		public bool IsDeviceCourse {
			get {
				return fisDeviceCourse;
			}
			set {
				fisDeviceCourse = value;
			}
		}

		/// <summary>
		/// Anzahl der Aufwärmstufen bei einem Device-Kurs
		/// </summary>
		public int WarmUpStages {
			get {
				return fwarmUpStages;
			}
			set {
				fwarmUpStages = value;
			}
		}

		/// <summary>
		/// Anzahl der Abwärmstufen bei einem Device-Kurs
		/// </summary>
		public int CoolDownStages {
			get {
				return fcoolDownStages;
			}
			set {
				fcoolDownStages = value;
			}
		}

		/// <summary>
		/// Anzahl der skalierten Stufen bei einem Device-Kurs
		/// </summary>
		public int ScaledStages {
			get {
				return fScaledStages;
			}
			set {
				fScaledStages = value;
			}
		}

		/// <summary>
		/// Gesamt-Anzahl der Stufen bei einem Device-Kurs
		/// </summary>
		public int TotalStages {
			get {
				return fTotalStages;
			}
			set {
				fTotalStages = value;
			}
		}

		/// <summary>
		/// Schaltflag für die Verwendung eines Device-Kurs als User-Kurs (Browserkurs im Besitz des aktuellen Benutzers) 
		/// für ein Gerät
		/// </summary>
		public bool IsUserDeviceCourse {
			get {
				return fisUserDeviceCourse;
			}
			set {
				fisUserDeviceCourse = value;
			}
		}

		/// <summary>
		/// Gibt an, ob der Kurs im Vergleich zur Quelle (als Datei, DB-Service...)
		/// verändert wurde. Dabei wird nur die Struktur des Kurse ohne Bilden 
		/// berücksichtigt.
		/// </summary>
		public bool IsChanged {
			get {
				return fisChanged;
			}
			set {
				fisChanged = value;
			}
		}

		/// <summary>
		/// Liefert true, falls ein RLV-Kurs vorhanden ist.
		/// </summary>
		public bool HasRLV {
			get {
				return this._rlvCourse != null;
			}
		}

		/// <summary>
		/// Liefert true, falls URLToVideo und RLVCourse nicht leer sind.
		/// Der RLVPlayer startet nur bei diesem Zustand.
		/// </summary>
		public bool HasURLToVideo {
			get {
				// The video is only reported when RLV data exists as well.
				return this.HasRLV && this.URLToVideo != "";
			}
		}

		/// <summary>
		/// Kurs ohne Kartendarstellung auf Laufband/Ergometer (max. 1 Seite)
		/// </summary>
		public bool NoMap {
			get {
				return fNoMap;
			}
			set {
				fNoMap = value;
			}
		}

		/// <summary>
		/// Setzt oder liefert die Startwattzahl zum Kurs
		/// </summary>
		public int HRCStartPower {
			get {
				return fhrcStartPower;
			}
			set {
				fhrcStartPower = value;
			}
		}

		/// <summary>
		/// The values FTPTrainingType holds (0: no FTP training).
		/// </summary>
		public enum ErgoFitnessFTPTrainingType { None = 0, Classic = 1, Dynamic = 2 }

		/// <summary>
		/// Liefert den FTP Trainingstyp
		/// </summary>
		public int FTPTrainingType {
			get {
				return fFTPTrainingType;
			}
			set {
				fFTPTrainingType = value;
			}
		}

		/// <summary>
		/// Liste der Bilder des Kurses.
		/// </summary>
		public List<CourseImage> Images {
			get {
				return images;
			}
		}

		public CourseImage FirstImage {
			get {
				if (images.Count > 0) {
					return images[0];
				}
				return null;
			}
		}

		/// <summary>
		/// Wegpunkt-Liste
		/// </summary>
		public List<CoursePoint> Points
		{
			get
			{
				return points;
			}
		}

		public List<List<CoursePoint>> AlternatePoints {
			get {
				return alternatePoints;
			}
		}

		/// <summary>
		/// Routing-Knoten
		/// </summary>
		public List<CourseRoutePoint> RoutePoints
		{
			get
			{
				return _routePoints;
			}
		}

		/// <summary>
		/// Routing-Segmente
		/// </summary>
		public List<CourseSegment> RouteSegments
		{
			get
			{
				return _routeSegments;
			}
		}

		/// <summary>
		/// Start-Punkt-ID für das Routing
		/// </summary>
		public int StartPointID {
			get { return _startPointID; }
			set { _startPointID = value; }
		}

		/// <summary>
		/// End-Punkt-ID für das Routing
		/// </summary>
		public int EndPointID {
			get { return _endPointID; }
			set { _endPointID = value; }
		}

		/// <summary>
		/// Mutex für die Synchronisierung der verschiedenen Threads
		/// beim Zugriff auf Wegpunkte
		/// </summary>
		public IReaderWriterLock PointsMutex {
			get {
				return pointsMutex;
			}
		}

		/// <summary>
		/// Labels
		/// </summary>
		public List<CourseLabel> Labels {
			get {
				return labels;
			}
		}

		public List<CourseLeg> Legs {
			get {
				return legs;
			}
		}

		/// <summary>
		/// Media-Daten im RLV (Real-Video) Format
		/// </summary>
		public RLVCourse RLVCourse {
			get {
				return _rlvCourse;
			}
			set {
				_rlvCourse = value;
			}
		}

		/// <summary>
		/// Liefert die Anzahl der Wegpunkte im aktuellen Kurs
		/// </summary>
		/// <returns></returns>
		public int getNumberOfPoints(int altIndex) {
			int res = 0;
			pointsMutex.AcquireReaderLock();
			try {
				// altIndex 0, or any index beyond the alternatives, selects the main list.
				// Alternatives are numbered from 1.
				if (altIndex == 0 || altIndex > alternatePoints.Count) {
					res = points.Count;
				} else {
					List<CoursePoint> pointList = alternatePoints[altIndex - 1];
					res = pointList.Count;
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return res;
		}

		/// <summary>
		/// Liefert den Wegpunkt an der angegebenen Indexposition
		/// </summary>
		public CoursePoint getPoint(int altIndex, int index) {
			CoursePoint res = new CoursePoint();
			pointsMutex.AcquireReaderLock();
			try {
				if (altIndex == 0 || altIndex > alternatePoints.Count) {
					// An index outside the list returns a default CoursePoint, not an exception.
					if (index >= 0 && index < points.Count) {
						res = (CoursePoint)points[index];
					}
				} else {
					List<CoursePoint> pointList = alternatePoints[altIndex - 1];
					if (index >= 0 && index < pointList.Count) {
						res = (CoursePoint)pointList[index];
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return res;
		}

		/// <summary>
		/// Liefert Wegpunkte in UTM-Koordinaten
		/// </summary>
		public List<Point3D> GetPointsVectorUTM(int altIndex)
		{
			List<Point3D> res = new List<Point3D>();
			pointsMutex.AcquireReaderLock();
			try {
				int zone = 0;
				if (altIndex == 0 || altIndex > alternatePoints.Count) {
					for (int i = 0; i < points.Count; i++) {
						if (i == 0) {
							// The zone of the first point is used for every point, so the whole
							// track is in one UTM grid even if it crosses a zone border.
							zone = CoordConvert.getZoneFromGeo(points[i].GeoPosition);
						}
						res.Add(CoordConvert.geoToUTM(points[i].GeoPosition3D, zone));
					}
				} else {
					List<CoursePoint> pointList = alternatePoints[altIndex - 1];
					for (int i = 0; i < pointList.Count; i++) {
						if (i == 0) {
							zone = CoordConvert.getZoneFromGeo(pointList[i].GeoPosition);
						}
						res.Add(CoordConvert.geoToUTM(pointList[i].GeoPosition3D, zone));
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return res;
		}

		public List<Point3D> GetPointsVector3D(int altIndex) {
			List<Point3D> res = new List<Point3D>();
			pointsMutex.AcquireReaderLock();
			try {
				if (altIndex == 0 || altIndex > alternatePoints.Count) {
					foreach (CoursePoint cp in points) {
						res.Add(new Point3D(cp.GeoPosition.X, cp.GeoPosition.Y, cp.Height));
					}
				} else {
					List<CoursePoint> pointList = alternatePoints[altIndex - 1];
					foreach (CoursePoint cp in pointList) {
						res.Add(new Point3D(cp.GeoPosition.X, cp.GeoPosition.Y, cp.Height));
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return res;
		}

		/// <summary>
		/// Fügt einen Wegpunkt zum Kurs am Ende hinzu
		/// </summary>
		public int addPoint(CoursePoint p) {
			int res = -1;
			pointsMutex.AcquireWriterLock();
			try
			{
				// The cached length, heights and boxes are not cleared here. calculateRoute and
				// init are where they are reset.
				points.Add(p);
				res = points.Count - 1;
			}
			finally
			{
				pointsMutex.ReleaseWriterLock();
			}
			return res;
		}

		/// <summary>
		/// Überschreiben des Punktes an der Stelle index
		/// </summary>
		public int replacePoint(int index, CoursePoint point)
		{
			pointsMutex.AcquireWriterLock();
			try
			{
				points[index] = point;
			}
			finally
			{
				pointsMutex.ReleaseWriterLock();
			}
			return index;
		}

		/// <summary>
		/// Löscht einen Wegpunkt vom Kurs
		/// </summary>
		public void removePoint(int index) {
			pointsMutex.AcquireWriterLock();
			try {
				points.RemoveAt(index);
			} finally {
				pointsMutex.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Löscht alle Wegpunkte vom  Kurs
		/// </summary>
		public void clearPoints() {
			pointsMutex.AcquireWriterLock();
			try {
				points.Clear();
			} finally {
				pointsMutex.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Liste der Bewertung für Abknickungspunkte
		/// </summary>
		public List<CourseRange> EvalRanges
		{
			get
			{
				return evalRanges;
			}
		}

		/// <summary>
		/// Liefert "true" bei einem zeit-Kurs, also kein Distanzkurs, Animationskurs
		/// oder Distance Video- Bzw. Distance Agimationskurs
		/// </summary>
		public bool IsTimeBased
		{
			get
			{
				// Only these distance and gradient types count as distance courses; every other
				// type counts as time-based.
				return ftype != CourseType.ctHeightProfile &&
					ftype != CourseType.Gradient &&
					ftype != CourseType.GradientNoEnd &&
					ftype != CourseType.ctHeightProfile2 &&
					ftype != CourseType.ctRouteNetwork;
			}
		}

		/// <summary>
		/// Liefert die Länge der Strecke in Metern.
		/// </summary>
		public double getLengthInMeter() {
			// lenInMeter is a cache. -1 marks "not computed", and a computed length of 0 is
			// computed again on every call.
			if (lenInMeter > 0) {
				return lenInMeter;
			}
			double res = 0;
			pointsMutex.AcquireReaderLock();
			try {
				// DistanceVideo courses take the length from the stored CourseDistance of the last
				// point, not from the geometry.
				if (CourseType == CourseType.ctHeightProfile2) {
					if (points.Count > 0) {
						CoursePoint cp = (CoursePoint)points[points.Count - 1];
						res = cp.CourseDistance;
					}
				} else if (CourseType == CourseType.Gradient || CourseType == CourseType.GradientNoEnd) {
					// Gradient courses return at once, so their length is not stored in the cache.
					return getLengthFromStepLength();
				} else {
					bool first = true;
					CoursePoint p2 = new CoursePoint();
					foreach (CoursePoint p in points) {
						if (first) {
							first = false;
							p2 = p;
							continue;
						}
						res += (p.Position2D - p2.Position2D).getNorm();
						p2 = p;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			lenInMeter = res;
			return res;
		}

		/// <summary>
		/// Liefert die Streckenlänge in Metern aus der Stufenlänge der Vorgabedaten
		/// </summary>
		/// <returns></returns>
		public double getLengthFromStepLength() {
			double res = 0;
			pointsMutex.AcquireReaderLock();
			try {
				// Device courses count only the first ScaledStages steps, and never more than
				// there are points.
				for (int i = 0; i < (IsDeviceCourse ? ScaledStages : points.Count) && i < points.Count; i++) {
					res += points[i].StepLength;
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}

			return res;
		}

		/// <summary>
		/// Liefert die Länge der Strecke in Metern.
		/// </summary>
		public double LengthInMeter {
			get {
				return getLengthInMeter();
			}
		}

		/// <summary>
		/// Liefert den maximalen Wattwert auf der Strecke
		/// </summary>
		public double maxWatt() {
			double res = 0;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.Watt > res) {
						res = cp.Watt;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return res;
		}

		/// <summary>
		/// Sets DistanceFromStart and HeightUpFromStart for one point list. The first point is
		/// always set to 0 and 0, and an empty list is left unchanged.
		/// </summary>
		private void calculateDistances(List<CoursePoint> pointList) {
			double dist = 0.0, ch = 0.0, hup = 0.0;
			if (pointList.Count > 0) {
				CoursePoint cp = pointList[0];
				cp.DistanceFromStart = 0;
				cp.HeightUpFromStart = 0;
				pointList[0] = cp;

				// The height gain is collected only for the distance-based types; for all other
				// types hup stays 0 for every point.
				ch = pointList[0].Height;
				hup = 0;
				for (int i = 1; i < pointList.Count; i++) {
					if (ftype == CourseType.ctHeightProfile || ftype == CourseType.ctHeightProfile2 || ftype == CourseType.ctRouteNetwork) {
						double hdif = pointList[i].Height - ch;
						if (hdif > 0) {
							hup += hdif;
						}
						ch = pointList[i].Height;
					}
					// Distance and DistanceOverview add the planar gap between neighbours.
					// DistanceVideo takes the stored CourseDistance as it is. All other types add
					// the previous point's StepLength, so a point starts where the previous step
					// ends: step lengths 60 and 30 give 0, 60 and 90.
					if (ftype == CourseType.ctHeightProfile || ftype == CourseType.ctRouteNetwork) {
						dist += (pointList[i].Position2D - pointList[i - 1].Position2D).getNorm();
					} else if (ftype == CourseType.ctHeightProfile2) {
						dist = pointList[i].CourseDistance;
					} else {
						dist += pointList[i - 1].StepLength;
					}
					// The point is read, changed and stored back in the list, so the new values
					// reach the list entry.
					cp = pointList[i];
					cp.DistanceFromStart = dist;
					cp.HeightUpFromStart = hup;
					pointList[i] = cp;
				}
			}
		}

		/// <summary>
		/// Berechnet die Gesamtstrecke aus den effektiven Streckenanteilen
		/// </summary>
		public void calculateDistances() {
			pointsMutex.AcquireWriterLock();
			try {
				//die Entfernung von der Startposition für jeden Punkt setzen
				if (CourseType == CourseType.ctRouteNetwork) {
					foreach (var segment in RouteSegments) {
						calculateDistances(segment.Points);
					}
				}
				calculateDistances(points);

				// Alternativen berücksichtigen
				for (int j = 0; j < alternatePoints.Count; j++) {
					List<CoursePoint> pointList = alternatePoints[j];
					calculateDistances(pointList);
					// The list is stored again at the same position, which keeps each alternative
					// at its 1-based index.
					alternatePoints[j] = pointList;
				}

			} finally {
				pointsMutex.ReleaseWriterLock();
			}

			// These run after the lock is released, and each takes the lock itself. They must
			// follow the distance pass, because each of them reads DistanceFromStart.
			calculatePitches();
			calculateRLVSpeed();
			calculateEvalRanges();
		}

		/// <summary>
		/// Berechnet die Steigung zwischen aufeinanderfolgenden Wegpunkten
		/// </summary>
		private void calculatePitches() {
			pointsMutex.AcquireWriterLock();
			try {
				if (ftype == CourseType.ctRouteNetwork) {
					foreach (var segment in RouteSegments) {
						var incl = 0.0;
						for (int i = 1; i < segment.Points.Count; i++) {
							var pos = segment.Points[i];
							var oldPos = segment.Points[i - 1];
							var diff = pos.DistanceFromStart - oldPos.DistanceFromStart;

							// When two points are 0.01 m or less apart, incl keeps the previous
							// slope. Duplicate points therefore take the slope of the segment
							// before them, and the first pair gives 0.
							if (diff > 0.01) {
								// The slope in percent is the height change over the distance. A
								// rise of 4 m over 200 m gives 2.
								incl = ((pos.Height - oldPos.Height) / diff) * 100.0;
							}

							// Each slope is stored at the segment's start point.
							oldPos.Inclination = incl;
							segment.Points[i - 1] = oldPos;
						}

						// The last point has no segment after it, so it repeats the slope of the
						// final segment.
						var lastPos = segment.Points[segment.Points.Count - 1];
						lastPos.Inclination = incl;
						segment.Points[segment.Points.Count - 1] = lastPos;
					}
				}

				if (ftype == CourseType.ctHeightProfile || ftype == CourseType.ctHeightProfile2 || ftype == CourseType.ctRouteNetwork) {
					if (points.Count > 1) {
						double incl = 0.0;
						for (int i = 1; i < points.Count; i++) {
							var pos = points[i];
							var oldPos = points[i - 1];
							var diff = pos.DistanceFromStart - oldPos.DistanceFromStart;

							if (diff > 0.01) {
								incl = ((pos.Height - oldPos.Height) / diff) * 100.0;
							}

							oldPos.Inclination = incl;
							points[i - 1] = oldPos;
						}

						// The same rule as for the segments: the last point repeats the final
						// slope. With fewer than two points nothing is written.
						var lastPos = points[points.Count - 1];
						lastPos.Inclination = incl;
						points[points.Count - 1] = lastPos;
					}
				}
			} finally {
				pointsMutex.ReleaseWriterLock();
			}
		}

		public void calculateTimes() {
			// Nothing changes unless every point has a timestamp.
			if (AllPointsWithTime) {
				pointsMutex.AcquireWriterLock();
				try {
					// Times are counted from the first point's timestamp, so the first point gets
					// zero.
					if (points.Count > 0) {
						var ts = points[0].Timestamp;

						for (int i = 0; i < points.Count; i++) {
							var cp = points[i];
							cp.TimeFromStart = cp.Timestamp - ts;
							points[i] = cp;
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
		}

		private void calculateRLVSpeed() {
			pointsMutex.AcquireWriterLock();
			try {
				if (ftype == CourseType.ctHeightProfile || ftype == CourseType.ctHeightProfile2) {
					if (HasRLV) {
						for (int i = 0; i < points.Count; i++) {
							var cp = points[i];
							var dist = cp.DistanceFromStart;
							// The speed is taken from the RLV data at each point's distance. 3.6
							// is the factor from metres per second to kilometres per hour. Speeds
							// are only overwritten for Distance and DistanceVideo courses that
							// have RLV data.
							cp.Speed = this._rlvCourse.getSpeed((float)dist) * this._rlvCourse.FrameRate * 3.6;
							points[i] = cp;
						}
					}
				}
			} finally {
				pointsMutex.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Berechnet die EvalRanges.
		/// </summary>
		private void calculateEvalRanges() {
			// The list is replaced on every call, so callers of EvalRanges may hold an old list
			// from an earlier run.
			evalRanges = new List<CourseRange>();
			pointsMutex.AcquireWriterLock();
			try {
				CourseRange cr = null;
				// Distance-type courses measure ranges only at the points themselves. Time and
				// gradient courses also add the step length, so a range ends where the last step
				// ends.
				bool diskrete = ftype == CourseType.ctHeightProfile ||
					ftype == CourseType.ctHeightProfile2 ||
					ftype == CourseType.ctRouteNetwork;
				for (int i = 0; i < points.Count; i++) {
					if (cr != null) {
						// A change of RangeType closes the current range. The same point can then
						// open a new one below.
						if (cr.Type != points[i].RangeType) {
							evalRanges.Add(cr);
							cr = null;
						} else {
							// For a time course with points at 0 s and 60 s, each with a 60 s
							// step, the same type gives a range from 0 to 120.
							cr.EndDistance = points[i].DistanceFromStart + (!diskrete ? points[i].StepLength : 0);
							cr.EndIndex = i;
						}
					}
					if (cr == null) {
						// Only types above 1 form ranges. Points of type 0 or 1 split ranges and
						// do not belong to any range.
						if (points[i].RangeType > 1) {
							cr = new CourseRange();
							cr.Type = points[i].RangeType;
							cr.StartIndex = i;
							cr.StartDistance = points[i].DistanceFromStart;
							cr.EndDistance = cr.StartDistance + (!diskrete ? points[i].StepLength : 0);
							cr.EndIndex = cr.StartIndex;
						}
					}
				}
				// A range still open at the end of the list is kept too.
				if (cr != null) {
					evalRanges.Add(cr);
				}
			} finally {
				pointsMutex.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Liefert die Höhe am Wegpunkt entsprechend der Distanz zurück (in Metern), bzw.
		/// die Höhe des letzten Punktes, falls die Distanz außerhalb der Punkte liegt.
		/// </summary>
		public double getHeightAt(double distance)
		{
			double res = double.MinValue;
			pointsMutex.AcquireReaderLock();
			try
			{
				int start = 0;
				int end = points.Count - 1;
				if (end > 200) {
					// Only lists with more than 200 points are narrowed first. Halving stops once
					// the window is 50 points or fewer, and a linear scan finishes the search.
					// This relies on DistanceFromStart rising along the list, as
					// calculateDistances sets it.
					while (end - start > 50) {
						int middle = start + (end - start) / 2;
						if (points[middle].DistanceFromStart > distance) {
							end = middle;
						} else {
							start = middle;
						}
					}
				}
				// The result is the height of the first point lying beyond the distance, not an
				// interpolated height. With points at 0, 100 and 200 m, a distance of 150 returns
				// the height of the point at 200.
				for (int i = start; i <= end; i++)
				{
					if (distance < points[i].DistanceFromStart)
					{
						res = points[i].Height;
						break;
					}
				}
				// double.MinValue marks "nothing found", so any distance at or past the last point
				// returns the last point's height. An empty list would index position -1 here.
				if (res == double.MinValue)
				{
					res = points[points.Count - 1].Height;
				}
			}
			finally
			{
				pointsMutex.ReleaseReaderLock();
			}
			return res;
		}

		/// <summary>
		/// Liefert die Bounding Box des gesamten Tracks im dreidimensionalen Raum.
		/// </summary>
		public Box2D getBox2D() {
            // The box is cached until calculateRoute or init clears the flag. Changes to points
            // made through other methods leave the old box in place.
            if (boundingBoxCalc)
            {
                return boudingBox;
            }
            
            var res = new Box2D();
			pointsMutex.AcquireReaderLock();
			try {
				// Overview courses span every routing segment, not just the chosen route in
				// points.
				if (CourseType == CourseType.ctRouteNetwork) {
					if (RouteSegments.Count > 0 && RouteSegments[0].Points.Count > 0) {
						res = new Box2D(RouteSegments[0].Points[0].Position2D, RouteSegments[0].Points[0].Position2D);
						foreach (var segment in RouteSegments) {
							foreach (var p in segment.Points) {
								res.expand(p.Position2D);
							}
						}
					}
				} else {
					if (points.Count > 0)
					{
						// The box starts at the first point, so it is never an empty box that
						// would take in the origin.
						res = new Box2D(points[0].Position2D, points[0].Position2D);
						for (int i = 0; i < points.Count; i++)
						{
							var cp = points[i];
							res.expand(cp.Position2D);
						}
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
            boudingBox = res;
            boundingBoxCalc = true;

            return res;
		}

		/// <summary>
		/// Liefert die Bounding Box des gesamten Tracks im dreidimensionalen Raum.
		/// </summary>
		public Box2D getBox2DGeo() {
            if (geoBoundingBoxCalc)
            {
                return geoBoundingBox;
            }

            // Geographic counterpart of getBox2D, with its own cache flag.
            var res = new Box2D();
			pointsMutex.AcquireReaderLock();
			try {
				if (CourseType == CourseType.ctRouteNetwork) {
					if (RouteSegments.Count > 0 && RouteSegments[0].Points.Count > 0) {
						res = new Box2D(RouteSegments[0].Points[0].GeoPosition, RouteSegments[0].Points[0].GeoPosition);
						foreach (var segment in RouteSegments) {
							foreach (var p in segment.Points) {
								res.expand(p.GeoPosition);
							}
						}
					}
				} else {
					if (points.Count > 0)
					{
						res = new Box2D(points[0].GeoPosition, points[0].GeoPosition);
						for (int i = 0; i < points.Count; i++)
						{
							var cp = points[i];
							res.expand(cp.GeoPosition);
						}
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
            geoBoundingBox = res;
            geoBoundingBoxCalc = true;

            return res;
		}

		/// <summary>
		/// Liefert die minimale Höhe des Tracks.
		/// </summary>
		public double getMinHeight() {
			// double.MaxValue marks "not computed". On an empty list the result stays at this
			// value, so it is computed again on each call.
			if (minHeight < double.MaxValue) {
				return minHeight;
			}
			double res = double.MaxValue;
			pointsMutex.AcquireReaderLock();
			try {
				for (int i = 0; i < points.Count; i++) {
					if (points[i].Height < res) {
						res = points[i].Height;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			minHeight = res;
			return res;
		}

		/// <summary>
		/// Liefert die maximale Höhe des Tracks.
		/// </summary>
		public double getMaxHeight() {
			if (maxHeight > double.MinValue) {
				return maxHeight;
			}
			// The scan starts from 0, so a track lying entirely below 0 m returns 0.
			double res = 0;
			pointsMutex.AcquireReaderLock();
			try {
				for (int i = 0; i < points.Count; i++) {
					if (points[i].Height > res) {
						res = points[i].Height;
					}
				}
				maxHeight = res;
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return res;
		}

		/// <summary>
		/// Liefert die minimale Steigung des Tracks.
		/// </summary>
		public double getMinPitch() {
			// A single pass fills both minPitch and maxPitch and converts them to percent. The
			// first of getMinPitch or getMaxPitch to run sets both caches.
			if (minPitch < double.MaxValue) {
				return minPitch;
			}
			bool first = true;
			pointsMutex.AcquireReaderLock();
			try {
				bool direct = true;
				CoursePoint cp1 = new CoursePoint();
				foreach (CoursePoint cp2 in points) {
					if (direct) {
						direct = false;
						cp1 = cp2;
					} else {
						double distDiff = cp2.DistanceFromStart - cp1.DistanceFromStart;
						// Pairs closer than 0.01 m are skipped, so duplicate points cannot produce
						// an infinite slope.
						if (distDiff > 0.01) {
							double pitch = (cp2.Height - cp1.Height) / (distDiff);
							if (first) {
								minPitch = pitch;
								maxPitch = pitch;
								first = false;
							}
							if (pitch > maxPitch) {
								maxPitch = pitch;
							}
							if (pitch < minPitch) {
								minPitch = pitch;
							}
						}
						cp1 = cp2;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}

			minPitch = minPitch * 100.0;
			maxPitch = maxPitch * 100.0;

			return minPitch;
		}

		/// <summary>
		/// Liefert die maximale Steigung des Tracks.
		/// </summary>
		public double getMaxPitch() {
			if (maxPitch > double.MinValue) {
				return maxPitch;
			}
			bool first = true;
			pointsMutex.AcquireReaderLock();
			try {
				CoursePoint cp1 = new CoursePoint();
				bool direct = true;
				foreach (CoursePoint cp2 in points) {
					if (direct) {
						direct = false;
						cp1 = cp2;
					} else {
						double distDiff = cp2.DistanceFromStart - cp1.DistanceFromStart;
						if (distDiff > 0.01) {
							double pitch = (cp2.Height - cp1.Height) / (distDiff);
							if (first) {
								minPitch = pitch;
								maxPitch = pitch;
								first = false;
							}
							if (pitch > maxPitch) {
								maxPitch = pitch;
							}
							if (pitch < minPitch) {
								minPitch = pitch;
							}
						}
						cp1 = cp2;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}

			maxPitch = maxPitch * 100.0;
			minPitch = minPitch * 100.0;

			return maxPitch;
		}

		/// <summary>
		/// Liefert die absolute Höhendifferenz bergauf des Tracks.
		/// </summary>
		public double getHeightUp() {
			// double.MinValue marks "not computed". The sum begins at 0 and counts only rises
			// between neighbouring points.
			if (heightUp > double.MinValue) {
				return heightUp;
			}
			pointsMutex.AcquireReaderLock();
			try {
				heightUp = 0;
				double height = 0;
				bool direct = true;
				foreach (CoursePoint cp in points) {
					if (!direct) {
						double diff = cp.Height - height;
						if (diff > 0) {
							heightUp = heightUp + diff;
						}
					}
					height = cp.Height;
					direct = false;
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return heightUp;
		}

		/// <summary>
		/// Liefert die absolute Höhendifferenz bergab des Tracks.
		/// </summary>
		public double getHeightDown() {
			// Only drops between neighbouring points are counted. Heights 100, 90, 95, 80 give 10
			// + 15 = 25.
			if (heightDown > double.MinValue) {
				return heightDown;
			}
			pointsMutex.AcquireReaderLock();
			try {
				heightDown = 0.0;
				double height = 0.0;
				bool direct = true;
				foreach (CoursePoint cp in points) {
					if (!direct) {
						double diff = height - cp.Height;
						if (diff > 0) {
							heightDown = heightDown + diff;
						}
					}
					height = cp.Height;
					direct = false;
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return heightDown;
		}

		/// <summary>
		/// Liefert berghoch-, bergrunter- Summen, Steigungsminimum, -maximum und Höhendifferenz zwischen der angegebene Start- und Endstreckenmeter zurück
		/// </summary>
		/// <param name="start">Startwert in den Streckenmetern</param>
		/// <param name="end">Endwert in den Streckenmetern</param>
		/// <param name="heightUp">Summe der Zuwächsen</param>
		/// <param name="heightDown">Summe der Abnahmen</param>
		/// <param name="minPitch">Minimale Steigung des Trackbereichs</param>
		/// <param name="maxPitch">Maximale Steigung des Trackbereichs</param>
		/// <param name="heightDiff">Differenz zwischen maximale und minimale Höhe im Trackbereich</param>
		public void getHeightSumValues(double start, double end, out double heightUp, out double heightDown, out double minPitch, out double maxPitch, out double heightDiff) {
			maxPitch = double.MinValue;
			minPitch = double.MaxValue;
			double minH = double.MaxValue;
			double maxH = double.MinValue;
			heightUp = 0;
			heightDown = 0;
			bool first = true;
			pointsMutex.AcquireReaderLock();
			try {
				bool direct = true;
				CoursePoint cp1 = new CoursePoint();
				double phh = 0.0;
				foreach (CoursePoint cp in points) {
					// Only points from start to end in metres are included. The loop stops at the
					// first point beyond end, which relies on distances rising along the list.
					if (cp.DistanceFromStart >= start) {
						if (cp.DistanceFromStart > end) {
							break;
						}
						if (cp.Height > maxH) {
							maxH = cp.Height;
						}
						if (cp.Height < minH) {
							minH = cp.Height;
						}
						if (direct) {
							direct = false;
							cp1 = cp;
							phh = cp.Height;

						} else {
							// Rises and drops are summed from one point to the next within the
							// range. Heights 100, 104, 101 give 4 up and 3 down.
							double hdif = phh - cp.Height;
							if (hdif > 0) {
								heightDown = heightDown + hdif;
							} else {
								heightUp = heightUp + (cp.Height - phh);
							}
							phh = cp.Height;
							double distDiff = cp.DistanceFromStart - cp1.DistanceFromStart;
							if (distDiff > 0.01) {
								double pitch = (cp.Height - cp1.Height) / (distDiff);
								if (first) {
									minPitch = pitch;
									maxPitch = pitch;
									first = false;
								}
								if (pitch > maxPitch) {
									maxPitch = pitch;
								}
								if (pitch < minPitch) {
									minPitch = pitch;
								}
							}
							cp1 = cp;
						}
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}

			// If no pair in the range is longer than 0.01 m, the pitches stay at their starting
			// extremes, which scaling by 100 makes infinite.
			maxPitch = maxPitch * 100.0;
			minPitch = minPitch * 100.0;
			// With no point in the range, minH and maxH keep their starting values and the
			// difference is negative infinity.
			heightDiff = maxH - minH;
		}

		/// <summary>
		/// Liefert die minimale Höhe des Tracks.
		/// </summary>
		public double MinHeight {
			get { return getMinHeight(); }
		}

		/// <summary>
		/// Liefert die maximale Höhe des Tracks.
		/// </summary>
		public double MaxHeight {
			get { return getMaxHeight(); }
		}

		/// <summary>
		/// Liefert die minimale Steigung des Tracks.
		/// </summary>
		public double MinPitch {
			get { return getMinPitch(); }
		}

		/// <summary>
		/// Liefert die maximale Steigung des Tracks.
		/// </summary>
		public double MaxPitch {
			get { return getMaxPitch(); }
		}

		/// <summary>
		/// Liefert die maximale Höhendifferenz des Tracks.
		/// </summary>
		public double HeightDiff {
			get { return MaxHeight - MinHeight; }
		}

		/// <summary>
		/// Liefert die absolute Höhendifferenz bergauf des Tracks.
		/// </summary>
		public double HeightUp {
			get { return getHeightUp(); }
		}

		/// <summary>
		/// Liefert die absolute Höhendifferenz bergab des Tracks.
		/// </summary>
		public double HeightDown {
			get { return getHeightDown(); }
		}

		/// <summary>
		/// Liefert true falls der Zeitstempel für alle Wegpunkte des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AllPointsWithTime {
			get {
				return allPointsWithTime();
			}
		}

		/// <summary>
		/// Liefert true falls der Zeitstempel für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AnyPointsWithTime {
			get {
				return anyPointsWithTime();
			}
		}

		/// <summary>
		/// Liefert true falls die Höhe für alle Wegpunkte des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AllPointsWithHeight {
			get {
				return allPointsWithHeight();
			}
		}

		/// <summary>
		/// Liefert true falls die Höhe für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AnyPointsWithHeight {
			get {
				return anyPointsWithHeight();
			}
		}

		/// <summary>
		/// Liefert true falls die Geschwindigkeit für alle Wegpunkte des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AllPointsWithSpeed {
			get {
				return allPointsWithSpeed();
			}
		}

		/// <summary>
		/// Liefert true falls die Geschwindigkeit für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AnyPointsWithSpeed {
			get {
				return anyPointsWithSpeed();
			}
		}

		/// <summary>
		/// Liefert true falls die Herzfrequenz für alle Wegpunkte des
		/// Kurses vorhanden sind.
		/// </summary>
		public bool AllPointsWithPulse {
			get {
				return allPointsWithPulse();
			}
		}

		/// <summary>
		/// Liefert true falls die Herzfrequenz für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist.
		/// </summary>
		public bool AnyPointsWithPulse {
			get {
				return anyPointsWithPulse();
			}
		}

		/// <summary>
		/// Liefert true falls die Watt-Zahl für alle Wegpunkte des
		/// Kurses vorhanden ist.
		/// </summary>
		public bool AllPointsWithWatt {
			get {
				return allPointsWithWatt();
			}
		}

		/// <summary>
		/// Liefert true falls die Watt-Zahl für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist.
		/// </summary>
		public bool AnyPointsWithWatt {
			get {
				return anyPointsWithWatt();
			}
		}

		/// <summary>
		/// Liefert true falls die Trittfrequenz für alle Wegpunkte des
		/// Kurses vorhanden ist.
		/// </summary>
		public bool AllPointsWithRPM {
			get { return allPointsWithRPM(); }
		}

		/// <summary>
		/// Liefert true falls die Trittfrequenz für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist.
		/// </summary>
		public bool AnyPointsWithRPM {
			get { return anyPointsWithRPM(); }
		}

		/// <summary>
		/// Liefert true falls die Steigung für alle Wegpunkte des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AllPointsWithInclination {
			get {
				return allPointsWithInclination();
			}
		}

		/// <summary>
		/// Liefert true falls die Steigung für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AnyPointsWithInclination {
			get {
				return anyPointsWithInclination();
			}
		}

		/// <summary>
		/// Liefert true falls MinRPM und MaxRPM für alle Wegpunkte des
		/// Kurses vorhanden sind.
		/// </summary>
		public bool AllPointsWithMinMaxRPM {
			get {
				return allPointsWithMinMaxRPM();
			}
		}

		/// <summary>
		/// Liefert true falls MinRPM und MaxRPM für mindestens einen Wegpunkt des
		/// Kurses vorhanden sind.
		/// </summary>
		public bool AnyPointsWithMinMaxRPM {
			get {
				return anyPointsWithMinMaxRPM();
			}
		}


		/// <summary>
		/// Liefert true falls die Bremsstufe für alle Wegpunkte des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AllPointsWithBrakeLevel {
			get {
				return allPointsWithBrakeLevel();
			}
		}

		/// <summary>
		/// Liefert true falls die Bremsstufe für mindestens einen Wegpunkt des
		/// Kurses vorhanden ist
		/// </summary>
		public bool AnyPointsWithBrakeLevel {
			get {
				return anyPointsWithBrakeLevel();
			}
		}

		/// <summary>
		/// Liefert true falls der Zeitstempel für alle Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithTime() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasDateTime) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls der Zeitstempel für mindestens einen Wertepaar des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithTime() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasDateTime) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Höhe für alle Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithHeight() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasHeight) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Höhe für mindestens einem Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithHeight() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasHeight) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Geschwindigkeit für alle Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithSpeed() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasSpeed) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Geschwindigkeit für mindestens einen Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithSpeed() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasSpeed) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls der HR für alle Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithPulse() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasPulse) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls der HR für mindestens einen Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithPulse() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasPulse) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Watt-Zahl bei allen  Wertepaaren des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithWatt() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasWatt) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Watt-Zahl bei mindestens einem Wertepaaren des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithWatt() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasWatt) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Trittfrequenz bei allen  Wertepaaren des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithRPM() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasRPM) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Trittfrequenz bei mindestens einem Wertepaaren des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithRPM() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasRPM) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Steigung für alle Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithInclination() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasInclination) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Steigung für mindestens einen Wertepaare des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithInclination() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasInclination) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls MinRPM und MaxRPM für alle Wertepaare des
		/// Kurses vorhanden sind.
		/// </summary>
		private bool allPointsWithMinMaxRPM()
		{
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try
			{
				foreach (CoursePoint cp in points)
				{
					// A value of 0 for either limit counts as missing. For an empty list the
					// all-checks return true and the any-checks false.
					if (cp.MinRPM == 0 || cp.MaxRPM == 0)
					{
						ret = false;
						break;
					}
				}
			}
			finally
			{
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls MinRPM und MaxRPM für mindestens ein Wertepaar des
		/// Kurses vorhanden sind.
		/// </summary>
		private bool anyPointsWithMinMaxRPM()
		{
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try
			{
				foreach (CoursePoint cp in points)
				{
					if (cp.MinRPM > 0 && cp.MaxRPM > 0)
					{
						ret = true;
						break;
					}
				}
			}
			finally
			{
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Bremsstufe bei allen  Wertepaaren des
		/// Kurses vorhanden ist
		/// </summary>
		private bool allPointsWithBrakeLevel() {
			bool ret = true;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (!cp.HasBrakeLevel) {
						ret = false;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}

		/// <summary>
		/// Liefert true falls die Bremsstufe bei mindestens einem Wertepaaren des
		/// Kurses vorhanden ist
		/// </summary>
		private bool anyPointsWithBrakeLevel() {
			bool ret = false;
			pointsMutex.AcquireReaderLock();
			try {
				foreach (CoursePoint cp in points) {
					if (cp.HasBrakeLevel) {
						ret = true;
						break;
					}
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return ret;
		}


		/// <summary>
		/// Ermittelt den Wegpunkt in Abhängigkeit der Distanz (Meter) der bereits 
		/// zurückgelegten Strecke, bzw. die Zeit (Sekunden) beim Zeitkurs.
		/// Falls der Punkt außerhalb liegt, wird -1 zurückgegeben.
		/// </summary>
		/// <param name="distance">Wert in Meter oder Sekunden</param>
		/// <returns>Position des Wegpunktes oder -1, wenn die Strecke bereits durchfahren ist.</returns>
		public int getPathIndex(double distance) {
			// Distance and DistanceVideo courses always return -1, so the power, speed, pitch,
			// pulse and brake changes below have no effect on them.
			if (CourseType != CourseType.ctHeightProfile && CourseType != CourseType.ctHeightProfile2) {
				double acDist = 0;
				int index = -1;
				pointsMutex.AcquireReaderLock();
				try {
					for (int i = 0; i < points.Count; i++) {
						// The index is found by adding step lengths. With steps of 60 and 30, a
						// value of 70 gives index 1, and 90 or more gives -1.
						acDist += points[i].StepLength;
						if (distance < acDist) {
							index = i;
							break;
						}
					}
				} finally {
					pointsMutex.ReleaseReaderLock();
				}
				return index;
			} else {
				return -1;
			}
		}

		public bool GetPosition(int altIndex, double hdist, out int index, out Point3D geoPosition, out Point3D utmPosition) {
			geoPosition = new Point3D();
			utmPosition = new Point3D();

			List<CoursePoint> pointList;
			if (altIndex == 0) {
				pointList = points;
			} else {
				pointList = alternatePoints[altIndex - 1];
			}

			double cDist = 0.0, cAkt = 0.0;
			bool found = false;
			index = 0;
			CoursePoint p1 = new CoursePoint();
			CoursePoint p2 = new CoursePoint();
			CoursePoint pn = new CoursePoint();
			int ii = 0;

			pointsMutex.AcquireReaderLock();
			try {
				int start = 0;
				int end = pointList.Count - 1;
				if (end > 200) {
					while (end - start > 50) {
						int middle = start + (end - start) / 2;
						// hdist is in kilometres and DistanceFromStart is in metres, so every
						// comparison divides by 1000.
						if (pointList[middle].DistanceFromStart / 1000 > hdist) {
							end = middle;
						} else {
							start = middle;
						}
					}
				}
				double distDiff = 0.0;

                // The scan reads the point before i, so it must start at 1. Point 0 always has
                // DistanceFromStart 0, so it is only a predecessor.
                if (start == 0)
                {
                    start = 1;
                }
				cDist = pointList[start-1].DistanceFromStart/1000;
				//am Punkt 0 steht immer der Wert 0.0 für die Entfernung, daher kann man mit i=1 anfangen
                for (int i = start; i <= end; i++)
				{
					distDiff = pointList[i].DistanceFromStart - pointList[i - 1].DistanceFromStart;
					cAkt = cDist + distDiff / 1000;
					// A hit needs hdist to lie between the start and end kilometre of the pair. If
					// no pair covers hdist, found stays false and the out values keep their
					// defaults.
					if (cDist <= hdist && cAkt >= hdist)
					{
						// Point gefunden
						p1 = pointList[i - 1];
						p2 = pointList[i];
						found = true;
						ii = i;
						break;
					}
					cDist = cAkt;
				}
				if (found) {
					index = ii;
					// Pairs closer than 0.01 m are not interpolated, which avoids dividing by a
					// near-zero length; the later point is used as it is.
					if (distDiff < 0.01)
					{
						pn = p2;
					}
					else
					{
						// The fraction is the share of the pair's length already covered. With p1
						// at 1000 m, p2 at 1200 m and hdist 1.05 km, it is (1.05 - 1.0) / (200 /
						// 1000) = 0.25.
						pn.mix(p1, p2, (hdist - cDist) / (distDiff / 1000));
					}
					geoPosition = pn.GeoPosition3D;
					utmPosition = pn.Position3D;
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return found;
		}

		/// <summary>
		/// Berechnet für die gegebene Distanz die Werte für den folgenden Wegpunkt (Meter)
		/// Es werden keine Felder gesetzt, falls hdist woanders (außerhalb) liegt.
		/// </summary>
		/// <param name="hdist">Distanz bis zum gesuchten Wegpunkt im Kurs in Kilometern.</param>
		/// <param name="index">Finde den Wegpunkt mit der angegebenen Distanz mit diesen Index im Kurs.</param>
		/// <param name="point">Die neue Wegpunktdefinition mit den interpolierten Daten.</param>
		/// <param name="pitch">Die Steigung am Wegpunkt als Anteil.</param>
		/// <param name="driveDirection">Die normierte Fahrtrichtung am Wegpunkt.</param>
		/// <returns>Falls der Punkt nicht im Kurs gefunden wurde, im Falle zum Beispiel am Ende des Kurses,
		/// wird false zurückgegeben.</returns>
		public bool calculatePathPoint(int altIndex, double hdist, out int index, out CoursePoint point, out double pitch, out WMGeo.Vector2D driveDirection) {
			List<CoursePoint> pointList;
			if (altIndex == 0) {
				pointList = points;
			} else {
				pointList = alternatePoints[altIndex - 1];
			}

			double cDist = 0.0, cAkt = 0.0;
			bool found = false;
			index = 0;
			pitch = 0.0;
			CoursePoint p1 = new CoursePoint();
			CoursePoint p2 = new CoursePoint();
			//Wegpunkt zurückgeben
			point = new CoursePoint();
			driveDirection = new Vector2D();
			int ii = 0;

			pointsMutex.AcquireReaderLock();
			try {
				int start = 0;
				int end = pointList.Count - 1;
				if (end > 200) {
					while (end - start > 50) {
						int middle = start + (end - start) / 2;
						if (pointList[middle].DistanceFromStart / 1000 > hdist) {
							end = middle;
						} else {
							start = middle;
						}
					}
				}
				double distDiff = 0.0;
				//am Punkt 0 steht immer der Wert 0.0 für die Entfernung, daher kann man mit i=1 anfangen
                if (start == 0)
                {
                    start = 1;
                }
				// The search uses the same km/m scaling and start-at-1 rule as GetPosition. Both
				// methods must stay in step so the position and the values refer to the same pair.
				cDist = pointList[start-1].DistanceFromStart/1000;
				for (int i = start; i <= end; i++)
				{
					distDiff = pointList[i].DistanceFromStart - pointList[i - 1].DistanceFromStart;
					cAkt = cDist + distDiff / 1000;
					if (cDist <= hdist && cAkt >= hdist) {
						// Point gefunden
						p1 = pointList[i - 1];
						p2 = pointList[i];
						found = true;
						ii = i;
						break;
					}
					cDist = cAkt;
				}
				if (found) {
					index = ii;
					if (distDiff < 0.01) {
						point = p2;
					} else {
						// The same fraction as in GetPosition. For example, a point 1000 m along a
						// 2000 m pair gives a mix factor of 0.5.
						point.mix(p1, p2, (hdist - cDist) / (distDiff / 1000));
					}

					// Inclination is stored in percent. pitch is a fraction, so 4 % becomes 0.04.
					// It is taken from the segment's start point, which calculatePitches gives the
					// slope of the segment that follows it.
					pitch = p1.Inclination / 100.0;

					// The direction is from p1 toward p2, normalised to unit length. If the two
					// points coincide the vector has zero length before normalize.
					driveDirection = p2.Position2D - p1.Position2D;
					driveDirection.normalize();
				}
			} finally {
				pointsMutex.ReleaseReaderLock();
			}
			return found;
		}

		/// <summary>
		/// Erhöht die Leistung am Punkt index
		/// </summary>
		public bool incPower(int time, int maxDevPower, int step) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					// With NoEnd, the last step of the course can grow during the workout.
					// Reaching it is handled by this branch instead of the general one.
					if (NoEnd && index == points.Count - 1) {
						double minStep = IsTimeBased ? 5 : 50;
						double maxStep = IsTimeBased ? 10 : 100;
						double dist = time;
						CoursePoint p = (CoursePoint)points[index];
						// dist is the elapsed value and diff is how far it lies past the start of
						// the last point.
						double diff = dist - p.DistanceFromStart;
						// Only after at least minStep past the last point is a new point added.
						// Before that, the last point itself is changed.
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.Watt < maxDevPower) {
								CoursePoint pp = (CoursePoint)points[index];
								// The last point's step is set to the time or distance already
								// used, rounded. The new point therefore starts where the workout
								// now stands.
								pp.StepLength = Math.Round(diff);
								points[index] = pp;
								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.Watt = p.Watt + step;
								// The new target is limited to the device maximum, so it can never
								// go above maxDevPower.
								if (nPoint.Watt > maxDevPower) {
									nPoint.Watt = maxDevPower;
								}
								p = (CoursePoint)points[index];
								if (p.HasInclination) {
									p = (CoursePoint)points[index];
									nPoint.Inclination = p.Inclination;
								}
								// The new point's step is set to maxStep so the course keeps
								// going. calculateDistances then updates the positions, slopes and
								// ranges for the longer list.
								nPoint.StepLength = maxStep;
								points.Add(nPoint);

								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.Watt = cp.Watt + step;
						// The change is stored only when the result stays within the limit. If it
						// fails, the list is left as it was.
						if (cp.Watt <= maxDevPower) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						// The search for the highest value starts from point 0's value and then
						// looks from index on. A higher watt value before index can therefore
						// block the increase.
						CoursePoint p = (CoursePoint)points[0];
						double maxPow = p.Watt;
						for (int i = index; i < points.Count; i++) {
							p = (CoursePoint)points[i];
							if (p.Watt > maxPow) {
								p = (CoursePoint)points[i];
								maxPow = p.Watt;
							}
						}
						// All remaining points move by the same step, and only if the highest of
						// them stays within the limit. The profile's shape is kept.
						if (maxPow <= maxDevPower - step) {
							for (int i = index; i < points.Count; i++) {
								CoursePoint cp = (CoursePoint)points[i];
								cp.Watt = cp.Watt + step;
								points[i] = cp;
							}
							return true;
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erniedrige die Leistung am Punkt index
		/// </summary>
		public bool decPower(int time, int minDevPower, int step) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					if (NoEnd && index == points.Count - 1) {
						double minStep = IsTimeBased ? 5 : 50;
						double maxStep = IsTimeBased ? 10 : 100;
						double dist = time;
						// The decrease follows the same rules as incPower, mirrored toward the
						// minimum.
						CoursePoint p = (CoursePoint)points[index];
						double diff = dist - p.DistanceFromStart;
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.Watt > minDevPower) {
								CoursePoint pp = (CoursePoint)points[index];
								pp.StepLength = Math.Round(diff);
								points[index] = pp;
								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.Watt = p.Watt - step;
								if (nPoint.Watt < minDevPower) {
									nPoint.Watt = minDevPower;
								}
								p = (CoursePoint)points[index];
								if (p.HasInclination) {
									p = (CoursePoint)points[index];
									nPoint.Inclination = p.Inclination;
								}
								nPoint.StepLength = maxStep;
								points.Add(nPoint);

								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.Watt = cp.Watt - step;
						if (cp.Watt >= minDevPower) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						if (index < points.Count) {
							CoursePoint p = (CoursePoint)points[index];
							double minPow = p.Watt;
							for (int i = index; i < points.Count; i++) {
								p = (CoursePoint)points[i];
								if (p.Watt < minPow) {
									p = (CoursePoint)points[i];
									// Points with a RangeType other than 0 are left out of the
									// minimum, so they cannot block the decrease.
									if (p.RangeType == 0) {
										p = (CoursePoint)points[i];
										minPow = p.Watt;
									}
								}
							}
							if (minPow > minDevPower) {
								for (int i = index; i < points.Count; i++) {
									CoursePoint cp = (CoursePoint)points[i];
									// Points already at or below the minimum are not lowered. Only
									// the other points move by the step.
									if (cp.Watt > minDevPower) {
										cp.Watt = cp.Watt - step;
										points[i] = cp;
									}
								}
								return true;
							}
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erhöht die Geschwindigkeit am Punkt index
		/// </summary>
		public bool incSpeed(int time, double maxDevSpeed, double step) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					if (NoEnd && index == points.Count - 1) {
						// Speed courses use smaller distance steps than watt courses: 25 and 50
						// instead of 50 and 100. Time courses use 5 and 10 in both cases.
						double minStep = IsTimeBased ? 5 : 25;
						double maxStep = IsTimeBased ? 10 : 50;
						double dist = time;
						CoursePoint p = (CoursePoint)points[index];
						double diff = dist - p.DistanceFromStart;
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.Speed < maxDevSpeed) {
								CoursePoint pp = (CoursePoint)points[index];
								pp.StepLength = Math.Round(diff);
								points[index] = pp;
								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.Speed = p.Speed + step;
								if (nPoint.Speed > maxDevSpeed) {
									nPoint.Speed = maxDevSpeed;
								}
								p = (CoursePoint)points[index];
								// The new point always takes over the current inclination, even
								// without an inclination value.
								nPoint.Inclination = p.Inclination;
								nPoint.StepLength = maxStep;
								points.Add(nPoint);
								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.Speed = cp.Speed + step;
						if (cp.Speed <= maxDevSpeed) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						CoursePoint p = (CoursePoint)points[0];
						double maxSpeed = p.Speed;
						for (int i = index; i < points.Count; i++) {
							p = (CoursePoint)points[i];
							if (p.Speed > maxSpeed) {
								p = (CoursePoint)points[i];
								maxSpeed = p.Speed;
							}
						}
						// The same shift rule as for power: every point from index on rises, or
						// none does.
						if (maxSpeed <= maxDevSpeed - step) {
							for (int i = index; i < points.Count; i++) {
								CoursePoint cp = (CoursePoint)points[i];
								cp.Speed = cp.Speed + step;
								points[i] = cp;
							}
							return true;
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erniedrige die Geschwindigkeit am Punkt index
		/// </summary>
		public bool decSpeed(int time, double minDevSpeed, double step) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					if (NoEnd && index == points.Count - 1) {
						double minStep = IsTimeBased ? 5 : 25;
						double maxStep = IsTimeBased ? 10 : 50;
						double dist = time;
						CoursePoint p = (CoursePoint)points[index];
						double diff = dist - p.DistanceFromStart;
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.Speed > minDevSpeed) {
								CoursePoint pp = (CoursePoint)points[index];
								pp.StepLength = Math.Round(diff);
								points[index] = pp;
								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.Speed = p.Speed - step;
								if (nPoint.Speed < minDevSpeed) {
									nPoint.Speed = minDevSpeed;
								}
								p = (CoursePoint)points[index];
								nPoint.Inclination = p.Inclination;
								nPoint.StepLength = maxStep;
								points.Add(nPoint);
								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.Speed = cp.Speed - step;
						if (cp.Speed >= minDevSpeed) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						if (index < points.Count) {
							CoursePoint p = (CoursePoint)points[index];
							double minSpeed = p.Speed;
							for (int i = index; i < points.Count; i++) {
								p = (CoursePoint)points[i];
								if (p.Speed < minSpeed) {
									p = (CoursePoint)points[i];
									minSpeed = p.Speed;
								}
							}
							// Unlike decPower, every remaining point is lowered, including those
							// already near the minimum.
							if (minSpeed > minDevSpeed) {
								for (int i = index; i < points.Count; i++) {
									CoursePoint cp = (CoursePoint)points[i];
									cp.Speed = cp.Speed - step;
									points[i] = cp;
								}
								return true;
							}
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erhöht die Steigung am Punkt index
		/// </summary>
		public bool incPitch(int time, double maxDevPitch, int step) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					if (NoEnd && index == points.Count - 1) {
						// A course counts as a watt course only if every point has a watt value.
						// This decides both the step sizes and whether watt or speed is carried
						// over.
						bool wattKurs = allPointsWithWatt();
						double minStep = IsTimeBased ? 5 : (wattKurs ? 50 : 25);
						double maxStep = IsTimeBased ? 10 : (wattKurs ? 100 : 50);
						double dist = time;
						CoursePoint p = (CoursePoint)points[index];
						double diff = dist - p.DistanceFromStart;
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.Inclination < maxDevPitch) {
								CoursePoint pp = (CoursePoint)points[index];
								pp.StepLength = Math.Round(diff);
								points[index] = pp;

								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.Inclination = p.Inclination + step;
								if (nPoint.Inclination > maxDevPitch) {
									nPoint.Inclination = maxDevPitch;
								}
								//Leistung unveraendert weiterleiten
								if (wattKurs) {
									p = (CoursePoint)points[index];
									nPoint.Watt = p.Watt;
								} else {
									p = (CoursePoint)points[index];
									nPoint.Speed = p.Speed;
								}

								nPoint.StepLength = maxStep;
								points.Add(nPoint);
								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.Inclination += step;
						if (cp.Inclination <= maxDevPitch) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						// The search starts from 0.0, so when all slopes are negative, 0 is
						// compared against the limit.
						double maxIncl = 0.0;
						CoursePoint p;
						for (int i = index; i < points.Count; i++) {
							p = (CoursePoint)points[i];
							if (p.Inclination > maxIncl) {
								p = (CoursePoint)points[i];
								maxIncl = p.Inclination;
							}
						}
						// Here the check is against the limit before the step is added. The
						// highest slope can therefore end up to step above maxDevPitch.
						if (maxIncl < maxDevPitch) {
							for (int i = index; i < points.Count; i++) {
								CoursePoint cp = (CoursePoint)points[i];
								cp.Inclination = cp.Inclination + step;
								points[i] = cp;
							}
							return true;
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erniedrige die Steigung am Punkt index
		/// </summary>
		public bool decPitch(int time, double minDevPitch, int step) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					if (NoEnd && index == points.Count - 1) {
						bool wattKurs = allPointsWithWatt();
						double minStep = IsTimeBased ? 5 : (wattKurs ? 50 : 25);
						double maxStep = IsTimeBased ? 10 : (wattKurs ? 100 : 50);
						double dist = time;
						CoursePoint p = (CoursePoint)points[index];
						double diff = dist - p.DistanceFromStart;
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.Inclination > minDevPitch) {
								CoursePoint pp = (CoursePoint)points[index];
								pp.StepLength = Math.Round(diff);
								points[index] = pp;

								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.Inclination = p.Inclination - step;
								if (nPoint.Inclination < minDevPitch) {
									nPoint.Inclination = minDevPitch;
								}
								//Leistung unveraendert weiterleiten
								if (wattKurs) {
									p = (CoursePoint)points[index];
									nPoint.Watt = p.Watt;
								} else {
									p = (CoursePoint)points[index];
									nPoint.Speed = p.Speed;
								}

								nPoint.StepLength = maxStep;
								points.Add(nPoint);
								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.Inclination -= step;
						if (cp.Inclination >= minDevPitch) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						if (index < points.Count) {
							CoursePoint p = (CoursePoint)points[index];
							double minIncl = p.Inclination;
							for (int i = index; i < points.Count; i++) {
								p = (CoursePoint)points[i];
								if (p.Inclination < minIncl) {
									p = (CoursePoint)points[i];
									minIncl = p.Inclination;
								}
							}
							if (minIncl > minDevPitch) {
								for (int i = index; i < points.Count; i++) {
									CoursePoint cp = (CoursePoint)points[i];
									cp.Inclination = cp.Inclination - step;
									points[i] = cp;
								}
								return true;
							}
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erhöht den Puls am Punkt index
		/// </summary>
		public bool incPulse(int time, int maxDevPulse, int step) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					double maxPulse = 0;
					for (int i = index; i < points.Count; i++) {
						if (((CoursePoint)points[i]).Pulse > maxPulse) {
							maxPulse = ((CoursePoint)points[i]).Pulse;
						}
					}
					// All pulses from index on rise together, only if the highest stays within
					// maxDevPulse.
					if (maxPulse <= maxDevPulse - step) {
						for (int i = index; i < points.Count; i++) {
							CoursePoint cp = (CoursePoint)points[i];
							cp.Pulse = cp.Pulse + step;
							points[i] = cp;
						}
						return true;
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erniedrigt den Puls am Punkt index
		/// </summary>
		public bool decPulse(int time, int step) {
			// The lower limit for pulse is fixed at 70 beats and is not passed in.
			double minPulse = 70;
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					if (index < points.Count) {
						double minPulse2 = ((CoursePoint)points[index]).Pulse;
						for (int i = index; i < points.Count; i++) {
							if (((CoursePoint)points[i]).Pulse < minPulse2) {
								minPulse2 = ((CoursePoint)points[i]).Pulse;
							}
						}
						// Every remaining pulse drops by step only while the lowest remaining
						// pulse is above 70. A lowest value of 72 with step 5 still lowers it, to
						// 67.
						if (minPulse2 > minPulse) {
							for (int i = index; i < points.Count; i++) {
								CoursePoint cp = (CoursePoint)points[i];
								cp.Pulse = cp.Pulse - step;
								points[i] = cp;
							}
							return true;
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erhöht den Level am Punkt index
		/// </summary>
		public bool incBrakeLevel(int time, int maxBrakeLevel) {
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					// Brake levels always change by exactly 1 and use the watt step sizes.
					if (NoEnd && index == points.Count - 1) {
						double minStep = IsTimeBased ? 5 : 50;
						double maxStep = IsTimeBased ? 10 : 100;
						double dist = time;
						CoursePoint p = (CoursePoint)points[index];
						double diff = dist - p.DistanceFromStart;
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.BrakeLevel < maxBrakeLevel) {
								CoursePoint pp = (CoursePoint)points[index];
								pp.StepLength = Math.Round(diff);
								points[index] = pp;
								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.BrakeLevel = p.BrakeLevel + 1;
								if (nPoint.BrakeLevel > maxBrakeLevel) {
									nPoint.BrakeLevel = maxBrakeLevel;
								}
								nPoint.StepLength = maxStep;
								points.Add(nPoint);

								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.BrakeLevel += 1;
						if (cp.BrakeLevel <= maxBrakeLevel) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						int maxBrake = 0;
						CoursePoint p;
						for (int i = index; i < points.Count; i++) {
							p = (CoursePoint)points[i];
							if (p.BrakeLevel > maxBrake) {
								p = (CoursePoint)points[i];
								maxBrake = p.BrakeLevel;
							}
						}
						// All levels from index on rise only if the highest is still below the
						// maximum.
						if (maxBrake <= maxBrakeLevel - 1) {
							for (int i = index; i < points.Count; i++) {
								CoursePoint cp = (CoursePoint)points[i];
								cp.BrakeLevel = cp.BrakeLevel + 1;
								points[i] = cp;
							}
							return true;
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Erniedrigt den Level am Punkt index
		/// </summary>
		public bool decBrakeLevel(int time) {
			// Level 1 is the lowest brake level. Neither branch goes below it.
			double minLevel = 1;
			int index = getPathIndex(time);
			if (index > -1) {
				pointsMutex.AcquireWriterLock();
				try {
					if (NoEnd && index == points.Count - 1) {
						double minStep = IsTimeBased ? 5 : 50;
						double maxStep = IsTimeBased ? 10 : 100;
						double dist = time;
						CoursePoint p = (CoursePoint)points[index];
						double diff = dist - p.DistanceFromStart;
						if (diff >= minStep) {
							p = (CoursePoint)points[index];
							if (p.BrakeLevel > 1) {
								CoursePoint pp = (CoursePoint)points[index];
								pp.StepLength = Math.Round(diff);
								points[index] = pp;
								CoursePoint nPoint = new CoursePoint();
								p = (CoursePoint)points[index];
								nPoint.BrakeLevel = p.BrakeLevel - 1;
								if (nPoint.BrakeLevel < 1) {
									nPoint.BrakeLevel = 1;
								}
								nPoint.StepLength = maxStep;
								points.Add(nPoint);

								calculateDistances();
								return true;
							}
						}
						CoursePoint cp = (CoursePoint)points[index];
						cp.BrakeLevel -= 1;
						if (cp.BrakeLevel >= 1) {
							points[index] = cp;
							return true;
						} else {
							return false;
						}
					} else {
						if (index < points.Count) {
							CoursePoint p = (CoursePoint)points[index];
							double minBrake = p.BrakeLevel;
							for (int i = index; i < points.Count; i++) {
								p = (CoursePoint)points[i];
								if (p.BrakeLevel < minBrake) {
									p = (CoursePoint)points[i];
									minBrake = p.BrakeLevel;
								}
							}
							// Levels are lowered only while the lowest remaining level is above 1.
							if (minBrake > minLevel) {
								for (int i = index; i < points.Count; i++) {
									CoursePoint cp = (CoursePoint)points[i];
									cp.BrakeLevel = cp.BrakeLevel - 1;
									points[i] = cp;
								}
								return true;
							}
						}
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
			return false;
		}

		/// <summary>
		/// Kopiert die angegebenen Kursinformationen einschließlich der Wegpunkte in den
		/// aktuellen Kurs (clone)
		/// </summary>
		public void cloneObject(Course p) {
			if (p == null) {
				return;
			}
			// Only the point and routing data are read under the source's lock. The other fields
			// are copied afterwards without it.
			p.pointsMutex.AcquireReaderLock();
			try {
				int size = p.points.Count;
				for (int i = 0; i < size; i++) {
					CoursePoint p2 = (CoursePoint)p.points[i];
					// Points are added to the end of this course's lists, so the copy relies on
					// them being empty, as the constructors leave them.
					points.Add(p2);
				}
				for (int j = 0; j < p.alternatePoints.Count; j++) {
					List<CoursePoint> l = (List<CoursePoint>)p.alternatePoints[j];
					List<CoursePoint> l2 = new List<CoursePoint>();
					for (int i = 0; i < l.Count; i++) {
						CoursePoint p2 = (CoursePoint)l[i];
						l2.Add(p2);
					}
					alternatePoints.Add(l2);
				}
				for (int i = 0; i < p._routePoints.Count; i++) {
					_routePoints.Add(new CourseRoutePoint(p._routePoints[i]));
				}
				for (int i = 0; i < p._routeSegments.Count; i++) {
					_routeSegments.Add(new CourseSegment(p._routeSegments[i]));
				}
				_startPointID = p._startPointID;
				_endPointID = p._endPointID;
			} finally {
				p.pointsMutex.ReleaseReaderLock();
			}
			this.fname = p.fname;
			this.fcomment1 = p.fcomment1;
			this.fcomment2 = p.fcomment2;
			this.fCountry = p.fCountry;
			this.ftype = p.ftype;
			this.ffilename = p.ffilename;
			this.langStrings.Clear();
			foreach (CourseLangStrings cLS in p.langStrings) {
				this.langStrings.Add(new CourseLangStrings(cLS));
			}
			this.fvirtualDirectory = p.fvirtualDirectory;
			this.fURLToVideo = p.fURLToVideo;

			this.fnoEnd = p.fnoEnd;
			this.fwithTargetPulse = p.fwithTargetPulse;
			this.ffixTargetPulse = p.ffixTargetPulse;
			this.fpulseFreeStep = p.fpulseFreeStep;
			this.ftargetPulse = p.ftargetPulse;
			this.fcustomizable = p.fcustomizable;
			this.fmaxPulse = p.fmaxPulse;
			this.fwarmUpStages = p.fwarmUpStages;
			this.fcoolDownStages = p.fcoolDownStages;
			this.fisDeviceCourse = p.fisDeviceCourse;
			this.fTotalStages = p.fTotalStages;
			this.fScaledStages = p.fScaledStages;
			this.fisUserDeviceCourse = p.fisUserDeviceCourse;
			this.fisChanged = p.fisChanged;
			this.fguid = p.fguid;
			this.fid = p.fid;
			this.fileVersion = p.fileVersion;
			// The cached values are copied too, so the copy returns the source's results without
			// computing them again. The bounding-box flags are not copied, so boxes are computed
			// again.
			this.lenInMeter = p.lenInMeter;
			this.minHeight = p.minHeight;
			this.maxHeight = p.maxHeight;
			this.minPitch = p.minPitch;
			this.maxPitch = p.maxPitch;
			this.heightDown = p.heightDown;
			this.heightUp = p.heightUp;
			this.labels.Clear();
			foreach (CourseLabel label in p.labels) {
				this.labels.Add(new CourseLabel(label));
			}
			this.legs.Clear();
			foreach (CourseLeg leg in p.legs) {
				this.legs.Add(new CourseLeg(leg));
			}
			if (p._rlvCourse != null) {
				// The RLV data is copied with its copy constructor, so the two courses do not
				// share it.
				this._rlvCourse = new RLVCourse(p._rlvCourse);
			}
			this.fisIPNTest = p.fisIPNTest;
			this.fMinRPM = p.fMinRPM;
			this.fMaxRPM = p.fMaxRPM;
			this.fhrcStartPower = p.fhrcStartPower;
			this.fisIPNCourse = p.fisIPNCourse;
			this.fslotIndex = p.fslotIndex;
			this.fNoMap = p.fNoMap;
			this.fFTPTrainingType = p.fFTPTrainingType;
			this.images.Clear();
			foreach (CourseImage img in p.images) {
				this.images.Add(new CourseImage(img));
			}
		}

		/// <summary>
		/// Initialisiert alle Membervariablen
		/// </summary>
		private void init() {
			// evalRanges is not set here, so EvalRanges returns null until calculateDistances has
			// run.
			this.ffilename = "";
			this.fcomment1 = "";
			this.fcomment2 = "";
			this.fvirtualDirectory = "";
			ftype = CourseType.ctHeightProfile;
			this.fURLToVideo = "";
			fCountry = "";
			this.fnoEnd = false;
			this.fwithTargetPulse = false;
			this.ffixTargetPulse = false;
			this.fpulseFreeStep = false;
			this.ftargetPulse = 0;
			this.fcustomizable = true;
			this.fmaxPulse = false;
			this.fwarmUpStages = 0;
			this.fcoolDownStages = 0;
			// These are the defaults for a new course.
			this.fTotalStages = 120;
			this.fScaledStages = 0;
			this.fisUserDeviceCourse = false;
			this.fisDeviceCourse = false;
			this.fisChanged = false;
			this._rlvCourse = null;
			this.fileVersion = 3000;
			// -1 and the double extremes are the "not computed" markers that the getters check.
			this.lenInMeter = -1;
			this.minHeight = double.MaxValue;
			this.maxHeight = double.MinValue;
			this.minPitch = double.MaxValue;
			this.maxPitch = double.MinValue;
			this.heightUp = double.MinValue;
			this.heightDown = double.MinValue;
            this.geoBoundingBoxCalc = false;
            this.boundingBoxCalc = false;
			this.fisIPNTest = false;
			// -1 means "not set" for these values.
			this.fMinRPM = -1;
			this.fMaxRPM = -1;
			this.fhrcStartPower = -1;
			this.fisIPNCourse = false;
			this.fslotIndex = -1;
			this.fNoMap = false;
			this._startPointID = -1;
			this._endPointID = -1;
			this.fFTPTrainingType = 0;
		}

		#region Routing

		/// <summary>
		/// Liefert die Streckenanteile, die am RoutePoint anliegen.
		/// </summary>
		public List<CourseSegment> GetEdges(int routePointID)
		{
			// A segment is listed once even if it starts and ends at the same point.
			List<CourseSegment> segments = new List<CourseSegment>();
			foreach (CourseSegment s in RouteSegments)
			{
				if (s.StartID == routePointID || s.EndID == routePointID)
				{
					segments.Add(s);
				}
			}
			return segments;
		}

		/// <summary>
		/// Liefert ein Streckenanteil mit der angegebenen ID.
		/// </summary>
		public CourseSegment GetEdge(int segmentID)
		{
			foreach (CourseSegment s in RouteSegments)
			{
				if (s.ID == segmentID)
				{
					return s;
				}
			}
			// An unknown ID returns null; calculateRoute skips such IDs.
			return null;
		}

		/// <summary>
		/// Initialisiert den Streckenplaner, um die kürzesten Pfad
		/// zwischen zwei Punkte zu berechnen.
		/// </summary>
		public void initRouting() {
			// Routing only works for DistanceOverview courses; other types leave _route unchanged.
			if (CourseType == CourseType.ctRouteNetwork) {
				if (_route == null) {
					_route = new Route();
				}
				_route.Vertices.Clear();
				_route.Edges.Clear();

				foreach (var routePt in RoutePoints) {
					var v = new RouteVertex {
						ID = routePt.ID,
						Coordinate = routePt.Position2D
					};
					var segments = GetEdges(v.ID);
					// Every segment touching the point is listed whether the point is its start or
					// its end, so segments can be travelled both ways.
					v.OutEdges = new HashSet<int>();
					foreach (var s in segments) {
						v.OutEdges.Add(s.ID);
					}
					_route.Vertices[v.ID] = v;
				}

				foreach (var s in RouteSegments) {
					// The edge's length is the distance of the segment's last point from its start.
					calculateDistances(s.Points);
					var e = new RouteEdge {
						End = s.EndID,
						Start = s.StartID,
						ID = s.ID,
						Length = s.LengthInMeter
					};
					_route.Edges[e.ID] = e;
				}
			}
		}

		/// <summary>
		/// Berechnung des Pfades und Anpassung der Wegpunkte anhande der Ergebnisse.
		/// </summary>
		public void calculateRoute(int start, int end) {
			if (CourseType == CourseType.ctRouteNetwork) {
				if (_route == null) {
					initRouting();
				}
				// ids is the list of segments along the path, in order.
				List<int> ids = _route.Calculate(start, end);

				pointsMutex.AcquireWriterLock();
				try {
					points.Clear();

					int next = 0;
					int prev = 0;
					foreach (int id in ids) {
						var e = GetEdge(id);
						if (e != null) {
							// The first segment is added as stored. Its end is expected to join
							// the next segment.
							if (next == 0) {
								next = e.EndID;
								prev = e.StartID;
								for (int i = 0; i < e.Points.Count; i++) {
									points.Add(e.Points[i]);
								}
							} else {
								// If the next segment does not touch the expected end, the first
								// segment faced the wrong way. The points so far are reversed and
								// the ends swapped.
								if (e.StartID != next && e.EndID != next) {
									List<CoursePoint> l = new List<CoursePoint>();
									for (int i = (points.Count - 1); i >= 0; i--) {
										l.Add(points[i]);
									}
									points = l;
									var h = next;
									next = prev;
									prev = h;
								}
								if (e.StartID == next) {
									for (int i = 0; i < e.Points.Count; i++) {
										points.Add(e.Points[i]);
									}
									next = e.EndID;
								} else {
									// A segment joined at its end point is added in reverse, so
									// the path keeps running in one direction.
									for (int i = (e.Points.Count - 1); i >= 0; i--) {
										points.Add(e.Points[i]);
									}
									next = e.StartID;
								}
							}
						}
					}

					// The new point list makes every cached value invalid. They are reset before
					// calculateDistances so later getters compute them again.
					lenInMeter = -1;
					minHeight = double.MaxValue;
					maxHeight = double.MinValue;
					minPitch = double.MaxValue;
					maxPitch = double.MinValue;
					heightUp = double.MinValue;
					heightDown = double.MinValue;
					geoBoundingBoxCalc = false;
					boundingBoxCalc = false;

					calculateDistances();

					if (_pointsChanged != null) {
						// Listeners are called on the main thread, so they can update the UI
						// directly.
						PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(_pointsChanged, this);
					}
				} finally {
					pointsMutex.ReleaseWriterLock();
				}
			}
		}

		public event PointsChangedHandler PointsChanged {
			add { _pointsChanged += value; }
			remove { _pointsChanged -= value; }
		}
		/// <summary>
		/// Raised when calculateRoute has replaced the point list.
		/// </summary>
		public delegate void PointsChangedHandler(Course course);

		#endregion
		#endregion
	}
}
