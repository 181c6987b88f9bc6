using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Web;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Finds the concrete classes that implement or derive from a type in the application's
    /// assemblies (bin folder included) and returns one instance of each.
    /// </summary>
    [Serializable]
    public class TypeFinder
    {
        public TypeFinder() { }

        /// <summary>
        /// One instance of every public, non-abstract class with a public parameterless
        /// constructor that is assignable to baseType. Assemblies that fail to load are skipped.
        /// </summary>
        public ArrayList FindType(Type baseType)
        {
            ArrayList instances = new ArrayList();
            foreach (Assembly assembly in GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || !type.IsClass || type.IsAbstract || !type.IsPublic || !baseType.IsAssignableFrom(type))
                        continue;
                    if (type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    instances.Add(Activator.CreateInstance(type));
                }
            }
            return instances;
        }

        private static ArrayList GetAssemblies()
        {
            ArrayList assemblies = new ArrayList(AppDomain.CurrentDomain.GetAssemblies());
            string bin = System.Web.Hosting.HostingEnvironment.IsHosted ? HttpRuntime.BinDirectory : AppDomain.CurrentDomain.BaseDirectory;
            if (!string.IsNullOrEmpty(bin) && Directory.Exists(bin))
            {
                foreach (string file in Directory.GetFiles(bin, "*.dll"))
                {
                    AssemblyName name;
                    try { name = AssemblyName.GetAssemblyName(file); }
                    catch (Exception) { continue; }
                    bool loaded = false;
                    foreach (Assembly a in assemblies)
                        if (AssemblyName.ReferenceMatchesDefinition(a.GetName(), name) && a.GetName().Name == name.Name) { loaded = true; break; }
                    if (loaded)
                        continue;
                    try { assemblies.Add(Assembly.Load(name)); }
                    catch (Exception) { }
                }
            }
            return assemblies;
        }
    }
}
