/*
 * Checks ExtentionHelper's type discovery against a small set of plugin types. Public non-abstract
 * implementations are found; abstract and internal ones are not.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xunit;

    public interface ITestPlugin
    {
    }

    public class PluginA : ITestPlugin
    {
    }

    public class PluginB : PluginA, ITestPlugin
    {
    }

    public abstract class AbstractPlugin : ITestPlugin
    {
    }

    internal class HiddenPlugin : ITestPlugin
    {
    }

    /// <summary>
    /// Reads what the helper found, which it keeps in a protected field.
    /// </summary>
    public class TypeFinder<T> : ExtentionHelper<T>
    {
        public TypeFinder(params string[] extensions) : base(extensions)
        {
        }

        /// <summary>
        /// Exposes the protected map of found types so the assertions can read it.
        /// </summary>
        public Dictionary<string, Type> Found => m_SupportedTypes;
    }

    public class ExtentionHelperTests
    {
        [Fact]
        public void FindsPublicImplementationsInTheCallingAssembly()
        {
            var finder = new TypeFinder<ITestPlugin>();
            // With no assembly names, the test assembly's types are found under their short names,
            // and AbstractPlugin and the internal HiddenPlugin are left out.
            Assert.Equal(new[] { "PluginA", "PluginB" }, finder.Found.Keys.OrderBy(k => k));
            Assert.Equal(typeof(PluginB), finder.Found["PluginB"]);
        }

        [Fact]
        public void FindsSubclassesInNamedAssemblies_AndSkipsABadName()
        {
            // The assembly name that cannot be found raises no exception, and two assemblies end
            // up in the list.
            var finder = new TypeFinder<Exception>("RaldaNo", "No.Such.Assembly", "RaldaNo");
            Assert.Equal(2, finder.Assemblies.Count);
            // For these types the keys are full type names, and the base type Exception itself is
            // not among the results.
            Assert.Equal(typeof(BadRequestException), finder.Found[typeof(BadRequestException).FullName]);
            Assert.Contains(typeof(OutputDataException), finder.Found.Values);
            Assert.DoesNotContain(typeof(Exception), finder.Found.Values);
        }
    }
}
