/*
 * Builds a map of the public concrete types that extend T when the object is constructed. It
 * searches the calling assembly and any assemblies whose names the caller passes in. Names that
 * fail to load are logged and skipped. When T is an interface, a type qualifies if T is among its
 * implemented interfaces, and it is keyed by its short name. Otherwise it must be a subclass of T
 * and is keyed by its full name. The attribute in the same file takes types only as arguments and
 * stores nothing.
 */
namespace RaldaNo
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Logger;

    /// <summary>
    /// Provides helper methods to load assemblies extending the given class/interface type.
    /// </summary>
    /// <typeparam name="T">Class/interface type to find all extending assemblies for.</typeparam>
    public class ExtentionHelper<T>
    {
        /// <summary>
        /// The calling assembly comes first, followed by each distinct assembly that loaded, in
        /// argument order.
        /// </summary>
        public List<Assembly> Assemblies { get; }

        private readonly ILogWrapper m_Log = LogWrapperManager.GetLogWrapper(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only the constructor fills this map, and keys must be unique: a second type with the
        /// same key makes Add throw, and construction fails.
        /// </summary>
        protected readonly Dictionary<string, System.Type> m_SupportedTypes = new Dictionary<string, System.Type>();

        public ExtentionHelper(params string[] extensions)
        {
            Assemblies = new List<Assembly>();
            Assemblies.Add(Assembly.GetCallingAssembly());

            if (extensions != null)
            {
                if (m_Log.IsDebugEnabled) m_Log.Debug("ExtentionHelper: " + string.Join(", ", extensions));

                foreach (string extension in extensions)
                {
                    // A failed load is logged and the loop goes on, so one bad name does not stop
                    // the rest.
                    try
                    {
                        Assembly assembly = Assembly.Load(extension);
                        if (assembly != null)
                        {
                            // Skips an assembly already listed, such as a name that resolves to
                            // the calling assembly itself.
                            if (Assemblies.Contains(assembly))
                                continue;

                            m_Log.DebugFormat("Loaded assembly: {0}", assembly);
                            Assemblies.Add(assembly);
                        }
                        else
                            m_Log.ErrorFormat("Could not load assembly: {0}", extension);
                    }
                    catch (System.Exception exception)
                    {
                        m_Log.ErrorFormat("Could not load assembly: {0}", extension, exception);
                    }
                }
            }

            if (typeof(T).IsInterface)
            {
                foreach (Assembly assembly in this.Assemblies)
                {
                    foreach (TypeInfo type in assembly.DefinedTypes.Where(x => !x.IsAbstract && !x.IsInterface && x.IsPublic))
                    {
                        foreach (System.Type impInterface in type.ImplementedInterfaces)
                        {
                            // Only Name is used as the key, so two public implementations with the
                            // same class name in different namespaces collide here.
                            if (impInterface == typeof(T))
                                m_SupportedTypes.Add(type.Name, type.AsType());
                        }
                    }
                }
            }
            else
            {
                foreach (Assembly assembly in this.Assemblies)
                {
                    // IsSubclassOf excludes T itself, so a public concrete T is never listed.
                    foreach (TypeInfo type in assembly.DefinedTypes.Where(x => !x.IsAbstract && !x.IsInterface && x.IsPublic && x.IsSubclassOf(typeof(T))))
                    {
                        System.Type t = type.AsType();
                        m_SupportedTypes.Add(t.FullName ?? t.Name, t);
                    }
                }
            }
        }
    }

    /// <summary>
    /// <para>The .NET Compiler always omits assembly references for assemblies containing types that are completly unuses.
    /// Decorate your project with any type form the services should all involved services to be forced to be loaded.</para>
    /// <para>Decorate your project by this attribute for each type.</para>
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly)]
    public class ForceAssemblyReferenceAttribute : System.Attribute
    {
        /// <summary>
        /// Nothing is kept; the types count only as attribute arguments recorded on the decorated
        /// assembly.
        /// </summary>
        public ForceAssemblyReferenceAttribute(params System.Type[] forcedTypes)
        {
            if (forcedTypes == null) return;

            System.Action<System.Type> touch = _ => { };
            foreach (var item in forcedTypes)
            {
                touch(item);
            }
        }
    }
}
