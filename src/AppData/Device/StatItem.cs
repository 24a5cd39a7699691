namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// Statistic of a list: item count, total size, and whether the numbers are stale.
    /// </summary>
    public class StatItem : IStatItem
    {
        public int Count { get; set; }
        public long Size { get; set; }
        public bool IsDirtied { get; set; }
    }
}
