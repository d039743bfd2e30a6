/*
 * Holds one user's training profile: its settings, a single statistics record and a list of
 * stage-based programs. It moves that profile to and from XML in the format chosen by dataSource.
 * Card profiles are one userprofile document, read back by matching element names to private
 * fields through reflection. Stick V2 profiles are a user document plus one Program<id>.xml file
 * per program, which is written and parsed line by line. Callers construct the object, call
 * loadFromFile, work through the properties and getProgram/setProgram, then call saveToFile.
 * Several properties rescale their stored values for card and V2 sources.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Reflection;
using PELLERIX.Common;
using PELLERIX.DAL;

namespace ZendaNix.ErgoStick
{
    /// <summary>
    /// Every load and save path branches on dataSource. The plain dsStick source has a branch in
    /// neither method, so loadFromFile and saveToFile both return true for it without touching any
    /// file.
    /// </summary>
    public class UserProfile
    {
        /// <summary>
        /// Set by the constructors (dsCard for the parameterless one, dsStick or dsStickV2 for the
        /// other) and changeable through DataSource. It picks the file format and decides whether
        /// Size, Weight, EnergyUsage, Distance and TrainTime are rescaled on access.
        /// </summary>
        private DataSourceEnum dataSource;
        /// <summary>
        /// The document read by loadFromFile and written by the parameterless saveToFile. The
        /// parameterless constructor leaves it null, so a card profile needs ProfileFileName set
        /// before either call.
        /// </summary>
        private string profileFilename;

        /// <summary>
        /// Directory holding the Program&lt;id&gt;.xml files that loadProgram reads and saveProgram
        /// writes. Only the stick constructor sets it, and only the V2 paths use it.
        /// </summary>
        private string basePath;

        /// <summary>
        /// The card loader writes into these private fields by reflection whenever a root child
        /// element has the same name. The card writer emits elements with those same names, so
        /// renaming a field stops its value from loading back.
        /// </summary>
        private int fitnessLevel;
        private int defaultProgram;
        private int fitnessTestPulseResult;
        private int coachChainPosition;
        /// <summary>
        /// Stored in file units. For card and V2 sources the Size property multiplies by 100, while
        /// SizeRaw returns this number unchanged.
        /// </summary>
        private int size;
        private int fitnessTestEncumbranceResult;
        /// <summary>
        /// Stored in file units and scaled by 100 through Weight for card and V2 sources, the same
        /// way as size.
        /// </summary>
        private int weight;
        private int idlePulse;
        private DateTime? fitnessTestDate;
        private int fitnessTestPowerResult;
        private DateTime? birthdate;
        private int coachProgramID;
        private string name;
        /// <summary>
        /// Holds 0, 1 or 2, which the V2 reader and writer map to the texts off, male and female.
        /// </summary>
        private int sex;
        private int coachRandomSeed;
        /// <summary>
        /// Scaled by 1000 through EnergyUsage for card and V2 sources. EnergyUsageRaw exposes the
        /// stored number.
        /// </summary>
        private int energyUsage;
        private int hrcPower;
        private int targetPulseMode;
        private int warmUpPower;
        private int historyRecordInterval;
        /// <summary>
        /// Acts as a flag. The V2 writer emits calories for any non-zero value and joule for zero,
        /// and the V2 reader stores only 1 or 0.
        /// </summary>
        private int useCalories;
        private int maxPulse;
        private int targetPulse;
        private int transmission;
        private int warmUpTime;
        private int maxPulseAlarm;
        private int targetPulseManPercent;
        private int maxPower;
        /// <summary>
        /// Scaled by 10 through Distance for card and V2 sources.
        /// </summary>
        private int distance;
        private int coachScaleFactor;
        /// <summary>
        /// Scaled by 60 through TrainTime for card and V2 sources.
        /// </summary>
        private int trainTime;
        private int pulseMonitoring;
        /// <summary>
        /// In V2 files, 0 is written as physical and any other value as realistic. The reader turns
        /// anything but physical into 1.
        /// </summary>
        private int energyDisplayMode;
        /// <summary>
        /// Both loaders clear this list and add a single record, and both writers read only index
        /// 0, so entries after the first are never saved.
        /// </summary>
        private List<Statistic> stats;
        /// <summary>
        /// getProgram and setProgram match entries by ID together with DeviceType, so one ID can
        /// appear once for each device type.
        /// </summary>
        private List<Program> programs;
        private int strokes;
        private int spm;
        private int spmBeepMode;
        private int rowerPowerDisplayView;
        private List<string> devices;

        /// <summary>
        /// Builds the program that getProgram hands out when no stored entry matches. The result is
        /// not added to programs; a caller must pass it to setProgram to keep it.
        /// </summary>
        private Program generateDefault(int id, ProgramDeviceType devType)
        {
            // Card profiles take their bike default from Program.getDefaultZendaNixProgramm
            // instead of the generic pattern below.
            if (dataSource == DataSourceEnum.dsCard && devType == ProgramDeviceType.pdtBike)
            {
                return Program.getDefaultZendaNixProgramm(id);
            }
            // Counter for the do-while below. The body runs before the test, so exactly 120 stages
            // are appended.
            int stagesLeft = 120;
            // Id 0x85 and pdtNone both give an invalid program, which programCount does not count
            // and saveProgram skips.
            Program program = new Program
            {
                Valid = (devType != ProgramDeviceType.pdtNone) && (id != 0x85),
                DeviceType = devType,
                ID = id,
                Filename = "S"
            };
            // The file name is S followed by one letter for the device type. pdtNone, and any type
            // not listed here, adds no letter, leaving S plus the hex id.
            switch (program.DeviceType)
            {
                case ProgramDeviceType.pdtCrosstrainer:
                    program.Filename = program.Filename + "X";
                    break;

                case ProgramDeviceType.pdtRower:
                    program.Filename = program.Filename + "R";
                    break;

                case ProgramDeviceType.pdtSyncV3:
                    program.Filename = program.Filename + "H";
                    break;

                case ProgramDeviceType.pdtBike:
                    program.Filename = program.Filename + "B";
                    break;
            }
            // The id is formatted as uppercase hex and padded to two digits. For example, id 5 on
            // a non-card bike gives SB05, and id 0x80 on a rower gives SR80. Ids of 256 or more
            // give three hex digits and need no padding.
            string hexId = $"{program.ID:X}";
            if (hexId.Length == 1)
            {
                hexId = "0" + hexId;
            }
            program.Filename = program.Filename + hexId;
            // Rowers scale to 90 stages and every other type scales to 120. The stage list itself
            // still holds 120 entries in both cases.
            if (program.DeviceType == ProgramDeviceType.pdtRower)
            {
                program.ScaledStages = 90;
            }
            else
            {
                program.ScaledStages = 120;
            }
            program.Stages = new List<Stage>();
            do
            {
                // Every default stage gets level 5 and elevation 12, so the default profile is
                // flat across all 120 stages.
                Stage stage = new Stage
                {
                    Level = 5,
                    Elevation = 12
                };
                program.Stages.Add(stage);
                stagesLeft--;
            }
            while (stagesLeft > 0);
            // Only the card-and-bike case returns early. Every other combination ends here, with
            // the pattern built above.
            return program;
        }

        /// <summary>
        /// Reads basePath/Program&lt;id&gt;.xml, the line format saveProgram writes. A missing file
        /// or any exception returns the program with Valid false. Only a parse that reaches the end
        /// sets Valid true. The ID comes from the file's own program tag, not from the argument.
        /// </summary>
        private Program loadProgram(int id)
        {
            // The file name uses the decimal id, so 0x80 reads Program128.xml and 0xa0 reads
            // Program160.xml.
            string path = Path.Combine(this.basePath, "Program" + id + ".xml");
            // Starts invalid with an empty stage list. This is what the caller gets back if the
            // file is absent or parsing fails.
            Program loaded = new Program
            {
                Valid = false,
                Stages = new List<Stage>()
            };
            try
            {
                if (File.Exists(path))
                {
                    // The whole file is read into one string, which the loop below consumes from
                    // the front one line at a time.
                    StreamReader reader = new FileInfo(path).OpenText();
                    string rest = reader.ReadToEnd();
                    reader.Close();
                    loaded.Filename = path;
                    int totalStages = 0;
                    int scaledStages = 0;
                    int offset = 0;
                    int warmUpStages = 0;
                    int coolDownStages = 0;
                    // Tabs are stripped so the indented lines saveProgram writes begin with their
                    // tag. Spaces are left, which the stage tag needs.
                    rest = rest.Replace("\t", "");
                    // Each pass cuts one line off the front of rest. The loop ends when nothing is
                    // left after the final line break.
                    while (rest != "")
                    {
                        int gap;
                        // Every line must end in CRLF, including the last one. If no CRLF is left,
                        // IndexOf returns -1 and Substring throws. The catch then returns the
                        // program with Valid still false and any stages parsed so far already
                        // added.
                        string line = rest.Substring(0, rest.IndexOf("\r\n"));
                        rest = rest.Substring(rest.IndexOf("\r\n") + 2);
                        if (line.Contains("<program "))
                        {
                            // For the line <program id="128">, the text id=" starts at index 9 and
                            // the closing "> at 16. The length is 16 - 9 - 4 = 3, so the value
                            // read is 128.
                            int negValueStart = -4 - line.IndexOf("id=\"");
                            string s = line.Substring(line.IndexOf("id=\"") + 4, line.IndexOf("\">") + negValueStart);
                            loaded.ID = Convert.ToInt32(s);
                        }
                        else if (line.Contains("<totalStages>"))
                        {
                            // Each simple tag is read the same way. gap is the distance from the
                            // opening tag to the closing tag, and subtracting the opening tag's
                            // length leaves the value's length. For
                            // <totalStages>120</totalStages>, gap is 16, minus 13 gives 3, and the
                            // value read is 120.
                            gap = line.IndexOf("</totalStages>") - line.IndexOf("<totalStages>");
                            string s = line.Substring(line.IndexOf("<totalStages>") + "<totalStages>".Length, (gap - "<totalStages>".Length));
                            // Non-numeric text makes Convert.ToInt32 throw, which ends the whole
                            // parse through the catch with Valid false.
                            totalStages = Convert.ToInt32(s);
                        }
                        else if (line.Contains("<offset>"))
                        {
                            gap = line.IndexOf("</offset>") - line.IndexOf("<offset>");
                            string s = line.Substring(line.IndexOf("<offset>") + "<offset>".Length, (gap - "<offset>".Length));
                            offset = Convert.ToInt32(s);
                        }
                        else if (line.Contains("<scale>"))
                        {
                            gap = line.IndexOf("</scale>") - line.IndexOf("<scale>");
                            string s = line.Substring(line.IndexOf("<scale>") + "<scale>".Length, (gap - "<scale>".Length));
                            // The scale tag fills ScaledStages. saveProgram writes ScaledStages
                            // under this same tag name.
                            scaledStages = Convert.ToInt32(s);
                        }
                        else if (line.Contains("<warmUpStages>"))
                        {
                            gap = line.IndexOf("</warmUpStages>") - line.IndexOf("<warmUpStages>");
                            string s = line.Substring(line.IndexOf("<warmUpStages>") + "<warmUpStages>".Length, (gap - "<warmUpStages>".Length));
                            warmUpStages = Convert.ToInt32(s);
                        }
                        else if (line.Contains("<coolDownStages>"))
                        {
                            gap = line.IndexOf("</coolDownStages>") - line.IndexOf("<coolDownStages>");
                            string s = line.Substring(line.IndexOf("<coolDownStages>") + "<coolDownStages>".Length, (gap - "<coolDownStages>".Length));
                            coolDownStages = Convert.ToInt32(s);
                        }
                        else if (line.Contains("<stage "))
                        {
                            // The index may be unquoted, as saveProgram writes it, or wrapped in
                            // single or double quotes, which are stripped below. For <stage
                            // index="7">, index= begins at 7 and > is at 16. That gives a length
                            // of 3 for the quoted text, which becomes 7.
                            gap = line.IndexOf(">") - line.IndexOf("index=");
                            string indexText = line.Substring(line.IndexOf("index=") + "index=".Length, (gap - "index=".Length));
                            indexText = indexText.Replace("'", "");
                            indexText = indexText.Replace("\"", "");
                            int stageIndex = Convert.ToInt32(indexText);
                            int level = 0;
                            int elevation = 0;
                            bool stageEnd = false;
                            // Lines are consumed until the stage end tag. A stage missing level or
                            // elevation keeps 0 for that value. Stages are appended in the order
                            // they appear in the file.
                            while (!stageEnd)
                            {
                                line = rest.Substring(0, rest.IndexOf("\r\n"));
                                rest = rest.Substring(rest.IndexOf("\r\n") + 2);
                                if (line.Contains("<level>"))
                                {
                                    gap = line.IndexOf("</level>") - line.IndexOf("<level>");
                                    string s = line.Substring(line.IndexOf("<level>") + "<level>".Length, (gap - "<level>".Length));
                                    level = Convert.ToInt32(s);
                                    // continue returns to the loop test, skipping the end-tag
                                    // check for a line already handled.
                                    continue;
                                }
                                if (line.Contains("<elevation>"))
                                {
                                    gap = line.IndexOf("</elevation>") - line.IndexOf("<elevation>");
                                    string s = line.Substring(line.IndexOf("<elevation>") + "<elevation>".Length, (gap - "<elevation>".Length));
                                    elevation = Convert.ToInt32(s);
                                    continue;
                                }
                                if (line.Contains("</stage>"))
                                {
                                    stageEnd = true;
                                }
                            }
                            // Unknown lines inside a stage are passed over, and only the two
                            // tracked values make up the stored stage.
                            Stage item = new Stage
                            {
                                Level = level,
                                Elevation = elevation
                            };
                            loaded.Stages.Add(item);
                        }
                    }
                    // Padding runs while padIndex <= 120, so 100 parsed stages gain 21 zero
                    // stages, giving 121 entries. An empty file body gives 121 zero stages. A
                    // program with 120 or more stages is left as it is.
                    if (loaded.Stages.Count < 120)
                    {
                        int padIndex = loaded.Stages.Count;
                        while (padIndex <= 120)
                        {
                            Stage emptyStage = new Stage(0, 0);
                            loaded.Stages.Add(emptyStage);
                            padIndex++;
                        }
                    }
                    // The header values are assigned only after every line has been read. ID was
                    // set as soon as the program tag was seen.
                    loaded.WarmUpStages = warmUpStages;
                    loaded.CoolDownStages = coolDownStages;
                    loaded.TotalStages = totalStages;
                    loaded.ScaledStages = scaledStages;
                    loaded.Offset = offset;
                    // Programs from files always get pdtNone, so getProgram and setProgram match
                    // them only when asked for that device type.
                    loaded.DeviceType = ProgramDeviceType.pdtNone;
                    // Valid is set last, so any throw above leaves the program marked invalid.
                    loaded.Valid = true;
                }
                return loaded;
            }
            catch (Exception)
            {
                // The exception is swallowed, so callers such as the V2 loader get a program back
                // in every case and cannot tell a parse failure from a missing file except through
                // Valid.
                return loaded;
            }
        }

        /// <summary>
        /// Writes a valid program to basePath/Program&lt;id&gt;.xml in the line format loadProgram
        /// parses, replacing any existing file. An invalid program is skipped without error.
        /// </summary>
        private void saveProgram(Program p)
        {
            if (p.Valid)
            {
                int id = p.ID;
                string xml = "<program id=\"" + id + "\">\r\n";
                // totalStages is always written as 120 and offset as 0, whatever the program
                // holds. loadProgram reads these values back into TotalStages and Offset.
                xml = xml + $"	<totalStages>{120}</totalStages>\r\n";
                xml = xml + $"	<offset>{0}</offset>\r\n";
                int scaledStages = p.ScaledStages;
                xml = xml + $"	<scale>{scaledStages}</scale>\r\n";
                xml = xml + $"	<warmUpStages>{p.WarmUpStages}</warmUpStages>\r\n";
                xml = xml + $"	<coolDownStages>{p.CoolDownStages}</coolDownStages>\r\n";
                int stageIndex = 0;
                // Exactly 120 stages are written, with indices starting at 1. Stages must hold at
                // least 120 entries; with fewer, the list indexer throws, and that exception
                // reaches saveToFile's catch.
                do
                {
                    xml = xml + $"<stage index={stageIndex + 1}>\r\n";
                    // Ids below 160 (0xa0) get both level and elevation. Ids from 160 up, such as
                    // 0xa0 to 0xa2 that the V2 loader reads, get level only, so they load back
                    // with elevation 0.
                    if (p.ID < 160)
                    {
                        Stage stage = p.Stages[stageIndex];
                        xml = xml + $"	<level>{stage.Level}</level>\r\n";
                        stage = p.Stages[stageIndex];
                        xml = xml + $"	<elevation>{stage.Elevation}</elevation>\r\n";
                    }
                    else
                    {
                        Stage stage = p.Stages[stageIndex];
                        xml = xml + $"	<level>{stage.Level}</level>\r\n";
                    }
                    xml = xml + "</stage>\r\n";
                    stageIndex++;
                }
                while (stageIndex < 120);
                xml = xml + "</program>\r\n";
                // Encoding.UTF8.GetBytes adds no byte order mark, so the file begins directly with
                // the program tag. The tabs and CRLF endings match what loadProgram strips and
                // splits on.
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                id = p.ID;
                // FileMode.Create creates the file or truncates an existing one, so the previous
                // content is fully replaced.
                FileStream stream = new FileStream(Path.Combine(this.basePath, "Program" + id + ".xml"), FileMode.Create);
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            }
        }

        public UserProfile(string filename, string @base, [MarshalAs(UnmanagedType.U1)] bool v2)
        {
            // Throws unless StickData.Initialized is true. In that case no field is assigned and
            // no object is returned.
            if (!StickData.Initialized)
            {
                throw new Exception("NOT INITIALIZED!");
            }
            this.basePath = @base;
            if (v2)
            {
                this.dataSource = DataSourceEnum.dsStickV2;
            }
            else
            {
                this.dataSource = DataSourceEnum.dsStick;
            }
            this.profileFilename = filename;
            // All three lists start empty, so Stats, Programs and Devices are not null after
            // construction.
            this.programs = new List<Program>();
            this.stats = new List<Statistic>();
            this.devices = new List<string>();
        }

        /// <summary>
        /// Creates a card profile with no file name and no base path. ProfileFileName must be set
        /// before loadFromFile or the parameterless saveToFile.
        /// </summary>
        public UserProfile()
        {
            if (!StickData.Initialized)
            {
                throw new Exception("NOT INITIALIZED!");
            }
            // dsCard makes the size, weight, energy, distance and time properties scale their
            // stored values, and makes generateDefault use the card bike default.
            this.dataSource = DataSourceEnum.dsCard;
            this.programs = new List<Program>();
            this.stats = new List<Statistic>();
            this.devices = new List<string>();
        }

        /// <summary>
        /// Loads the profile for the current dataSource and returns false if anything throws.
        /// Whatever was read before the failure stays in the fields. A root element with the wrong
        /// name is not an error: the method still returns true with no profile values read.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool loadFromFile()
        {
            try
            {
                switch (this.dataSource)
                {
                    case DataSourceEnum.dsCard:
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(this.profileFilename);
                        // Only a userprofile root is read. Any other root returns true with
                        // nothing loaded.
                        if (doc.DocumentElement.Name == "userprofile")
                        {
                            int childIndex;
                            for (childIndex = 0; childIndex < doc.DocumentElement.ChildNodes.Count; childIndex++)
                            {
                                string dateText;
                                // Each child is cast to XmlElement, so a comment or other
                                // non-element child at this level throws, and the whole load
                                // returns false.
                                XmlElement childNode = (XmlElement)doc.DocumentElement.ChildNodes[childIndex];
                                if (childNode.Name == "program")
                                {
                                    // Card programs start Valid with TotalStages 120 and an ID
                                    // from the required id attribute. DeviceType is not set here,
                                    // and the reflection below writes only int fields.
                                    Program item = new Program
                                    {
                                        TotalStages = 120,
                                        Valid = true,
                                        Stages = new List<Stage>(),
                                        ID = Convert.ToInt32(childNode.Attributes["id"].Value)
                                    };
                                    for (int i = 0; i < childNode.ChildNodes.Count; i++)
                                    {
                                        XmlElement programChild = (XmlElement)childNode.ChildNodes[i];
                                        if (programChild.Name == "stage")
                                        {
                                            // The index attribute must be present and numeric or
                                            // the load fails. Stages are still placed in document
                                            // order rather than by this number.
                                            int stageIndex = Convert.ToInt32(programChild.Attributes["index"].Value);
                                            Stage stage = new Stage();
                                            for (int j = 0; j < programChild.ChildNodes.Count; j++)
                                            {
                                                XmlElement stageChild = (XmlElement)programChild.ChildNodes[j];
                                                // Each child element name is looked up as a
                                                // non-public instance field of Stage. Elements with
                                                // no such field, empty text, or a field that is not
                                                // an int are skipped.
                                                FieldInfo field = typeof(Stage).GetField(stageChild.Name, BindingFlags.Instance | BindingFlags.NonPublic);
                                                if (((field != null) && (stageChild.InnerText != "")) && (field.FieldType == typeof(int)))
                                                {
                                                    // The value is set through a boxed copy and unboxed
                                                    // back, so the write is kept even if Stage is a
                                                    // value type. Calling SetValue on the local directly
                                                    // would then change only a temporary box.
                                                    object boxedStage = stage;
                                                    field.SetValue(boxedStage, Convert.ToInt32(stageChild.InnerText));
                                                    stage = (Stage)boxedStage;
                                                }
                                            }
                                            item.Stages.Add(stage);
                                        }
                                        else
                                        {
                                            // Children that are not stages fill Program's
                                            // non-public int fields by element name, through the
                                            // same boxing round trip.
                                            FieldInfo programField = typeof(Program).GetField(programChild.Name, BindingFlags.Instance | BindingFlags.NonPublic);
                                            if (((programField != null) && (programChild.InnerText != "")) && (programField.FieldType == typeof(int)))
                                            {
                                                object boxedProgram = item;
                                                programField.SetValue(boxedProgram, Convert.ToInt32(programChild.InnerText));
                                                item = (Program)boxedProgram;
                                            }
                                        }
                                    }
                                    // Same padding rule as loadProgram: a count below 120 is
                                    // filled up to 121 entries with zero stages.
                                    if (item.Stages.Count < 120)
                                    {
                                        for (int k = item.Stages.Count; k <= 120; k++)
                                        {
                                            Stage emptyStage = new Stage(0, 0);
                                            item.Stages.Add(emptyStage);
                                        }
                                    }
                                    // programs is not cleared in the card branch, so loading twice
                                    // into the same object appends every program again.
                                    this.programs.Add(item);
                                }
                                else
                                {
                                    Statistic statistic;
                                    // Each stats element replaces the single record, so only the
                                    // last one in the document survives.
                                    if (childNode.Name == "stats")
                                    {
                                        statistic = new Statistic();
                                        for (int i = 0; i < childNode.ChildNodes.Count; i++)
                                        {
                                            XmlElement statChild = (XmlElement)childNode.ChildNodes[i];
                                            FieldInfo statField = typeof(Statistic).GetField(statChild.Name, BindingFlags.Instance | BindingFlags.NonPublic);
                                            if (((statField != null) && (statChild.InnerText != "")) && (statField.FieldType == typeof(int)))
                                            {
                                                object boxedStatistic = statistic;
                                                statField.SetValue(boxedStatistic, Convert.ToInt32(statChild.InnerText));
                                                statistic = (Statistic)boxedStatistic;
                                            }
                                        }
                                        this.stats.Clear();
                                        this.stats.Add(statistic);
                                    }
                                    else
                                    {
                                        // Any other element name is matched to a private field of
                                        // this class. Int fields take Convert.ToInt32, string
                                        // fields take the raw text, and date fields take
                                        // yyyy-MM-dd text. Elements with empty text are skipped,
                                        // so an empty birthdate leaves the current value in place.
                                        FieldInfo profileField = typeof(UserProfile).GetField(childNode.Name, BindingFlags.Instance | BindingFlags.NonPublic);
                                        if ((profileField != null) && (childNode.InnerText != ""))
                                        {
                                            if (profileField.FieldType == typeof(int))
                                            {
                                                profileField.SetValue(this, Convert.ToInt32(childNode.InnerText));
                                            }
                                            else if (profileField.FieldType == typeof(string))
                                            {
                                                profileField.SetValue(this, childNode.InnerText);
                                            }
                                            else if (profileField.FieldType == typeof(DateTime))
                                            {
                                                dateText = childNode.InnerText;
                                                // Dates are cut at fixed positions: characters 0-3
                                                // are the year, 5-6 the month and 8-9 the day. A
                                                // shorter string makes Substring throw, and the load
                                                // returns false.
                                                DateTime date = new DateTime(Convert.ToInt32(dateText.Substring(0, 4)), Convert.ToInt32(dateText.Substring(5, 2)), Convert.ToInt32(dateText.Substring(8, 2)));
                                                profileField.SetValue(this, date);
                                            }
                                            else if (profileField.FieldType == typeof(DateTime?))
                                            {
                                                dateText = childNode.InnerText;
                                                if (dateText != "")
                                                {
                                                    DateTime date = new DateTime(Convert.ToInt32(dateText.Substring(0, 4)), Convert.ToInt32(dateText.Substring(5, 2)), Convert.ToInt32(dateText.Substring(8, 2)));
                                                    DateTime? nullable = new DateTime?(date);
                                                    profileField.SetValue(this, nullable);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                    case DataSourceEnum.dsStickV2:
                    {
                        Program program;
                        XmlDocument document2 = new XmlDocument();
                        document2.Load(this.profileFilename);
                        // A root other than user skips all profile values, but the programs below
                        // are still reloaded.
                        if (document2.DocumentElement.Name == "user")
                        {
                            XmlElement documentElement = document2.DocumentElement;
                            this.name = Helper.getElementValue(documentElement, "name", false);
                            string elementValue = Helper.getElementValue(documentElement, "sex", false);
                            // Texts other than off, male or female leave sex at its previous
                            // value.
                            if (elementValue == "off")
                            {
                                this.sex = 0;
                            }
                            else if (elementValue == "male")
                            {
                                this.sex = 1;
                            }
                            else if (elementValue == "female")
                            {
                                this.sex = 2;
                            }
                            this.size = Helper.getElementIntValue(documentElement, "size");
                            this.weight = Helper.getElementIntValue(documentElement, "weight");
                            this.fitnessLevel = Helper.getElementIntValue(documentElement, "fitnessLevel");
                            this.idlePulse = Helper.getElementIntValue(documentElement, "idlePulse");
                            elementValue = Helper.getElementValue(documentElement, "birthdate", false);
                            // The text off marks an absent date. Other text goes through
                            // Convert.ToDateTime, which follows the current culture. A parse
                            // failure is swallowed, so the previous value stays.
                            if (elementValue != "off")
                            {
                                try
                                {
                                    this.birthdate = new DateTime?(Convert.ToDateTime(elementValue));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            elementValue = Helper.getElementValue(documentElement, "fitnessTestDate", false);
                            // The writer stores 2000-0-0 when there is no test date. Month 0 makes
                            // Convert.ToDateTime throw, so that text also leaves fitnessTestDate
                            // unchanged.
                            if (elementValue != "off")
                            {
                                try
                                {
                                    this.fitnessTestDate = new DateTime?(Convert.ToDateTime(elementValue));
                                }
                                catch (Exception)
                                {
                                }
                            }
                            this.fitnessTestEncumbranceResult = Helper.getElementIntValue(documentElement, "fitnessTestEncumbranceResult");
                            this.fitnessTestPowerResult = Helper.getElementIntValue(documentElement, "fitnessTestPowerResult");
                            this.coachScaleFactor = Helper.getElementIntValue(documentElement, "coachScaleFactor");
                            this.coachRandomSeed = Helper.getElementIntValue(documentElement, "coachRandomSeed");
                            this.coachChainPosition = Helper.getElementIntValue(documentElement, "coachChainPosition");
                            this.coachProgramID = Helper.getElementIntValue(documentElement, "coachProgramID");
                            this.maxPower = Helper.getElementIntValue(documentElement, "maxPower");
                            this.hrcPower = Helper.getElementIntValue(documentElement, "hrcPower");
                            this.warmUpPower = Helper.getElementIntValue(documentElement, "warmUpPower");
                            this.warmUpTime = Helper.getElementIntValue(documentElement, "warmUpTime");
                            elementValue = Helper.getElementValue(documentElement, "energyUnit", false);
                            // Anything other than the exact text calories sets 0, including
                            // different casing.
                            if (elementValue == "calories")
                            {
                                this.useCalories = 1;
                            }
                            else
                            {
                                this.useCalories = 0;
                            }
                            elementValue = Helper.getElementValue(documentElement, "energyDisplayMode", false);
                            // Only the exact text physical gives 0. Every other text, including
                            // realistic, gives 1.
                            if (elementValue == "physical")
                            {
                                this.energyDisplayMode = 0;
                            }
                            else
                            {
                                this.energyDisplayMode = 1;
                            }
                            this.maxPulseAlarm = Helper.getElementIntValue(documentElement, "maxPulseAlarm");
                            this.energyUsage = Helper.getElementIntValue(documentElement, "energyUsage");
                            this.trainTime = Helper.getElementIntValue(documentElement, "trainTime");
                            this.distance = Helper.getElementIntValue(documentElement, "distance");
                            this.maxPulse = Helper.getElementIntValue(documentElement, "maxPulse");
                            this.pulseMonitoring = Helper.getElementIntValue(documentElement, "pulseMonitoring");
                            this.targetPulseMode = Helper.getElementIntValue(documentElement, "targetPulseMode");
                            // The file element is named targetPulseManualPercent, while the card
                            // format uses the field name targetPulseManPercent.
                            this.targetPulseManPercent = Helper.getElementIntValue(documentElement, "targetPulseManualPercent");
                            this.targetPulse = Helper.getElementIntValue(documentElement, "targetPulse");
                            // The stats record carries twelve values; the totalSPMCount element
                            // fills TotalSPM_count. The record is rebuilt only when the root is
                            // user.
                            XmlElement statsElement = Helper.getElement(documentElement, "stats", false);
                            this.stats.Clear();
                            Statistic item = new Statistic
                            {
                                TotalRPM = Helper.getElementIntValue(statsElement, "totalRPM"),
                                TotalPower = Helper.getElementIntValue(statsElement, "totalPower"),
                                TotalPulse = Helper.getElementIntValue(statsElement, "totalPulse"),
                                TotalPulseCount = Helper.getElementIntValue(statsElement, "totalPulseCount"),
                                AverageRPM = Helper.getElementIntValue(statsElement, "averageRPM"),
                                AverageSpeed = Helper.getElementIntValue(statsElement, "averageSpeed"),
                                AveragePower = Helper.getElementIntValue(statsElement, "averagePower"),
                                AveragePulse = Helper.getElementIntValue(statsElement, "averagePulse"),
                                Odometer = Helper.getElementIntValue(statsElement, "odometer"),
                                TotalTime = Helper.getElementIntValue(statsElement, "totalTime"),
                                TotalSPM = Helper.getElementIntValue(statsElement, "totalSPM"),
                                TotalSPM_count = Helper.getElementIntValue(statsElement, "totalSPMCount")
                            };
                            this.stats.Add(item);
                        }
                        // The program list is rebuilt from nine fixed ids: 0x80 to 0x85 (130 is
                        // 0x82) and 0xa0 to 0xa2. loadProgram catches its own errors, so all nine
                        // entries are added even when files are missing. Those entries are simply
                        // invalid.
                        this.programs.Clear();
                        program = this.loadProgram(0x80);
                        this.programs.Add(program);
                        program = this.loadProgram(0x81);
                        this.programs.Add(program);
                        program = this.loadProgram(130);
                        this.programs.Add(program);
                        program = this.loadProgram(0x83);
                        this.programs.Add(program);
                        program = this.loadProgram(0x84);
                        this.programs.Add(program);
                        program = this.loadProgram(0x85);
                        this.programs.Add(program);
                        program = this.loadProgram(0xa0);
                        this.programs.Add(program);
                        program = this.loadProgram(0xa1);
                        this.programs.Add(program);
                        program = this.loadProgram(0xa2);
                        this.programs.Add(program);
                        break;
                    }
                }
                // Reached for every dataSource once no exception has occurred, including dsStick,
                // which has no case above.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the profile to filename in the current dataSource's format and returns false if
        /// anything throws. A throw after a document has been saved leaves that file written even
        /// though false is returned. dsStick falls to default and returns true without writing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool saveToFile(string filename)
        {
            XmlDocument xdoc;
            try
            {
                switch (this.dataSource)
                {
                    case DataSourceEnum.dsCard:
                    {
                        xdoc = new XmlDocument();
                        FileInfo file = new FileInfo(filename);
                        // An existing userprofile file is updated in place, so elements this class
                        // does not know about are kept. When the file is missing or has another
                        // root, the code after this if writes a fresh document over it.
                        if (file.Exists)
                        {
                            xdoc.Load(filename);
                            if (xdoc.DocumentElement.Name == "userprofile")
                            {
                                XmlElement target = xdoc.DocumentElement;
                                // Each setElementValue names the element it should follow, so a
                                // missing element is inserted in the order a fresh document would
                                // use. fitnessLevel has an empty anchor, so when missing it is
                                // appended at the end.
                                this.setElementValue(xdoc, target, "fitnessLevel", this.fitnessLevel.ToString(), "");
                                this.setElementValue(xdoc, target, "defaultProgram", this.defaultProgram.ToString(), "fitnessLevel");
                                this.setElementValue(xdoc, target, "fitnessTestPulseResult", this.fitnessTestPulseResult.ToString(), "defaultProgram");
                                this.setElementValue(xdoc, target, "coachChainPosition", this.coachChainPosition.ToString(), "fitnessTestPulseResult");
                                this.setElementValue(xdoc, target, "size", this.size.ToString(), "coachChainPosition");
                                this.setElementValue(xdoc, target, "fitnessTestEncumbranceResult", this.fitnessTestEncumbranceResult.ToString(), "size");
                                this.setElementValue(xdoc, target, "weight", this.weight.ToString(), "fitnessTestEncumbranceResult");
                                this.setElementValue(xdoc, target, "idlePulse", this.idlePulse.ToString(), "weight");
                                // With no test date, the element is removed and an empty one is
                                // put back after idlePulse. The card loader skips empty text, so
                                // the date stays null on reload.
                                if (this.fitnessTestDate.HasValue)
                                {
                                    this.setElementValue(xdoc, target, "fitnessTestDate", this.fitnessTestDate.Value.ToString("yyyy-MM-dd"), "idlePulse");
                                }
                                else
                                {
                                    this.removeElement(target, "fitnessTestDate");
                                    XmlNodeList elementsByTagName = target.GetElementsByTagName("idlePulse");
                                    if (elementsByTagName.Count > 0)
                                    {
                                        target.InsertAfter(xdoc.CreateElement("fitnessTestDate"), elementsByTagName[0]);
                                    }
                                    else
                                    {
                                        target.AppendChild(xdoc.CreateElement("fitnessTestDate"));
                                    }
                                }
                                this.setElementValue(xdoc, target, "fitnessTestPowerResult", this.fitnessTestPowerResult.ToString(), "fitnessTestDate");
                                // birthdate follows the same rule, with an empty element placed
                                // after fitnessTestPowerResult when there is no value.
                                if (this.birthdate.HasValue)
                                {
                                    this.setElementValue(xdoc, target, "birthdate", this.birthdate.Value.ToString("yyyy-MM-dd"), "fitnessTestPowerResult");
                                }
                                else
                                {
                                    this.removeElement(target, "birthdate");
                                    XmlNodeList anchors = target.GetElementsByTagName("fitnessTestPowerResult");
                                    if (anchors.Count > 0)
                                    {
                                        target.InsertAfter(xdoc.CreateElement("birthdate"), anchors[0]);
                                    }
                                    else
                                    {
                                        target.AppendChild(xdoc.CreateElement("birthdate"));
                                    }
                                }
                                this.setElementValue(xdoc, target, "coachProgramID", this.coachProgramID.ToString(), "birthdate");
                                // A null name empties any existing name element through
                                // setElementValue's RemoveAll branch, or adds an empty one.
                                this.setElementValue(xdoc, target, "name", this.name, "coachProgramID");
                                this.setElementValue(xdoc, target, "sex", this.sex.ToString(), "name");
                                this.setElementValue(xdoc, target, "coachRandomSeed", this.coachRandomSeed.ToString(), "sex");
                                this.setElementValue(xdoc, target, "energyUsage", this.energyUsage.ToString(), "coachRandomSeed");
                                this.setElementValue(xdoc, target, "hrcPower", this.hrcPower.ToString(), "energyUsage");
                                this.setElementValue(xdoc, target, "targetPulseMode", this.targetPulseMode.ToString(), "hrcPower");
                                this.setElementValue(xdoc, target, "warmUpPower", this.warmUpPower.ToString(), "targetPulseMode");
                                this.setElementValue(xdoc, target, "historyRecordInterval", this.historyRecordInterval.ToString(), "warmUpPower");
                                this.setElementValue(xdoc, target, "useCalories", this.useCalories.ToString(), "historyRecordInterval");
                                this.setElementValue(xdoc, target, "maxPulse", this.maxPulse.ToString(), "useCalories");
                                this.setElementValue(xdoc, target, "targetPulse", this.targetPulse.ToString(), "maxPulse");
                                this.setElementValue(xdoc, target, "transmission", this.transmission.ToString(), "targetPulse");
                                this.setElementValue(xdoc, target, "warmUpTime", this.warmUpTime.ToString(), "transmission");
                                this.setElementValue(xdoc, target, "maxPulseAlarm", this.maxPulseAlarm.ToString(), "warmUpTime");
                                this.setElementValue(xdoc, target, "targetPulseManPercent", this.targetPulseManPercent.ToString(), "maxPulseAlarm");
                                this.setElementValue(xdoc, target, "maxPower", this.maxPower.ToString(), "targetPulseManPercent");
                                this.setElementValue(xdoc, target, "distance", this.distance.ToString(), "maxPower");
                                this.setElementValue(xdoc, target, "coachScaleFactor", this.coachScaleFactor.ToString(), "distance");
                                this.setElementValue(xdoc, target, "trainTime", this.trainTime.ToString(), "coachScaleFactor");
                                this.setElementValue(xdoc, target, "pulseMonitoring", this.pulseMonitoring.ToString(), "trainTime");
                                this.setElementValue(xdoc, target, "energyDisplayMode", this.energyDisplayMode.ToString(), "pulseMonitoring");
                                // Only stats[0] is written. With an empty list, any stats element
                                // already in the file is left as it is.
                                if (this.stats.Count > 0)
                                {
                                    XmlElement statsElement;
                                    // GetElementsByTagName searches all descendants, so the first
                                    // stats element anywhere under the root is the one updated.
                                    XmlNodeList matches = target.GetElementsByTagName("stats");
                                    if (matches.Count > 0)
                                    {
                                        statsElement = (XmlElement)matches[0];
                                        this.setElementValue(xdoc, statsElement, "totalRPM", this.stats[0].TotalRPM.ToString(), "");
                                        this.setElementValue(xdoc, statsElement, "totalSpeed", this.stats[0].TotalSpeed.ToString(), "totalRPM");
                                        this.setElementValue(xdoc, statsElement, "totalPulse", this.stats[0].TotalPulse.ToString(), "totalSpeed");
                                        this.setElementValue(xdoc, statsElement, "totalPower", this.stats[0].TotalPower.ToString(), "totalPulse");
                                        this.setElementValue(xdoc, statsElement, "totalPulseCount", this.stats[0].TotalPulseCount.ToString(), "totalPower");
                                        this.setElementValue(xdoc, statsElement, "totalDistance", this.stats[0].TotalDistance.ToString(), "totalPulseCount");
                                        this.setElementValue(xdoc, statsElement, "totalTime", this.stats[0].TotalTime.ToString(), "totalDistance");
                                    }
                                    else
                                    {
                                        statsElement = xdoc.CreateElement("stats");
                                        this.addElement(xdoc, statsElement, "totalRPM", this.stats[0].TotalRPM.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalSpeed", this.stats[0].TotalSpeed.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalPulse", this.stats[0].TotalPulse.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalPower", this.stats[0].TotalPower.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalPulseCount", this.stats[0].TotalPulseCount.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalDistance", this.stats[0].TotalDistance.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalTime", this.stats[0].TotalTime.ToString(), "");
                                        // A new stats block goes after energyDisplayMode, which
                                        // was written just above, so the fallback append is
                                        // reached only if that element could not be found.
                                        matches = target.GetElementsByTagName("energyDisplayMode");
                                        if (matches.Count > 0)
                                        {
                                            target.InsertAfter(statsElement, matches[0]);
                                        }
                                        else
                                        {
                                            target.AppendChild(statsElement);
                                        }
                                    }
                                }
                                // Each program is matched to an existing program element by
                                // comparing the id attribute text with ID.ToString(). A program
                                // element without an id attribute makes the lookup throw, and the
                                // save returns false.
                                XmlNodeList programNodes = target.GetElementsByTagName("program");
                                for (int i = 0; i < this.programs.Count; i++)
                                {
                                    XmlElement programElement = null;
                                    for (int j = 0; j < programNodes.Count; j++)
                                    {
                                        XmlElement existing = (XmlElement)programNodes[j];
                                        if (existing.Attributes["id"].Value == this.programs[i].ID.ToString())
                                        {
                                            programElement = existing;
                                            break;
                                        }
                                    }
                                    if (programElement == null)
                                    {
                                        // An unmatched program gets a new element at the end of
                                        // the root with exactly 120 stages, so its Stages list
                                        // must hold at least 120 entries.
                                        programElement = xdoc.CreateElement("program");
                                        XmlAttribute idAttribute = xdoc.CreateAttribute("id");
                                        idAttribute.Value = this.programs[i].ID.ToString();
                                        programElement.Attributes.Append(idAttribute);
                                        this.addElement(xdoc, programElement, "scaledStages", this.programs[i].ScaledStages.ToString(), "");
                                        this.addElement(xdoc, programElement, "warmUpStages", this.programs[i].WarmUpStages.ToString(), "");
                                        this.addElement(xdoc, programElement, "coolDownStages", this.programs[i].CoolDownStages.ToString(), "");
                                        for (int k = 0; k < 120; k++)
                                        {
                                            XmlElement stageElement = xdoc.CreateElement("stage");
                                            XmlAttribute indexAttribute = xdoc.CreateAttribute("index");
                                            // Card stage indices start at 0, unlike the indices
                                            // starting at 1 that saveProgram writes.
                                            indexAttribute.Value = k.ToString();
                                            stageElement.Attributes.Append(indexAttribute);
                                            Stage stage = this.programs[i].Stages[k];
                                            this.addElement(xdoc, stageElement, "level", stage.Level.ToString(), "");
                                            stage = this.programs[i].Stages[k];
                                            this.addElement(xdoc, stageElement, "elevation", stage.Elevation.ToString(), "");
                                            programElement.AppendChild(stageElement);
                                        }
                                        target.AppendChild(programElement);
                                    }
                                    else
                                    {
                                        // id is an attribute, not an element, so the anchor lookup
                                        // finds nothing, and a missing scaledStages is appended at
                                        // the end. coolDownStages names itself as anchor, so when
                                        // missing it is also appended.
                                        this.setElementValue(xdoc, programElement, "scaledStages", this.programs[i].ScaledStages.ToString(), "id");
                                        this.setElementValue(xdoc, programElement, "warmUpStages", this.programs[i].WarmUpStages.ToString(), "scaledStages");
                                        this.setElementValue(xdoc, programElement, "coolDownStages", this.programs[i].CoolDownStages.ToString(), "coolDownStages");
                                        // All stage elements are removed and rewritten. The list
                                        // returned by GetElementsByTagName shrinks as nodes are
                                        // removed, so it is walked from the last index down.
                                        XmlNodeList stageNodes = programElement.GetElementsByTagName("stage");
                                        int nodeIndex = stageNodes.Count - 1;
                                        while (nodeIndex >= 0)
                                        {
                                            programElement.RemoveChild(stageNodes[nodeIndex]);
                                            nodeIndex--;
                                        }
                                        // This rewrite always emits 120 stages. A program padded
                                        // to 121 entries therefore loses its last one here, while
                                        // the fresh-document path below writes every entry.
                                        for (int k = 0; k < 120; k++)
                                        {
                                            XmlElement stageElement = xdoc.CreateElement("stage");
                                            XmlAttribute indexAttribute = xdoc.CreateAttribute("index");
                                            indexAttribute.Value = k.ToString();
                                            stageElement.Attributes.Append(indexAttribute);
                                            Stage stage = this.programs[i].Stages[k];
                                            this.addElement(xdoc, stageElement, "level", stage.Level.ToString(), "");
                                            stage = this.programs[i].Stages[k];
                                            this.addElement(xdoc, stageElement, "elevation", stage.Elevation.ToString(), "");
                                            programElement.AppendChild(stageElement);
                                        }
                                    }
                                }
                                // break leaves the switch after the in-place save. The
                                // fresh-document code runs only when the file is missing or has
                                // another root.
                                xdoc.Save(filename);
                                break;
                            }
                        }
                        xdoc = new XmlDocument();
                        // The fresh document starts with an XML declaration. Elements are appended
                        // in the order given, and null dates become empty elements.
                        xdoc.AppendChild(xdoc.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\""));
                        XmlElement newChild = xdoc.CreateElement("userprofile");
                        this.addElement(xdoc, newChild, "fitnessLevel", this.fitnessLevel.ToString(), "");
                        this.addElement(xdoc, newChild, "defaultProgram", this.defaultProgram.ToString(), "");
                        this.addElement(xdoc, newChild, "fitnessTestPulseResult", this.fitnessTestPulseResult.ToString(), "");
                        this.addElement(xdoc, newChild, "coachChainPosition", this.coachChainPosition.ToString(), "");
                        this.addElement(xdoc, newChild, "size", this.size.ToString(), "");
                        this.addElement(xdoc, newChild, "fitnessTestEncumbranceResult", this.fitnessTestEncumbranceResult.ToString(), "");
                        this.addElement(xdoc, newChild, "weight", this.weight.ToString(), "");
                        this.addElement(xdoc, newChild, "idlePulse", this.idlePulse.ToString(), "");
                        if (this.fitnessTestDate.HasValue)
                        {
                            this.addElement(xdoc, newChild, "fitnessTestDate", this.fitnessTestDate.Value.ToString("yyyy-MM-dd"), "");
                        }
                        else
                        {
                            newChild.AppendChild(xdoc.CreateElement("fitnessTestDate"));
                        }
                        this.addElement(xdoc, newChild, "fitnessTestPowerResult", this.fitnessTestPowerResult.ToString(), "");
                        if (this.birthdate.HasValue)
                        {
                            this.addElement(xdoc, newChild, "birthdate", this.birthdate.Value.ToString("yyyy-MM-dd"), "");
                        }
                        else
                        {
                            newChild.AppendChild(xdoc.CreateElement("birthdate"));
                        }
                        this.addElement(xdoc, newChild, "coachProgramID", this.coachProgramID.ToString(), "");
                        // A null name still gives an empty name element, because addElement sets
                        // InnerText only for values that are not null.
                        this.addElement(xdoc, newChild, "name", this.name, "");
                        this.addElement(xdoc, newChild, "sex", this.sex.ToString(), "");
                        this.addElement(xdoc, newChild, "coachRandomSeed", this.coachRandomSeed.ToString(), "");
                        this.addElement(xdoc, newChild, "energyUsage", this.energyUsage.ToString(), "");
                        this.addElement(xdoc, newChild, "hrcPower", this.hrcPower.ToString(), "");
                        this.addElement(xdoc, newChild, "targetPulseMode", this.targetPulseMode.ToString(), "");
                        this.addElement(xdoc, newChild, "warmUpPower", this.warmUpPower.ToString(), "");
                        this.addElement(xdoc, newChild, "historyRecordInterval", this.historyRecordInterval.ToString(), "");
                        this.addElement(xdoc, newChild, "useCalories", this.useCalories.ToString(), "");
                        this.addElement(xdoc, newChild, "maxPulse", this.maxPulse.ToString(), "");
                        this.addElement(xdoc, newChild, "targetPulse", this.targetPulse.ToString(), "");
                        this.addElement(xdoc, newChild, "transmission", this.transmission.ToString(), "");
                        this.addElement(xdoc, newChild, "warmUpTime", this.warmUpTime.ToString(), "");
                        this.addElement(xdoc, newChild, "maxPulseAlarm", this.maxPulseAlarm.ToString(), "");
                        this.addElement(xdoc, newChild, "targetPulseManPercent", this.targetPulseManPercent.ToString(), "");
                        this.addElement(xdoc, newChild, "maxPower", this.maxPower.ToString(), "");
                        this.addElement(xdoc, newChild, "distance", this.distance.ToString(), "");
                        this.addElement(xdoc, newChild, "coachScaleFactor", this.coachScaleFactor.ToString(), "");
                        this.addElement(xdoc, newChild, "trainTime", this.trainTime.ToString(), "");
                        this.addElement(xdoc, newChild, "pulseMonitoring", this.pulseMonitoring.ToString(), "");
                        this.addElement(xdoc, newChild, "energyDisplayMode", this.energyDisplayMode.ToString(), "");
                        if (this.stats.Count > 0)
                        {
                            XmlElement statsElement = xdoc.CreateElement("stats");
                            this.addElement(xdoc, statsElement, "totalRPM", this.stats[0].TotalRPM.ToString(), "");
                            this.addElement(xdoc, statsElement, "totalSpeed", this.stats[0].TotalSpeed.ToString(), "");
                            this.addElement(xdoc, statsElement, "totalPulse", this.stats[0].TotalPulse.ToString(), "");
                            this.addElement(xdoc, statsElement, "totalPower", this.stats[0].TotalPower.ToString(), "");
                            this.addElement(xdoc, statsElement, "totalPulseCount", this.stats[0].TotalPulseCount.ToString(), "");
                            this.addElement(xdoc, statsElement, "totalDistance", this.stats[0].TotalDistance.ToString(), "");
                            this.addElement(xdoc, statsElement, "totalTime", this.stats[0].TotalTime.ToString(), "");
                            newChild.AppendChild(statsElement);
                        }
                        for (int i = 0; i < this.programs.Count; i++)
                        {
                            XmlElement programElement = xdoc.CreateElement("program");
                            XmlAttribute idAttribute = xdoc.CreateAttribute("id");
                            idAttribute.Value = this.programs[i].ID.ToString();
                            programElement.Attributes.Append(idAttribute);
                            this.addElement(xdoc, programElement, "scaledStages", this.programs[i].ScaledStages.ToString(), "");
                            this.addElement(xdoc, programElement, "warmUpStages", this.programs[i].WarmUpStages.ToString(), "");
                            this.addElement(xdoc, programElement, "coolDownStages", this.programs[i].CoolDownStages.ToString(), "");
                            // Every stage in the list is written here, so a program loaded with
                            // 121 entries is saved with 121.
                            for (int k = 0; k < this.programs[i].Stages.Count; k++)
                            {
                                XmlElement stageElement = xdoc.CreateElement("stage");
                                XmlAttribute indexAttribute = xdoc.CreateAttribute("index");
                                indexAttribute.Value = k.ToString();
                                stageElement.Attributes.Append(indexAttribute);
                                this.addElement(xdoc, stageElement, "level", this.programs[i].Stages[k].Level.ToString(), "");
                                this.addElement(xdoc, stageElement, "elevation", this.programs[i].Stages[k].Elevation.ToString(), "");
                                programElement.AppendChild(stageElement);
                            }
                            newChild.AppendChild(programElement);
                        }
                        // The root is attached only after all its children are built, and Save
                        // then overwrites filename.
                        xdoc.AppendChild(newChild);
                        xdoc.Save(filename);
                        break;
                    }
                    case DataSourceEnum.dsStickV2:
                    {
                        xdoc = new XmlDocument();
                        FileInfo file = new FileInfo(filename);
                        // The V2 branch writes only when filename already exists. For a missing
                        // file nothing is written, no program files are saved, and the method
                        // still returns true.
                        if (file.Exists)
                        {
                            xdoc.Load(filename);
                            // A user root is updated in place. Any other root is replaced by the
                            // fresh document built in the else branch.
                            if (xdoc.DocumentElement.Name == "user")
                            {
                                string sexText;
                                XmlElement userElement = xdoc.DocumentElement;
                                this.setElementValue(xdoc, userElement, "name", this.name, "");
                                sexText = "";
                                int sexCode = this.sex;
                                // A sex value outside 0 to 2 leaves sexText empty, so the element
                                // is written with empty text.
                                switch (sexCode)
                                {
                                    case 0:
                                        sexText = "off";
                                        break;

                                    case 1:
                                        sexText = "male";
                                        break;

                                    case 2:
                                        sexText = "female";
                                        break;
                                }
                                this.setElementValue(xdoc, userElement, "sex", sexText, "name");
                                this.setElementValue(xdoc, userElement, "size", this.size.ToString(), "sex");
                                this.setElementValue(xdoc, userElement, "weight", this.weight.ToString(), "size");
                                this.setElementValue(xdoc, userElement, "fitnessLevel", this.fitnessLevel.ToString(), "weight");
                                this.setElementValue(xdoc, userElement, "idlePulse", this.idlePulse.ToString(), "fitnessLevel");
                                if (!this.birthdate.HasValue)
                                {
                                    this.setElementValue(xdoc, userElement, "birthdate", "off", "idlePulse");
                                }
                                else
                                {
                                    this.setElementValue(xdoc, userElement, "birthdate", this.birthdate.Value.ToString("yyyy-MM-dd"), "idlePulse");
                                }
                                if (!this.fitnessTestDate.HasValue)
                                {
                                    // With no test date, the text 2000-0-0 is written. On reload
                                    // Convert.ToDateTime rejects month 0, so the date stays unset.
                                    this.setElementValue(xdoc, userElement, "fitnessTestDate", "2000-0-0", "birthdate");
                                }
                                else
                                {
                                    this.setElementValue(xdoc, userElement, "fitnessTestDate", this.fitnessTestDate.Value.ToString("yyyy-MM-dd"), "birthdate");
                                }
                                this.setElementValue(xdoc, userElement, "fitnessTestEncumbranceResult", this.fitnessTestEncumbranceResult.ToString(), "fitnessTestDate");
                                this.setElementValue(xdoc, userElement, "fitnessTestPowerResult", this.fitnessTestPowerResult.ToString(), "fitnessTestEncumbranceResult");
                                this.setElementValue(xdoc, userElement, "fitnessTestPulseResult", this.fitnessTestPulseResult.ToString(), "fitnessTestPowerResult");
                                this.setElementValue(xdoc, userElement, "coachScaleFactor", this.coachScaleFactor.ToString(), "fitnessTestPulseResult");
                                this.setElementValue(xdoc, userElement, "coachRandomSeed", this.coachRandomSeed.ToString(), "coachScaleFactor");
                                this.setElementValue(xdoc, userElement, "coachChainPosition", this.coachChainPosition.ToString(), "coachRandomSeed");
                                this.setElementValue(xdoc, userElement, "coachProgramID", this.coachProgramID.ToString(), "coachChainPosition");
                                this.setElementValue(xdoc, userElement, "maxPower", this.maxPower.ToString(), "coachProgramID");
                                this.setElementValue(xdoc, userElement, "hrcPower", this.hrcPower.ToString(), "maxPower");
                                this.setElementValue(xdoc, userElement, "warmUpPower", this.warmUpPower.ToString(), "hrcPower");
                                this.setElementValue(xdoc, userElement, "warmUpTime", this.warmUpTime.ToString(), "warmUpPower");
                                if (this.useCalories != 0)
                                {
                                    this.setElementValue(xdoc, userElement, "energyUnit", "calories", "warmUpTime");
                                }
                                else
                                {
                                    this.setElementValue(xdoc, userElement, "energyUnit", "joule", "warmUpTime");
                                }
                                if (this.energyDisplayMode == 0)
                                {
                                    this.setElementValue(xdoc, userElement, "energyDisplayMode", "physical", "energyUnit");
                                }
                                else
                                {
                                    this.setElementValue(xdoc, userElement, "energyDisplayMode", "realistic", "energyUnit");
                                }
                                this.setElementValue(xdoc, userElement, "maxPulseAlarm", this.maxPulseAlarm.ToString(), "energyDisplayMode");
                                // energyUsage is anchored after stats, so when it has to be added
                                // it lands right after the stats block.
                                this.setElementValue(xdoc, userElement, "energyUsage", this.energyUsage.ToString(), "stats");
                                this.setElementValue(xdoc, userElement, "trainTime", this.trainTime.ToString(), "energyUsage");
                                this.setElementValue(xdoc, userElement, "distance", this.distance.ToString(), "trainTime");
                                this.setElementValue(xdoc, userElement, "maxPulse", this.maxPulse.ToString(), "distance");
                                this.setElementValue(xdoc, userElement, "pulseMonitoring", this.pulseMonitoring.ToString(), "maxPulse");
                                this.setElementValue(xdoc, userElement, "targetPulseMode", this.targetPulseMode.ToString(), "pulseMonitoring");
                                this.setElementValue(xdoc, userElement, "targetPulseManualPercent", this.targetPulseManPercent.ToString(), "targetPulseMode");
                                this.setElementValue(xdoc, userElement, "targetPulse", this.targetPulse.ToString(), "targetPulseManualPercent");
                                // Existing stats are updated in place. A new stats block goes
                                // after defaultProgram, or at the end of the root when there is
                                // none.
                                if (this.stats.Count > 0)
                                {
                                    XmlElement statsElement;
                                    XmlNodeList elementsByTagName = userElement.GetElementsByTagName("stats");
                                    if (elementsByTagName.Count > 0)
                                    {
                                        statsElement = (XmlElement)elementsByTagName[0];
                                        this.setElementValue(xdoc, statsElement, "totalRPM", this.stats[0].TotalRPM.ToString(), "");
                                        this.setElementValue(xdoc, statsElement, "totalPower", this.stats[0].TotalPower.ToString(), "totalRPM");
                                        this.setElementValue(xdoc, statsElement, "totalPulse", this.stats[0].TotalPulse.ToString(), "totalPower");
                                        this.setElementValue(xdoc, statsElement, "totalPulseCount", this.stats[0].TotalPulseCount.ToString(), "totalPulse");
                                        this.setElementValue(xdoc, statsElement, "averageRPM", this.stats[0].AverageRPM.ToString(), "totalPulseCount");
                                        this.setElementValue(xdoc, statsElement, "averageSpeed", this.stats[0].AverageSpeed.ToString(), "averageRPM");
                                        this.setElementValue(xdoc, statsElement, "averagePower", this.stats[0].AveragePower.ToString(), "averageSpeed");
                                        this.setElementValue(xdoc, statsElement, "averagePulse", this.stats[0].AveragePulse.ToString(), "averagePower");
                                        this.setElementValue(xdoc, statsElement, "odometer", this.stats[0].Odometer.ToString(), "averagePulse");
                                        this.setElementValue(xdoc, statsElement, "totalTime", this.stats[0].TotalTime.ToString(), "odometer");
                                        this.setElementValue(xdoc, statsElement, "totalSPM", this.stats[0].TotalSPM.ToString(), "totalTime");
                                        this.setElementValue(xdoc, statsElement, "totalSPMCount", this.stats[0].TotalSPM_count.ToString(), "totalSPM");
                                    }
                                    else
                                    {
                                        statsElement = xdoc.CreateElement("stats");
                                        this.addElement(xdoc, statsElement, "totalRPM", this.stats[0].TotalRPM.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalPower", this.stats[0].TotalPower.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalPulse", this.stats[0].TotalPulse.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalPulseCount", this.stats[0].TotalPulseCount.ToString(), "");
                                        this.addElement(xdoc, statsElement, "averageRPM", this.stats[0].AverageRPM.ToString(), "");
                                        this.addElement(xdoc, statsElement, "averageSpeed", this.stats[0].AverageSpeed.ToString(), "");
                                        this.addElement(xdoc, statsElement, "averagePower", this.stats[0].AveragePower.ToString(), "");
                                        this.addElement(xdoc, statsElement, "averagePulse", this.stats[0].AveragePulse.ToString(), "");
                                        this.addElement(xdoc, statsElement, "odometer", this.stats[0].Odometer.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalTime", this.stats[0].TotalTime.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalSPM", this.stats[0].TotalSPM.ToString(), "");
                                        this.addElement(xdoc, statsElement, "totalSPMCount", this.stats[0].TotalSPM_count.ToString(), "");
                                        elementsByTagName = userElement.GetElementsByTagName("defaultProgram");
                                        if (elementsByTagName.Count > 0)
                                        {
                                            userElement.InsertAfter(statsElement, elementsByTagName[0]);
                                        }
                                        else
                                        {
                                            userElement.AppendChild(statsElement);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A file with another root is replaced by a new user document
                                // without an XML declaration. It writes the current basic
                                // settings, but fixed values for test results, coach fields,
                                // transmissions, temperatureUnit, defaultProgram and every stats
                                // value.
                                xdoc = new XmlDocument();
                                XmlElement userElement = xdoc.CreateElement("user");
                                this.addElement(xdoc, userElement, "name", this.name, "");
                                // A sex value outside 0 to 2 matches no case, so no sex element is
                                // written at all.
                                switch (this.sex)
                                {
                                    case 0:
                                        this.addElement(xdoc, userElement, "sex", "off", "");
                                        break;

                                    case 1:
                                        this.addElement(xdoc, userElement, "sex", "male", "");
                                        break;

                                    case 2:
                                        this.addElement(xdoc, userElement, "sex", "female", "");
                                        break;
                                }
                                this.addElement(xdoc, userElement, "size", this.size.ToString(), "");
                                this.addElement(xdoc, userElement, "weight", this.weight.ToString(), "");
                                this.addElement(xdoc, userElement, "fitnessLevel", this.fitnessLevel.ToString(), "");
                                this.addElement(xdoc, userElement, "idlePulse", this.idlePulse.ToString(), "");
                                if (this.birthdate.HasValue)
                                {
                                    this.addElement(xdoc, userElement, "birthdate", this.birthdate.Value.ToString("yyyy-MM-dd"), "");
                                }
                                else
                                {
                                    // birthdate uses the text off when unset, which the V2 loader
                                    // treats as no date.
                                    this.addElement(xdoc, userElement, "birthdate", "off", "");
                                }
                                this.addElement(xdoc, userElement, "fitnessTestDate", "2000-0-0", "");
                                this.addElement(xdoc, userElement, "fitnessTestEncumbranceResult", "0", "");
                                this.addElement(xdoc, userElement, "fitnessTestPowerResult", "0", "");
                                this.addElement(xdoc, userElement, "fitnessTestPulseResult", "0", "");
                                this.addElement(xdoc, userElement, "coachScaleFactor", "0", "");
                                this.addElement(xdoc, userElement, "coachRandomSeed", "0", "");
                                this.addElement(xdoc, userElement, "coachChainPosition", "0", "");
                                this.addElement(xdoc, userElement, "coachProgramID", "0", "");
                                this.addElement(xdoc, userElement, "transmissionErgo", "0", "");
                                this.addElement(xdoc, userElement, "transmissionXtrainer", "0", "");
                                this.addElement(xdoc, userElement, "transmissionRacer", "0", "");
                                this.addElement(xdoc, userElement, "transmissionRower", "0", "");
                                this.addElement(xdoc, userElement, "maxPower", this.maxPower.ToString(), "");
                                this.addElement(xdoc, userElement, "hrcPower", this.hrcPower.ToString(), "");
                                this.addElement(xdoc, userElement, "warmUpPower", this.warmUpPower.ToString(), "");
                                this.addElement(xdoc, userElement, "warmUpTime", this.warmUpTime.ToString(), "");
                                this.addElement(xdoc, userElement, "temperatureUnit", "celsius", "");
                                if (this.useCalories != 0)
                                {
                                    this.addElement(xdoc, userElement, "energyUnit", "calories", "");
                                }
                                else
                                {
                                    this.addElement(xdoc, userElement, "energyUnit", "joule", "");
                                }
                                if (this.energyDisplayMode == 0)
                                {
                                    this.addElement(xdoc, userElement, "energyDisplayMode", "physical", "");
                                }
                                else
                                {
                                    this.addElement(xdoc, userElement, "energyDisplayMode", "realistic", "");
                                }
                                this.addElement(xdoc, userElement, "maxPulseAlarm", this.maxPulseAlarm.ToString(), "");
                                this.addElement(xdoc, userElement, "defaultProgram", "MP0", "");
                                XmlElement statsElement = xdoc.CreateElement("stats");
                                this.addElement(xdoc, statsElement, "totalRPM", "0", "");
                                this.addElement(xdoc, statsElement, "totalPower", "0", "");
                                this.addElement(xdoc, statsElement, "totalPulse", "0", "");
                                this.addElement(xdoc, statsElement, "totalPulseCount", "0", "");
                                this.addElement(xdoc, statsElement, "averageRPM", "0", "");
                                this.addElement(xdoc, statsElement, "averageSpeed", "0", "");
                                this.addElement(xdoc, statsElement, "averagePower", "0", "");
                                this.addElement(xdoc, statsElement, "averagePulse", "0", "");
                                this.addElement(xdoc, statsElement, "odometer", "0", "");
                                this.addElement(xdoc, statsElement, "totalTime", "0", "");
                                this.addElement(xdoc, statsElement, "totalSPM", "0", "");
                                this.addElement(xdoc, statsElement, "totalSPMCount", "0", "");
                                userElement.AppendChild(statsElement);
                                this.addElement(xdoc, userElement, "energyUsage", this.energyUsage.ToString(), "");
                                this.addElement(xdoc, userElement, "trainTime", this.trainTime.ToString(), "");
                                this.addElement(xdoc, userElement, "distance", this.distance.ToString(), "");
                                this.addElement(xdoc, userElement, "maxPulse", this.maxPulse.ToString(), "");
                                this.addElement(xdoc, userElement, "pulseMonitoring", this.pulseMonitoring.ToString(), "");
                                this.addElement(xdoc, userElement, "targetPulseMode", this.targetPulseMode.ToString(), "");
                                this.addElement(xdoc, userElement, "targetPulseManualPercent", this.targetPulseManPercent.ToString(), "");
                                this.addElement(xdoc, userElement, "targetPulse", this.targetPulse.ToString(), "");
                                xdoc.AppendChild(userElement);
                            }
                            // Program files are written only after the user document is saved.
                            // saveProgram skips invalid programs, and a throw there makes this
                            // method return false with the user document already written.
                            xdoc.Save(filename);
                            foreach (Program program in this.programs)
                            {
                                this.saveProgram(program);
                            }
                        }
                        break;
                    }
                    default:
                        break;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves to the file set by the constructor or ProfileFileName. For a card profile where
        /// that name was never set, FileInfo throws on null and the method returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool saveToFile()
        {
            return this.saveToFile(this.profileFilename);
        }

        /// <summary>
        /// Returns the first stored program whose ID and DeviceType both match. Otherwise it
        /// returns a default built by generateDefault, which is not added to programs, so repeated
        /// calls build a new default each time.
        /// </summary>
        public Program getProgram(int id, ProgramDeviceType devType)
        {
            for (int i = 0; i < programs.Count; i++)
            {
                Program program = programs[i];
                if (program.ID == id)
                {
                    Program idMatch = programs[i];
                    if (idMatch.DeviceType == devType)
                    {
                        return programs[i];
                    }
                }
            }
            return generateDefault(id, devType);
        }

        /// <summary>
        /// Replaces the first entry with the same ID and DeviceType, or appends p when none
        /// matches. Through this method, a given ID and type pair gains no second entry.
        /// </summary>
        public void setProgram(Program p)
        {
            for (int i = 0; i < this.programs.Count; i++)
            {
                Program program = this.programs[i];
                if (program.ID == p.ID)
                {
                    Program idMatch = this.programs[i];
                    if (idMatch.DeviceType == p.DeviceType)
                    {
                        this.programs[i] = p;
                        return;
                    }
                }
            }
            this.programs.Add(p);
        }

        /// <summary>
        /// Counts entries with Valid set. After a V2 load programs always holds nine entries, but
        /// missing or unreadable files make some of them invalid.
        /// </summary>
        public int programCount()
        {
            int validCount = 0;
            for (int i = 0; i < this.programs.Count; i++)
            {
                Program program = this.programs[i];
                if (program.Valid)
                {
                    validCount++;
                }
            }
            return validCount;
        }

        /// <summary>
        /// Lists each DeviceType once, in the order first seen. V2-loaded programs all contribute
        /// pdtNone.
        /// </summary>
        public List<ProgramDeviceType> getDeviceTypes()
        {
            List<ProgramDeviceType> deviceTypes = new List<ProgramDeviceType>();
            for (int i = 0; i < this.programs.Count; i++)
            {
                Program program = this.programs[i];
                if (!deviceTypes.Contains(program.DeviceType))
                {
                    Program entry = this.programs[i];
                    deviceTypes.Add(entry.DeviceType);
                }
            }
            return deviceTypes;
        }

        /// <summary>
        /// Creates an element called name with value as its text, and inserts it after the first
        /// descendant named after. It appends the element when after is empty or not found. A null
        /// value yields an empty element.
        /// </summary>
        private void addElement(XmlDocument xdoc, XmlElement target, string name, string value, string after)
        {
            XmlElement newChild = xdoc.CreateElement(name);
            if (value != null)
            {
                newChild.InnerText = value;
            }
            if (after != "")
            {
                XmlNodeList elementsByTagName = target.GetElementsByTagName(after);
                if (elementsByTagName.Count > 0)
                {
                    target.InsertAfter(newChild, elementsByTagName[0]);
                }
                else
                {
                    target.AppendChild(newChild);
                }
            }
            else
            {
                target.AppendChild(newChild);
            }
        }

        /// <summary>
        /// Two-argument form that always appends at the end of target.
        /// </summary>
        private void addElement(XmlDocument xdoc, XmlElement target, string name, string value)
        {
            this.addElement(xdoc, target, name, value, "");
        }

        /// <summary>
        /// Updates the first descendant named name, searching the whole subtree, or adds the
        /// element after the one named after when none exists. A null value calls RemoveAll, which
        /// clears that element's children and attributes.
        /// </summary>
        private void setElementValue(XmlDocument xdoc, XmlElement parent, string name, string value, string after)
        {
            XmlNodeList elementsByTagName = parent.GetElementsByTagName(name);
            if (elementsByTagName.Count > 0)
            {
                XmlElement element = (XmlElement)elementsByTagName[0];
                if (value == null)
                {
                    element.RemoveAll();
                }
                else
                {
                    ((XmlElement)elementsByTagName[0]).InnerText = value;
                }
            }
            else
            {
                this.addElement(xdoc, parent, name, value, after);
            }
        }

        /// <summary>
        /// Form without an anchor, so a missing element is appended at the end of parent.
        /// </summary>
        private void setElementValue(XmlDocument xdoc, XmlElement parent, string name, string value)
        {
            this.setElementValue(xdoc, parent, name, value, "");
        }

        /// <summary>
        /// Removes every descendant named name, walking the shrinking list backwards. RemoveChild
        /// requires each match to be a direct child of parent; a deeper match throws.
        /// </summary>
        private void removeElement(XmlElement parent, string name)
        {
            XmlNodeList elementsByTagName = parent.GetElementsByTagName(name);
            for (int i = elementsByTagName.Count - 1; i >= 0; i--)
            {
                parent.RemoveChild(elementsByTagName[i]);
            }
        }

        /// <summary>
        /// Changing the source later converts no stored values; it changes only how the scaled
        /// properties read and write them.
        /// </summary>
        public DataSourceEnum DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public string ProfileFileName
        {
            get { return profileFilename; }
            set { profileFilename = value; }
        }

        public int FitnessLevel
        {
            get { return fitnessLevel; }
            set { fitnessLevel = value; }
        }

        public int DefaultProgram
        {
            get { return defaultProgram; }
            set { defaultProgram = value; }
        }

        public int FitnessTestPulseResult
        {
            get { return fitnessTestPulseResult; }
            set { fitnessTestPulseResult = value; }
        }

        public int CoachChainPosition
        {
            get { return coachChainPosition; }
            set { coachChainPosition = value; }
        }

        /// <summary>
        /// For card and V2 sources the stored value is multiplied by 100 on read and
        /// integer-divided by 100 on write. Setting 17550 stores 175 and reads back 17500. For
        /// dsStick, values pass through unchanged.
        /// </summary>
        public int Size
        {
            get
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    return size * 100;
                }
                else
                {
                    return size;
                }
            }
            set
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    size = value / 100;
                }
                else
                {
                    size = value;
                }
            }
        }

        /// <summary>
        /// Bypasses the scaling and reads or writes the stored number directly, as the loaders and
        /// writers do.
        /// </summary>
        public int SizeRaw
        {
            get { return size; }
            set { size = value; }
        }

        public int FitnessTestEncumbranceResult
        {
            get { return fitnessTestEncumbranceResult; }
            set { fitnessTestEncumbranceResult = value; }
        }

        /// <summary>
        /// Same scaling by 100 as Size: setting 7099 stores 70 and reads back 7000.
        /// </summary>
        public int Weight
        {
            get
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    return weight * 100;
                }
                else
                {
                    return weight;
                }
            }
            set
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    weight = value / 100;
                }
                else
                {
                    weight = value;
                }
            }
        }

        public int WeightRaw
        {
            get { return weight; }
            set { weight = value; }
        }

        public int IdlePulse
        {
            get { return idlePulse; }
            set { idlePulse = value; }
        }

        public DateTime? FitnessTestDate
        {
            get { return fitnessTestDate; }
            set { fitnessTestDate = value; }
        }

        public int FitnessTestPowerResult
        {
            get { return fitnessTestPowerResult; }
            set { fitnessTestPowerResult = value; }
        }

        public DateTime? Birthdate
        {
            get { return birthdate; }
            set { birthdate = value; }
        }

        public int CoachProgramID
        {
            get { return coachProgramID; }
            set { coachProgramID = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Sex
        {
            get { return sex; }
            set { sex = value; }
        }

        public int CoachRandomSeed
        {
            get { return coachRandomSeed; }
            set { coachRandomSeed = value; }
        }

        /// <summary>
        /// Unscaled access to the stored energy value, matching what the files hold.
        /// </summary>
        public int EnergyUsageRaw
        {
            get
            {
                return energyUsage;
            }
            set
            {
                energyUsage = value;
            }
        }

        /// <summary>
        /// Scaled by 1000 for card and V2 sources: setting 2500 stores 2 and reads back 2000. A
        /// stored value above 2147483 overflows int on read.
        /// </summary>
        public int EnergyUsage
        {
            get
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    return energyUsage * 1000;
                }
                else
                {
                    return energyUsage;
                }
            }
            set
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    energyUsage = value / 1000;
                }
                else
                {
                    energyUsage = value;
                }
            }
        }

        public int HrcPower
        {
            get { return hrcPower; }
            set { hrcPower = value; }
        }

        public int TargetPulseMode
        {
            get { return targetPulseMode; }
            set { targetPulseMode = value; }
        }

        public int WarmUpPower
        {
            get { return warmUpPower; }
            set { warmUpPower = value; }
        }

        public int HistoryRecordInterval
        {
            get { return historyRecordInterval; }
            set { historyRecordInterval = value; }
        }

        public int UseCalories
        {
            get { return useCalories; }
            set { useCalories = value; }
        }

        public int MaxPulse
        {
            get { return maxPulse; }
            set { maxPulse = value; }
        }

        public int TargetPulse
        {
            get { return targetPulse; }
            set { targetPulse = value; }
        }

        public int Transmission
        {
            get { return transmission; }
            set { transmission = value; }
        }

        public int WarmUpTime
        {
            get { return warmUpTime; }
            set { warmUpTime = value; }
        }

        public int MaxPulseAlarm
        {
            get { return maxPulseAlarm; }
            set { maxPulseAlarm = value; }
        }

        public int TargetPulseManPercent
        {
            get { return targetPulseManPercent; }
            set { targetPulseManPercent = value; }
        }

        public int MaxPower
        {
            get { return maxPower; }
            set { maxPower = value; }
        }

        /// <summary>
        /// Scaled by 10 for card and V2 sources: setting 1234 stores 123 and reads back 1230.
        /// </summary>
        public int Distance
        {
            get
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    return distance * 10;
                }
                else
                {
                    return distance;
                }
            }
            set
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    distance = value / 10;
                }
                else
                {
                    distance = value;
                }
            }
        }

        /// <summary>
        /// Unscaled access to the stored distance.
        /// </summary>
        public int DistanceRaw
        {
            get { return distance; }
            set { distance = value; }
        }

        public int CoachScaleFactor
        {
            get { return coachScaleFactor; }
            set { coachScaleFactor = value; }
        }

        /// <summary>
        /// Scaled by 60 for card and V2 sources: setting 150 stores 2 and reads back 120, so
        /// anything under a full 60 is dropped on write.
        /// </summary>
        public int TrainTime
        {
            get
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    return trainTime * 60;
                }
                else
                {
                    return trainTime;
                }
            }
            set
            {
                if (dataSource == DataSourceEnum.dsCard || dataSource == DataSourceEnum.dsStickV2)
                {
                    trainTime = value / 60;
                }
                else
                {
                    trainTime = value;
                }
            }
        }

        /// <summary>
        /// Unscaled access to the stored training time.
        /// </summary>
        public int TrainTimeRaw
        {
            get { return trainTime; }
            set { trainTime = value; }
        }

        public int PulseMonitoring
        {
            get { return pulseMonitoring; }
            set { pulseMonitoring = value; }
        }

        public int EnergyDisplayMode
        {
            get { return energyDisplayMode; }
            set { energyDisplayMode = value; }
        }

        /// <summary>
        /// There is no setter, but the returned list is the live one, so callers can change its
        /// contents directly.
        /// </summary>
        public List<Statistic> Stats
        {
            get { return stats; }
        }

        /// <summary>
        /// The setter replaces the list itself, so the caller's list becomes the one that
        /// getProgram, setProgram, load and save all use.
        /// </summary>
        public List<Program> Programs
        {
            get { return programs; }
            set { programs = value; }
        }

        public int Strokes
        {
            get { return strokes; }
            set { strokes = value; }
        }

        public int SPM
        {
            get { return spm; }
            set { spm = value; }
        }

        public int SPMBeepMode
        {
            get { return spmBeepMode; }
            set { spmBeepMode = value; }
        }

        public int RowerPowerDisplayView
        {
            get { return rowerPowerDisplayView; }
            set { rowerPowerDisplayView = value; }
        }

        public List<string> Devices
        {
            get { return devices; }
        }

        /// <summary>
        /// Whole years since birthdate, or 0 when birthdate is unset. The year difference is
        /// reduced by one while this year's birthday is still ahead.
        /// </summary>
        public int Age
        {
            get
            {
                int age = 0;
                if (birthdate.HasValue)
                {
                    age = DateTime.Now.Year - birthdate.Value.Year;
                    // A 29th of February birthday is clamped to the 28th in a common year, so the
                    // DateTime constructor below does not throw, and the birthday counts as
                    // reached on the 28th.
                    int day = Math.Min(birthdate.Value.Day, DateTime.DaysInMonth(DateTime.Now.Year, birthdate.Value.Month));
                    DateTime time = new DateTime(DateTime.Now.Year, birthdate.Value.Month, day);
                    // Both dates carry no time of day, so span.Days is negative exactly when this
                    // year's birthday falls after today.
                    TimeSpan span = DateTime.Today - time;
                    if (span.Days < 0)
                    {
                        age--;
                    }
                }
                return age;
            }
        }
    }
}
