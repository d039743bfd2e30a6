/*
 * Describes a tree node that is a user or a group, with children and its own expand and check
 * state.
 */
using System.Collections.Generic;

namespace GARVATRO
{
    public interface BaseNode
    {
        string Name { get; }
        List<BaseNode> Children { get; }

        bool isUser { get; }
        bool isGroup { get; }

        bool isExpanded { get; set; }
        bool isChecked { get; set; }
    }
}
