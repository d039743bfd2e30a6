/*
 * Holds the data for one course marker: whether the course is online, its file name, title,
 * description, numeric course id and a latitude/longitude/altitude position. Every property is a
 * plain get and set over its own field with no checks, so null strings and any id value are stored
 * exactly as given.
 */
namespace GARVATRO.BingView
{
    public class CourseMarkerData
    {
        private bool onlineCourse;
        private string fileName;
        private string title;
        private string description;
        private ulong courseId;
        private Microsoft.MapPoint.Rendering3D.LatLonAlt position;

        public CourseMarkerData()
        {
            // Sets the online flag to false, the same value a bool field gets by default. The
            // other fields keep their type defaults until assigned.
            onlineCourse = false;
        }
        public bool isOnlineCourse
        {
            get
            {
                return this.onlineCourse;
            }
            set
            {
                this.onlineCourse = value;
            }
        }
        
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }
        public ulong CourseID
        {
            get
            {
                return this.courseId;
            }
            set
            {
                this.courseId = value;
            }
        }
        public Microsoft.MapPoint.Rendering3D.LatLonAlt Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
            }
        }
    }
}
