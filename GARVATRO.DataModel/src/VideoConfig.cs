/*
 * Keeps a single shared list of video folder paths that can be loaded from and saved to an XML
 * file through XmlSerializer. Loading swaps in a new shared instance; after loading, adding or
 * replacing, the current paths are copied to CourseTreeFolder.VideoFolders. The file name
 * remembered by loadConfig is reused by the argument-less saveConfig.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// One configured folder; Path is written as an XML attribute, and the parameterless
    /// constructor starts it as an empty string.
    /// </summary>
    public class VideoFolder
    {
        private String _path;

        public VideoFolder()
        {
            _path = "";
        }

        public VideoFolder(String path)
        {
            _path = path;
        }
        
        [XmlAttribute]
        public String Path
        {
            get { return _path; }
            set { _path = value; }
        }
    }


    public class VideoConfig
    {
        static private String _ConfigFilename;
        static private Boolean _Loaded = false;

        private List<VideoFolder> _folders;

        static private VideoConfig _Instance = null;
        public static VideoConfig Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new VideoConfig();
                }
                return _Instance;
            }
        }
        private VideoConfig()
        {
            _folders = new List<VideoFolder>();
        }

        /// <summary>
        /// Records the file name before trying to read, so saveConfig() writes back to the same
        /// file even when loading fails.
        /// </summary>
        public static void loadConfig(String filename)
        {
            _ConfigFilename = filename;
            Stream reader = null;
            try
            {
                reader = GARVATRODataModel.Platform.OpenFileForReading(filename);
                XmlSerializer deserializer = new XmlSerializer(typeof(VideoConfig));

                _Instance = (VideoConfig)deserializer.Deserialize(reader);
                // Loaded only turns true here, after a successful deserialize; a failure leaves it
                // unchanged.
                _Loaded = true;
                // A file without folder entries can leave the list null, and the other methods
                // enumerate it without checking.
                if (_Instance._folders == null)
                {
                    _Instance._folders = new List<VideoFolder>();
                }
                GARVATRO.CourseManager.CourseTreeFolder.VideoFolders = _Instance.FolderPaths();
            }
            catch (Exception e)
            {
                // On any failure the shared instance becomes an empty configuration and the
                // message is traced.
                _Instance = new VideoConfig();
                GARVATRODataModel.Platform.TraceWriteLine("VideoConfig.loadConfig: " + e.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
        }
        public static void saveConfig()
        {
            saveConfig(_ConfigFilename);
        }

        public static void saveConfig(String filename)
        {
            Stream writer = null;
            try
            {
                writer = GARVATRODataModel.Platform.OpenFileForWriting(filename);
                XmlSerializer serializer = new XmlSerializer(typeof(VideoConfig));
                serializer.Serialize(writer, _Instance);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Compares lowercased paths, so "C:\Videos" matches "c:\videos"; a null argument throws at
        /// the ToLower call.
        /// </summary>
        public bool ContainsFolder(String folder)
        {
            foreach (VideoFolder s in _folders)
            {
                if(s.Path.ToLower() == folder.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        public void Add(String folder)
        {
            // The empty check runs first, so null never reaches ContainsFolder.
            if(!String.IsNullOrEmpty(folder) && !ContainsFolder(folder))
            {
                _folders.Add(new VideoFolder(folder));
                GARVATRO.CourseManager.CourseTreeFolder.VideoFolders = _Instance.FolderPaths();
            }
        }

        public void Replace(String oldFolder, String newFolder)
        {
            if (!String.IsNullOrEmpty(oldFolder))
            {
                // Only the first case-insensitive match is removed; the break leaves the loop
                // right after Remove, before the enumeration continues over the changed list.
                foreach (VideoFolder v in _folders)
                {
                    if(oldFolder.ToLower() == v.Path.ToLower())
                    {
                        _folders.Remove(v);
                        break;
                    }
                }
            }
            // The new path goes at the end without a duplicate check, even when no old entry
            // matched; an empty newFolder makes this a pure removal.
            if(!String.IsNullOrEmpty(newFolder))
            {
                _folders.Add(new VideoFolder(newFolder));
            }
            GARVATRO.CourseManager.CourseTreeFolder.VideoFolders = _Instance.FolderPaths();
        }

        /// <summary>
        /// Returns a fresh list of path strings, so changing it does not touch the stored folders.
        /// </summary>
        public List<string> FolderPaths()
        {
            List<string> folders = new List<String>();
            foreach (VideoFolder f in _folders)
            {
                folders.Add(f.Path);
            }
            return folders;
        }

        public static Boolean Loaded
        {
            get
            {
                return _Loaded;
            }
        }

        /// <summary>
        /// Returns the stored list itself; changes made through it are not copied to
        /// CourseTreeFolder.VideoFolders.
        /// </summary>
        public List<VideoFolder> Folders
        {
            get { return _folders; }
        }
    }
}
