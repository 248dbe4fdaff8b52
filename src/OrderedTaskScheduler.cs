namespace RaldaNo
{
    /// <summary>
    /// Provides a task scheduler that ensures that all tasks are order sequentially. No Parallelizm.
    /// </summary>
    public class OrderedTaskScheduler : LimitedConcurrencyLevelTaskScheduler
    {
        /// <summary>
        /// A concurrency level of 1 means tasks run one at a time in queue order.
        /// </summary>
        public OrderedTaskScheduler()
            : base(1)
        {
        }
    }
}
