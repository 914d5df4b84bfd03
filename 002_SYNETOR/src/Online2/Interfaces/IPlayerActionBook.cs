/*
 * Per-player counters for automatic actions, idle time and sit-out time, with resets, plus a
 * PlayerActionEntry read per player; time arguments are longs.
 */
namespace SYNETOR.Online2.Interfaces {
    public interface IPlayerActionBook {
        void IncrementAutoActionCount(InstanceID<IPlayer> player);

        void IncrementIdleTime(InstanceID<IPlayer> player, long time);

        void IncrementSitOutTime(InstanceID<IPlayer> player, long time);

        void ResetSitOutTime(InstanceID<IPlayer> player);

        void ResetAll(InstanceID<IPlayer> player);

        PlayerActionEntry GetPlayerActionEntry(InstanceID<IPlayer> player);
    }
}
