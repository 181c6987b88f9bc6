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

        static readonly object console = new object();

        public static string Main(string assembly, string type, params string[] args)
        {
            lock (console)
            {
                TextWriter old = Console.Out;
                StringWriter sw = new StringWriter();
                Console.SetOut(sw);
                try { Call(assembly, type, "Main", new object[] { args }); }
                finally { Console.SetOut(old); }
                return sw.ToString();
            }
        }

        // The panel's registry key (HKLM\SOFTWARE\Minonex\WEBppliance); its presence makes the
        // framework run as the appliance (Constants.APPLIANCE_MODE), so tests write it before
        // anything reads Constants.
        public static void Appliance(params string[] nameValues)
        {
            Key(@"SOFTWARE\Minonex\WEBppliance", nameValues);
        }

        // Writes values under HKLM\path. Mono's file-backed registry is shared with the other
        // tests running at the same time; a key another test removes meanwhile is made again.
        public static void Key(string path, params object[] nameValues)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(path))
                        for (int i = 0; i + 1 < nameValues.Length; i += 2)
                            k.SetValue((string)nameValues[i], nameValues[i + 1]);
                    return;
                }
                catch (IOException)
                {
                    if (attempt == 5)
                        throw;
                }
            }
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "minonex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
