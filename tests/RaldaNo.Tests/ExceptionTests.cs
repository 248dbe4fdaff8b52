/*
 * Checks the exception helpers: flattening nested and aggregate exceptions into a list of
 * messages, and OutputDataException together with the ExceptionData it exports for DataContract
 * serialization.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using Xunit;

    public class ExceptionTests
    {
        [Fact]
        public void ExceptionMessages_UnwrapNestedAndAggregateExceptions()
        {
            var agg = new AggregateException(new Exception("a", new Exception("b")), new AggregateException(new Exception("c")));
            // The order is depth first: a's inner b comes before c from the nested aggregate, and
            // the aggregates add no message of their own.
            Assert.Equal(new[] { "a", "b", "c" }, agg.UnwrapException());
            Assert.Equal("a|b|c", agg.GetExceptionMessage("|"));
            // When the chain holds a deadlock-victim message, the combined message starts with
            // "Unfortunately".
            Assert.StartsWith("Unfortunately", new Exception("x", new Exception("deadlock victim")).GetExceptionMessage());
            Assert.Equal("b", GlobalTools.GetInnerError(new Exception("a", new Exception("b"))));
            Assert.Equal("", GlobalTools.GetInnerError(null));
            var inner = new InvalidOperationException("inner");
            Assert.Same(inner, new ExceptionDecorator(inner).Exception);
        }

        [Fact]
        public void OutputDataException_DataSurvivesADataContractRoundTrip()
        {
            var ode = new OutputDataException("bad", OutputDataExceptionTypeEnum.Warning);
            Assert.Equal("bad", ode.Message);
            // Without a status argument the exception reports 500.
            Assert.Equal(500, ode.Status);
            Assert.Equal(OutputDataExceptionTypeEnum.Warning, ode.ExceptionType);
            // An ExceptionType number outside the enum reads back as Error.
            Assert.Equal(OutputDataExceptionTypeEnum.Error, new OutputDataException(new ExceptionData { ExceptionType = 9 }).ExceptionType);

            var serializer = new DataContractSerializer(typeof(ExceptionData));
            var stream = new MemoryStream();
            // The round trip through DataContractSerializer shows that message, status and type
            // all survive as data members of ExceptionData.
            serializer.WriteObject(stream, ode.GetExceptionData());
            stream.Position = 0;
            var copy = (ExceptionData)serializer.ReadObject(stream);
            Assert.Equal("bad", copy.Message);
            Assert.Equal(500, copy.Status);
            Assert.Equal((int)OutputDataExceptionTypeEnum.Warning, copy.ExceptionType);
            Assert.False(copy.IsEmpty);
        }
    }
}
