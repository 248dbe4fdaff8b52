namespace RaldaNo.Tests
{
    using System.Threading;
    using RaldaNo.Security;
    using Xunit;

    public class SecurityManagerTests
    {
        [Fact]
        public void Permissions_AreGrantedFromTheListAndSetOnThePrincipal()
        {
            var manager = SecurityManager.GetInstance(41);
            Assert.Same(manager, SecurityManager.GetInstance(41));
            Assert.NotSame(manager, SecurityManager.GetInstance(42));

            manager.Init("ann", "secret", "~A~b~");
            Assert.True(manager.IsPermissionGranted("a"));
            Assert.True(manager.IsPermissionGranted("B"));
            Assert.False(manager.IsPermissionGranted("C"));
            Assert.Equal("ann", Thread.CurrentPrincipal.Identity.Name);
            Assert.True(Thread.CurrentPrincipal.IsInRole("B"));
            Assert.False(Thread.CurrentPrincipal.IsInRole("C"));
        }
    }
}
