// Minonex.PEConnection.ProvEngineConn is loaded from this assembly by name; it is built in Minonex.dll.
[assembly: System.Runtime.CompilerServices.TypeForwardedTo(typeof(Minonex.PEConnection.ProvEngineConn))]
