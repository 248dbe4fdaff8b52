namespace RaldaNo
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a task scheduler that ensures a maximum concurrency level while running on top of the ThreadPool.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>Whether the current thread is processing work items.</summary>
        [System.ThreadStatic]
        private static bool m_CurrentThreadIsProcessingItems;

        /// <summary>The list of tasks to be executed.</summary>
        private readonly LinkedList<Task> m_Tasks = new LinkedList<Task>(); // protected by lock(m_Tasks)

        /// <summary>The maximum concurrency level allowed by this scheduler.</summary>
        private readonly int m_MaxDegreeOfParallelism;

        /// <summary>Whether the scheduler is currently processing work items.</summary>
        private int m_DelegatesQueuedOrRunning = 0; // protected by lock(m_Tasks)

        /// <summary>
        /// The degree must be at least 1; a value of 1 gives strict first-in, first-out execution.
        /// </summary>
        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new System.ArgumentOutOfRangeException("maxDegreeOfParallelism");
            this.m_MaxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        /// <summary>Queues a task to the scheduler.</summary>
        /// <param name="task">The task to be queued.</param>
        protected sealed override void QueueTask(Task task)
        {
            // Add the task to the list of tasks to be processed.  If there aren't enough
            // delegates currently queued or running to process tasks, schedule another.
            lock (m_Tasks)
            {
                m_Tasks.AddLast(task);
                // The running-delegate count never exceeds the limit; once the limit is reached,
                // new tasks wait in the list for an existing worker to take them.
                if (m_DelegatesQueuedOrRunning < this.m_MaxDegreeOfParallelism)
                {
                    ++m_DelegatesQueuedOrRunning;
                    NotifyThreadPoolOfPendingWork();
                }
            }
        }

        /// <summary>
        /// Informs the ThreadPool that there's work to be executed for this scheduler.
        /// </summary>
        private void NotifyThreadPoolOfPendingWork()
        {
            // UnsafeQueueUserWorkItem does not flow the execution context; each worker drains the
            // list until it is empty.
            System.Threading.ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                // Note that the current thread is now processing work items.
                // This is necessary to enable inlining of tasks into this thread.
                m_CurrentThreadIsProcessingItems = true;
                try
                {
                    // Process all available items in the queue.
                    while (true)
                    {
                        Task item;
                        lock (m_Tasks)
                        {
                            // When there are no more items to be processed,
                            // note that we're done processing, and get out.
                            if (m_Tasks.Count == 0)
                            {
                                // The decrement happens under the same lock as the empty check, so
                                // a task queued at that moment starts a new worker.
                                --m_DelegatesQueuedOrRunning;
                                break;
                            }

                            // Get the next item from the queue
                            item = m_Tasks.First.Value;
                            // The task is removed inside the lock and run outside it, so a long
                            // task never blocks queuing.
                            m_Tasks.RemoveFirst();
                        }

                        // Execute the task we pulled out of the queue
                        TryExecuteTask(item);
                    }
                }

                // We're done processing items on the current thread
                finally
                {
                    // Reset in finally so that a thread pool thread returned to the pool does not
                    // keep allowing inlining.
                    m_CurrentThreadIsProcessingItems = false;
                }
            }, null);
        }

        /// <summary>Tries to execute a task synchronously on the current thread.</summary>
        /// <param name="task">The task to be executed.</param>
        /// <param name="taskWasPreviouslyQueued"></param>
        /// <returns>Whether the task could be executed synchronously.</returns>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // If this thread isn't already processing a task, we don't support inlining
            if (!m_CurrentThreadIsProcessingItems) return false;

            // If the task was previously queued, remove it from the queue
            if (taskWasPreviouslyQueued)
                // Try to run the task.
                if (TryDequeue(task))
                    return TryExecuteTask(task);
                else
                    return false;
            else
                return TryExecuteTask(task);
        }

        /// <summary>
        /// Attempts to remove a previously scheduled task from the scheduler.
        /// </summary>
        /// <param name="task">The task to be removed</param>
        /// <returns>Whether the task could be found and removed</returns>
        protected sealed override bool TryDequeue(Task task)
        {
            // Returns false when a worker has already taken the task.
            lock (m_Tasks) return m_Tasks.Remove(task);
        }

        /// <summary>
        /// Gets the maximum concurrency level supported by this scheduler.
        /// </summary>
        public sealed override int MaximumConcurrencyLevel
        {
            get { return m_MaxDegreeOfParallelism; }
        }

        /// <summary>Gets an enumerable of the tasks currently scheduled on this scheduler.</summary>
        /// <returns>An enumerable of the tasks currently scheduled.</returns>
        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.TryEnter(m_Tasks, ref lockTaken);
                // The live list is returned for the debugger; NotSupportedException tells the
                // debugger the list is busy.
                if (lockTaken) return m_Tasks;
                else throw new System.NotSupportedException();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(m_Tasks);
            }
        }
    }
}
