// Build glue: namespaces the part's using lines name, from which it uses no type and that no assembly holds.
namespace Minonex.CP.Lib.Validation {}
namespace Minonex.CP.Lib.Virtual {}
namespace Minonex.Lib.Core {}
namespace Minonex.Lib.Exceptions {}
namespace Minonex.Lib.UI.Common {}
namespace Minonex.Lib.UI.Validation {}
namespace Minonex.Lib.Web {}
namespace Minonex.WVH.ServiceFrontendPlugin.Fields {}
