/*
 * Checks SecurityManager's one instance per user id, the permissions it grants from a
 * "~"-separated list, and the thread principal it sets.
 */
namespace RaldaNo.Tests
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using RaldaNo.Security;
    using Xunit;

    public class SecurityManagerTests
    {
        [Fact]
        public void Permissions_AreGrantedFromTheListAndSetOnThePrincipal()
        {
            // The same id gives the same object, and another id a different one.
            var manager = SecurityManager.GetInstance(41);
            Assert.Same(manager, SecurityManager.GetInstance(41));
            Assert.NotSame(manager, SecurityManager.GetInstance(42));

            manager.Init("ann", "secret", "~A~b~");
            Assert.True(manager.IsPermissionGranted("a"));
            // Permission names match without regard to case: the list grants "a" from A and "B"
            // from b.
            Assert.True(manager.IsPermissionGranted("B"));
            Assert.False(manager.IsPermissionGranted("C"));
            // Init also sets the thread's principal, with the user name and the granted
            // permissions as roles.
            Assert.Equal("ann", Thread.CurrentPrincipal.Identity.Name);
            Assert.True(Thread.CurrentPrincipal.IsInRole("B"));
            Assert.False(Thread.CurrentPrincipal.IsInRole("C"));

            // Threads asking at once for the same new user ids share one instance per id.
            var start = new ManualResetEventSlim();
            // Two long-running tasks, released together, each ask for twenty thousand new ids;
            // equal results show both got the same instance for every id.
            var seen = Enumerable.Range(0, 2).Select(t => Task.Factory.StartNew(() =>
            {
                start.Wait();
                return Enumerable.Range(1000, 20000).Select(id => SecurityManager.GetInstance(id)).ToArray();
            }, TaskCreationOptions.LongRunning)).ToArray();
            start.Set();
            Assert.Equal(seen[0].Result, seen[1].Result);
        }
    }
}
