/*
 * Tests for TDConcurrentCollection that check its positional order, its id lookup and its two
 * counts stay in step. The checks cover a run of single-threaded edits, a thousand parallel adds,
 * and a Clear that runs while another thread's Add waits on the collection's SyncRoot. A last test
 * sets a scheduler as SyncContext and then compares the order and counts once that scheduler has
 * run all its queued work.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Xunit;

    public class TDConcurrentCollectionTests
    {
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

        [Fact]
        public void ConcurrentCollection_KeepsListAndDictionaryInStep()
        {
            var cc = new TDConcurrentCollection<Item>(Item.Range(2));
            cc.Add(new Item(3, "c3"));
            cc.AddRange(new[] { new Item(4, "c4"), new Item(1, "dup"), new Item(null) });
            cc.Insert(0, new Item(0, "c0"));
            Assert.True(cc.AddUnique(new Item(5, "c5")));
            Assert.False(cc.AddUnique(new Item(5, "dup")));
            Assert.Equal("c0,c1,c2,c3,c4,c5", string.Join(",", Enumerable.Range(0, cc.Count).Select(i => cc[i].Code)));

            Assert.Equal("c3", cc.GetById(3).Code);
            // From ids 0 to 5, only 2 and 4 are even and above zero; the ids are sorted first
            // because FindAll's order is not what is under test.
            Assert.Equal(new long?[] { 2, 4 }, cc.FindAll(i => i.Id % 2 == 0 && i.Id > 0).Select(i => i.Id).OrderBy(i => i));
            Assert.True(cc.RemoveById(3));
            cc.RemoveAt(0);
            cc.Update(new Item(6, "c6"));
            ITDList asList = cc;
            Assert.Same(cc.GetById(6), asList.FindById(6L));
            Assert.True(asList.RemoveById(6L));
            // Trace: six items, less id 3 gives 5, less index 0 gives 4, Update with the unknown
            // id 6 gives 5, and removing 6 gives 4 again, so Update added the item.
            Assert.Equal(4, cc.Count);
            Assert.Equal(4, cc.ImmediateCount);
            Assert.Null(cc.GetById(3));
            Assert.Throws<ArgumentNullException>(() => cc.Add(new Item(null)));

            var shared = new TDConcurrentCollection<Item>();
            Parallel.For(0, 1000, i => shared.Add(new Item(i)));
            Assert.Equal(1000, shared.Count);
            Assert.Equal(1000, shared.ImmediateCount);

            // An Add held at the lock while Clear runs must not leave the list and dictionary apart.
            var cleared = new TDConcurrentCollection<Item>();
            // The thread's Add has to contend for the SyncRoot this test holds, so it cannot
            // finish before Clear has run.
            var adder = new Thread(() => cleared.Add(new Item(1)));
            lock (((System.Collections.ICollection)cleared).SyncRoot)
            {
                adder.Start();
                // Spinning until the thread is in WaitSleepJoin makes Clear run only after the Add
                // has started and is waiting.
                SpinWait.SpinUntil(() => adder.ThreadState.HasFlag(ThreadState.WaitSleepJoin));
                cleared.Clear();
            }
            adder.Join();
            Assert.Equal(cleared.Count, cleared.ImmediateCount);
        }

        [Fact]
        public void ReplaceById_PutsTheNewInstanceInTheOldPlace()
        {
            var cc = new TDConcurrentCollection<Item>(new[] { new Item(1, "a"), new Item(2, "b") });
            var a2 = new Item(1, "a2");
            Assert.True(cc.ReplaceById(a2));
            Assert.True(((ITDList)cc).AddOrReplaceById(new Item(2, "b2")));
            Assert.Equal(2, cc.Count);
            Assert.Same(a2, cc[0]);
            Assert.Equal("b2", cc[1].Code);
        }

        [Fact]
        public void SyncContext_RunsChangesOnTheSchedulerWithoutBlockingCallers()
        {
            var scheduler = new OrderedTaskScheduler();
            var cc = new TDConcurrentCollection<Item> { SyncContext = scheduler };
            var changes = Task.Run(() =>
            {
                cc.Add(new Item(1, "a"));
                cc.Add(new Item(2, "b"));
                cc.Insert(0, new Item(3, "c"));
                cc.RemoveById(2);
            });
            // The changes have to return within Limit while the scheduler may not yet have run
            // them.
            Assert.True(changes.Wait(Limit));

            // The scheduler runs its tasks in order, so once this one has run, so have the changes.
            var drained = Task.Factory.StartNew(() => { }, CancellationToken.None, TaskCreationOptions.None, scheduler);
            Assert.True(drained.Wait(Limit));
            // Add a, add b, insert c at 0 and remove id 2 leaves c then a.
            Assert.Equal(2, cc.Count);
            Assert.Equal("c", cc[0].Code);
            Assert.Equal("a", cc[1].Code);
            Assert.Equal(cc.ImmediateCount, cc.Count);
        }
    }
}
