// Build glue: a namespace the part's using lines name, from which it uses no type and that no assembly holds.
namespace Minonex.CoreLib {}
