using System;

namespace Zennelia.Common
{
    /// <summary>
    /// Recorded DC demo activations: HKCU Globals\DCDemo, one value per program key holding the
    /// end of the demo (DateTime ticks).
    /// </summary>
    public static class DCDemoActivation
    {
        private const string KeyDCDemo = Registry.KeyGlobals + @"\DCDemo";

        /// <summary>
        /// True only while a recorded DC demo for this program runs.
        /// </summary>
        public static bool IsDemoEnabled(int programKey)
        {
            long ticks;
            var value = Registry.GetValue(KeyDCDemo, programKey.ToString(), true, false);
            if (value == null || !long.TryParse(value.ToString(), out ticks) || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                return false;
            }
            return DateTime.Now < new DateTime(ticks);
        }
    }
}
