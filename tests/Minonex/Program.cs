using System;
using System.IO;
using System.Reflection;

namespace Tests.Minonex
{
    // Starts a program of a part through its own Main (or a private method of it) and catches what it prints.
    static class Program
    {
        public static object Call(string assembly, string type, string method, params object[] args)
        {
            MethodInfo m = Assembly.Load(assembly).GetType(type, true).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try { return m.Invoke(null, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        // An instance method of a program's (internal) class, on the given object.
        public static object Call(string assembly, string type, string method, object target, params object[] args)
        {
            MethodInfo m = Assembly.Load(assembly).GetType(type, true).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static string Main(string assembly, string type, params string[] args)
        {
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try { Call(assembly, type, "Main", new object[] { args }); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }

        // The panel's registry key (HKLM\SOFTWARE\Minonex\WEBppliance); its presence makes the
        // framework run as the appliance (Constants.APPLIANCE_MODE), so tests write it before
        // anything reads Constants.
        public static void Appliance(params string[] nameValues)
        {
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Minonex\WEBppliance"))
                for (int i = 0; i + 1 < nameValues.Length; i += 2)
                    k.SetValue(nameValues[i], nameValues[i + 1]);
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "minonex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
