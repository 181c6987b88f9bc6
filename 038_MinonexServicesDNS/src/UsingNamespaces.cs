// Build glue: namespaces the part's using lines name, from which it uses no type and that no assembly holds.
namespace Minonex.BackendLib {}
namespace Minonex.Lib.Boss {}
namespace Minonex.PluginFactory {}
