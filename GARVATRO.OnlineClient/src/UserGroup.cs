namespace GARVATRO.OnlineClient
{
#if PCL_PELLERIX
    public class UserGroup
    {
        long groupID;
        long creatorID;
        string creatorName;
        string title;
        string description;

        public UserGroup()
        {
            groupID = -1;
        }

        public long getGroupID()
        {
            return groupID;
        }

        public long getCreatorID()
        {
            return creatorID;
        }

        public string getCreatorName()
        {
            return creatorName;
        }

        public string getTitle()
        {
            return title;
        }

        public string getDescription()
        {
            return description;
        }

        public void setGroupID(long id)
        {
            groupID = id;
        }

        public void setCreatorID(long id)
        {
            creatorID = id;
        }

        public void setCreatorName(string name)
        {
            creatorName = name;
        }

        public void setTitle(string name)
        {
            title = name;
        }

        public void setDescription(string desc)
        {
            description = desc;
        }

        public override string ToString()
        {
            return title;
        }
    }
#endif
}
