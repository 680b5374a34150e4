// Stand-in for the usage-metrics library, which can't be had here: it counts each named event in
// this process and sends nothing anywhere.
using System.Collections.Generic;

namespace EasyPrinterManagerV2.Model.Common
{
    public static class AMCU
    {
        private static readonly Dictionary<string, int> Counts = new Dictionary<string, int>();

        /// <summary>
        /// Counts one more of the named event.
        /// </summary>
        public static void AMPV_EPM_INCREMENT(string eventName)
        {
            lock (Counts)
            {
                Counts[eventName] = GetCount(eventName) + 1;
            }
        }

        /// <summary>
        /// Gets how often the named event was counted.
        /// </summary>
        public static int GetCount(string eventName)
        {
            lock (Counts)
            {
                int count;
                Counts.TryGetValue(eventName, out count);
                return count;
            }
        }
    }
}
