/*
 * Holds one node of the report settings tree: a display title, a Tag that identifies the entry, a
 * checked state and a list of child nodes. Categories and entries use the same type and differ
 * only in the Is* flags their creator sets. ReportSettings matches Tag against category names and
 * against the stored chart type lists.
 */
using System.Collections.Generic;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Datenstruktur für einen Eintrag im Report-Dialog
    /// </summary>
    internal class ReportSettingsItem
    {
        /// <summary>
        /// Sub-Items
        /// </summary>
        private List<ReportSettingsItem> subItems;
        /// <summary>
        /// Text des Items
        /// </summary>
        string _title;
        /// <summary>
        /// Item wird im Report angezeigt
        /// </summary>
        bool _isChecked;
        /// <summary>
        /// Item expandieren
        /// </summary>
        bool _isExpanded;
        /// <summary>
        /// Id des Items
        /// </summary>
        string _tag;

        /// <summary>
        /// Used where the initial checked state is known up front. IsPieChart is not set here and
        /// keeps its default false, the same as in the other constructor.
        /// </summary>
        public ReportSettingsItem(string title, string tag, bool isChecked)
        {
            subItems = new List<ReportSettingsItem>();
            _title = title;
            _tag = tag;
            _isChecked = isChecked;
            IsCategory = false;
            IsReport = false;
            IsLineChart = false;
            IsBarChart = false;
            _isExpanded = true;
        }
        /// <summary>
        /// Starts unchecked; callers set IsChecked afterwards when the Tag is found in the stored
        /// settings.
        /// </summary>
        public ReportSettingsItem(string title, string tag)
        {
            subItems = new List<ReportSettingsItem>();
            _title = title;
            _tag = tag;
            _isChecked = false;
            IsCategory = false;
            IsReport = false;
            _isExpanded = true;
            IsLineChart = false;
            IsBarChart = false;
            IsPieChart = false;
        }
        /// <summary>
        /// Returns the list itself, so callers add children to it directly. It is never null, since
        /// both constructors create it and there is no setter.
        /// </summary>
        public List<ReportSettingsItem> Children
        {
            get { return subItems; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        /// <summary>
        /// Tags are compared with string equality by their users, so case matters.
        /// </summary>
        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        public bool IsCategory { get; set; }
        public bool IsReport { get; set; }
        public bool IsLineChart { get; set; }
        public bool IsBarChart { get; set; }
        public bool IsPieChart { get; set; }
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
        /// <summary>
        /// Starts as true in both constructors.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }
    }
}
