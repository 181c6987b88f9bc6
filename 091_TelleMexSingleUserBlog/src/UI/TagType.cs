/*
 * Enumerates two tag kinds, Script and Link, stored as the short values 0 and 1.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace TelleMex.SingleUserBlog.UI
{
    public enum TagType : short
    {
        Script,
        Link
    }
}
