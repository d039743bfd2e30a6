// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Binding): input bindings. Actions, binding
// sets and focus are only recorded; no input device feeds them.
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.Geometry.VectorMath;

namespace Microsoft.MapPoint.Binding
{
    public delegate bool BindingAction(EventData cause);

    public class EventData
    {
        public object Tag { get; set; }
        /// <summary>True for a press, false for a release.</summary>
        public bool Activate { get; set; }
    }

    public interface IFocus
    {
        bool LoseFocus();
    }

    /// <summary>Owner of actions and binding sets; Intersects says whether a pointer ray hits it.</summary>
    public class BindingsSource
    {
        public BindingsSource(Type owner) { Owner = owner; }

        public Type Owner { get; }

        public virtual bool Intersects(Ray3DIntersectionList intersections) { return false; }
    }

    public class ActionSystem
    {
    }

    /// <summary>Binding sets read from a bindings XML document.</summary>
    public class Bindings
    {
        public Bindings(ActionSystem actionSystem, string xml, BindingsSource source)
        {
            ActionSystem = actionSystem;
            Xml = xml;
            Source = source;
        }

        public ActionSystem ActionSystem { get; }
        public string Xml { get; }
        public BindingsSource Source { get; }
    }

    public class MouseDevice
    {
        public int WheelTotal { get; private set; }

        public void Wheel(int delta) { WheelTotal += delta; }
    }

    public class BindingsManager
    {
        private readonly Dictionary<string, BindingAction> actions = new Dictionary<string, BindingAction>();
        private readonly List<string> activeSets = new List<string>();
        private readonly Dictionary<IFocus, string> focusSets = new Dictionary<IFocus, string>();
        private IFocus focus;

        public ActionSystem ActionSystem { get; } = new ActionSystem();
        public MouseDevice Mouse { get; } = new MouseDevice();

        public void RegisterAction(BindingsSource source, string name, BindingAction action)
        {
            actions[Key(source, name)] = action;
        }

        public void UnregisterAction(BindingsSource source, string name)
        {
            actions.Remove(Key(source, name));
        }

        public void AddActiveBindingSet(BindingsSource source, string setName)
        {
            activeSets.Add(Key(source, setName));
        }

        public void RemoveActiveBindingSet(BindingsSource source, string setName)
        {
            activeSets.Remove(Key(source, setName));
        }

        /// <summary>Gives focus to requester unless another holds it; a holder is asked to let go.</summary>
        public bool RequestFocus(IFocus requester, bool exclusive)
        {
            if (focus != null && focus != requester && !focus.LoseFocus())
                return false;
            focus = requester;
            return true;
        }

        public void AddFocusBindingSet(IFocus owner, BindingsSource source, string setName)
        {
            focusSets[owner] = Key(source, setName);
        }

        public void ClearFocusBindingSet(IFocus owner)
        {
            focusSets.Remove(owner);
        }

        public void ReleaseFocus(IFocus owner)
        {
            if (focus == owner)
                focus = null;
        }

        private static string Key(BindingsSource source, string name)
        {
            return (source != null && source.Owner != null ? source.Owner.FullName : "") + "/" + name;
        }
    }
}
