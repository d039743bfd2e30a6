/*
 * Builds a lazily filled, sorted child list for a tree node that wraps a UserGroup. On first
 * access to Children, subgroups whose ID is -2 become nested GroupNode children. Every other
 * subgroup is flattened, so its users and those of all its descendants appear as direct UserNode
 * children. The group's own users follow, and the whole list is then sorted with groups ahead of
 * users.
 */
using System;
using System.Collections.Generic;
using GARVATRO.Database;

namespace GARVATRO
{
    public class GroupNode : BaseNode
    {
        List<BaseNode> children = new List<BaseNode>();
        /// <summary>
        /// Orders group nodes before user nodes and sorts each kind by Name with culture-sensitive
        /// string.Compare; for example user "b", group "z", user "a" sorts to group "z", user "a",
        /// user "b".
        /// </summary>
        private static int Compare(BaseNode x, BaseNode y)
        {
            if (x is GroupNode && y is GroupNode)
            {
                return string.Compare(x.Name,y.Name);
            }
            else if (x is UserNode && y is UserNode)
            {
                return string.Compare(x.Name, y.Name);
            }
            else if (x is GroupNode)
                return -1;
            else
                return 1;
        }
        public GroupNode(UserGroup g)
        {
            GroupObject = g;
            _isExpanded = true;
        }

        public UserGroup GroupObject { get; set; }      
        public string Name
        {
            get
            {
                return GroupObject.Name;
            }
        }

        /// <summary>
        /// Recurses through every nested subgroup without checking ID, so group A holding user u1
        /// and subgroup B holding user u2 adds both u1 and u2 straight to this node's list.
        /// </summary>
        void AddGroupToChildren(UserGroup g)
        {
            foreach (User u in g.Users)
            {
                children.Add(new UserNode(u));
            }
            foreach (UserGroup u in g.SubGroups)
            {                                   
                AddGroupToChildren(u);                        
            }             
        }
        public  List<BaseNode> Children
        {
            get
            {
                // The filled list is cached; a group with no users and no subgroups stays empty
                // and is rebuilt on each access.
                if (children.Count > 0)
                    return children;
                
                if(this !=null)
                {
                    foreach (UserGroup g in this.GroupObject.SubGroups)
                    {
                        if(g.ID == -2)
                            children.Add(new GroupNode(g));
                        else
                            AddGroupToChildren(g);
                    }
                    foreach (User u in GroupObject.Users)
                    {
                        children.Add(new UserNode(u));
                    }
                    children.Sort(new Comparison<BaseNode>(Compare));
                }         
     
                return children;
            }
        }
        public bool isUser
        {
            get { return false; }
        }
        public bool isGroup
        {
            get { return true; }
        }
        bool _isExpanded;
        public bool isExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }
        private bool _isChecked;
        public bool isChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
    }
}
