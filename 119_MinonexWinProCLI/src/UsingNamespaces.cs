// Build glue (not of the original sources): the object classes' using lines name these framework
// namespaces, but use no type from them, and no assembly declares them; declaring them here
// lets those using lines stand unchanged.
namespace Minonex.Utils {}
namespace Minonex.Utils.Net {}
namespace Minonex.Log {}
namespace Minonex.Exceptions {}
