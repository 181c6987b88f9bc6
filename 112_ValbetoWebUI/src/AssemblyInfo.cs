using System.Reflection;

[assembly: AssemblyVersion("1.0.3.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Valbeto.Glow")]
