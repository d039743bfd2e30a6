/*
 * Turns localized message templates into text for voice output. Each template has an identifier, a
 * language and segments, and each segment has a prefix, a type name and a postfix. getMessageByKey
 * finds the first template matching a key and ActiveLanguage and fills every typed segment with
 * one value. startBuild, addString and endBuild instead assemble a sentence piece by piece from
 * the template with an empty identifier, sharing the text and template index in two fields between
 * the calls. Numbers are formatted with the culture named by ActiveLanguage.
 */
using System;
using System.Globalization;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The numbers are explicit. A new member needs an entry in StringToSegmentType,
    /// SegmentTypeToString and valueToString; otherwise its type name is read as stName and its
    /// value formats as "".
    /// </summary>
    public enum SegmentType : int
    {
        stName = 0,
        stTimeBase = 1,
        stTimeHour = 2,
        stTimeMinute = 3,
        stTimeSecond = 4,
        stDistance = 5,
        stDistanceMeilen = 6,
        stPower = 7,
        stSpeed = 8,
        stSpeedMeilen = 9,
        stEnergy = 10,
        stEnergyKCAL = 11,
        stPulse = 12,
        stRPM = 13,
        stGrade = 14,
        stBrake = 15,
        stGear = 16,
        stStrokes = 17,
        stAvPower = 18,
        stMaxPower = 19,
        stPulsePercent = 20,
        stSPM = 21,
        stAutoGearPower = 22,
        stHeight = 23,
        stHeightUp = 24
    }

    public class VoiceStringTable
    {
        private ElnerioVoiceStrings _voiceStrings;
        /// <summary>
        /// Until ActiveLanguage is set this is null. Templates are matched by equality with it, and
        /// valueToString passes it to CultureInfo, which throws on null.
        /// </summary>
        private string _activeLang;
        private string _buildString;
        /// <summary>
        /// Index of the template chosen by startBuild; -1 means no build is active, and addString
        /// then does nothing.
        /// </summary>
        private int _buildMessageIndex;

        public VoiceStringTable(ElnerioVoiceStrings strings)
        {
            _voiceStrings = strings;
        }

        /// <summary>
        /// Serves both as the language filter for templates and as a culture name, so it must be a
        /// name CultureInfo accepts, or formatting throws.
        /// </summary>
        public string ActiveLanguage
        {
            set { _activeLang = value; }
            get { return _activeLang; }
        }

        /// <summary>
        /// Passes 0 as the value, so a typed segment speaks "0", or "0.0" for the one-decimal
        /// types.
        /// </summary>
        public string getMessageByKey(string key)
        {
            return getMessageByKey(key, 0);
        }

        /// <summary>
        /// Only the first matching template is used, because of the break; if none matches the
        /// result is "". Segments are joined with no separator, so the next prefix follows the
        /// previous period directly. Example: prefix "Speed", type "stSpeed", postfix "km/h" and
        /// value 12.34 in a culture with a dot separator give "Speed 12.3 km/h.".
        /// </summary>
        public string getMessageByKey(string key, double value)
        {
            string result = "";
            for (int i=0; i< _voiceStrings.Message.Length; i++)
                if ((_voiceStrings.Message[i].Identifier == key) && (_voiceStrings.Message[i].Language == _activeLang))
                {
                    for (int c = 0; c < _voiceStrings.Message[i].Segment.Length; c++)
                    {
                        ElnerioVoiceStringsMessageSegment segm = _voiceStrings.Message[i].Segment[c];
                        result += segm.Prefix;
                        // A type name this class does not know also maps to stName in the next
                        // line. valueToString then returns null for it, so only a space is
                        // appended.
                        if (segm.Type != "stName")
                        {
                            result += " " + valueToString(StringToSegmentType(segm.Type), value);
                        }
                        // Only segments with a postfix end in a period; a segment without a
                        // postfix adds no closing punctuation.
                        if (segm.Postfix != "")
                        {
                            result += " " + segm.Postfix + ".";
                        }
                    }
                    break;
                }
            return result;
        }

        /// <summary>
        /// The string is inserted verbatim into every segment that is not stName, including
        /// stTimeBase, so a template with several typed segments repeats the same text.
        /// </summary>
        public string getMessageByKey(string key, string value)
        {
            string result = "";
            for (int i = 0; i < _voiceStrings.Message.Length; i++)
                if ((_voiceStrings.Message[i].Identifier == key) && (_voiceStrings.Message[i].Language == _activeLang))
                {
                    for (int c = 0; c < _voiceStrings.Message[i].Segment.Length; c++)
                    {
                        ElnerioVoiceStringsMessageSegment segm = _voiceStrings.Message[i].Segment[c];
                        result += segm.Prefix;
                        if (segm.Type != "stName")
                        {
                            result += " " + value;
                        }
                        if (segm.Postfix != "")
                        {
                            result += " " + segm.Postfix + ".";
                        }
                    }
                    break;
                }
            return result;
        }

        /// <summary>
        /// The build template is the first message in the active language whose identifier is
        /// empty. The text is cleared even when no template is found; a false result leaves the
        /// index at -1, so later addString calls are ignored.
        /// </summary>
        public bool startBuild()
        {
            _buildString = "";
            _buildMessageIndex = -1;

            for (int i = 0; i < _voiceStrings.Message.Length; i++)
            {

                ElnerioVoiceStringsMessage msg = _voiceStrings.Message[i];
                if (msg.Language==_activeLang && msg.Identifier=="")
                {
                    _buildMessageIndex = i; return true;
                }
            }
            return false;
        }

        public void addString(SegmentType type)
        {
            addString(type, 0, null);
        }

        public void addString(SegmentType type, double value)
        {
            addString(type, value, null);
        }

        /// <summary>
        /// Appends the first segment of the build template whose type matches. Appends nothing if
        /// there is no match or no build is active. Pieces are separated by single spaces and,
        /// unlike getMessageByKey, get no period. Example: stTimeHour with 1.9 appends prefix, " 1"
        /// and the postfix, because the value is truncated to int.
        /// </summary>
        public void addString(SegmentType type, double value, string strValue)
        {
            if (_buildMessageIndex > -1)
            {
                ElnerioVoiceStringsMessage msg = _voiceStrings.Message[_buildMessageIndex];
                for (int c = 0; c < msg.Segment.Length; c++)
                {
                    ElnerioVoiceStringsMessageSegment segm = msg.Segment[c];
                    if (StringToSegmentType(segm.Type)==type)
                    {
                        if (_buildString != "") _buildString += " ";
                        _buildString += segm.Prefix;
                        // stTimeBase contributes only its prefix and postfix, with no number.
                        if (type!=SegmentType.stTimeBase)  _buildString+=" "+valueToString(type, value, strValue);
                        if (segm.Postfix!="")
                        { 
                            _buildString += " " + segm.Postfix;
                        }
                        break;
                     }
                }
            }
        }

        /// <summary>
        /// Only the index is reset, so a second endBuild returns the same text. addString calls
        /// after endBuild are ignored until startBuild runs again.
        /// </summary>
        public string endBuild()
        {
            _buildMessageIndex = -1;
            return _buildString;
        }


        private string valueToString(SegmentType type, double val)
        {
            return valueToString(type, val, null);
        }

        /// <summary>
        /// A new CultureInfo is created on every call. Integer types are cast to int, which drops
        /// the fraction toward zero (72.9 gives "72"). The one-decimal types round to one digit
        /// with the culture's decimal separator (3.14 gives "3.1" or "3,1").
        /// </summary>
        private string valueToString(SegmentType type, double val, string strVal)
        {
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.CultureInfo(_activeLang).NumberFormat;

            switch (type)
            {
                // The two-argument overloads pass null here, so stName yields null.
                case SegmentType.stName: { return strVal; }
                case SegmentType.stTimeBase: { return ""; }
                case SegmentType.stTimeHour: { return ((int)val).ToString(); }
                case SegmentType.stTimeMinute: { return ((int)val).ToString(); }
                case SegmentType.stTimeSecond: { return ((int)val).ToString(); }
                case SegmentType.stDistance: { return val.ToString("F1", nfi); }
                case SegmentType.stDistanceMeilen: { return val.ToString("F1", nfi); }
                case SegmentType.stPower: { return ((int)val).ToString(); }
                case SegmentType.stSpeed: { return val.ToString("F1", nfi); }
                case SegmentType.stSpeedMeilen: { return val.ToString("F1", nfi); }
                case SegmentType.stEnergy: { return ((int)val).ToString(); }
                case SegmentType.stEnergyKCAL: { return ((int)val).ToString(); }
                case SegmentType.stPulse: { return ((int)val).ToString(); }
                case SegmentType.stRPM: { return ((int)val).ToString(); }
                case SegmentType.stGrade: { return val.ToString("F1", nfi); }
                case SegmentType.stBrake: { return ((int)val).ToString(); }
                case SegmentType.stGear: { return ((int)val).ToString(); }
                case SegmentType.stStrokes: { return ((int)val).ToString(); }
                case SegmentType.stAvPower: { return ((int)val).ToString(); }
                case SegmentType.stMaxPower: { return ((int)val).ToString(); }
                case SegmentType.stPulsePercent: { return ((int)val).ToString(); }
                case SegmentType.stSPM: { return ((int)val).ToString(); }
                case SegmentType.stAutoGearPower: { return ((int)val).ToString(); }
                case SegmentType.stHeight: { return ((int)val).ToString(); }
                case SegmentType.stHeightUp: { return ((int)val).ToString(); }
            }
            // Reached only for a SegmentType value outside the declared members.
            return "";
        }

        /// <summary>
        /// Maps each declared member back to the exact text StringToSegmentType accepts; an
        /// undeclared value gives "".
        /// </summary>
        private string SegmentTypeToString(SegmentType type)
        {
            switch (type)
            {
                case SegmentType.stName: { return "stName"; }
                case SegmentType.stTimeBase: { return "stTimeBase"; }
                case SegmentType.stTimeHour: { return "stTimeHour"; }
                case SegmentType.stTimeMinute: { return "stTimeMinute"; }
                case SegmentType.stTimeSecond: { return "stTimeSecond"; }
                case SegmentType.stDistance: { return "stDistance"; }
                case SegmentType.stDistanceMeilen: { return "stDistanceMeilen"; }
                case SegmentType.stPower: { return "stPower"; }
                case SegmentType.stSpeed: { return "stSpeed"; }
                case SegmentType.stSpeedMeilen: { return "stSpeedMeilen"; }
                case SegmentType.stEnergy: { return "stEnergy"; }
                case SegmentType.stEnergyKCAL: { return "stEnergyKCAL"; }
                case SegmentType.stPulse: { return "stPulse"; }
                case SegmentType.stRPM: { return "stRPM"; }
                case SegmentType.stGrade: { return "stGrade"; }
                case SegmentType.stBrake: { return "stBrake"; }
                case SegmentType.stGear: { return "stGear"; }
                case SegmentType.stStrokes: { return "stStrokes"; }
                case SegmentType.stAvPower: { return "stAvPower"; }
                case SegmentType.stMaxPower: { return "stMaxPower"; }
                case SegmentType.stPulsePercent: { return "stPulsePercent"; }
                case SegmentType.stSPM: { return "stSPM"; }
                case SegmentType.stAutoGearPower: { return "stAutoGearPower"; }
                case SegmentType.stHeight: { return "stHeight"; }
                case SegmentType.stHeightUp: { return "stHeightUp"; }
            }
            return "";
        }

        /// <summary>
        /// The comparisons are exact and case-sensitive.
        /// </summary>
        private SegmentType StringToSegmentType(string s)
        {
            if (s == "stName") return SegmentType.stName;
            if (s == "stTimeBase") return SegmentType.stTimeBase;
            if (s == "stTimeHour") return SegmentType.stTimeHour;
            if (s == "stTimeMinute") return SegmentType.stTimeMinute;
            if (s == "stTimeSecond") return SegmentType.stTimeSecond;
            if (s == "stDistance") return SegmentType.stDistance;
            if (s == "stDistanceMeilen") return SegmentType.stDistanceMeilen;
            if (s == "stPower") return SegmentType.stPower;
            if (s == "stSpeed") return SegmentType.stSpeed;
            if (s == "stSpeedMeilen") return SegmentType.stSpeedMeilen;
            if (s == "stEnergy") return SegmentType.stEnergy;
            if (s == "stEnergyKCAL") return SegmentType.stEnergyKCAL;
            if (s == "stPulse") return SegmentType.stPulse;
            if (s == "stRPM") return SegmentType.stRPM;
            if (s == "stGrade") return SegmentType.stGrade;
            if (s == "stBrake") return SegmentType.stBrake;
            if (s == "stGear") return SegmentType.stGear;
            if (s == "stStrokes") return SegmentType.stStrokes;
            if (s == "stAvPower") return SegmentType.stAvPower;
            if (s == "stMaxPower") return SegmentType.stMaxPower;
            if (s == "stPulsePercent") return SegmentType.stPulsePercent;
            if (s == "stSPM") return SegmentType.stSPM;
            if (s == "stAutoGearPower") return SegmentType.stAutoGearPower;
            if (s == "stHeight") return SegmentType.stHeight;
            if (s == "stHeightUp") return SegmentType.stHeightUp;

            // Any other text, including "", null or a name in the wrong case, is treated as a name
            // segment.
            return SegmentType.stName;
        }
    }
}
