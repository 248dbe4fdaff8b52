/*
 * Checks that the library's log messages reach an appender the caller configures on the library
 * assembly's log4net repository.
 */
namespace RaldaNo.Tests
{
    using System.Linq;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using Xunit;

    public class LoggingTests
    {
        [Fact]
        public void WhatTheLibraryLogs_ReachesTheCallersAppender()
        {
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(TDList<Item>).Assembly), appender);

            var list = new TDList<Item>(Item.Range(1));
            // Inserting at index 5 into a one-item list fails, and the Debug message about it is
            // picked out below by logger name.
            Assert.False(list.Insert(5, new Item(9, "y")));

            var logged = appender.GetEvents().Where(e => e.LoggerName.StartsWith("RaldaNo.ATDList")).ToList();
            Assert.Contains(logged, e => e.Level == log4net.Core.Level.Debug && e.RenderedMessage.StartsWith("Can not insert item"));
        }
    }
}
