namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 异步任务细节进度变更事件参数
    /// </summary>
    public class DetailProgressChangedEventArgs : CancelableProgressChangedEventArgs
    {
        /// <summary>
        /// The three-argument constructor derives the percentage with integer division: current 3
        /// of total 8 gives 100*3/8 = 37. A total of 0 reports 100. 100*current is computed in int
        /// and overflows once current exceeds int.MaxValue/100.
        /// </summary>
        private int current;
        private int total;

        /// <summary>
        /// 实例化对象
        /// </summary>
        /// <param name="progressPercentage"></param>
        /// <param name="userState"></param>
        /// <param name="current"></param>
        /// <param name="total"></param>
        public DetailProgressChangedEventArgs(int progressPercentage, object userState, int current, int total)
            : base(progressPercentage, userState)
        {
            this.current = current;
            this.total = total;
        }

        /// <summary>
        /// 实例化对象
        /// </summary>
        /// <param name="current"></param>
        /// <param name="total"></param>
        /// <param name="userState"></param>
        public DetailProgressChangedEventArgs(int current, int total, object userState)
            : this(total == 0 ? 100 : 100 * current / total, userState, current, total)
        { }

        /// <summary>
        /// 目前进度
        /// </summary>
        public int Current
        {
            get { return current; }
        }

        /// <summary>
        /// 总进度
        /// </summary>
        public int Total
        {
            get { return total; }
        }
    }
}
