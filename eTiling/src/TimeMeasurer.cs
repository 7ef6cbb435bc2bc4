/*
 * Keeps a list type for name and tick-count pairs, but every public method has an empty body, so
 * calls to Start, Stop, WriteComment, Initialize and Uninitialize have no effect and need no
 * order.
 */
using System.Collections.Generic;

namespace eTiling
{
    static class TimeMeasurer
    {

        /// <summary>
        /// Pairs a label with a tick count, both stored exactly as passed to the constructor.
        /// </summary>
        private class MyStapWatch
        {
            public string Name;
            public int TickCount;
            public MyStapWatch(string name, int tickCount)
            {
                this.Name = name;
                this.TickCount = tickCount;
            }
        }
        static List<MyStapWatch> stopWatches = new List<MyStapWatch>();

        public static void Start(string message)
        {
        }
        public static void Stop(string message)
        {
        }

        public static void WriteComment(string comment)
        {
        }

        public static void Initialize()
        {
        }
        public static void Uninitialize()
        {
        }
    }
}
