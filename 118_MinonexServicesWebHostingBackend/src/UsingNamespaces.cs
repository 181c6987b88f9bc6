// Build glue: namespaces the part's using lines name, from which it uses no type and that no assembly holds.
namespace MinonexApplianceProvisioning {}
namespace Minonex.VSCBackend {}
namespace Minonex.WVH.Schemata {}
namespace Minonex.FileSystemDAL.BackEnd {}
namespace Minonex.Lib.IO {}
namespace Minonex.WVH.Diagnostics.Backend {}
namespace Minonex.WVH.EventArguments {}
namespace Minonex.WVS.DNS {}
namespace Minonex.WVS.VS.Backend.Bandwidth.Statistics {}
namespace Minonex.WVS.VS.Backend.ConfigUpdate {}
namespace Minonex.WVS.VS.Backend.FileSystemPermission {}
namespace Minonex.WVS.VS.Backend.IPManagement {}
namespace Minonex.WVS.VS.Backend.IIS.IIS {}
