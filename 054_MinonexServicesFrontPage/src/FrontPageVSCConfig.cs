using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.FrontPage
{
	/// <summary>
	/// Site-owner settings; mail fields default to empty strings, and UserSAMAccountName is
	/// SystemGenerated rather than user-set.
	/// </summary>
	[InstanceQuota(GUIDs.Instance)]
	[QuotaGroup(QuotaGroupID.WebHosting)]
	public interface FrontPageVSCConfig : IPluginConfig
	{
		//enable ssl
		[Default(false)]
		[UserModifiable]
		bool RequireSSL{ get; set; }
		
		// enable authoring
		[Default(true)]
		[UserModifiable]
		bool EnableAuthoring{ get; set; }

		//reply-to address for email messages
		[Default("")]
		[UserModifiable]
		string MailReplyTo{ get; set; }

		//from address for email messages
		[Default("")]
		[UserModifiable]
		string MailSender{ get; set; }
		
		//smtp host
		[Default("")]
		[UserModifiable]
		string SMTPHost{ get; set; }

		//user SAM account name
		[Default("")]
		[SystemGenerated]
		string UserSAMAccountName{ get; set; }
	}

	/// <summary>
	/// Per-user settings changeable through OUModifiable; unlike the other two interfaces it
	/// carries no quota group or instance attribute.
	/// </summary>
	public interface FrontPageVSCUConfig : IPluginConfig
	{
		[Default(false)]
		[OUModifiable]
		bool ContentUploader{ get; set; }
		
		[Default("")]
		[OUModifiable]
		string UserName{ get; set; }
	}
}
