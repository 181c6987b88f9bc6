using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.Services.PowerTools;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Frontend
{
}
