// Build glue (not of the original sources): the using lines of this program name these namespaces,
// but use no type from them, and no assembly declares them; declaring them here lets those lines stand.
namespace Minonex.C2B.Admin {}
namespace Minonex.Admin {}
namespace Minonex.XmlAdmin {}
namespace Minonex.C2B {}
namespace Minonex.C2B.Admin.Replica {}
namespace Minonex.Common {}
namespace Minonex.BusinessLogic.Product {}
namespace Minonex.BusinessLogic.Server {}
