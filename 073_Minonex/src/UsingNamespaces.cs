// Build glue: namespaces the part's using lines name, from which it uses no type and that no assembly holds.
namespace Minonex.Auth {}
namespace Minonex.CP.ispadmin.match {}
namespace Minonex.Lib.Logging {}
namespace Minonex.Lib.NLogger {}
namespace Minonex.Lib.ProV {}
namespace Minonex.Lib.Security {}
namespace Minonex.Lib.Security.Encryption {}
namespace Minonex.Lib.StateListeners {}
namespace Minonex.Lib.UI.Command {}
namespace Minonex.Utility {}
namespace Minonex.Utility.PathMask {}
namespace Minonex.WVH.CP {}
namespace Minonex.WVH.Security {}
