/*
 * Per-player counters for automatic actions, idle time and sit-out time, all starting at zero.
 */
namespace SYNETOR.Online2.Interfaces {
    public class PlayerActionEntry {
        public int AutoActionCount = 0;
        public long IdleTime = 0;
        public long SitOutTime = 0;
    }
}
