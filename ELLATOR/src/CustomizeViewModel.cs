/*
 * Holds the program list of the selected device and moves it between the device, a .dk file and a
 * one-folder CourseTree that the view binds to. loadFromDevice and writeToDevice capture the XML
 * flag and the device on the calling thread, do the device I/O on a background thread through run,
 * and raise LoadFromDeviceEnded on the dispatcher when done. The file methods run synchronously.
 * _courses is the shared list that every path replaces or reads. _marked narrows which XML
 * programs get written and shows as a star before their names.
 */
using GARVATRO.CourseManager;
using GARVATRO.Device;
using PELLERIX.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;

namespace GARVATRO
{
    /// <summary>
    /// The model of CustomizeDevicePrograms: the devices that hold programs, the programs read from
    /// the selected one (as device courses in a one-folder tree), and reading/writing them from/to
    /// the device or a .dk file. A binary device holds one block of 384 values, read here as
    /// programs of STAGES watt stages (0 ends a program); an XML device holds one XML course per
    /// program file name PRG1..PRGn.
    /// </summary>
    public class CustomizeViewModel : PropertyNotifyBase
    {
        /// <summary>
        /// 384 values in stages of 32 give 12 program slots.
        /// </summary>
        private const int BLOCK = 384;
        private const int STAGES = 32;
        /// <summary>
        /// Each device stage becomes a course point with this step length.
        /// </summary>
        private const double STAGE_LENGTH = 60;

        private List<DeviceBase> _deviceList = new List<DeviceBase>();
        private DeviceBase _selectedDevice;
        private string _waitingMessage = "";
        private CourseTree _baseNode = new CourseTree();
        private List<Course> _courses = new List<Course>();
        /// <summary>
        /// Programs toggled by changedMarked. When it is empty, every XML program is written.
        /// </summary>
        private HashSet<Course> _marked = new HashSet<Course>();

        public EventHandler WaitingMessageChanged;
        /// <summary>
        /// Raised after both loading and writing, on the UI thread.
        /// </summary>
        public EventHandler LoadFromDeviceEnded;

        public List<DeviceBase> DeviceList { get { return _deviceList; } }

        public DeviceBase SelectedDevice
        {
            get { return _selectedDevice; }
            set { _selectedDevice = value; OnPropertyChanged("SelectedDevice"); }
        }

        public string WaitingMessage { get { return _waitingMessage; } }

        public CourseTree BaseNode { get { return _baseNode; } }

        public CourseHeader SelectedCourse
        {
            get { return _baseNode.SelectedItem != null ? _baseNode.SelectedItem.Item : null; }
        }

        private bool IsXML
        {
            get { return SelectedDevice != null && SelectedDevice.getIOType() == TypeKursDaten.TKD_XML; }
        }

        /// <summary>The connected devices that can hold programs.</summary>
        public void updateDeviceList()
        {
            _deviceList = GARVATROModel.Instance.DataModel.DeviceList.Where(d => d.getIOType() != TypeKursDaten.TKD_NONE).ToList();
            OnPropertyChanged("DeviceList");
        }

        public void updateBaseNode()
        {
            _baseNode.RootFolder.Clear();
            CourseTreeFolder folder = new CourseTreeFolder(_baseNode, null, SelectedDevice != null ? SelectedDevice.Name : "", "");
            foreach (Course c in _courses)
            {
                CourseHeader h = new CourseHeader();
                // A marked program gets a "* " prefix on its header name only; the Course keeps
                // its own name.
                h.Name = (_marked.Contains(c) ? "* " : "") + c.Name;
                h.CourseObj = c;
                folder.Courses.Add(new CourseTreeItem(h, _baseNode, folder));
            }
            _baseNode.RootFolder.Add(folder);
            OnPropertyChanged("BaseNode");
        }

        /// <summary>An edited program is saved back into the device's programs.</summary>
        public void updateSelected()
        {
            if (SelectedCourse != null)
                SelectedCourse.CourseObj.IsChanged = true;
        }

        /// <summary>Marks the selected program to be written (or takes the mark off).</summary>
        public void changedMarked()
        {
            if (SelectedCourse == null)
                return;
            Course c = SelectedCourse.CourseObj;
            // HashSet.Remove returns false when the program was not marked, so this toggles: an
            // unmarked program is added and a marked one removed.
            if (!_marked.Remove(c))
                _marked.Add(c);
            // The tree is rebuilt so the star prefix appears or disappears.
            updateBaseNode();
        }

        private void setWaiting(string resourceKey)
        {
            // A missing resource yields null, and the key itself is then shown as the message.
            _waitingMessage = (string)Application.Current.Resources[resourceKey] ?? resourceKey;
            if (WaitingMessageChanged != null)
                WaitingMessageChanged(this, EventArgs.Empty);
        }

        private void run(Action work)
        {
            // The device is read before the thread starts, so a later change of SelectedDevice
            // does not affect the running work.
            DeviceBase dev = SelectedDevice;
            // IsBackground keeps an unfinished transfer from holding the process open when the
            // application exits.
            new Thread(() =>
            {
                // Without a device the work is skipped, but the end event is still raised.
                if (dev != null)
                    work();
                // BeginInvoke runs the handlers on the UI thread instead of the worker.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (LoadFromDeviceEnded != null)
                        LoadFromDeviceEnded(this, EventArgs.Empty);
                }));
            }) { IsBackground = true }.Start();
        }

        public void loadFromDevice()
        {
            setWaiting("Msg_ReadDevice");
            // Read here on the calling thread, because the lambda below runs on the worker.
            bool xml = IsXML;
            DeviceBase dev = SelectedDevice;
            run(() =>
            {
                _marked.Clear();
                if (xml)
                {
                    List<Course> list = new List<Course>();
                    // Programs are fetched as PRG1, PRG2 and so on, until the device returns an
                    // empty string for the next name.
                    for (int i = 1; ; i++)
                    {
                        string text = dev.getXMLCourse("PRG" + i);
                        if (text == "")
                            break;
                        list.Add(deviceCourse(CourseLoader.loadPathFromXMLString(text, dev.Name)));
                    }
                    // The list is swapped in whole after reading; the tree is not rebuilt here.
                    _courses = list;
                }
                else
                {
                    _courses = fromBlock(dev.getCourseData());
                }
            });
        }

        public void writeToDevice()
        {
            setWaiting("Msg_WriteDevice");
            bool xml = IsXML;
            DeviceBase dev = SelectedDevice;
            run(() =>
            {
                if (xml)
                {
                    for (int i = 0; i < _courses.Count; i++)
                    {
                        // The PRG number follows the list position, matching the order in which
                        // loadFromDevice reads the programs.
                        if (_marked.Count == 0 || _marked.Contains(_courses[i]))
                            dev.setXMLCourse("PRG" + (i + 1), CourseLoader.savePathToXMLString(_courses[i]));
                    }
                }
                else
                {
                    // A binary device always gets the full block with every program, and marks
                    // play no part.
                    dev.setCourseData(toBlock(_courses));
                }
            });
        }

        /// <summary>A .dk file holds the programs as XML courses under one DeviceCourses element.</summary>
        public void loadFromFile(string filename)
        {
            XElement root = XElement.Load(filename);
            // Each Course element's text is a complete XML course, parsed with the file name
            // passed as the second argument.
            _courses = root.Elements("Course").Select(e => deviceCourse(CourseLoader.loadPathFromXMLString(e.Value, filename))).ToList();
            _marked.Clear();
            updateBaseNode();
        }

        public void saveToFile(string filename)
        {
            new XElement("DeviceCourses", _courses.Select(c => new XElement("Course", CourseLoader.savePathToXMLString(c)))).Save(filename);
        }

        private static Course deviceCourse(Course c)
        {
            c.IsDeviceCourse = true;
            return c;
        }

        private static List<Course> fromBlock(short[] data)
        {
            List<Course> list = new List<Course>();
            // Only whole 32-value chunks become programs, and a shorter tail is ignored. E.g. 384
            // values give P1 to P12.
            for (int start = 0; start + STAGES <= data.Length; start += STAGES)
            {
                Course c = new Course();
                c.Name = "P" + (list.Count + 1);
                c.CourseType = GARVATRO.Database.Common.CourseType.Program;
                c.IsDeviceCourse = true;
                // The first value of 0 or below ends the program, and later values in its chunk
                // are skipped. An empty chunk still yields a program with no points.
                for (int i = start; i < start + STAGES && data[i] > 0; i++)
                {
                    CoursePoint p = new CoursePoint();
                    p.Watt = data[i];
                    p.StepLength = STAGE_LENGTH;
                    c.addPoint(p);
                }
                c.TotalStages = STAGES;
                // ScaledStages records how many points were read; toBlock uses it as an upper
                // limit.
                c.ScaledStages = c.getNumberOfPoints(0);
                list.Add(c);
            }
            return list;
        }

        private static short[] toBlock(List<Course> courses)
        {
            // A new array is all zeros, so every stage left unwritten stays 0 and ends its
            // program.
            short[] data = new short[BLOCK];
            // At most 12 programs fit, and any further courses are left out.
            for (int n = 0; n < courses.Count && (n + 1) * STAGES <= BLOCK; n++)
            {
                // Each program contributes the smallest of 32, its ScaledStages and its point
                // count, with the watts cast to short.
                for (int i = 0; i < STAGES && i < courses[n].ScaledStages && i < courses[n].getNumberOfPoints(0); i++)
                    data[n * STAGES + i] = (short)courses[n].getPoint(0, i).Watt;
            }
            return data;
        }
    }
}
