/*
 * Reads a binary video-course file made of typed blocks into an RLVCourse: video settings, a table
 * that maps frame numbers to distances, information boxes and segments. The lookup methods then
 * convert between frame, distance and speed through that table. Each narrows a large table by
 * halving and then scans linearly, so they depend on FrameNumber and Distance rising with the
 * index. calculateInfoAvMinMax fills the statistics that the Average, Minimum and Maximum
 * properties read, and those properties return 0 until it has run. PGMFCourse keeps course and
 * program data behind read-only accessors.
 */
namespace GARVATRO.RLV
{
    using GARVATRO.CourseManager;
    using PELLERIX.CommonPCL;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// One course segment. load fills Start, End, SegmentName and TextFile from the file;
    /// StartDistance and EndDistance are not set here.
    /// </summary>
    public class SegmentInfo
    {
        public float Start { get; set; }
        public float StartDistance { get; set; }
        public float End { get; set; }
        public float EndDistance { get; set; }

        public string SegmentName { get; set; }
        public string TextFile { get; set; }
    }


    /// <summary>
    /// Holds one loaded course. valid stays false until load has read a header with the expected
    /// fingerprint and version, and it drops back to false on any block error or exception.
    /// </summary>
    public class RLVCourse
    {
        internal bool valid;
        internal string videoFileName;
        internal float frameRate;
        internal float originalRunWeight = 0.0f;
        internal int frameOffset = 0;
        /// <summary>
        /// Each entry carries a frame number, the distance per frame from that frame onward, and
        /// the cumulative distance that load computes; null until a 2020 block has been read.
        /// </summary>
        internal FrameToDistance[] frameToDistanceMapping = null;
        internal InformationBox[] infoBoxes = null;
        internal SegmentInfo[] segmentInfos = null;
        internal AvMinMax avMinMaxDistance = null;
        internal AvMinMax avMinMaxFrame = null;
        internal AvMinMax avMinMaxSpeed = null;

        public RLVCourse()
        { 
            valid = false;
        }

        /// <summary>
        /// Copies another course. The three arrays are new arrays, so resizing or replacing entries
        /// in the copy leaves the source arrays alone.
        /// </summary>
        public RLVCourse(RLVCourse c)
        {
            this.valid = c.valid;
            this.videoFileName = c.videoFileName;
            this.frameRate = c.frameRate;
            this.originalRunWeight = c.originalRunWeight;
            this.frameOffset = c.frameOffset;

            this.frameToDistanceMapping = null;

            if (c.frameToDistanceMapping != null)
            {
                this.frameToDistanceMapping = new FrameToDistance[c.frameToDistanceMapping.Length];
                for (int i=0; i < c.frameToDistanceMapping.Length; i++)
                {
                    this.frameToDistanceMapping[i] = c.frameToDistanceMapping[i];
                }
            }

            this.infoBoxes = null;
            if (c.infoBoxes != null)
            {
                this.infoBoxes = new InformationBox[c.infoBoxes.Length];
                for (int i = 0; i < c.infoBoxes.Length; i++)
                {
                    this.infoBoxes[i] = c.infoBoxes[i];
                    // Each copied info box gets its own text dictionary, so adding or changing
                    // texts on the copy does not touch the source's dictionaries.
                    this.infoBoxes[i].Text = new Dictionary<Int32, string>();
                    foreach (var kvp in c.infoBoxes[i].Text)
                    {
                        this.infoBoxes[i].Text[kvp.Key] = kvp.Value;
                    }
                }
            }

            this.segmentInfos = null;
            if (c.segmentInfos != null)
            {
                this.segmentInfos = new SegmentInfo[c.segmentInfos.Length];
                for (int i = 0; i < c.segmentInfos.Length; i++)
                {
                    // The SegmentInfo objects themselves are the same instances as in the source,
                    // so changing a segment's properties shows in both courses.
                    this.segmentInfos[i] = c.segmentInfos[i];
                }
            }
        }

        /// <summary>
        /// Reads an 8-byte file header and then BlockCount blocks. Each block has a 12-byte header
        /// (fingerprint, version, record count, record size) and then its records. Blocks 2010,
        /// 2020, 2030 and 2040 are decoded, and any other block is skipped. A block error stops the
        /// loop with valid false, but arrays already filled by earlier blocks are kept.
        /// </summary>
        public void load(string filename)
        {
            valid = false;
            Stream fs = null;

            try
            {
                fs = Manager.Platform.OpenFileForReading(filename);

                // A file shorter than the 8-byte header is never read, and valid stays false.
                if (fs.Length >= FileHeaderBlock.StructSize)
                {
                    BinaryReader reader = new BinaryReader(fs);

                    FileHeaderBlock rfh;
                    rfh.FileFingerprint = reader.ReadInt16();
                    rfh.FileVersion = reader.ReadInt16();
                    rfh.BlockCount = reader.ReadInt32();

                    if (rfh.FileFingerprint == 2000 && rfh.FileVersion >= 100)
                    {
                        // valid is set before any block is read, and every failure path below
                        // resets it.
                        valid = true;

                        for (int i = 0; i < rfh.BlockCount; i++)
                        {
                            InfoBlock block;
                            block.BlockFingerprint = reader.ReadInt16();
                            block.BlockVersion = reader.ReadInt16();
                            block.RecordCount = reader.ReadInt32();
                            block.RecordSize = reader.ReadInt32();

                            if (block.BlockFingerprint == 2010 && block.BlockVersion >= 100)
                            {
                                // A record smaller than the 534 bytes the code reads is rejected;
                                // a larger one has its extra bytes skipped after the known fields.
                                int structSpaceLeftover = block.RecordSize - VideoInfo.StructSize;
                                if (structSpaceLeftover < 0)
                                {
                                    valid = false;
                                    break;
                                }

                                VideoInfo vi;
                                // 522 bytes of UTF-16 text plus three 4-byte values give the 534
                                // bytes of VideoInfo.StructSize. The decoded length comes from
                                // Helper.GetWStringLength.
                                byte[] x = reader.ReadBytes(522);
                                vi.VideoFileName = Encoding.Unicode.GetString(x, 0, Helper.GetWStringLength(x));
                                vi.FrameRate = reader.ReadSingle();
                                vi.OrgRunWeight = reader.ReadSingle();
                                vi.FrameOffset = reader.ReadInt32();

                                videoFileName = vi.VideoFileName;
                                frameRate = vi.FrameRate;
                                originalRunWeight = vi.OrgRunWeight;
                                frameOffset = vi.FrameOffset;


                                if (structSpaceLeftover > 0)
                                {
                                    fs.Position += structSpaceLeftover;
                                }
                            }
                            else if (block.BlockFingerprint == 2020 && block.BlockVersion >= 100)
                            {
                                int structSpaceLeftover = block.RecordSize - FrameDistanceMapping.StructSize;
                                if (block.RecordSize < FrameDistanceMapping.StructSize)
                                {
                                    valid = false;
                                    break;
                                }

                                // The whole block must lie within the remaining stream before the
                                // array is sized, so a corrupt RecordCount cannot allocate a huge
                                // array.
                                if (!RecordsFitInStream(fs, block))
                                {
                                    valid = false;
                                    break;
                                }

                                // Cumulative distance adds, for each step, the frame gap times the
                                // previous entry's distance per frame. Example: records (0, 0.5),
                                // (100, 0.6), (150, …) give distances 0, 100×0.5 = 50 and then 50
                                // + 50×0.6 = 80.
                                double distance = 0.0;

                                frameToDistanceMapping = new FrameToDistance[block.RecordCount];
                                for (int j = 0; j < block.RecordCount; j++)
                                {

                                    FrameDistanceMapping fdm;
                                    fdm.FrameNumber = reader.ReadInt32();
                                    fdm.DistancePerFrame = reader.ReadSingle();

                                    // The first entry always gets distance 0, whatever its frame
                                    // number.
                                    frameToDistanceMapping[j].FrameNumber = (UInt32) fdm.FrameNumber;
                                    frameToDistanceMapping[j].DistancePerFrame = fdm.DistancePerFrame;
                                    frameToDistanceMapping[j].Distance = 0;
                                    if (j > 0)
                                    { 
                                        int fd = (int)(frameToDistanceMapping[j].FrameNumber - frameToDistanceMapping[j - 1].FrameNumber);
                                        distance += fd * frameToDistanceMapping[j - 1].DistancePerFrame;
                                        frameToDistanceMapping[j].Distance = (float)distance;
                                    }


                                    if (structSpaceLeftover > 0)
                                    {
                                        // Extra bytes are skipped after each record so the next
                                        // record starts at a RecordSize boundary.
                                        fs.Position += structSpaceLeftover;
                                    }
                                }
                            }
                            else if (block.BlockFingerprint == 2030 && block.BlockVersion >= 100)
                            {
                                int structSpaceLeftover = block.RecordSize - InfoBox.StructSize;
                                if (block.RecordSize < InfoBox.StructSize)
                                {
                                    valid = false;
                                    break;
                                }

                                if (!RecordsFitInStream(fs, block))
                                {
                                    valid = false;
                                    break;
                                }

                                infoBoxes = new InformationBox[block.RecordCount];

                                for (int j = 0; j < block.RecordCount; j++)
                                {
                                    InfoBox infb;
                                    infb.Frame = reader.ReadInt32();
                                    infb.Cmd = reader.ReadInt32();

                                    infoBoxes[j].Frame = (int) infb.Frame;
                                    infoBoxes[j].Command = (int) infb.Cmd;
                                    // Distance -1 marks a box that has no distance trigger, and
                                    // the text dictionary starts empty; getInfoBox relies on both.
                                    infoBoxes[j].Distance = -1.0f;
                                    infoBoxes[j].Text = new Dictionary<Int32,string>();

                                    if (structSpaceLeftover > 0)
                                    {
                                        fs.Position += structSpaceLeftover;
                                    }
                                }
                            }
                            else if (block.BlockFingerprint == 2040 && block.BlockVersion >= 100)
                            {
                                int structSpaceLeftover = block.RecordSize - CourseInformation.StructSize;
                                if (block.RecordSize < CourseInformation.StructSize)
                                {
                                    valid = false;
                                    break;
                                }

                                if (!RecordsFitInStream(fs, block))
                                {
                                    valid = false;
                                    break;
                                }

                                segmentInfos = new SegmentInfo[block.RecordCount];

                                for (int j = 0; j < block.RecordCount; j++)
                                {
                                    CourseInformation ci;
                                    ci.Start = reader.ReadSingle();
                                    ci.End = reader.ReadSingle();

                                    // 4 + 4 + 66 + 522 bytes make up the 596 bytes of
                                    // CourseInformation.StructSize.
                                    byte[] x = reader.ReadBytes(66);
                                    ci.CourseSegmentName = Encoding.Unicode.GetString(x, 0, Helper.GetWStringLength(x));

                                    x = reader.ReadBytes(522);
                                    ci.TextFile = Encoding.Unicode.GetString(x, 0, Helper.GetWStringLength(x));

                                    segmentInfos[j] = new SegmentInfo();
                                    segmentInfos[j].Start = ci.Start;
                                    segmentInfos[j].End = ci.End;
                                    segmentInfos[j].SegmentName = ci.CourseSegmentName;
                                    segmentInfos[j].TextFile = ci.TextFile;

                                    if (structSpaceLeftover > 0)
                                    {
                                        fs.Position += structSpaceLeftover;
                                    }
                                }
                            }
                            else
                            {
                                // Unknown block types are skipped whole. The long cast keeps
                                // RecordCount × RecordSize from overflowing int.
                                fs.Position += (long)block.RecordCount * block.RecordSize;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read error, such as a truncated file throwing EndOfStreamException, leaves
                // the course invalid and only writes the message to the trace.
                valid = false;
                Manager.Platform.TraceWriteLine(ex.Message);
            }

            finally
            {
                // The stream is closed on every path, including when opening it failed and fs is
                // still null.
                fs?.Dispose();
            }

        }

        /// <summary>
        /// True when the count is non-negative, the size is positive, and count × size, computed in
        /// long, fits in the bytes left after the current position. Example: 1000 records of 8
        /// bytes need at least 8000 bytes remaining.
        /// </summary>
        private static bool RecordsFitInStream(Stream fs, InfoBlock block)
        {
            return block.RecordCount >= 0 && block.RecordSize > 0
                && (long)block.RecordCount * block.RecordSize <= fs.Length - fs.Position;
        }

        //----- accessors
        public bool Valid
        {
            get
            {
                return valid;
            }
            set
            {
                valid = value;
            }
        }
        public string VideoFileName
        {
            get
            {
                return videoFileName;
            }
            set
            {
                videoFileName = value;
            }
        }
        public float FrameRate
        {
            get
            {
                return frameRate;
            }
            set
            {
                frameRate = value;
            }
        }

        public float OriginalRunWeight {
            get
            {
                return originalRunWeight;
            }
            set
            {
                originalRunWeight = value;
            }
        }

        public int FrameOffset
        {
            get
            {
                return frameOffset;
            }
            set
            {
                frameOffset = value;
            }
        }
 
        public FrameToDistance[] FrameToDistanceMapping
        {
            get
            {
                return frameToDistanceMapping;
            }
            set
            {
                frameToDistanceMapping = value;
            }
        }
        public InformationBox[] InfoBoxes {
            get
            {
                return infoBoxes;
            }
            set
            {
                infoBoxes = value;
            }
        }

        public SegmentInfo[] SegmentInfos
        {
            get
            {
                return segmentInfos;
            }
            set
            {
                segmentInfos = value;
            }
        }

        /// <summary>
        /// Returns the distance per frame of the last entry whose FrameNumber is at or below frame,
        /// or 0 when there is no table.
        /// </summary>
        public float getSpeed(int frame)
        {
            float speed = 0.0f;
            if (frameToDistanceMapping != null)
            {
                int iStart = 0;
                int iEnd = frameToDistanceMapping.Length - 1;
                // Halving is used only above 301 entries and stops once the window spans at most
                // 100 entries, leaving a window that contains the target for the linear scan.
                if (iEnd > 300)
                {
                    while ((iEnd - iStart) > 100)
                    {
                        int mid = iStart + ((iEnd - iStart) / 2);
                        if ((int)frameToDistanceMapping[mid].FrameNumber > frame)
                        {
                            iEnd = mid;
                        }
                        else
                        {
                            iStart = mid;
                        }
                    }
                }

                // The break needs i > iStart, so the first entry of the window is always taken.
                // Example: with entries at frames 0 and 100, frame 50 yields entry 0's speed,
                // frame 150 yields entry 1's, and a frame before the first entry still yields the
                // first entry's speed.
                for (int i = iStart; i <= iEnd; ++i)
                {
                    if ((int)frameToDistanceMapping[i].FrameNumber > frame && i > iStart)
                    {
                        break;
                    }

                    speed = frameToDistanceMapping[i].DistancePerFrame;
                }
            }

            return speed;
        }

        /// <summary>
        /// Does the same as the frame version but keys on the cumulative Distance, which has to
        /// rise with the index for the halving to work.
        /// </summary>
        public float getSpeed(float distance)
        {
            float speed = 0.0f;
            if (frameToDistanceMapping != null)
            {
                int iStart = 0;
                int iEnd = frameToDistanceMapping.Length - 1;
                if (iEnd > 300)
                {
                    while ((iEnd - iStart) > 100)
                    {
                        int mid = iStart + ((iEnd - iStart) / 2);
                        if (frameToDistanceMapping[mid].Distance > distance)
                        {
                            iEnd = mid;
                        }
                        else
                        {
                            iStart = mid;
                        }
                    }
                }

                for (int i = iStart; i <= iEnd; ++i)
                {
                    if (frameToDistanceMapping[i].Distance > distance && i > iStart)
                    {
                        break;
                    }

                    speed = frameToDistanceMapping[i].DistancePerFrame;
                }
            }

            return speed;
        }

        /// <summary>
        /// Finds the last entry with Distance at or below distance and interpolates linearly
        /// towards the next entry. Example: (frame 0, distance 0) and (frame 100, distance 50) give
        /// distance 20 → x1 = 0.4 → frame 40. Returns 0 when there is no table or when distance is
        /// below every entry.
        /// </summary>
        public int getFrameNumber(float distance)
        {
            int frame = 0;
            if (frameToDistanceMapping != null)
            {
                int iStart = 0;
                int iEnd = frameToDistanceMapping.Length - 1;
                if (iEnd > 300)
                {
                    while ((iEnd - iStart) > 100)
                    {
                        int mid = iStart + ((iEnd - iStart) / 2);
                        if (frameToDistanceMapping[mid].Distance > distance)
                        {
                            iEnd = mid;
                        }
                        else
                        {
                            iStart = mid;
                        }
                    }
                }

                // Scanning from the high end means the first hit is the largest qualifying index
                // in the window.
                for (int i = iEnd; i >= iStart; --i)
                {
                    if (frameToDistanceMapping[i].Distance <= distance)
                    {
                        frame = (int) frameToDistanceMapping[i].FrameNumber;
                        // The last entry has no successor, so its frame is returned without
                        // interpolation.
                        if (i >= frameToDistanceMapping.Length - 1)
                        {
                            break;
                        }
                        int FrameDiff = (int)frameToDistanceMapping[i + 1].FrameNumber - frame;
                        double distDiff = frameToDistanceMapping[i + 1].Distance - frameToDistanceMapping[i].Distance;
                        double x1 = (distance - frameToDistanceMapping[i].Distance) / distDiff;
                        // The int cast truncates toward zero, so the result is rounded down to a
                        // whole frame.
                        frame += (int)(FrameDiff * x1);
                        break;
                    }
                }
            }
            return frame;
        }

        /// <summary>
        /// Does the reverse of getFrameNumber. It takes the last entry at or below frame and adds
        /// the proportional share of the distance to the next entry. Example: with the same two
        /// entries, frame 40 → x1 = 0.4 → distance 20. Frames past the last entry return its
        /// distance unchanged.
        /// </summary>
        public float getDistance(int frame)
        {
            float distance = 0;
            if (frameToDistanceMapping != null)
            {
                int iStart = 0;
                int iEnd = frameToDistanceMapping.Length - 1;
                if (iEnd > 300)
                {
                    while ((iEnd - iStart) > 100)
                    {
                        int mid = iStart + ((iEnd - iStart) / 2);
                        if (frameToDistanceMapping[mid].FrameNumber > frame)
                        {
                            iEnd = mid;
                        }
                        else
                        {
                            iStart = mid;
                        }
                    }
                }

                for (int i = iEnd; i >= iStart; --i)
                {
                    if ((int)frameToDistanceMapping[i].FrameNumber <= frame)
                    {
                        distance = frameToDistanceMapping[i].Distance;
                        if (i >= frameToDistanceMapping.Length - 1)
                        {
                            break;
                        }
                        float distDiff = frameToDistanceMapping[i + 1].Distance - distance;
                        int FrameDiff = (int)(frameToDistanceMapping[i + 1].FrameNumber - frameToDistanceMapping[i].FrameNumber);
                        // The frame difference is computed in double, so the fraction is not cut
                        // to an integer.
                        double x1 = (frame - frameToDistanceMapping[i].FrameNumber) / (double) FrameDiff;
                        distance += (float) (distDiff * x1);

                        break;
                    }
                }
            }

            return distance;
        }

        /// <summary>
        /// Returns the text of the highest-indexed info box whose frame or distance trigger has
        /// been reached, and reports that box through the out values. When no box matches, it
        /// returns an empty string with index -1, frame -1, distance -1 and command 0.
        /// </summary>
        public string getInfoBox(float distance, int frame, out int infoIndex, out int infoFrame, out float infoDistance, out int command)
        {
            string retVal = "";
            infoFrame = -1;
            infoDistance = -1.0f;
            command = 0;
            infoIndex = -1;

            if (infoBoxes != null)
            {
                for (int i = infoBoxes.Length - 1; i >= 0; --i)
                {
                    // && binds tighter than ||, so each trigger counts only when its own value is
                    // set: Distance above -1, or Frame above -1.
                    if (infoBoxes[i].Distance > -1.0f && distance >= infoBoxes[i].Distance ||
                        infoBoxes[i].Frame > -1 && frame >= infoBoxes[i].Frame)
                    {
                        infoFrame = infoBoxes[i].Frame;
                        infoDistance = infoBoxes[i].Distance;
                        command = infoBoxes[i].Command;
                        infoIndex = i;

                        // Text in Manager.LANG_CODE comes first, then key 1031. If neither exists,
                        // the box is still reported with an empty text, and older boxes are not
                        // searched.
                        if (infoBoxes[i].Text.ContainsKey(Manager.LANG_CODE))
                        {
                            retVal = infoBoxes[i].Text[Manager.LANG_CODE];
                            break;
                        }
                        else if (infoBoxes[i].Text.ContainsKey(1031))
                        {
                            retVal = infoBoxes[i].Text[1031];
                            break;
                        }
                        break;
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Rebuilds the three statistics from the frame table. It gathers the distance step between
        /// neighbouring entries, the frame gap when it exceeds 1, and each entry's distance per
        /// frame. The first entry's steps are measured from distance 0 and frame 0. Without a table
        /// the statistics exist but have no values.
        /// </summary>
        public void calculateInfoAvMinMax()
        {
            avMinMaxSpeed = new AvMinMax();
            avMinMaxDistance = new AvMinMax();
            // The distance statistic is given ExcludeValue 0.0 before any value is added.
            avMinMaxDistance.ExcludeValue = 0.0;
            avMinMaxFrame = new AvMinMax();

            float lastDistance = 0.0f;
            UInt32 lastFrame = 0;
            if (this.frameToDistanceMapping != null)
            {
                foreach (var frameToDistance in this.frameToDistanceMapping)
                {
                    this.avMinMaxDistance.addValue(frameToDistance.Distance - lastDistance);
                    lastDistance = frameToDistance.Distance;
                    // Gaps of 0 or 1 frame are not added to the frame statistic.
                    if ((frameToDistance.FrameNumber - lastFrame) > 1)
                    { 
                        this.avMinMaxFrame.addValue(frameToDistance.FrameNumber - lastFrame);
                    }
                    lastFrame = frameToDistance.FrameNumber;
                    this.avMinMaxSpeed.addValue(frameToDistance.DistancePerFrame);
                }
            }

        }

        /// <summary>
        /// All nine statistic properties return 0 until calculateInfoAvMinMax has created the
        /// AvMinMax objects.
        /// </summary>
        public Single AverageDistance
        {
            get
            {
                return (Single)(this.avMinMaxDistance?.Average ?? 0.0);
            }
        }

        public Single MinimumDistance
        {
            get
            {
                return (Single)(this.avMinMaxDistance?.Minimum ?? 0.0);
            }
        }

        public Single MaximumDistance
        {
            get
            {
                return (Single)(this.avMinMaxDistance?.Maximum ?? 0.0);
            }
        }

        public UInt32 AverageFrame
        {
            get
            {
                // The cast to UInt32 truncates the double average toward zero, for example 12.9 →
                // 12.
                return (UInt32)(this.avMinMaxFrame?.Average ?? 0.0);
            }
        }

        public UInt32 MinimumFrame
        {
            get
            {
                return (UInt32)(this.avMinMaxFrame?.Minimum ?? 0.0);
            }
        }

        public UInt32 MaximumFrame
        {
            get
            {
                return (UInt32)(this.avMinMaxFrame?.Maximum ?? 0.0);
            }
        }

        public Single AverageSpeed
        {
            get
            {
                return (Single)(this.avMinMaxSpeed?.Average ?? 0.0);
            }
        }

        public Single MinimumSpeed
        {
            get
            {
                return (Single)(this.avMinMaxSpeed?.Minimum ?? 0.0);
            }
        }

        public Single MaximumSpeed
        {
            get
            {
                return (Single)(this.avMinMaxSpeed?.Maximum ?? 0.0);
            }
        }

        //----- internal helper classes and structures

        private struct FileHeaderBlock
        {
            public Int16 FileFingerprint;
            public Int16 FileVersion;
            public Int32 BlockCount;
            /// <summary>
            /// 2 + 2 + 4 bytes, read field by field; load reads no header from a file shorter than
            /// this.
            /// </summary>
            public const int StructSize = 8;
        }

        private struct InfoBlock
        {
            public Int16 BlockFingerprint;
            public Int16 BlockVersion;
            public Int32 RecordCount;
            /// <summary>
            /// Read as 12 bytes ahead of each block. RecordSize is the stride load uses to move
            /// from record to record.
            /// </summary>
            public Int32 RecordSize;
        }

        private struct VideoInfo
        {
            public string VideoFileName;
            public Single FrameRate;
            public Single OrgRunWeight;
            public Int32 FrameOffset;
            /// <summary>
            /// The stride the loader expects: a 522-byte text field plus three 4-byte values.
            /// </summary>
            public const int StructSize = 534;
        }

        private struct FrameDistanceMapping
        {
            public Int32 FrameNumber;
            public float DistancePerFrame;
            public const int StructSize = 8;
        }

        private struct InfoBox
        {
            public Int32 Frame;
            public Int32 Cmd;
            public const int StructSize = 8;
        }

        private struct CourseInformation
        {
            public float Start;
            public float End;
            public string CourseSegmentName;
            public string TextFile;
            /// <summary>
            /// 4 + 4 bytes of floats, 66 bytes of segment name and 522 bytes of file name.
            /// </summary>
            public const int StructSize = 596;
        }
    }
}

namespace GARVATRO.PGMF
{
    using GARVATRO.CourseManager;
    using System;

    /// <summary>
    /// Holds course and program data that can be read only through the getters; outside code cannot
    /// set the fields.
    /// </summary>
    public class PGMFCourse
    {
        internal bool valid;
        internal UInt32 _CheckSum = 0;
        internal string _CourseName = null;
        internal Int32 _WattSlopePulse = 0;
        internal Int32 _TimeDist = 0;
        internal double _TotalTimeDist = 0.0;
        internal double _EnergyCons = 0.0;
        internal float _AltitudeStart = 0.0f;
        internal Int32 _BrakeCategory = 0;
        internal ProgramDataPoint[] _ProgramData = null;

        public PGMFCourse(){
            // Starts with an empty array instead of null, so ProgramData can be enumerated on a
            // new instance.
            _ProgramData = new ProgramDataPoint[0];
            valid = false;
        }

        public void load(string filename)
        {
        }

        //accessors
        public bool Valid
        {
            get
            {
                return valid;
            }
        }

        public UInt32 CheckSum
        {
            get
            {
                return _CheckSum;
            }
        }

        public string CourseName
        {
            get
            {
                return _CourseName;
            }
        }

        public Int32 WattSlopePulse
        {
            get
            {
                return _WattSlopePulse;
            }
        }

        public Int32 TimeDist
        {
            get
            {
                return _TimeDist;
            }
        }

        public Double TotalTimeDist
        {
            get
            {
                return _TotalTimeDist;
            }
        }

        public Double EnergyCons
        {
            get
            {
                return _EnergyCons;
            }
        }

        public float AltitudeStart
        {
            get
            {
                return _AltitudeStart;
            }
        }

        public Int32 BrakeCategory
        {
            get
            {
                return _BrakeCategory;
            }
        }

        public ProgramDataPoint[] ProgramData
        {
            get
            {
                return _ProgramData;
            }
        }
    }
}
