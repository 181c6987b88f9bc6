// Build glue: namespaces the part's using lines name, from which it uses no type and that no assembly holds.
namespace Minonex.WVH.Exceptions {}
namespace Minonex.WVH.Configuration {}
