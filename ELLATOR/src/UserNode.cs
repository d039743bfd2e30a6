/*
 * Wraps a database User as a leaf tree node that never has children or expands, and reports each
 * change to isChecked through one static handler shared by all instances.
 */
using System;
using System.Collections.Generic;

namespace GARVATRO
{
    public class UserNode : BaseNode
    {
        public UserNode(GARVATRO.Database.User u)
        {
            UserObject = u;
        }       
        
        public GARVATRO.Database.User UserObject { get; set; }
        public string Name
        {
            get
            {
                // The displayed name is whatever the User's ToString() returns.
                return UserObject.ToString();
            }
        }
        
        public List<BaseNode> Children
        {
            get
            {
                // A new empty list is returned on every call, so items added to it are lost.
                return new List<BaseNode>();
            }
        }
        public bool isUser
        {
            get { return true; }
        }
        public bool isGroup
        {
            get { return false; }
        }

        public bool isExpanded
        {
            get { return false; }
            set { }
        }
        private bool _isChecked;

        /// <summary>
        /// Kombination mit statischem Event erlaubt allen UserNode-Instanzen Änderungen der isChecked-Property zentral zu behandeln
        /// </summary>
        public static EventHandler OnCheckStateChanged;

        public bool isChecked
        {
            get { return _isChecked; }
            set {
                _isChecked = value;
                // Raised on every assignment, even when the value does not change, with this node
                // as sender and null event args.
                if (OnCheckStateChanged != null)
                {
                    OnCheckStateChanged(this, null);
                }
            }
        }
    }
}
