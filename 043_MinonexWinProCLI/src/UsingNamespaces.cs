// Build glue (not of the original sources): the using lines of this program name these namespaces,
// but use no type from them, and no assembly declares them; declaring them here lets those lines stand.
namespace Minonex.XmlView {}
namespace Minonex.WinPro.PowerPack {}
namespace Minonex.WinPro.WebHosting.Object {}
namespace Minonex.WinPro.WebHosting.ISAPI {}
namespace Minonex.Diagnostics {}
