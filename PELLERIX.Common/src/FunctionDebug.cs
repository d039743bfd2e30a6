using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PELLERIX.Common
{
    /// <summary>
    /// Profiling of functions and property notifications. It records only while
    /// PropertyNotifyBase.ActivateProfiling is set and writes its findings to the trace.
    /// </summary>
    public class FunctionDebug
    {
        private static readonly FunctionDebug instance = new FunctionDebug();

        public static FunctionDebug Instance
        {
            get { return instance; }
        }

        [ThreadStatic]
        private static Dictionary<string, long> startTicks;

        private readonly Dictionary<string, int> propertyCalls = new Dictionary<string, int>();

        private static bool active
        {
            get { return PELLERIX.CommonPCL.PropertyNotifyBase.ActivateProfiling; }
        }

        /// <summary>
        /// Marks the start of a timed function.
        /// </summary>
        public static void BeginFunction(string name)
        {
            if (!active)
                return;
            if (startTicks == null)
                startTicks = new Dictionary<string, long>();
            startTicks[name] = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Ends a function begun on the same thread and traces its run time.
        /// </summary>
        public static void EndFunction(string name)
        {
            long start;
            if (!active || startTicks == null || !startTicks.TryGetValue(name, out start))
                return;
            startTicks.Remove(name);
            double ms = (Stopwatch.GetTimestamp() - start) * 1000.0 / Stopwatch.Frequency;
            System.Diagnostics.Trace.WriteLine(string.Format("FunctionDebug: {0} {1:F2} ms", name, ms));
        }

        /// <summary>
        /// Counts a notification of property on the given class that reached handlers subscribers.
        /// </summary>
        public static void PropertyCalled(string className, string property, int handlers)
        {
            if (!active)
                return;
            string key = className + "." + property;
            int count;
            lock (instance.propertyCalls)
            {
                instance.propertyCalls.TryGetValue(key, out count);
                instance.propertyCalls[key] = ++count;
            }
            System.Diagnostics.Trace.WriteLine(string.Format("FunctionDebug: {0} #{1} ({2} handlers)", key, count, handlers));
        }
    }
}
