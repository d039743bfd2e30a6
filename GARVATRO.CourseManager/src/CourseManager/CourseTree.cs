/*
 * Builds a browsable tree of course headers for one course type, plus a parallel list of "flat"
 * folders. Each flat folder holds the courses of one full directory path with no nesting, for
 * searching. The constructors fetch headers from Manager and DB, attach continuation and
 * training-count data to each, and route every header through addToTree, which puts one item in
 * the nested tree and another in the matching flat folder. Portal tracks not yet stored locally go
 * into a collapsed folder of their own. Selection, stepping and visibility queries walk the
 * folders recursively, honouring expansion state unless hidden items are requested. The coaching
 * settings, the portal list and two events are static, so every instance shares them.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using GARVATRO.Database;
using static GARVATRO.Database.Common;

using WMGeo;

namespace GARVATRO.CourseManager
{
    /// <summary>
    /// Holds a single root folder after a successful build, and keeps the nested tree and the flat
    /// folders in step so that a selection in one is mirrored in the other by CourseID.
    /// </summary>
    public class CourseTree
    {
        /// <summary>
        /// Chooses which program name is used in the coaching tree and how many slots share a week:
        /// two slots per week for 0, three for 1.
        /// </summary>
        private static int _chainType = 0;  /* 0 = default chaintype, 1 = alternative chaintype */
        /// <summary>
        /// Passed unchanged to coachingGenerateProgram for every coaching slot.
        /// </summary>
        private static int _scaleFactor = 100;  /* percent */
        /// <summary>
        /// Decides whether the coaching tree preselects the slot last trained (IPN.LastSlot) or the
        /// slot after it.
        /// </summary>
        private static Boolean _loadPreviousSlot = false;
        /// <summary>
        /// Shared portal track list; while it is null, no portal folder is built by either
        /// populating constructor.
        /// </summary>
        private static List<PortalTrack> onlineCourses = null;

        /// <summary>
        /// Top-level folders of the nested tree; the populating constructors add exactly one root
        /// here, after its children are sorted.
        /// </summary>
        private List<CourseTreeFolder> rootFolder;
        /// <summary>
        /// One folder per distinct full directory path, matched by exact string in addToTree; these
        /// folders have no parent and no subfolders.
        /// </summary>
        private List<CourseTreeFolder> flatFolder;
        /// <summary>
        /// Item currently selected in the nested tree; flatSelected below is the flat item with the
        /// same CourseID.
        /// </summary>
        private CourseTreeItem selected;
        private CourseTreeItem flatSelected;
        /// <summary>
        /// The static handler is raised only when no instance handler is attached; see the
        /// SelectedItem setter.
        /// </summary>
        private static EventHandler _SelectedItemChanged;
        private EventHandler _InstSelectedItemChanged;
        private static EventHandler _ItemExpandedChanged;

        private String searchWord;
        /// <summary>
        /// All users, read once per build; loadTrainingCount leaves every count at zero while this
        /// is null, as in the parameterless constructor.
        /// </summary>
        private List<User> _users;
        private Boolean _filterUserDefined;
        private Boolean _filterOnline;
        private Boolean _filterContinuable;
        private Boolean _filterTrainingCount;
        private Boolean _filterRLVPresent;
        /// <summary>
        /// Every constructor resets the country filter to null.
        /// </summary>
        private String _filterCountry;
        /// <summary>
        /// Every constructor starts these numeric bounds at Double.NaN.
        /// </summary>
        private double _filterMinLen; private double _filterMaxLen;
        private double _filterMinHeightUp; private double _filterMaxHeightUp;
        private double _filterMinHeightDown; private double _filterMaxHeightDown;
        private double _filterMinGrade; private double _filterMaxGrade;


        /// <summary>
        /// Read when the coaching tree is built, so a change takes effect only for trees
        /// constructed afterwards.
        /// </summary>
        public static int CoachingChainType
        {
            get { return _chainType; }
            set { _chainType = value; }
        }

        /// <summary>
        /// Scale in percent, as noted on the field, applied to each generated coaching program.
        /// </summary>
        public static int CoachingScaleFactor
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value; }
        }

        public static Boolean LoadPreviousSlot
        {
            get { return _loadPreviousSlot; }
            set { _loadPreviousSlot = value; }
        }

        /// <summary>
        /// Setting this affects every CourseTree built later, since both portal sections read the
        /// static field.
        /// </summary>
        public static List<PortalTrack> OnlineCourses
        {
            get { return onlineCourses; }
            set { onlineCourses = value; }
        }
        

        /// <summary>
        /// Starts as an empty string in every constructor.
        /// </summary>
        public String SearchWord
        {
            get { return searchWord; }
            set { searchWord = value; }
        }

        public Boolean FilterUserDefined
        {
            get { return _filterUserDefined; }
            set { _filterUserDefined = value; }
        }

        public Boolean FilterOnline
        {
            get { return _filterOnline; }
            set { _filterOnline = value; }
        }

        public Boolean FilterRLVPresent
        {
            get { return _filterRLVPresent; }
            set { _filterRLVPresent = value; }
        }

        public Boolean FilterContinuable
        {
            get { return _filterContinuable; }
            set { _filterContinuable = value; }
        }

        public Boolean FilterTrainingCount
        {
            get { return _filterTrainingCount; }
            set { _filterTrainingCount = value; }
        }

        public String FilterCountry
        {
            get { return _filterCountry; }
            set { _filterCountry = value; }
        }

        public double FilterMinLength
        {
            get { return _filterMinLen; }
            set { _filterMinLen = value; }
        }

        public double FilterMaxLength
        {
            get { return _filterMaxLen; }
            set { _filterMaxLen = value; }
        }

        public double FilterMinHeightUp
        {
            get { return _filterMinHeightUp; }
            set { _filterMinHeightUp = value; }
        }

        public double FilterMaxHeightUp
        {
            get { return _filterMaxHeightUp; }
            set { _filterMaxHeightUp = value; }
        }

        public double FilterMinHeightDown
        {
            get { return _filterMinHeightDown; }
            set { _filterMinHeightDown = value; }
        }

        public double FilterMaxHeightDown
        {
            get { return _filterMaxHeightDown; }
            set { _filterMaxHeightDown = value; }
        }

        public double FilterMinGrade
        {
            get { return _filterMinGrade; }
            set { _filterMinGrade = value; }
        }

        public double FilterMaxGrade
        {
            get { return _filterMaxGrade; }
            set { _filterMaxGrade = value; }
        }

        /// <summary>
        /// Flat counterpart of SelectedItem; it changes only through the SelectedItem setter.
        /// </summary>
        public CourseTreeItem FlatSelectedItem { get { return flatSelected; } }

        /// <summary>
        /// Static: a handler added here receives selection changes from every tree that has no
        /// instance handler of its own.
        /// </summary>
        public static event EventHandler SelectedItemChanged
        {
            add { _SelectedItemChanged += value; }
            remove { _SelectedItemChanged -= value; }
        }

        /// <summary>
        /// Raised with a null sender and null arguments through raiseItemExpandedChanged.
        /// </summary>
        public static event EventHandler ItemExpandedChanged
        {
            add { _ItemExpandedChanged += value; }
            remove { _ItemExpandedChanged -= value; }
        }

        /// <summary>
        /// When attached, this replaces the static SelectedItemChanged notification for this tree.
        /// </summary>
        public event EventHandler InstanceSelectedItemChanged
        {
            add { _InstSelectedItemChanged += value; }
            remove { _InstSelectedItemChanged -= value; }
        }

        /// <summary>
        /// Builds a tree that holds only portal tracks, for ctHeightProfile or RowerVirtual; for
        /// any other type, or without a database, both folder lists stay empty.
        /// </summary>
        public CourseTree(int userID, CourseType ctype, Boolean isRower, Boolean isTreadmill)
        {
            // Pending thumbnail requests are cleared before any items are created.
            Manager.NativeImplementation.ClearCourseThumbRequest();

            searchWord = "";
            _filterContinuable = false;
            _filterOnline = false;
            _filterUserDefined = false;
            _filterRLVPresent = false;
            _filterCountry = null;
            _filterMinLen = Double.NaN;
            _filterMaxLen = Double.NaN;
            _filterMinHeightUp = Double.NaN;
            _filterMaxHeightUp = Double.NaN;
            _filterMinHeightDown = Double.NaN;
            _filterMaxHeightDown = Double.NaN;
            _filterMinGrade = Double.NaN;
            _filterMaxGrade = Double.NaN;

            rootFolder = new List<CourseTreeFolder>();
            flatFolder = new List<CourseTreeFolder>();


            // Any other course type falls through and leaves rootFolder with no root at all.
            if ((ctype == CourseType.RowerVirtual || ctype == CourseType.ctHeightProfile) && DB.Instance != null)
            {
                _users = DB.Instance.getAllUsers();
                User user = new User();  user.getUser(userID);

                // The root's display name comes from CtypeToString, so RowerVirtual is shown under
                // the tours category.
                CourseTreeFolder root = new CourseTreeFolder(this, null, CtypeToString(ctype), "/");  bool isrlv = false;
                // RowerVirtual is turned into ctHeightProfile, and only tracks that have RLV are
                // kept; for ctHeightProfile only tracks without RLV are kept.
                if (ctype == CourseType.RowerVirtual) { isrlv = true;  ctype = CourseType.ctHeightProfile; }
                if (onlineCourses != null)
                {
                    CourseTreeFolder topl = new CourseTreeFolder(this, root, Manager.COURSE_PORTAL, "portal");
                    topl.IntendLevel = root.IntendLevel + 1;

                    CourseTreeFolder flatol = new CourseTreeFolder(this, null, Manager.COURSE_PORTAL, "portal");

                    foreach (PortalTrack f in onlineCourses)
                    {
                        // Tracks whose CourseID the Manager already knows are skipped, so a course
                        // never appears both locally and as a portal track.
                        if ((!Manager.Instance.hasCourse(f.CourseID))  &&  (f.HasRLV == isrlv))
                        {
                            CourseHeader c = new CourseHeader();
                            c.CourseID = f.CourseID;
                            // Guid.Parse throws FormatException on a malformed GUID string, which
                            // aborts construction.
                            c.GUID = Guid.Parse(f.GUID);
                            c.Name = f.Title;
                            // Uses the mapped ctype, so RLV portal tracks are typed as height
                            // profiles.
                            c.CourseType = ctype;
                            c.Customizable = false;
                            c.Start = new Point2D(f.StartX, f.StartY);
                            c.Comment1 = f.Description;
                            c.OnlineCourse = true;
                            c.Length = f.Length;
                            c.FromPortal = true;
                            c.HasRLV = f.HasRLV;
                            c.RLVVideoName = f.RLVVideoName;
                            c.Country = f.Country;
                            c.MinGrade = f.MinGrade;  c.MaxGrade = f.MaxGrade;
                            c.HeightDown = f.HeightDown;  c.HeightUp = f.HeightUp;  c.HeightDifference = f.HeightDiff;

                            // IntendLevel is the display depth: root, then the portal folder one
                            // deeper, then its items one deeper again.
                            CourseTreeItem i = new CourseTreeItem(c, this, topl);  i.IntendLevel = topl.IntendLevel + 1;
                            topl.Courses.Add(i);

                            /*  Added to flat folder for search */
                            flatol.Courses.Add(new CourseTreeItem(c, this, flatol));
                        }
                    }

                    // The portal folder starts collapsed, so getItems(null, false) does not return
                    // its tracks until it is expanded.
                    topl.setIsExpanded(false);
                    root.Folders.Add(topl);
                    // The flat copy is a separate folder with its own CourseTreeItem objects that
                    // share the same CourseHeader.
                    flatFolder.Add(flatol);
                }

                // Sorting happens after all children are added; isRower is passed on to
                // sortChildren.
                root.sortChildren(isRower);
                rootFolder.Add(root);

                /*  Sort and setup the flat folder */
                flatFolder.Sort((CourseTreeFolder a, CourseTreeFolder b) => { return a.Name.CompareTo(b.Name); });
                // Each flat folder is sorted internally after the list of folders is ordered by
                // Name.
                foreach (CourseTreeFolder f in flatFolder) { f.sortChildren(isRower); }
            }
        }

        /// <summary>
        /// Main builder: a coaching tree of generated slots for ctCoaching, otherwise local,
        /// online, per-user and optionally portal courses of the given type and pulse type.
        /// </summary>
        public CourseTree(int userID, CourseType ctype, PulseType ptype, Boolean isCross, Boolean isRower, Boolean isTreadmill, Boolean inclOnline, Boolean selectAllUserCourses)
        {
            Manager.NativeImplementation.ClearCourseThumbRequest();

            searchWord = "";
            _filterContinuable = false;
            _filterOnline = false;
            _filterUserDefined = false;
            _filterRLVPresent = false;
            _filterCountry = null;
            _filterMinLen = Double.NaN;
            _filterMaxLen = Double.NaN;
            _filterMinHeightUp = Double.NaN;
            _filterMaxHeightUp = Double.NaN;
            _filterMinHeightDown = Double.NaN;
            _filterMaxHeightDown = Double.NaN;
            _filterMinGrade = Double.NaN;
            _filterMaxGrade = Double.NaN;

            rootFolder = new List<CourseTreeFolder>();
            flatFolder = new List<CourseTreeFolder>();

            // The root is created before the database check; if DB.Instance is null the
            // constructor returns before adding it, leaving the tree empty.
            CourseTreeFolder root = new CourseTreeFolder(this, null, CtypeToString(ctype), "/");

            if (DB.Instance == null) return;

            _users = DB.Instance.getAllUsers();
            User user = new User();  user.getUser(userID);
            CourseTreeItem sel = null;

            #region iPcP
            // Coaching items are generated on the fly from the user's latest IPN test rather than
            // read from stored courses.
            if (ctype == CourseType.ctCoaching)
            {
                // Without any IPN test no coaching items are made, but the empty root is still
                // added below.
                Training T = DB.Instance.getLatestIPNTest(userID);
                if (T != null)
                {
                    IPNTestResult IPN = T.IPN;
                    IPNGenerator gen = new IPNGenerator(isCross, user, isTreadmill);

                    int cur_week = 0;

                    // A fixed 24 slots are generated; _chainType and the test's RandomSeed pick
                    // which program fills each slot.
                    for (int i = 0; i < 24; i++)
                    {
                        int courseIdx = gen.coachingRandomizeChainSlot(IPN.RandomSeed, _chainType, i);
                        Course crs = gen.coachingGenerateProgram(courseIdx, IPN.PulseResult, CoachingScaleFactor, IPN.PowerResult);

                        crs.SlotIndex = i;
                        // Single-digit numbers get two spaces and others one, so names line up and
                        // sort in order: slot 0 becomes "<name>  1" and slot 9 becomes "<name>
                        // 10".
                        crs.Name = (_chainType == 0 ? Manager.IPN_PROGRAM_HEALTH : Manager.IPN_PROGRAM_PERFORMANCE) + (i+1 < 10 ? "  " : " ") + (i+1);
                        // With chain 0 the week goes up at i = 0, 2, 4…, giving two slots per week
                        // and weeks 1 to 12; with chain 1 it goes up at i = 0, 3, 6…, giving weeks
                        // 1 to 8. Other chain values leave it at 0.
                        if (_chainType == 0 && i % 2 == 0)  cur_week++;
                        if (_chainType == 1 && i % 3 == 0)  cur_week++;
                        // Week 3 gives the directory "<week>  3" and week 12 gives "<week> 12";
                        // addToTree turns this directory into one subfolder per week.
                        crs.VirtualDirectory = Manager.IPN_WEEK + " " + (cur_week < 10 ? " " : "") + cur_week;
                        // A fixed base plus the slot index, so each of the 24 slots gets its own
                        // ID for selection by CourseID.
                        crs.ID = 419611614811152623 + (long)i;

                        CourseHeader c = new CourseHeader();
                        c.CourseID = (ulong)crs.ID;
                        c.Name = crs.Name;
                        c.CourseType = crs.CourseType;
                        c.UserID = userID;
                        c.VirtualDirectory = crs.VirtualDirectory;
                        c.Comment1 = crs.Comment1;
                        c.Comment2 = crs.Comment2;
                        c.Customizable = crs.Customizable;
                        c.CourseObj = crs;
                        // Length is set to the point count of the generated course.
                        c.Length = crs.getNumberOfPoints(0);

                        // The local name shadows the selected field; only the item returned for
                        // the matching slot is kept in sel.
                        CourseTreeItem selected = addToTree(c, root, true);
                        // With LastSlot 5, LoadPreviousSlot selects slot 5 (number 6) and
                        // otherwise slot 6; with LastSlot 23 and no previous-slot loading, no slot
                        // matches and nothing is preselected.
                        if ((LoadPreviousSlot  &&  i == IPN.LastSlot) || (!LoadPreviousSlot  &&  (i == (IPN.LastSlot + 1))))  sel = selected;
                    }
                }
            }
            #endregion
            else
            {
                Boolean rlv = false;

                // As in the portal-only constructor, RowerVirtual means height profiles that have
                // RLV; rlv then filters every non-brake-level list below.
                if (ctype == CourseType.RowerVirtual) { rlv = true; ctype = CourseType.ctHeightProfile; }
                List<CourseHeader> headers = Manager.Instance.getCourses(ctype, ptype);

                CourseTreeFolder admin;
                // For brake-level tests, fixed-target-pulse courses are excluded; by-power and
                // by-speed pulse types also need watt or speed on every point.
                if (ctype == CourseType.ctBrakeLevel)
                {
                    foreach (CourseHeader h in headers)
                        if (!h.CourseObj.FixTargetPulse)  /* Scenario: No TrainingPrograms Here! */
                            if (ptype != PulseType.ptByPower || h.CourseObj.AllPointsWithWatt)
                                if (ptype != PulseType.ptBySpeed || h.CourseObj.AllPointsWithSpeed)
                                {
                                    loadContinuable(h, user);
                                    loadTrainingCount(h, user);
                                    addToTree(h, root, true);
                                }
                }
                else
                {
                    // Every header added to the tree first gets its continuation state and
                    // training counts, since the tree items show them.
                    foreach (CourseHeader h in headers)
                        if (h.HasRLV == rlv) 
                        {
                            loadContinuable(h, user);
                            loadTrainingCount(h, user);
                            addToTree(h, root, true);
                        }

                    // Program-like types also show stored brake-level courses that have pulse on
                    // all points or a fixed target pulse.
                    switch (ctype)
                    {
                        case CourseType.CrossInterval: case CourseType.Graviton: case CourseType.Program:
                            foreach (CourseHeader h in Manager.Instance.getCourses(CourseType.ctBrakeLevel, ptype))
                                if (h.CourseObj.AllPointsWithPulse || h.CourseObj.FixTargetPulse)
                                {
                                    loadContinuable(h, user);
                                    loadTrainingCount(h, user);
                                    addToTree(h, root, true);
                                }
                            break;
                    }
                }



                // Online courses get their own folder, added only when the Manager returns at
                // least one header, even if none of them matches rlv.
                headers = Manager.Instance.getOnlineCourses(ctype, ptype);
                if (headers.Count > 0)
                {
                    CourseTreeFolder onl = new CourseTreeFolder(this, root, Manager.COURSE_ONLINE, "online");
                    onl.IntendLevel = root.IntendLevel + 1;
                    root.Folders.Add(onl);

                    foreach (CourseHeader h in headers)
                        if (h.HasRLV == rlv) 
                        {
                            loadContinuable(h, user);
                            loadTrainingCount(h, user);
                            // Above 100 online headers, any new subfolders start collapsed to keep
                            // the visible list short.
                            addToTree(h, onl, headers.Count > 100 ? false : true); }
                }

                // The user folder lists the viewing user only, or every user when
                // selectAllUserCourses is set.
                List<User> users = DB.Instance.getAllUsers();
                admin = new CourseTreeFolder(this, root, Manager.COURSE_USER, "user");
                admin.IntendLevel = root.IntendLevel + 1;
                foreach (User u in users)
                    if (selectAllUserCourses || (u.ID == userID))
                    {
                        headers = Manager.Instance.getUserCourses(ctype, u, ptype);

                        // One subfolder per listed user, named by u.ToString(); it is kept only if
                        // something was added to it.
                        CourseTreeFolder all = new CourseTreeFolder(this, admin, u.ToString(), "user");
                        all.IntendLevel = admin.IntendLevel + 1;

                        // User brake-level courses need watt on every point whatever the pulse
                        // type, unlike the shared list above.
                        if (ctype == CourseType.ctBrakeLevel)
                        {
                            foreach (CourseHeader h in headers)
                                if (h.CourseObj.AllPointsWithWatt && !h.CourseObj.FixTargetPulse)  /* Scenario: No TrainingPrograms Here! */
                                {
                                    loadContinuable(h, user);
                                    loadTrainingCount(h, user);
                                    addToTree(h, all, true);
                                }
                        }
                        else
                        {
                            // Continuation and counts use the viewing user, not u; above 20
                            // headers, new subfolders start collapsed.
                            foreach (CourseHeader h in headers)
                                if (h.HasRLV == rlv) { loadContinuable(h, user);  loadTrainingCount(h, user);  addToTree(h, all, headers.Count > 20 ? false : true); }

                            switch (ctype)
                            {
                                case CourseType.CrossInterval: case CourseType.Graviton: case CourseType.Program:
                                    // These headers are read for u, the user this folder lists.
                                    foreach (CourseHeader h in Manager.Instance.getUserCourses(CourseType.ctBrakeLevel, u, ptype))
                                        if (h.CourseObj.AllPointsWithPulse || h.CourseObj.FixTargetPulse)
                                        {
                                            loadContinuable(h, user);
                                            loadTrainingCount(h, user);
                                            addToTree(h, all, true);
                                        }
                                    break;
                            }
                        }

                        // Empty per-user folders are dropped, and below, so is an empty user
                        // folder.
                        if (all.HasChildren) admin.Folders.Add(all);
                    }
                if (admin.HasChildren) root.Folders.Add(admin);

                if (inclOnline)
                {
                    // Portal tracks are offered only for height profiles and rowers, and only when
                    // inclOnline is set.
                    if ((ctype == CourseType.ctHeightProfile) || (ctype == CourseType.Rower))
                    {
                        if (onlineCourses != null)
                        {
                            CourseTreeFolder topl = new CourseTreeFolder(this, root, Manager.COURSE_PORTAL, "portal");
                            topl.IntendLevel = root.IntendLevel + 1;

                            // Same filtering as the portal-only constructor: skip known courses
                            // and require a matching RLV flag; unlike that constructor, no flat
                            // copy is made here.
                            foreach (PortalTrack f in onlineCourses)
                                if ((!Manager.Instance.hasCourse(f.CourseID)) && (f.HasRLV == rlv)) {
                                    CourseTreeItem i = new CourseTreeItem(new CourseHeader()
                                    {
                                        CourseID = f.CourseID,
                                        GUID = Guid.Parse(f.GUID),
                                        Name = f.Title,
                                        CourseType = ctype,
                                        Customizable = false,
                                        Start = new Point2D(f.StartX, f.StartY),
                                        Comment1 = f.Description,
                                        OnlineCourse = true,
                                        Length = f.Length,
                                        FromPortal = true,
                                        HasRLV = f.HasRLV,
                                        RLVVideoName = f.RLVVideoName,
                                        Country = f.Country,
                                        MinGrade = f.MinGrade, 
                                        MaxGrade = f.MaxGrade,
                                        HeightDown = f.HeightDown, 
                                        HeightUp = f.HeightUp,
                                        HeightDifference = f.HeightDiff
                                    }, this, topl);
                                    i.IntendLevel = topl.IntendLevel + 1;
                                    topl.Courses.Add(i);
                                }

                            // The portal folder starts collapsed, as in the portal-only
                            // constructor.
                            topl.setIsExpanded(false);
                            root.Folders.Add(topl);
                        }
                    }
                }
            }

            // Sorting comes before the preselection below.
            root.sortChildren(isRower);
            rootFolder.Add(root);

            /*  Sort and setup the flat folder */
            flatFolder.Sort((CourseTreeFolder a, CourseTreeFolder b) => { return a.Name.CompareTo(b.Name); });
            // Each flat folder's own items are sorted after the folders are ordered by Name.
            foreach (CourseTreeFolder f in flatFolder) { f.sortChildren(isRower); }

            // Set only in the coaching branch when a slot matched LastSlot.
            if (sel != null)  sel.IsSelected = true;
        }

        /// <summary>
        /// Creates an empty tree with no database access; _users stays null, so no training counts
        /// can be loaded.
        /// </summary>
        public CourseTree()
        {
            rootFolder = new List<CourseTreeFolder>();
            flatFolder = new List<CourseTreeFolder>();
            selected = null;
            flatSelected = null;

            _users = null;
            searchWord = "";
            _filterContinuable = false;
            _filterOnline = false;
            _filterUserDefined = false;
            _filterRLVPresent = false;
            _filterCountry = null;
            _filterMinLen = Double.NaN;
            _filterMaxLen = Double.NaN;
            _filterMinHeightUp = Double.NaN;
            _filterMaxHeightUp = Double.NaN;
            _filterMinHeightDown = Double.NaN;
            _filterMaxHeightDown = Double.NaN;
            _filterMinGrade = Double.NaN;
            _filterMaxGrade = Double.NaN;
        }

        /// <summary>
        /// Keeps selected and flatSelected pointing at items with the same CourseID in the tree and
        /// in the flat folders.
        /// </summary>
        public CourseTreeItem SelectedItem
        {
            get { return selected; }

            set
            {
                // Assigning the item already held in either field does nothing and raises no
                // event.
                if ((((selected != value)) && (flatSelected != value)))
                {
                    if (selected != null) selected.IsSelected = false;
                    if (flatSelected != null) flatSelected.IsSelected = false;

                    // Both lists include items inside collapsed folders, so hidden items can be
                    // selected.
                    List<CourseTreeItem> items = getItems(null, true);
                    List<CourseTreeItem> flatitems = GetFlatItems(null, true);

                    // Tree value: the flat item with the same CourseID is marked. The setter sets
                    // IsSelected only on that counterpart, not on value, and a value found in
                    // neither list leaves both fields unchanged with no event, after the old flags
                    // were cleared.
                    if (items.Contains(value))
                    {
                        selected = value;

                        foreach (CourseTreeItem i in flatitems)
                            if (i.Item.CourseID == value.Item.CourseID)
                            {
                                flatSelected = i;
                                i.IsSelected = true;
                                break;
                            }

                        // Only one notification is raised: the instance handler if present,
                        // otherwise the static one.
                        if (_InstSelectedItemChanged != null) _InstSelectedItemChanged(this, null);
                        else if (_SelectedItemChanged != null) _SelectedItemChanged(this, null);
                    }
                    else
                        if (flatitems.Contains(value))
                        {
                            // Flat value: the first tree item with the same CourseID becomes
                            // selected and is marked.
                            flatSelected = value;

                            foreach (CourseTreeItem i in items)
                                if (i.Item.CourseID == value.Item.CourseID)
                                {
                                    selected = i;
                                    i.IsSelected = true;
                                    break;
                                }

                            if (_InstSelectedItemChanged != null) _InstSelectedItemChanged(this, null);
                            else if (_SelectedItemChanged != null) _SelectedItemChanged(this, null);
                        }
                }
            }
        }

        public List<CourseTreeFolder> RootFolder
        {
            get { return rootFolder; }
        }
        public List<CourseTreeFolder> FlatFolders
        {
            get { return flatFolder; }
        }


        /// <summary>
        /// Moves the selection one item forward in tree order, counting hidden items.
        /// </summary>
        public void selectNextCourse() { selectNextCourse(1); }
        /// <summary>
        /// Example: items A B C D with B selected and nextCount 2: C counts 1 and D counts 2, so D
        /// is selected; with too few items after the selection, nothing changes.
        /// </summary>
        public void selectNextCourse(int nextCount)
        {
            List<CourseTreeItem> items = getItems(null, true);
            if (items.Count > 0)
            {
                // With no selection, the first item is selected whatever nextCount is.
                if (SelectedItem == null) items[0].IsSelected = true;
                else
                {
                    // prev only marks that the selected item has been passed; the items after it
                    // are counted in nextN.
                    CourseTreeItem prev = null;  int nextN = 0;
                    foreach (CourseTreeItem item in items)
                        if (item == SelectedItem) { prev = item; }
                        else
                            if (prev != null) { if (++nextN >= nextCount) { SelectedItem.IsSelected = false; item.IsSelected = true; return; } }
                }
            }
        }

        public void selectPrevCourse() { selectPrevCourse(1); }
        /// <summary>
        /// Mirror of selectNextCourse that walks the items from the end, so prevCount items before
        /// the selection are stepped over in reverse.
        /// </summary>
        public void selectPrevCourse(int prevCount)
        {
            List<CourseTreeItem> items = getItems(null, true);
            if (items.Count > 0)
            {
                // With no selection, the first item is selected, not the last.
                if (SelectedItem == null) items[0].IsSelected = true;
                else
                {
                    CourseTreeItem prev = null;  int nextN = 0;
                    for (int i = items.Count - 1; i >= 0; i--)
                        if (items[i] == SelectedItem) { prev = items[i]; }
                        else
                            if (prev != null) { if (++nextN >= prevCount) { SelectedItem.IsSelected = false; items[i].IsSelected = true; return; } }
                }
            }
        }


        /// <summary>
        /// Selects the course with this ID among all items, hidden ones included; an unknown ID
        /// leaves the selection as it is.
        /// </summary>
        public void selectCourse(ulong CourseID)
        {
            List<CourseTreeItem> items = getItems(null, true);
            if (items.Count == 0) return;

            // Searching from the end means that, if the ID occurs twice, the last occurrence in
            // tree order is chosen.
            for (int i=items.Count-1;  i>=0;  i--)
                if (items[i].Item.CourseID == CourseID)
                {
                    if (SelectedItem != null) SelectedItem.IsSelected = false;
                    items[i].IsSelected = true;
                    break;
                }
        }


        /// <summary>
        /// With null, collapses every folder below each root and every flat folder; the root
        /// folders themselves stay expanded, because only descendants are collapsed.
        /// </summary>
        public void CollapseAll(CourseTreeFolder root)
        {
            if (root == null)
            {
                foreach (CourseTreeFolder f in rootFolder)  CollapseAll(f);
                if (flatFolder != null)
                    foreach (CourseTreeFolder f in flatFolder)  f.IsExpanded = false;
            }
            else
                foreach (CourseTreeFolder f in root.Folders)
                {
                    f.IsExpanded = false;
                    CollapseAll(f);
                }
        }


        /// <summary>
        /// Returns tree items in expanded folders, then adds flat items in expanded flat folders
        /// whose CourseID is not yet present.
        /// </summary>
        public List<CourseTreeItem> getVisibleItems()
        {
            List<CourseTreeItem> items = getItems(null, false);
            List<CourseTreeItem> flat = GetFlatItems(null, false);

            foreach (CourseTreeItem f in flat)
            {
                Boolean inItems = false;
                // Linear search per flat item, so the cost grows with the product of both list
                // sizes.
                foreach (CourseTreeItem i in items)
                    if (i.Item.CourseID == f.Item.CourseID)
                    { inItems = true;  break; }
                if (!(inItems))  items.Add(f);
            }

            return items;
        }


        /// <summary>
        /// Depth-first: the items of subfolders come before the folder's own items, and with
        /// includeHidden false a collapsed folder hides its whole subtree.
        /// </summary>
        public List<CourseTreeItem> getItems(CourseTreeFolder r, Boolean includeHidden = false)
        {
            List<CourseTreeItem> ret = new List<CourseTreeItem>();

            if (r != null)
            {
                foreach (CourseTreeFolder f in r.Folders)
                    if (includeHidden || f.IsExpanded)
                        ret.AddRange(getItems(f, includeHidden));
                // Items of r are added even if r itself is collapsed; only the expansion of
                // subfolders is checked.
                ret.AddRange(r.ItemChildren);
            }
            else
                foreach (CourseTreeFolder f in rootFolder)
                    if (includeHidden || f.IsExpanded)
                        ret.AddRange(getItems(f, includeHidden));

            return ret;
        }

        /// <summary>
        /// Same walk as getItems, starting from flatFolder instead of rootFolder.
        /// </summary>
        public List<CourseTreeItem> GetFlatItems(CourseTreeFolder r, Boolean includeHidden = false)
        {
            List<CourseTreeItem> ret = new List<CourseTreeItem>();

            if (r != null)
            {
                foreach (CourseTreeFolder f in r.Folders)
                    if (includeHidden || f.IsExpanded)
                        ret.AddRange(GetFlatItems(f, includeHidden));
                ret.AddRange(r.ItemChildren);
            }
            else
                foreach (CourseTreeFolder f in flatFolder)
                    if (includeHidden || f.IsExpanded)
                        ret.AddRange(GetFlatItems(f, includeHidden));

            return ret;
        }
        /// <summary>
        /// Flat items in expanded flat folders only.
        /// </summary>
        public List<CourseTreeItem> FlatItems
        {
            get  {  return GetFlatItems(null, false);  }
        }



        /// <summary>
        /// Puts one item for the header into the flat folder for its full path, creating that
        /// folder if needed, and another into the nested tree under root, creating subfolders from
        /// VirtualDirectory.
        /// </summary>
        private CourseTreeItem addToTree(CourseHeader course, CourseTreeFolder root, Boolean expanded)
        {
            CourseTreeItem ret = null;  CourseTreeFolder iflat = null;

            // The flat key is root's full name, plus "/" and the virtual directory when there is
            // one; for example "<root>/Week  3", or just "<root>" when the directory is null.
            String newd = root.GetFullName() + (course.VirtualDirectory != null ? "/" + course.VirtualDirectory : "");

            foreach (CourseTreeFolder f in flatFolder)
                if (f.Directory == newd) { iflat = f;  break; }
            if (iflat == null)
            {
                // New flat folders start expanded, so GetFlatItems(null, false) sees their items
                // unless they are collapsed later.
                iflat = new CourseTreeFolder(this, null, newd, newd);
                iflat.IsExpanded = true;
                flatFolder.Add(iflat);
            }

            // The flat item and the tree item are different objects that share one CourseHeader.
            iflat.Courses.Add(new CourseTreeItem(course, this, iflat));


            // Both an empty and a null directory place the item directly under root.
            if ((course.VirtualDirectory == "") || (course.VirtualDirectory == null))
            {
                ret = new CourseTreeItem(course, this, root);  ret.IntendLevel = root.IntendLevel + 1;
                root.Courses.Add(ret);
                return ret;
            }

            // "A/B" is split into "A" and "B", and each level is found by Name or created under
            // the previous one.
            String[] dirs = course.VirtualDirectory.Split('/');

            CourseTreeFolder handle = root;

            for (int i = 0; i < dirs.Length; i++)
            {
                Boolean comb = false;
                for (int j = 0; j < handle.Folders.Count; j++)
                    if (handle.Folders[j].Name == dirs[i]) { comb = true;  handle = handle.Folders[j]; }

                if (!(comb))
                {
                    // Each new folder stores the whole VirtualDirectory as its directory, not just
                    // the path up to this level.
                    CourseTreeFolder newf = new CourseTreeFolder(this, handle, dirs[i], course.VirtualDirectory);
                    // The expanded flag affects only folders created here; existing folders keep
                    // their state.
                    newf.IsExpanded = expanded;  newf.IntendLevel = handle.IntendLevel + 1;
                    handle.Folders.Add(newf);
                    handle = newf;
                }
            }

            ret = new CourseTreeItem(course, this, handle);  ret.IntendLevel = handle.IntendLevel + 1;
            handle.Courses.Add(ret);
            return ret;
        }


        /// <summary>
        /// Sets CanContinue and ContinuableTraining from the user's last unfinished training on
        /// this course; it always starts by clearing CanContinue.
        /// </summary>
        private void loadContinuable(CourseHeader course, User user)
        {
            course.CanContinue = false;
            // Invalid users and FreeRide courses are never continuable.
            if ((user.Valid)  &&  (course.CourseType != CourseType.FreeRide))
            {
                CourseInfo Info = new CourseInfo();
                Info.getByCourseAndUser((course.CourseID).ToString(), user);

                if ((Info.Valid) && (!Info.Finished))
                {
                    Training T = Info.LastTraining;

                    // Tests, meaning trainings with IPN or PWC, are never offered for
                    // continuation.
                    if ((T.Valid) && (!T.WithIPN) && (!T.WithPWC))  /* Never continue Tests & only valid in non-IPN/PWC trainings */
                    {
                        // Program, coaching, interval, brake-level, pulse preset, speed and
                        // Graviton courses resume by time; every other type does not.
                        course.ContinueBaseIsTime = course.CourseType == CourseType.Program ||
                            course.CourseType == CourseType.ctCoaching || course.CourseType == CourseType.CrossInterval ||
                            course.CourseType == CourseType.ctBrakeLevel || course.CourseType == CourseType.PulsePreset ||
                            course.CourseType == CourseType.Speed || course.CourseType == CourseType.Graviton;

                        course.CanContinue = true;
                        course.ContinuableTraining = T;
                    }
                }
            }
        }

        /// <summary>
        /// Sums training counts for height-profile and rower courses only; every other type, or an
        /// empty or null user list, gets 0 for both counts.
        /// </summary>
        private void loadTrainingCount(CourseHeader course, User user)  /* called already for every course -> don't hog time! */
        {
            int cnt = 0, cown = 0;
            if (_users != null)
            if ((course.CourseType == CourseType.ctHeightProfile)  ||  (course.CourseType == CourseType.Rower))
            if (_users.Count > 0)
            {
                foreach (User u in _users)
                    if (((user != null)  &&  user.Valid  &&  (u.ID == user.ID))  ||  (u.emptyPassword()))
                    {
                        int loaded = u.getTrainingCount(course.CourseID);
                        cnt += loaded;

                        if (u.ID == user.ID)  cown += loaded;
                    }
            }

            course.TrainingCount = cnt;   course.OwnTrainingCount = cown;
        }


        /// <summary>
        /// Names the root folder by course category; any type not listed here gets an empty name.
        /// </summary>
        private String CtypeToString(CourseType ctype)
        {
            switch (ctype)
            {
                case CourseType.ctCoaching: return Manager.COURSETYPE_COACHING;

                case CourseType.CrossInterval: case CourseType.Graviton: case CourseType.Program: case CourseType.PulsePreset:
                case CourseType.Speed: case CourseType.PulseRange:
                case CourseType.Watt: return Manager.COURSETYPE_PROGRAMS;

                case CourseType.ctBrakeLevel: return Manager.COURSETYPE_TESTS;

                case CourseType.ctHeightProfile: case CourseType.Virtual: case CourseType.Rower: case CourseType.RowerVirtual:
                case CourseType.FreeRide: return Manager.COURSETYPE_TOURS;
            }
            return "";
        }

        /// <summary>
        /// Notifies all static ItemExpandedChanged subscribers, with no sender or arguments.
        /// </summary>
        internal static void raiseItemExpandedChanged()
        {
            if (_ItemExpandedChanged != null) _ItemExpandedChanged(null, null);
        }
    }
}
