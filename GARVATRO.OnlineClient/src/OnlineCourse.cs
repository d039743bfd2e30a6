using static GARVATRO.Database.Common;

namespace GARVATRO.OnlineClient
{
#if PCL_PELLERIX
    public class OnlineCourse
    {
        long courseID;
        long authorID;
        string title;
        string titleEN;
        CourseType type;
        double length;
        string description;
        string descriptionEN;
        string coursePath;
        WMGeo.Point2D start;
        string country;
        double heightdiff;
        double maxGrade;
        double minGrade;
        bool hidden;

        public OnlineCourse()
        {
            courseID = -1;
            hidden = false;
        }

        public long getCourseID()
        {
            return courseID;
        }

        public void setCourseID(long id)
        {
            courseID = id;
        }

        public long getAuthorID()
        {
            return authorID;
        }

        public void setAuthorID(long id)
        {
            authorID = id;
        }

        public string getTitleEN()
        {
            return titleEN;
        }

        public void setTitleEN(string t)
        {
            titleEN = t;
        }

        public CourseType getType()
        {
            return type;
        }

        public void setType(CourseType t)
        {
            type = t;
        }

        public double getLength()
        {
            return length;
        }

        public void setLength(double len)
        {
            length = len;
        }

        public string getDescription()
        {
            return description;
        }

        public void setDescription(string desc)
        {
            description = desc;
        }

        public string getDescriptionEN()
        {
            return descriptionEN;
        }

        public void setDescriptionEN(string desc)
        {
            descriptionEN = desc;
        }

        public string getCourseFile()
        {
            return coursePath;
        }

        public void setCourseFile(string path)
        {
            coursePath = path;
        }

        public WMGeo.Point2D getStart()
        {
            return start;
        }

        public void setStart(WMGeo.Point2D s)
        {
          start = s;
        }

        public string getCountry()
        {
            return country;
        }

        public void setCountry(string c)
        {
            country = c;
        }

        public double getHeightDiff()
        {
            return heightdiff;
        }

        public void setHeightDiff(double h)
        {
            heightdiff = h;
        }

        public double getMaxGrade()
        {
            return maxGrade;
        }

        public void setMaxGrade(double m)
        {
            maxGrade = m;
        }

        public double getMinGrade()
        {
            return minGrade;
        }

        public void setMinGrade(double m)
        {
            minGrade = m;
        }

        public bool getHidden()
        {
            return hidden;
        }

        public void setHidden(bool h)
        {
            hidden = h;
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
    }
#endif
}
