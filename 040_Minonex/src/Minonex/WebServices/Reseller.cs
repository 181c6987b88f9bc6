/*
 * Carries a reseller's display, contact and login fields; the constructor sets all ten strings to
 * empty so that none of them starts as null.
 */
using Minonex.WVH;
namespace Minonex.WebServices
{
	public class Reseller
	{
		public string DisplayName;
		public string Name;
		public string ShortName;
		public string TemplateName;
		public string ContactPhone;
		public string ContactEmail;
		public string FullName;
		public string UserName;
		public string Password;
		public string Email;
		public Reseller()
		{
			DisplayName = "";
			Name = "";
			ShortName = "";
			TemplateName = "";
			ContactPhone = "";
			ContactEmail = "";
			FullName = "";
			UserName = "";
			Password = "";
			Email = "";
		}
	}
}
