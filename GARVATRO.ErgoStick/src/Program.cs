/*
 * Builds fixed stage programs for a small set of integer ids and carries them in a mutable value
 * type. getDefaultZendaNixProgramm compares its argument against eight exact ids. On a match it
 * creates a fresh Program, fills in the id, a name string, the bike device type, the stage counts
 * and a new 120-entry Stage list, marks it valid and returns it by value. Any other id gets an
 * all-default Program whose list and name are null. IsHRC is the only member computed from other
 * state: it tests two bits of the id, so among the built-in programs it is true for 160, 161 and
 * 162 and false for 128 to 132.
 */
using System.Collections.Generic;

namespace ZendaNix.ErgoStick
{
    /// <summary>
    /// Being a struct, every assignment, parameter pass or return copies all fields. The Stage list
    /// is a reference, though, so copies share one list: adding or replacing a Stage through one
    /// copy shows up in the other. Setting a property on a copy, such as a local read out of a
    /// List&lt;Program&gt;, leaves the original element unchanged until the copy is written back.
    /// </summary>
    public struct Program
    {
        /// <summary>
        /// Program number that the factory matches on and the only input to IsHRC, so changing it
        /// through ID can flip that flag. The default value 0 matches none of the built-in
        /// branches.
        /// </summary>
        private int id;
        /// <summary>
        /// Set to ProgramDeviceType.pdtBike by every matched branch of the factory. The fallback
        /// Program keeps whatever enum value has the underlying value zero.
        /// </summary>
        private ProgramDeviceType devType;
        /// <summary>
        /// Set to 120 in each built-in program, equal there to totalStages and to the list length.
        /// Nothing in this struct derives any one of these from another, so they only agree because
        /// the factory writes matching literals.
        /// </summary>
        private int scaledStages;
        /// <summary>
        /// Zero in every built-in program, so with scaledStages at 120 the sum 120 + 0 + 0 equals
        /// totalStages in each of them.
        /// </summary>
        private int warmUpStages;
        /// <summary>
        /// Also zero in every built-in program. Like the other counts it is a stored number and is
        /// not computed from the Stage list.
        /// </summary>
        private int coolDownStages;
        /// <summary>
        /// Stored apart from stages.Count. Assigning a new list through Stages does not update it,
        /// so a caller who replaces the list must set TotalStages as well for the two to match.
        /// </summary>
        private int totalStages;
        /// <summary>
        /// Not assigned by getDefaultZendaNixProgramm, so every default program carries 0 here.
        /// </summary>
        private int offset;
        /// <summary>
        /// Null in a default Program. The factory gives each matched call its own newly allocated
        /// list of 120 entries, so editing the stages of one returned program never touches the
        /// result of another call.
        /// </summary>
        private List<Stage> stages;
        /// <summary>
        /// Name string fixed per id in the factory; the eight built-in names all differ. Null when
        /// the factory finds no matching id.
        /// </summary>
        private string filename;
        /// <summary>
        /// Defaults to false, so a Program counts as valid only where code sets it explicitly, as
        /// each matched branch of getDefaultZendaNixProgramm does.
        /// </summary>
        private bool valid;

        /// <summary>
        /// Plain read and write access to id with no range check, so any int, negatives included,
        /// is accepted and feeds straight into IsHRC.
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Exposes devType without validation. A C# enum field can hold any value of its underlying
        /// type, so values outside the named members can also be stored through the setter.
        /// </summary>
        public ProgramDeviceType DeviceType
        {
            get { return devType; }
            set { devType = value; }
        }

        /// <summary>
        /// Plain access to scaledStages. Writing it does not resize, trim or rescale the Stage
        /// list.
        /// </summary>
        public int ScaledStages
        {
            get { return scaledStages; }
            set { scaledStages = value; }
        }

        /// <summary>
        /// Plain access to warmUpStages. The setter accepts any int and checks it against neither
        /// totalStages nor the list.
        /// </summary>
        public int WarmUpStages
        {
            get { return warmUpStages; }
            set { warmUpStages = value; }
        }

        /// <summary>
        /// Plain access to coolDownStages. As with the warm-up count, negative or oversized values
        /// are stored unchanged.
        /// </summary>
        public int CoolDownStages
        {
            get { return coolDownStages; }
            set { coolDownStages = value; }
        }

        /// <summary>
        /// Returns the list reference itself rather than a copy, so callers can change a program's
        /// stages in place. On a default Program it returns null, and reading Count or indexing
        /// that result throws NullReferenceException.
        /// </summary>
        public List<Stage> Stages
        {
            get { return stages; }
            set { stages = value; }
        }

        /// <summary>
        /// Returns filename as stored, which is null on a Program produced by the unmatched-id
        /// fallback.
        /// </summary>
        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        /// <summary>
        /// Bitwise test on the id. 160 has the 128 and 32 bits set, and the result is true only
        /// when id has both. Traces: 161 &amp; 160 = 160, true; 131 &amp; 160 = 128, false; 0 &amp;
        /// 160 = 0, false. Ids outside the built-ins also pass when both bits are present, such as
        /// 176 or 224, and so does -1 because every bit is set. Since nothing is stored, the result
        /// follows any later change made through ID.
        /// </summary>
        public bool IsHRC
        {
            get { return (id & 160) == 160; }
        }

        /// <summary>
        /// The setter stores the number only; it neither checks nor changes Stages.Count.
        /// </summary>
        public int TotalStages
        {
            get { return totalStages; }
            set { totalStages = value; }
        }

        /// <summary>
        /// Plain access to offset. Nothing in this struct reads the value, so setting it has no
        /// effect on the other members.
        /// </summary>
        public int Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// Writable, so a caller can mark a default Program as valid even though its stage list is
        /// still null and its counts are zero.
        /// </summary>
        public bool Valid
        {
            get { return valid; }
            set { valid = value; }
        }

        /// <summary>
        /// Looks up a built-in program by exact id. Each matched branch starts from new Program(),
        /// assigns the fields, attaches a freshly allocated list and returns the struct by value,
        /// so every call yields independent data. Branch order does not change the result because
        /// the tested ids are all different. Unmatched ids such as 133 or 163 fall through to an
        /// all-default Program with Valid false. Callers detect a miss by checking Valid, since no
        /// exception is thrown.
        /// </summary>
        public static Program getDefaultZendaNixProgramm(int id)
        {
            // First of eight exact comparisons. The ids are tested out of numeric order (128, 131,
            // 129, 132, 130, 160, 162, 161), so a lookup for 161 runs all eight tests before it
            // matches, and any unmatched id also runs all eight.
            if (id== 128)
            {
                // The parameterless struct construction zeroes every field: ints become 0, bools
                // false and references null. The assignments below overwrite each of them except
                // offset.
                Program zendaNix = new Program();
                // The order of these assignments does not matter: the struct is a local, and
                // nothing can observe it until it is returned.
                zendaNix.valid = true;
                // Fixed name string for id 128; it differs from the names used by the other seven
                // branches.
                zendaNix.filename = "SB80";
                // Every built-in program, this one included, uses the bike device type.
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // Written from the literal, not the parameter; both are 128 here. IsHRC for this
                // program evaluates 128 & 160 = 128, so it is false.
                zendaNix.id = 128;
                // 120, the same as the number of Stage entries in the initializer below.
                zendaNix.scaledStages = 120;
                // Warm-up and cool-down counts are both zero, so scaledStages alone accounts for
                // all 120 stages.
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                // Matches the list length: the initializer below contains exactly 120 Stage
                // entries.
                zendaNix.totalStages = 120;
                // Collection initializer that adds 120 Stage values in order, each built with 0 as
                // its second argument. The first entries rise 12, 12, 14, 14, 16, 18, 20. Then
                // runs of 24, 22, 24 and 20 repeat, with seven 24s, six 22s and ten 20s per run.
                // The last three entries step down 20, 16, 14.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(12, 0),
                    new Stage(12, 0),
                    new Stage(14, 0),
                    new Stage(14, 0),
                    new Stage(16, 0),
                    new Stage(18, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(16, 0),
                    new Stage(14, 0)
                };
                // Returns a copy of the local struct; the list field in that copy still refers to
                // the list allocated just above.
                return zendaNix;
            }
            else if (id == 131)
            {
                // Branch for id 131. It is built the same way as the 128 branch, with its own id,
                // name and list instance.
                Program zendaNix = new Program();
                // Sets valid so that this result can be told apart from the fallback Program
                // returned for unknown ids.
                zendaNix.valid = true;
                // Name string for id 131, distinct from the other seven branches.
                zendaNix.filename = "SB83";
                // Bike device type, as in every built-in program.
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // 131 is 128 + 3, and 131 & 160 = 128, so IsHRC is false for this program.
                zendaNix.id = 131;
                // Stage counts mirror the 128 branch: 120 scaled, no warm-up or cool-down, 120
                // total.
                zendaNix.scaledStages = 120;
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                zendaNix.totalStages = 120;
                // A separate list instance of 120 entries. It starts 12, 12, 14 and ends 20, 16,
                // 14, like the list for 128, but edits to it never reach program 128's list.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(12, 0),
                    new Stage(12, 0),
                    new Stage(14, 0),
                    new Stage(14, 0),
                    new Stage(16, 0),
                    new Stage(18, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(16, 0),
                    new Stage(14, 0)
                };
                // Returns the filled struct by value; the caller receives its own copy of the
                // fields.
                return zendaNix;
            }
            else if (id == 129)
            {
                // Branch for id 129. The fields are assigned in the same order as for 128 and 131.
                Program zendaNix = new Program();
                // Marked valid like every matched branch.
                zendaNix.valid = true;
                // Name string for id 129.
                zendaNix.filename = "SB81";
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // 129 & 160 = 128, so IsHRC is false here as well.
                zendaNix.id = 129;
                // Counts are again 120, 0, 0 and 120, consistent with the 120 entries listed
                // below.
                zendaNix.scaledStages = 120;
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                zendaNix.totalStages = 120;
                // New list of 120 Stage entries with 0 as every second argument. It opens 12, 12,
                // 14, 14 and closes 20, 16, 14.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(12, 0),
                    new Stage(12, 0),
                    new Stage(14, 0),
                    new Stage(14, 0),
                    new Stage(16, 0),
                    new Stage(18, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(16, 0),
                    new Stage(14, 0)
                };
                // Ends the 129 branch; the later comparisons are not evaluated once this returns.
                return zendaNix;
            }
            else if (id == 132)
            {
                // Branch for id 132, the largest id among the programs for which IsHRC is false.
                Program zendaNix = new Program();
                // Valid set to true for this matched id.
                zendaNix.valid = true;
                // Name string for id 132.
                zendaNix.filename = "SB84";
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // 132 is 128 + 4, and 132 & 160 = 128, so IsHRC is false.
                zendaNix.id = 132;
                // 120 scaled stages, with zero warm-up and cool-down set just below and 120 total.
                zendaNix.scaledStages = 120;
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                zendaNix.totalStages = 120;
                // Fresh list of 120 entries, separate from every other branch's list, starting at
                // 12 and ending 20, 16, 14.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(12, 0),
                    new Stage(12, 0),
                    new Stage(14, 0),
                    new Stage(14, 0),
                    new Stage(16, 0),
                    new Stage(18, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(16, 0),
                    new Stage(14, 0)
                };
                // Returns the 132 program by value.
                return zendaNix;
            }
            else if (id == 130)
            {
                // Branch for id 130, tested after 132 in this chain.
                Program zendaNix = new Program();
                // Marked valid.
                zendaNix.valid = true;
                // Name string for id 130.
                zendaNix.filename = "SB82";
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // 130 & 160 = 128, so IsHRC is false; among these first five ids the 32 bit is
                // never set.
                zendaNix.id = 130;
                // Same stage counts as the other 128–132 branches.
                zendaNix.scaledStages = 120;
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                zendaNix.totalStages = 120;
                // Another independently allocated list of 120 entries with the 12-start, 20, 16,
                // 14 ending shape.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(12, 0),
                    new Stage(12, 0),
                    new Stage(14, 0),
                    new Stage(14, 0),
                    new Stage(16, 0),
                    new Stage(18, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(20, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(22, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(24, 0),
                    new Stage(20, 0),
                    new Stage(16, 0),
                    new Stage(14, 0)
                };
                // Returns the 130 program; ids from here on are only reached when none of 128 to
                // 132 matched.
                return zendaNix;
            }
            else if (id == 160)
            {
                // Branch for id 160, the first of three ids whose programs report IsHRC true.
                Program zendaNix = new Program();
                // Marked valid, like the lower-id programs.
                zendaNix.valid = true;
                // Name string for id 160.
                zendaNix.filename = "SBA0";
                // Still the bike device type. The IsHRC distinction comes only from the id bits,
                // not from devType.
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // 160 & 160 = 160, so IsHRC is true for this program.
                zendaNix.id = 160;
                // The counts are unchanged from the lower ids: 120 scaled, zero warm-up and
                // cool-down, 120 total.
                zendaNix.scaledStages = 120;
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                zendaNix.totalStages = 120;
                // 120 entries with a different value range from the 128–132 lists. They run 53,
                // 53, 59, 59, 71, 71, then long runs of 76 broken by shorter runs of 71, and end
                // 59, 59, 53, 53. Every second argument is 0.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(53, 0),
                    new Stage(53, 0),
                    new Stage(59, 0),
                    new Stage(59, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(59, 0),
                    new Stage(59, 0),
                    new Stage(53, 0),
                    new Stage(53, 0)
                };
                // Returns the 160 program by value.
                return zendaNix;
            }
            else if (id == 162)
            {
                // Branch for id 162, tested before 161.
                Program zendaNix = new Program();
                // Marked valid.
                zendaNix.valid = true;
                // Name string for id 162.
                zendaNix.filename = "SBA2";
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // 162 is 160 + 2. The 2 bit is masked off, so 162 & 160 = 160 and IsHRC is true.
                zendaNix.id = 162;
                // Same 120 / 0 / 0 / 120 stage counts as every built-in program.
                zendaNix.scaledStages = 120;
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                zendaNix.totalStages = 120;
                // Own list of 120 entries that opens 53, 53, 59 and closes 59, 59, 53, 53, like
                // the 160 list but as a separate instance.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(53, 0),
                    new Stage(53, 0),
                    new Stage(59, 0),
                    new Stage(59, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(59, 0),
                    new Stage(59, 0),
                    new Stage(53, 0),
                    new Stage(53, 0)
                };
                // Returns the 162 program.
                return zendaNix;
            }
            else if (id == 161)
            {
                // Branch for id 161, the last comparison before the fallback.
                Program zendaNix = new Program();
                // Marked valid.
                zendaNix.valid = true;
                // Name string for id 161.
                zendaNix.filename = "SBA1";
                zendaNix.devType = ProgramDeviceType.pdtBike;
                // 161 & 160 = 160, so IsHRC is true; the low bit does not affect the test.
                zendaNix.id = 161;
                // Stage counts again 120 scaled and 120 total, with zero warm-up and cool-down.
                zendaNix.scaledStages = 120;
                zendaNix.warmUpStages = 0;
                zendaNix.coolDownStages = 0;
                zendaNix.totalStages = 120;
                // Final built-in list of 120 entries, freshly allocated, using the same 53-to-76
                // value range as the 160 and 162 lists.
                zendaNix.stages = new List<Stage>
                {
                    new Stage(53, 0),
                    new Stage(53, 0),
                    new Stage(59, 0),
                    new Stage(59, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(71, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(76, 0),
                    new Stage(59, 0),
                    new Stage(59, 0),
                    new Stage(53, 0),
                    new Stage(53, 0)
                };
                // Returns the 161 program by value.
                return zendaNix;
            }
            // Reached for every id other than the eight above. The result has valid false, a null
            // stage list and name, zero counts, and id 0 rather than the requested id, so the
            // requested number cannot be read back from it; IsHRC on it is false.
            return new Program();
        }
    }
}
