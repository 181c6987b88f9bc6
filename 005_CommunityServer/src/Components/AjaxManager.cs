using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// Call-backs of the platform's client script: the request carries Ajax_CallBack=true, the
	/// method in Ajax_CallBackMethod and the arguments in Ajax_CallBackArgument0, 1, ...
	/// </summary>
	public sealed class AjaxManager
	{
		private AjaxManager()
		{
		}

		public static bool IsCallBack
		{
			get
			{
				HttpContext context = HttpContext.Current;
				return context != null && context.Request["Ajax_CallBack"] == "true";
			}
		}

		public static string CallBackMethod
		{
			get
			{
				HttpContext context = HttpContext.Current;
				return context == null ? null : context.Request["Ajax_CallBackMethod"];
			}
		}
	}
}
