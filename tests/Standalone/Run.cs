/*
 * Loads program assemblies by name, so internal types can be reached by reflection and their Main
 * called in this process. It also creates unique temp folders for test input and output.
 */
using System;
using System.IO;
using System.Reflection;

namespace Tests.Standalone
{
    // Calls a program's own Main in this process (the program classes are internal).
    static class Run
    {
        public static Type Type(string assembly, string type)
        {
            // Passing true to GetType makes a missing type throw instead of returning null.
            return Assembly.Load(assembly).GetType(type, true);
        }

        public static object Main(string assembly, string type, params string[] args)
        {
            // Main is found whether it is public or not. The args array is wrapped as the single
            // argument, and the inner exception is rethrown so tests see the program's own
            // exception. A void Main returns null.
            MethodInfo main = Type(assembly, type).GetMethod("Main", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try { return main.Invoke(null, new object[] { args }); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static string TempDir()
        {
            // The GUID in "N" format gives 32 hex digits without dashes, so parallel tests never
            // share a folder.
            string dir = Path.Combine(Path.GetTempPath(), "standalone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
