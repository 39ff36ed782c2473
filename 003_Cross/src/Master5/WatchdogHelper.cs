/*
 * Substitutes 100 for a zero or negative watchdog interval and returns positive intervals
 * unchanged.
 */
namespace Cross.Master5
{
    public static class WatchdogHelper
    {
        public static int GetWatchdogInterval(int initialInterval)
        {
            if (initialInterval <= 0)
                return 100;
            else
            {
                return initialInterval;
            }
        }
    }
}
