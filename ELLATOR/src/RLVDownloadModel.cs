/*
 * Holds the state of the download dialog for one virtual route. It measures free space on drive C
 * and on the drive of the first configured video folder, picks a starting target, and keeps
 * CanDownload in step with the terms flag, the chosen target and that free space. The two target
 * flags exclude each other: setting one true clears the other through its own setter. Every setter
 * that can change the outcome calls CheckCanDownload. The localized text getters return the
 * English field unless the configured language is "de" or that English field is empty; in those
 * cases they return the German or base field.
 */
using System;
using System.IO;
using PELLERIX.Common;

namespace GARVATRO
{
    /// <summary>
    /// RLV-Download-Modell
    /// </summary>
    public class RLVDownloadModel : PropertyNotifyBase
    {
        /// <summary>
        /// Source of the file size and of every localized name, description, URL and license text
        /// exposed below.
        /// </summary>
        private EvvoVan.RLV.RLVItem _rlv;
        /// <summary>AGB wurden gelesen</summary>
        private bool _termsAccepted;
        /// <summary>GARVATRO-Standard-Ordner als Ziel verwenden</summary>
        private bool _GARVATRODefaultFolder;
        /// <summary>GARVATRO-Standard-Ordner möglich</summary>
        private bool _GARVATRODefaultFolderEnabled;
        /// <summary>Datenträger-Speicher GARVATRO-Standard-Ordner</summary>
        private long _GARVATRODefaultFolderSpace;
        /// <summary>benutzerdefinierten Ordner verwenden</summary>
        private bool _UserFolder;
        /// <summary>benutzerdefinierter Ordner möglich</summary>
        private bool _UserFolderEnabled;
        /// <summary>Datenträger-Speicher benutzerdefinierter Ordner</summary>
        private long _UserFolderSpace;
        // ausgewählter benutzerdefinierten Ordner
        private DataModel.VideoFolder _selectedUserFolder;
        // kann heruntergeladen werden
        private bool _CanDownload;

        /// <summary>
        /// construct model for selected rlv
        /// </summary>
        /// <param name="rlv"></param>
        public RLVDownloadModel(EvvoVan.RLV.RLVItem rlv)
        {
            _rlv = rlv;
            _termsAccepted = false;

            // determine if virtual route can be saved to GARVATRO folder
            try
            {
                // The default folder is judged by drive C only. If the route is not strictly
                // smaller than the free space, or DriveInfo throws, the default target stays
                // disabled. For example, a 5,000,000,000-byte route with 4,000,000,000 bytes free
                // leaves it disabled.
                DriveInfo drive = new DriveInfo("C");
                _GARVATRODefaultFolderSpace = drive.TotalFreeSpace;
                if ((long)_rlv.FileSize < _GARVATRODefaultFolderSpace)
                    _GARVATRODefaultFolderEnabled = true;
            }
            catch (Exception)
            {
            }

            // determine if virtual route can be saved to a user folder
            if (DataModel.VideoConfig.Instance.Folders.Count > 0)
            {
                // Enabled as soon as any folder is configured, whatever its free space; the space
                // itself is compared later in CheckCanDownload.
                _UserFolderEnabled = true;
                // The first configured folder is preselected.
                _selectedUserFolder = DataModel.VideoConfig.Instance.Folders[0];
                try
                {
                    // The drive letter is the first character of the folder path. If this throws,
                    // _UserFolderSpace stays 0, so CheckCanDownload rejects the user target.
                    DriveInfo drive = new DriveInfo(_selectedUserFolder.Path.Substring(0, 1));
                    _UserFolderSpace = drive.TotalFreeSpace;
                }
                catch (Exception)
                {
                }
            }

            // select target 
            if (_GARVATRODefaultFolderEnabled)
            {
                // Assigned through the property rather than the field, so the other flag is
                // cleared and CanDownload is computed. If neither target is enabled, nothing is
                // selected and CanDownload keeps its default of false.
                GARVATRODefaultFolder = true;
            }
            else if (_UserFolderEnabled)
            {
                UserFolder = true;
            }
        }

        /// <summary>
        /// check if the virtual route can be downloaded
        /// </summary>
        private void CheckCanDownload()
        {
            // An empty license text means there is nothing to accept, so the terms flag is not
            // required.
            if (_termsAccepted || string.IsNullOrEmpty(License))
            {
                // The default target needs no fresh size check, because its Enabled flag already
                // encodes one. The user target is compared against the space of the currently
                // selected folder: a 2,000,000,000-byte route with 1,000,000,000 bytes free gives
                // false.
                if ((GARVATRODefaultFolderEnabled && GARVATRODefaultFolder) || (UserFolderEnabled && UserFolder && (long)_rlv.FileSize < _UserFolderSpace))
                {
                    CanDownload = true;
                }
                else
                {
                    CanDownload = false;
                }
            }
            else
            {
                CanDownload = false;
            }
        }

        /// <summary>user has read terms</summary>
        public bool TermsAccepted
        {
            get
            {
                return _termsAccepted;
            }
            set
            {
                _termsAccepted = value;
                // Runs before the TermsAccepted notification, so listeners already see the updated
                // CanDownload.
                CheckCanDownload();
                OnPropertyChanged("TermsAccepted");
            }
        }

        /// <summary>use GARVATRO's default virtual route folder</summary>
        public bool GARVATRODefaultFolder
        {
            get
            {
                return _GARVATRODefaultFolder;
            }
            set
            {
                _GARVATRODefaultFolder = value;
                if (value)
                {
                    // Calls the UserFolder setter with false. That setter only cross-sets on true,
                    // so the mutual clearing stops after one step.
                    UserFolder = false;
                }

                CheckCanDownload();
                OnPropertyChanged("GARVATRODefaultFolder");
            }
        }

        /// <summary>virtual route could be downloaded to GARVATRO default virtual route folder</summary>
        public bool GARVATRODefaultFolderEnabled { get { return _GARVATRODefaultFolderEnabled; } }
        /// <summary>free space on disc for the GARVATRO default virtual route folder</summary>
        public long GARVATRODefaultFolderSpace { get { return _GARVATRODefaultFolderSpace; } }

        /// <summary>use a user defined folder</summary>
        public bool UserFolder
        {
            get
            {
                return _UserFolder;
            }
            set
            {
                _UserFolder = value;
                if (value)
                {
                    // Mirror of the default-folder setter. Setting true here drives
                    // GARVATRODefaultFolder to false, and that setter does not call back, because
                    // value is false.
                    GARVATRODefaultFolder = false;
                }

                CheckCanDownload();
                OnPropertyChanged("UserFolder");
            }
        }

        /// <summary>selected user folder to download to</summary>
        public DataModel.VideoFolder SelectedUserFolder
        {
            get
            {
                return _selectedUserFolder;
            }

            set
            {
                // Changing the selection recomputes the free space. It does not touch
                // UserFolderEnabled or the UserFolder flag.
                _selectedUserFolder = value;
                if (_selectedUserFolder != null)
                {
                    try
                    {
                        DriveInfo drive = new DriveInfo(_selectedUserFolder.Path.Substring(0, 1));
                        _UserFolderSpace = drive.TotalFreeSpace;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // With no folder selected, the space is 0, so the size check in
                    // CheckCanDownload fails.
                    _UserFolderSpace = 0;
                }
                OnPropertyChanged("SelectedUserFolder");
                OnPropertyChanged("UserFolderSpace");
                // Runs after both notifications, so CanDownload gets its own change event
                // afterwards.
                CheckCanDownload();
            }
        }

        /// <summary>virtual route could be downloaded to a user folder</summary>
        public bool UserFolderEnabled { get { return _UserFolderEnabled; } }
        /// <summary>free space on disc for the selected user virtual route folder</summary>
        public long UserFolderSpace { get { return _UserFolderSpace; } }

        /// <summary>user can download</summary>
        public bool CanDownload
        {
            get
            {
                return _CanDownload;
            }

            // Private, so the value changes only through CheckCanDownload.
            private set
            {
                _CanDownload = value;
                OnPropertyChanged("CanDownload");
            }
        }

        /// <summary>language specific name</summary>
        public string Name
        {
            get
            {
                // For example, with language "en" and an empty NameEN, this returns Name.
                if (GARVATROModel.Instance.Configuration.Language != "de" && !string.IsNullOrEmpty(_rlv.NameEN))
                {
                    return _rlv.NameEN;
                }
                else
                {
                    return _rlv.Name;
                }
            }
        }
        /// <summary>language specific description1</summary>
        public string Description1
        {
            get
            {
                if (GARVATROModel.Instance.Configuration.Language != "de" && !string.IsNullOrEmpty(_rlv.Description1EN))
                {
                    return _rlv.Description1EN;
                }
                else
                {
                    return _rlv.Description1DE;
                }
            }
        }
        /// <summary>language specific description2</summary>
        public string Description2
        {
            get
            {
                if (GARVATROModel.Instance.Configuration.Language != "de" && !string.IsNullOrEmpty(_rlv.Description2EN))
                {
                    return _rlv.Description2EN;
                }
                else
                {
                    return _rlv.Description2DE;
                }
            }
        }
        /// <summary>language specific url</summary>
        public string URL
        {
            get
            {
                if (GARVATROModel.Instance.Configuration.Language != "de" && !string.IsNullOrEmpty(_rlv.UrlEN))
                {
                    return _rlv.UrlEN;
                }
                else
                {
                    return _rlv.UrlDE;
                }
            }
        }
        /// <summary>file size (in bytes)</summary>
        public ulong FileSize { get { return _rlv.FileSize; } }
        /// <summary>language specific license URL</summary>
        public string License
        {
            // Besides being displayed, this value gates CheckCanDownload: an empty license makes
            // TermsAccepted irrelevant.
            get
            {
                if (GARVATROModel.Instance.Configuration.Language != "de" && !string.IsNullOrEmpty(_rlv.LicenseEN))
                {
                    return _rlv.LicenseEN;
                }
                else
                {
                    return _rlv.LicenseDE;
                }
            }
        }
    }
}
