namespace CommunityServer.Controls
{
	using CommunityServer.Components;
	using System;
	using System.Security.Cryptography;
	using System.Web.UI.WebControls;
	using Valbeto.Registration;

	/// <summary>
	/// A easy way to inspect the licensing system
	/// </summary>
	public class RegistrationData : ObjectDataBase
	{
		protected override HyperLink GetHyperLink()
		{
			return null;
		}

		/// <summary>
		/// Registration field keys
		/// </summary>
		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property))
			{
				switch (property.ToLower())
				{
					case "iscommercial":
                        return Licensing.CommunityServer.IsCommercial;
					default:
						// Loop through the available keys to return the correct key value
						foreach (string key in Licensing.CommunityServer.Keys)
						{
							if (key == property)
							{
                                return Licensing.CommunityServer.GetValue<object>(key);
							}
						}

						throw new InvalidOperationException("The Registration object does not contain a property '" + property + "'");
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Always returns the Registration information
		/// </summary>
		public override object DataSource
		{
			get
			{
				return base.DataSource;
			}
			set
			{
				throw new InvalidOperationException("The DataSource property cannot be set explicitly");
			}
		}
	}
}
