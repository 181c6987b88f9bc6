using System;
using System.Reflection;
using System.Web;
using System.Web.UI;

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

		public static void Register(Control control, string name)
		{
			Register(control, name, AjaxDebug.None);
		}

		/// <summary>
		/// Answers a call-back meant for the control (Ajax_CallBackType is the name it registered under):
		/// runs its [AjaxMethod] named in Ajax_CallBackMethod with the arguments turned into the parameters'
		/// types, writes the result and ends the response. With AjaxDebug.Errors a failure is written back
		/// instead of thrown.
		/// </summary>
		public static void Register(Control control, string name, AjaxDebug debug)
		{
			HttpContext context = HttpContext.Current;
			if (!IsCallBack || context.Request["Ajax_CallBackType"] != name)
				return;

			MethodInfo method = control.GetType().GetMethod(CallBackMethod, BindingFlags.Public | BindingFlags.Instance);
			if (method == null || !method.IsDefined(typeof(AjaxMethodAttribute), true))
				return;

			ParameterInfo[] parameters = method.GetParameters();
			object[] args = new object[parameters.Length];
			object result;
			try
			{
				for (int i = 0; i < parameters.Length; i++)
					args[i] = Convert.ChangeType(context.Request["Ajax_CallBackArgument" + i], parameters[i].ParameterType);
				result = method.Invoke(control, args);
			}
			catch (Exception e)
			{
				if ((debug & AjaxDebug.Errors) == 0)
					throw;
				result = "error: " + (e.InnerException ?? e).Message;
			}
			context.Response.Clear();
			context.Response.Write(Convert.ToString(result));
			context.Response.End();
		}
	}
}
