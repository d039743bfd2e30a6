/*
 * Reflection helpers that work on the private instance fields of an object's runtime type. One
 * strips every handler bound to a given target object from a stored EventHandler; the other reads
 * a named field's value. Both catch any exception, write its message to Trace and return normally.
 */
namespace GARVATRO.BingView
{
    using Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.Compression;
    using Microsoft.MapPoint.Rendering3D.Utility;
    using Microsoft.VirtualEarth;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;

    public class Helper
    {
        public static void removeDelegate(object source, object target, string HandlerName)
        {
            try
            {
                // Private fields declared in base classes are not returned by GetFields on the
                // derived type, so only fields of the runtime type itself are searched.
                FieldInfo[] fields = source.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                EventHandler eventHandler = null;
                FieldInfo handlerField = null;
                foreach (FieldInfo field in fields)
                {
                    if (field.Name == HandlerName)
                    {
                        // The cast expects an EventHandler. A field of any other delegate type
                        // throws InvalidCastException, which is caught and traced.
                        eventHandler = (EventHandler) field.GetValue(source);
                        handlerField = field;
                    }
                }
                if (eventHandler != null)
                {
                    Delegate[] invocationList = eventHandler.GetInvocationList();
                    List<Delegate> toRemove = new List<Delegate>();
                    foreach (Delegate handler in invocationList)
                    {
                        // Matching compares the delegate's Target by reference, so static
                        // handlers, whose Target is null, match only when target is null.
                        if (handler.Target == target)
                        {
                            toRemove.Add(handler);
                        }
                    }
                    using (List<Delegate>.Enumerator enumerator = toRemove.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Delegate value = enumerator.Current;
                            eventHandler = (EventHandler) Delegate.Remove(eventHandler, value);
                        }
                    }
                    toRemove.Clear();
                    // Writes the reduced delegate back. If every handler matched, Delegate.Remove
                    // returns null and the field is set to null.
                    handlerField.SetValue(source, eventHandler);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("removeDelegate: " + exception.Message);
            }
        }

        public static object getFieldValue(object source, string fieldName)
        {
            object value = null;
            try
            {
                // If several fields share the name, the last match wins. A missing name returns
                // null, which looks the same as a field holding null.
                foreach (FieldInfo info in source.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (info.Name == fieldName)
                    {
                        value = info.GetValue(source);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("removeDelegate: " + exception.Message);
            }
            return value;
        }
    }
}
