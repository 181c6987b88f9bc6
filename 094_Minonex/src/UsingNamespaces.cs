// Build glue: namespaces the part's using lines name, from which it uses no type and that no assembly holds.
namespace Minonex.CP.Lib.Servers {}
namespace Minonex.CP.axis {}
namespace Minonex.CP.common {}
namespace Minonex.Lib.Entity {}
namespace Minonex.Lib.Entity.Constants {}
namespace Minonex.Lib.HtmlDocument {}
namespace Minonex.Lib.IP {}
namespace Minonex.Lib.StringUtility {}
namespace Minonex.Lib.utils {}
namespace Minonex.ServiceComponentInstantiation {}
namespace Minonex.ServiceComponentInstantiation.ServiceFrontend {}
namespace Minonex.WVH.Entity {}
namespace Minonex.WVH.Entity.Constants {}
namespace Minonex.WVH.General {}
namespace Minonex.WVH.Logger {}
