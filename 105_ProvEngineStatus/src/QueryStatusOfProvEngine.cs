/*
 * Creates a COM object through a moniker, calls its Invoke_2 method late-bound with the command
 * "CheckIfAlive" and prints the returned string. Failures are written to standard error, and the
 * object is released afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace ProvEngineStatus
{
    internal class QueryStatusOfProvEngine
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Binding runs before both try blocks, so a failure here leaves Main with the
            // exception and no release.
            object objProvEngine = Marshal.BindToMoniker("new:Minonex.ProvEngine.WWP.MinonexProvEngineService");
            try
            {
                try
                {
                    Type objParameterType = objProvEngine.GetType();
                    object[] rgParameters = {
                        "",
                        "",
                        "",
                        Guid.NewGuid(),
                        "CheckIfAlive",
                        new object[] { }
                    };

                    // Invoke_2 is resolved by name at run time, and a non-string result fails the
                    // cast and goes to the catch below.
                    String checkIfAliveStatus = (String)objParameterType.InvokeMember("Invoke_2",
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, objProvEngine, rgParameters);
                    Console.WriteLine("CheckIfAlive returned: {0}", checkIfAliveStatus);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Failed to check status of provision engine: {0}", e.Message);
                }
            }
            finally
            {
                // Releases the runtime callable wrapper now instead of waiting for garbage
                // collection.
                Marshal.ReleaseComObject(objProvEngine);
            }
        }
    }
}
