/*
 * Checks the two task schedulers by starting tasks on them and tracking how many run at once with
 * an interlocked counter and a running maximum.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Xunit;

    public class SchedulerTests
    {
        /// <summary>
        /// Caps every wait, so a faulty scheduler fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

        private static Task[] StartAll(TaskScheduler scheduler, int count, Action<int> work)
        {
            // Each task receives its index, which the ordering test records.
            return Enumerable.Range(0, count)
                .Select(i => Task.Factory.StartNew(() => work(i), CancellationToken.None, TaskCreationOptions.None, scheduler))
                .ToArray();
        }

        [Fact]
        public void LimitedScheduler_NeverRunsMoreTasksAtOnceThanItsLevel()
        {
            // Enough pool threads that a scheduler ignoring its level would show it.
            ThreadPool.GetMinThreads(out var workers, out var ports);
            // At least 12 pool threads are available, so a scheduler that ignored its level could
            // run more than two at once; the finally block restores the old minimum.
            ThreadPool.SetMinThreads(Math.Max(workers, 12), ports);
            try
            {
                int running = 0, most = 0;
                using (var gate = new ManualResetEventSlim(false))
                {
                    // All ten tasks block on the gate, so while the level holds exactly two run
                    // and the rest stay queued.
                    var tasks = StartAll(new LimitedConcurrencyLevelTaskScheduler(2), 10, i =>
                    {
                        var now = Interlocked.Increment(ref running);
                        InterlockedMax(ref most, now);
                        gate.Wait();
                        Interlocked.Decrement(ref running);
                    });
                    // Wait until two tasks are inside, then release them all; most must still end
                    // at 2.
                    Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref running) == 2, Limit));
                    gate.Set();
                    Assert.True(Task.WaitAll(tasks, Limit));
                }
                Assert.Equal(2, most);
            }
            finally
            {
                ThreadPool.SetMinThreads(workers, ports);
            }
        }

        [Fact]
        public void OrderedScheduler_RunsTasksOneByOneInQueueOrder()
        {
            int running = 0, most = 0;
            var order = new ConcurrentQueue<int>();
            var tasks = StartAll(new OrderedTaskScheduler(), 20, i =>
            {
                InterlockedMax(ref most, Interlocked.Increment(ref running));
                order.Enqueue(i);
                Interlocked.Decrement(ref running);
            });
            Assert.True(Task.WaitAll(tasks, Limit));
            // A maximum of 1 shows that the tasks never overlapped, and the queue shows they ran
            // in the order they were started.
            Assert.Equal(1, most);
            Assert.Equal(Enumerable.Range(0, 20), order);
        }

        [Fact]
        public void LimitedScheduler_RefusesALevelBelowOne()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new LimitedConcurrencyLevelTaskScheduler(0));
            Assert.Equal(3, new LimitedConcurrencyLevelTaskScheduler(3).MaximumConcurrencyLevel);
        }

        /// <summary>
        /// Raises target to value unless it already holds at least that, retrying when another
        /// thread changes target between the read and the compare-exchange.
        /// </summary>
        private static void InterlockedMax(ref int target, int value)
        {
            int seen;
            while ((seen = Volatile.Read(ref target)) < value && Interlocked.CompareExchange(ref target, value, seen) != seen)
            {
            }
        }
    }
}
