// Stand-in for the Tablet PC ink library (Microsoft.Ink): its assembly version, the 1.7 API that
// callers (InkWeb's PlatformDetection) look for.
using System.Reflection;

[assembly: AssemblyVersion("1.7.2600.2180")]
[assembly: AssemblyTitle("Microsoft.Ink stand-in")]
