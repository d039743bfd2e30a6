/*
 * Shows a modal dialog that sends one training record and its course to another user, and holds a
 * model that can also import a received training into the local database. initForm fills the
 * SendTrainingModel that serves as DataContext, then blocks in a nested dispatcher frame until the
 * close, cancel or a successful apply button sets frame.Continue to false. SendData checks the
 * recipient and subject, uploads the course if the service lacks it, writes the owning user with
 * only this training as XML, zips it and sends it. LoadData runs the reverse path: fetch, unzip,
 * parse into a separate database, then copy user and training into DB.Instance, returning 1 or a
 * negative code.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml;
using GARVATRO.Database;

namespace GARVATRO.Controls {
    /// <summary>
    /// Interaktionslogik für SendTrainingData.xaml
    /// </summary>
    public partial class SendTrainingData : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Nested message loop opened by initForm; every button handler ends it by setting Continue
        /// to false. It stays null until initForm finds the course, so clicks before that do
        /// nothing.
        /// </summary>
        private DispatcherFrame frame;
        private Button btClose;
        private TextBlock tbCaption;
        /// <summary>
        /// One model instance is reused for every call; initForm overwrites its training, course,
        /// subject, recipient and message each time.
        /// </summary>
        private SendTrainingModel model = new SendTrainingModel();

        public SendTrainingData() {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the dialog was actually shown, which needs non-null data, a
        /// logged-in own user, a CourseID that parses as ulong and a course present locally. The
        /// call blocks until the dialog closes, and true does not mean anything was sent, since
        /// cancel also returns true.
        /// </summary>
        public bool initForm(Database.Training data) {
            bool ok = false;
            if (data != null && ControlsModel.Instance.DataModel.Services.OwnUser != null) {
                // The modal layer is shown before the checks so the error messages appear over it;
                // closeModal below runs on every path inside this branch.
                ControlsModel.Instance.showModal(this, false);
                model.TrainingData = data;
                ulong courseID = 0;
                // CourseID is held as a string; a non-numeric value such as "abc" gets the same
                // "no local course" error as an unknown number.
                if (ulong.TryParse(data.CourseID, out courseID)) {
                    if (CourseManager.Manager.Instance.hasCourse(courseID)) {
                        model.CourseData = CourseManager.Manager.Instance.getCourse(courseID);
                        // The subject resource is a format string that receives the sender's
                        // username as its first argument.
                        model.Subject = string.Format((string)Application.Current.Resources["SendTrainingData_Subject"], ControlsModel.Instance.DataModel.Services.OwnUser.Username);
                        // Recipient and message are cleared so values from a previous send are not
                        // offered again.
                        model.ToUser = "";
                        model.Message = "";
                        DataContext = model;
                        
                        // PushFrame blocks here while still pumping UI messages, until a handler
                        // sets Continue to false; only then does ok become true and closeModal
                        // run.
                        frame = new DispatcherFrame(true);
                        Dispatcher.PushFrame(frame);
                        ok = true;
                    } else {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_SendTrainingErrorNoLocalCourse"]);
                    }
                } else {
                    MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_SendTrainingErrorNoLocalCourse"]);
                }
                ControlsModel.Instance.closeModal(this, false);
            } 
            return ok;
        }

        /// <summary>
        /// GetTemplateChild returns null for a missing part, so a template without PART_CloseButton
        /// or PART_Caption makes the next line throw.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            btClose = (Button)this.GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;
            tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            tbCaption.Text = ControlsModel.GetResource("Caption_SendTrainingData");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e) {
            if (frame != null) {                
                frame.Continue = false;
            }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e) {
            if (frame != null) {
                frame.Continue = false;
            }
        }

        /// <summary>
        /// The dialog stays open when SendData fails, so after its error message the user can
        /// correct the recipient or subject and try again.
        /// </summary>
        private void btApply_Click(object sender, RoutedEventArgs e) {
            if (model.SendData()) {
                if (frame != null) {
                    frame.Continue = false;
                }
            }
        }
    }

    /// <summary>
    /// Bindable state for the send dialog and for importing a received training; the
    /// property-changed callbacks of all its dependency properties are empty.
    /// </summary>
    class SendTrainingModel : DependencyObject{
        
        public Training TrainingData {
            get { return (Training)GetValue(TrainingDataProperty); }
            set { SetValue(TrainingDataProperty, value); }
        }

        public static readonly DependencyProperty TrainingDataProperty = DependencyProperty.Register("TrainingData", typeof(Training), typeof(SendTrainingModel), new PropertyMetadata(null, (o, e) => {
        }));

        public CourseManager.Course CourseData {
            get { return (CourseManager.Course)GetValue(CourseDataProperty); }
            set { SetValue(CourseDataProperty, value); }
        }

        public static readonly DependencyProperty CourseDataProperty = DependencyProperty.Register("CourseData", typeof(CourseManager.Course), typeof(SendTrainingModel), new PropertyMetadata(null, (o, e) => {
        }));

        public string Subject {
            get { return (string)GetValue(SubjectProperty); }
            set { SetValue(SubjectProperty, value); }
        }

        public static readonly DependencyProperty SubjectProperty = DependencyProperty.Register("Subject", typeof(string), typeof(SendTrainingModel), new PropertyMetadata("", (o, e) => {
        }));

        public string ToUser {
            get { return (string)GetValue(ToUserProperty); }
            set { SetValue(ToUserProperty, value); }
        }

        public static readonly DependencyProperty ToUserProperty = DependencyProperty.Register("ToUser", typeof(string), typeof(SendTrainingModel), new PropertyMetadata("", (o, e) => {
        }));

        public string Message {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(SendTrainingModel), new PropertyMetadata("", (o, e) => {
        }));

        /// <summary>
        /// Returns true only when the service accepted the training. It returns false without a
        /// message when course or training is missing or the owning user is not valid; each other
        /// failure shows exactly one error message.
        /// </summary>
        public bool SendData() {
            bool ok = false;
            if (CourseData != null && TrainingData != null) {
                // The recipient must be non-empty and appear in the service's list of user names.
                if (ToUser != null && ToUser != "" && ControlsModel.Instance.DataModel.Services.UserNames.Contains(ToUser)) {
                    // A subject of only whitespace counts as missing.
                    if (Subject != null && Subject.Trim() != "") {
                        bool courseSent = false;
                        // The course is uploaded only when the service has no track with this
                        // course ID; the training is sent only once the course is there, because
                        // it is referenced by that ID below.
                        if (!ControlsModel.Instance.DataModel.Services.hasTrack((ulong)CourseData.ID)) {
                            if (ControlsModel.Instance.DataModel.Services.uploadTrack(CourseData)) {
                                courseSent = true;
                            }
                        } else {
                            courseSent = true;
                        }
                        if (courseSent) {
                            User user = TrainingData.Parent;
                            if (user.Valid) {
                                MemoryStream memstream = new MemoryStream();
                                XmlWriterSettings settings = new XmlWriterSettings();
                                // UTF8Encoding(false) leaves out the byte order mark; the XML
                                // declaration is written by hand on the next line.
                                settings.Encoding = new UTF8Encoding(false);
                                XmlWriter writer = XmlWriter.Create(memstream, settings);
                                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

                                // Nesting is KWTDBExport > Users > User, the same structure
                                // LoadData walks when importing.
                                writer.WriteStartElement("KWTDBExport");
                                writer.WriteStartElement("Users");
                                // Passing only this training's ID makes toXml export just that one
                                // of the user's trainings.
                                List<int> trainings = new List<int>();
                                trainings.Add(TrainingData.ID);
                                writer.WriteStartElement("User");
                                user.toXml(writer, trainings, true, true);
                                writer.WriteEndElement();
                                writer.WriteEndElement();
                                writer.WriteEndElement();
                                writer.WriteEndDocument();
                                // Flush must come before reading the stream, otherwise buffered
                                // output could be missing from buf; the position is reset so the
                                // read starts at byte 0.
                                writer.Flush();
                                memstream.Position = 0;
                                byte[] buf = new byte[(int)memstream.Length];
                                memstream.Read(buf, 0, (int)memstream.Length);
                                writer.Dispose();
                                memstream.Dispose();

                                // The XML bytes are zipped with CourseLoader.zip; LoadData
                                // reverses this with CourseLoader.unzip.
                                if (ControlsModel.Instance.DataModel.Services.sendUserTraining(ToUser, Subject, Message, (ulong)CourseData.ID, CourseManager.CourseLoader.zip(buf))) {
                                    ok = true;
                                } else {
                                    MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorSendingTrainingData"]);
                                }

                            }
                        } else {
                            MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorSendingCourseOfTrainingData"]);
                        }
                    } else {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorMissingSubject"]);
                    }                        
                } else {
                    MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorRecipientWrong"]);
                }
            }
            return ok;
        }

        /// <summary>
        /// The received training chosen for import; LoadData reads its ID, CourseID and Downloaded
        /// flag.
        /// </summary>
        public EvvoVan.UserTraining.UserTrainingObject SelectedTraining {
            get { return (EvvoVan.UserTraining.UserTrainingObject)GetValue(SelectedTrainingProperty); }
            set { SetValue(SelectedTrainingProperty, value); }
        }

        public static readonly DependencyProperty SelectedTrainingProperty = DependencyProperty.Register("SelectedTraining", typeof(EvvoVan.UserTraining.UserTrainingObject), typeof(SendTrainingModel), new PropertyMetadata(null, (o, e) => {
        }));

        /// <summary>
        /// Return codes: 1 success, -1 course could not be loaded, -2 received user had no
        /// training, -3 no User element read, -4 the scratch database did not open, -5 an element
        /// not named KWTDBExport was met by the outer loop, -6 no training data downloaded, -7 user
        /// declined a repeated import, -8 nothing selected.
        /// </summary>
        public int LoadData() {
            int ok = 1;
            if (SelectedTraining != null) {
                // A training already downloaded is imported again only after the user answers Yes.
                if (!SelectedTraining.Downloaded || MessageBoxControl.Show((string)Application.Current.Resources["Msg_ImportTrainingDataAgain"], MessageBoxControl.MessageIcon.miQuestion, MessageBoxControl.MessageButtons.mbYesNo, true) == MessageBoxControl.MessageResult.mrYes) {
                    // A missing course is fetched from the service and saved locally before the
                    // training, since the training refers to it; a null result stops with -1.
                    if (!CourseManager.Manager.Instance.hasCourse(SelectedTraining.CourseID)) {
                        CourseManager.Course course = ControlsModel.Instance.DataModel.Services.loadCourseSync(SelectedTraining.CourseID);
                        if (course != null) {
                            CourseManager.Manager.Instance.SaveOnlineCourse(course);
                        } else {
                            ok = -1;
                        }
                    }
                    if (ok == 1) {
                        byte[] data = ControlsModel.Instance.DataModel.Services.loadUserTrainingSync(SelectedTraining.ID);
                        if (data != null) {
                            // The payload is zipped XML as produced by SendData.
                            byte[] buffer = CourseManager.CourseLoader.unzip(data);
                            MemoryStream memstream = new MemoryStream(buffer);
                            XmlReader reader = XmlReader.Create(memstream);
                            while (reader.Read()) {
                                if (reader.Name == "KWTDBExport") {
                                    XmlReader sub1 = reader.ReadSubtree();
                                    Training training = null;
                                    // Received data is parsed into a separate database opened with
                                    // the filename ":memory:", so building the User from XML does
                                    // not write into DB.Instance.
                                    var db = new Database.DB();
                                    db.DatabaseFilename = ":memory:";
                                    db.openDB();
                                    if (db.isOpen()) {
                                        User user = null;
                                        while (sub1.Read()) {
                                            if (sub1.Name == "Users") {
                                                XmlReader sub2 = sub1.ReadSubtree();
                                                while (sub2.Read()) {
                                                    if (sub2.Name == "User") {
                                                        user = new User(db);
                                                        user.fromXML(sub2.ReadSubtree());
                                                        // Only the first User element is read; the break
                                                        // leaves the loop at once.
                                                        break;
                                                    }
                                                }
                                                sub2.Close();
                                                break;
                                            }
                                        }
                                        sub1.Close();
                                        // Polls every 100 ms until the scratch database has no
                                        // pending work, so user.Trainings is complete; this blocks
                                        // the calling thread.
                                        while (db.HasWork) {
                                            Thread.Sleep(100);
                                        }
                                        if (user != null) {
                                            var trainings = user.Trainings;
                                            if (trainings.Count > 0) {
                                                // Only the first training of the received user is
                                                // imported.
                                                training = trainings[0];
                                            }
                                            if (training != null) {
                                                User localUser = new User();
                                                // The local user is looked up by GUID; if none is
                                                // found, a copy of the received user is created in
                                                // DB.Instance under the import root.
                                                DB.Instance.getUser(user.GUID, ref localUser);
                                                if (!localUser.Valid) {
                                                    localUser = new User(user, DB.Instance);
                                                    localUser.create(localUser.Name, DB.Instance.getImportRoot());
                                                }

                                                // The training is copied into DB.Instance and
                                                // attached to localUser, then its notice, points,
                                                // continue values and cool-down values are copied
                                                // over.
                                                Training importTraining = new Training(training, DB.Instance);
                                                importTraining.import(importTraining.Name, importTraining.Created, localUser);
                                                importTraining.Notice = training.Notice;
                                                foreach (var td in training.getPoints()) {
                                                    TrainingData localTd = new TrainingData(td, DB.Instance);
                                                    importTraining.addPoint(localTd);
                                                }
                                                importTraining.setContinuesValues(training.getContinues());
                                                importTraining.setCoolDownValues(training.getCoolDownValues());
                                                // IPN values are copied field by field and written
                                                // with updateIPN, only when the training has IPN
                                                // data.
                                                if (training.WithIPN) {
                                                    importTraining.IPN.BFResult = training.IPN.BFResult;
                                                    importTraining.IPN.ChainType = training.IPN.ChainType;
                                                    importTraining.IPN.LastSlot = training.IPN.LastSlot;
                                                    importTraining.IPN.PowerResult = training.IPN.PowerResult;
                                                    importTraining.IPN.PulseResult = training.IPN.PulseResult;
                                                    importTraining.IPN.RandomSeed = training.IPN.RandomSeed;
                                                    importTraining.IPN.TestAfter12Weeks = training.IPN.TestAfter12Weeks;
                                                    importTraining.IPN.TrainingID = training.IPN.TrainingID;
                                                    importTraining.updateIPN();
                                                }
                                                // Waits until the main database has finished its
                                                // queued work before statistics are recalculated.
                                                while (DB.Instance.HasWork) {
                                                    Thread.Sleep(100);
                                                }
                                                DB.Instance.calculateStatistics(false);
                                            } else {
                                                ok = -2;
                                            }
                                        } else {
                                            ok = -3;
                                        }
                                    } else {
                                        ok = -4;
                                    }
                                } else if (reader.NodeType == XmlNodeType.Element) {
                                    ok = -5;
                                }
                            }
                            reader.Dispose();
                            memstream.Dispose();

                        } else {
                            ok = -6;
                        }
                    }
                } else {
                    ok = -7;
                }
            } else {
                ok = -8;
            }
            return ok;
        }

    }
}
