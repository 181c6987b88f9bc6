using System;
using Minonex.WVH;
namespace Minonex.WebServices
{
	/// <summary>
	/// Describes a user template. A new template is disabled and has no per-service settings. All
	/// four service objects start null and stay null until assigned, so readers must check each one
	/// before use.
	/// </summary>
	public class UserTemplate
	{
		/// <summary>
		/// The Name of the User
		/// </summary>
		private string name;
		/// <summary>
		/// A description about the User Template
		/// </summary>
		private string description;
		/// <summary>
		/// Status of resource usage of the user through this template
		/// </summary>
		private bool enabled;
		/// <summary>
		/// Web server (IIS) specific properties
		/// </summary>
		private User_W3SVC w3svcobj;
		/// <summary>
		/// FTP server (IIS) specific properties
		/// </summary>
		private User_MSFTPSVC msftpsvcobj;
		/// <summary>
		/// FrontPage server specific properties
		/// </summary>
		private User_FRONTPAGE frontpageobj;
		/// <summary>
		/// Mail server specific properties
		/// </summary>
		private User_MAIL mailobj;
		/// <summary>
		/// Constructor
		/// </summary>
		public UserTemplate()
		{
			// 
			// Initialize Defaults
			//
			name = "";
			description = "";
			enabled = false;
			// No service object is created here. A caller that needs one must build it and assign
			// it through the matching property.
			w3svcobj = null;
			msftpsvcobj = null;
			frontpageobj = null;
			mailobj = null;
		}
		/// <summary>
		/// Representing Name attribute of the Template Object
		/// </summary>
		public string Name
		{
			/// <summary>
			/// Defines 'get' method for Name property
			/// </summary>
			/// <value>Returns 'name' member variable</value>
			get 
			{
				// Getters return the stored value as is, so Name and Description become null only
				// if a caller assigns null.
				return name;
			}
			/// <summary>
			/// Defines 'set' method for Name property
			/// </summary>
			/// <value>sets the 'name' member variable</value>
			set 
			{
				name = value;
			}
		}
		/// <summary>
		/// Representing Description attribute of the Template Object
		/// </summary>
		public string Description
		{
			/// <summary>
			/// Defines 'get' method for Description property
			/// </summary>
			/// <value>Returns 'description' member variable</value>
			get 
			{
				return description;
			}
			/// <summary>
			/// Defines 'set' method for Description property
			/// </summary>
			/// <value>sets the 'description' member variable</value>
			set 
			{
				description = value;
			}
		}
		/// <summary>
		/// Representing Enabled attribute of the Template Object
		/// </summary>
		public bool Enabled
		{
			/// <summary>
			/// Defines 'get' method for Enabled property
			/// </summary>
			/// <value>Returns 'enabled' member variable</value>
			get 
			{
				return enabled;
			}
			/// <summary>
			/// Defines 'set' method for Enabled property
			/// </summary>
			/// <value>sets the 'enabled' member variable</value>
			set 
			{
				enabled = value;
			}
		}
		/// <summary>
		/// Sets W3SVC specific user properties
		/// </summary>
		public User_W3SVC w3svc
		{
			// Despite the summaries saying "Sets", these properties both read and write the field.
			// They store the reference without a copy, so the caller and the template share one
			// object.
			get
			{
				return w3svcobj;
			}
			set
			{
				w3svcobj = value;
			}
		}
		/// <summary>
		/// Sets FTP (MsFTPSvc) specific user properties
		/// </summary>
		public User_MSFTPSVC msftpsvc
		{
			get
			{
				return msftpsvcobj;
			}
			set
			{
				msftpsvcobj = value;
			}
		}
		/// <summary>
		/// Sets FrontPage specific user properties
		/// </summary>
		public User_FRONTPAGE frontpage
		{
			get
			{
				return frontpageobj;
			}
			set
			{
				frontpageobj = value;
			}
		}
		/// <summary>
		/// Sets Mail specific user properties
		/// </summary>
		public User_MAIL mail
		{
			get
			{
				return mailobj;
			}
			set
			{
				mailobj = value;
			}
		}
	}
	/// <summary>
	/// Represents the W3SVC (Web server/IIS) specific User properties when 
	/// creating a user using a template
	/// </summary>
	public class User_W3SVC
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public User_W3SVC()
		{
		}
	}
	/// <summary>
	/// Represents the MsFTPSvc (FTP/IIS) specific User properties when 
	/// creating a user using a template
	/// </summary>
	public class User_MSFTPSVC
	{
		/// <summary>
		/// Web resource read permission property
		/// </summary>
		private bool iispermread;
		/// <summary>
		/// Web resource write permission property
		/// </summary>
		private bool iispermwrite;
		/// <summary>
		/// Per user logging (FTP) property
		/// </summary>
		private bool userlog;
		/// <summary>
		/// FTP (MsFTP) server specific Content Uploader role
		/// </summary>
		private bool contentuploader;
		/// <summary>
		/// Constructor
		/// </summary>
		public User_MSFTPSVC()
		{
			//
			// Initialize defaults
			//
			iispermread = false;
			// All four flags start false, so a new object grants neither read nor write
			// permission.
			iispermwrite = false;
			userlog = false;
			contentuploader = false;
		}
		/// <summary>
		/// Sets MsFTPSvc (FTP Server/IIS) IISPermRead property for user 
		/// (read permission on web resources)
		/// </summary>
		public bool IISPermRead
		{
			get
			{
				return iispermread;
			}
			set
			{
				iispermread = value;
			}
		}
		/// <summary>
		/// Sets MsFTPSvc (FTP Server/IIS) IISPermWrite property for user 
		/// (write permission on web resources)
		/// </summary>
		public bool IISPermWrite
		{
			get
			{
				return iispermwrite;
			}
			set
			{
				iispermwrite = value;
			}
		}
		/// <summary>
		/// Sets MsFTPSvc (FTP Server/IIS) UserLog property for user 
		/// (Per user logging)
		/// </summary>
		public bool UserLog
		{
			get
			{
				return userlog;
			}
			set
			{
				userlog = value;
			}
		}
		/// <summary>
		/// Sets MsFTPSvc (FTP Server/IIS) ContenUploader Role to user 
		/// (Web resources read/write permission)
		/// </summary>
		public bool ContentUploader
		{
			get
			{
				return contentuploader;
			}
			set
			{
				// ContentUploader is stored on its own. Setting it does not change IISPermRead or
				// IISPermWrite in this class.
				contentuploader = value;
			}
		}
	}
	/// <summary>
	/// Represents the FrontPage specific User properties when 
	/// creating a user using a template
	/// </summary>
	public class User_FRONTPAGE
	{
		/// <summary>
		/// FrontPage Content Uploader Role
		/// </summary>
		private bool contentuploader;
		/// <summary>
		/// Constructor
		/// </summary>
		public User_FRONTPAGE()
		{
			// Off by default. The role is on only when a caller sets it true.
			contentuploader = false;
		}
		/// <summary>
		/// Sets FrontPage Content Uploader Role
		/// </summary>
		public bool ContentUploader
		{
			get
			{
				return contentuploader;
			}
			set
			{
				contentuploader = value;
			}
		}
	}
	/// <summary>
	/// Represents the Mail Server(SMTP/POP3) specific User properties when 
	/// creating a user using a template
	/// </summary>
	public class User_MAIL
	{
		/// <summary>
		/// Allows a Mail User (Mailbox) to access his/her mails via web
		/// </summary>
		private bool userenablewebaccess;
		/// <summary>
		/// Allows a Mail User (Mailbox) to forward his/her mail to another recepient
		/// </summary>
		private bool userenableforwards;
		/// <summary>
		/// Allows a Mail User(Mailbox) to use Autoresponder facility
		/// </summary>
		private bool userenableautoresponders;
		/// <summary>
		/// Constructor
		/// </summary>
		public User_MAIL()
		{
			//
			// Initialize defaults
			//
			userenablewebaccess = false;
			// Each of the three mail features stays false until it is set true.
			userenableforwards = false;
			userenableautoresponders = false;
		}
		/// <summary>
		/// Sets Mail Server specific Web Access property for user 
		/// if true, user (mailbox owner) can check/send his/her mails via web.
		/// </summary>
		public bool UserEnableWebAccess
		{
			get
			{
				return userenablewebaccess;
			}
			set
			{
				userenablewebaccess = value;
			}
		}
		/// <summary>
		/// Sets Mail Server specific Forward facility property for user 
		/// if true, user (mailbox owner) can forward his/her mails to someone else.
		/// </summary>
		public bool UserEnableForwards
		{
			get
			{
				return userenableforwards;
			}
			set
			{
				userenableforwards = value;
			}
		}
		/// <summary>
		/// Sets Mail Server specific Autoresponder facility property for user 
		/// if true, user (mailbox owner) can send auto replies to all mails that reaches him/her.
		/// </summary>
		public bool UserEnableAutoresponders
		{
			get
			{
				return userenableautoresponders;
			}
			set
			{
				userenableautoresponders = value;
			}
		}
	}
}
