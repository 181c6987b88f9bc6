using System;
using System.Runtime.Serialization;

namespace Minonex.WVH
{
	/// <summary>
	/// An error the panel shows its user: message is a text (or message id) with {0}, {1}, ...
	/// filled from args, description a longer explanation. Services derive their own errors from
	/// it; it crosses remoting like any serializable exception.
	/// </summary>
	[Serializable]
	public class SDPException : Exception
	{
		private string description;
		private object[] args;

		public SDPException(string message, string description, params object[] args)
			: base(Format(message, args))
		{
			this.description = description;
			this.args = args;
		}

		public SDPException(Exception innerException, string message, string description, params object[] args)
			: base(Format(message, args), innerException)
		{
			this.description = description;
			this.args = args;
		}

		protected SDPException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			description = info.GetString("description");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("description", description);
		}

		public string Description { get { return description; } }

		/// <summary>What the error is (its type, text and the errors beneath it), as the pages test and log it.</summary>
		public ExceptionDetails ExcDetails { get { return new ExceptionDetails(this); } }

		/// <summary>Message ids pass unchanged; they are looked up in the language catalogs when shown.</summary>
		public static string _(string str)
		{
			return str;
		}

		private static string Format(string message, object[] args)
		{
			if (message == null || args == null || args.Length == 0)
				return message;
			return string.Format(message, args);
		}
	}

	/// <summary>
	/// An error described: the full name of its type, its text, its description (an SDPException's)
	/// and the errors beneath it (the inner exception's details, and so on down).
	/// </summary>
	[Serializable]
	public class ExceptionDetails
	{
		public string Type;
		public string Message;
		public string Description;
		public System.Collections.ArrayList suberrors = new System.Collections.ArrayList();

		public ExceptionDetails() {}

		public ExceptionDetails(Exception e)
		{
			Type = e.GetType().FullName;
			Message = e.Message;
			SDPException sdp = e as SDPException;
			if (sdp != null)
				Description = sdp.Description;
			if (e.InnerException != null)
				suberrors.Add(new ExceptionDetails(e.InnerException));
		}

		/// <summary>One line for a log: type, text and description.</summary>
		public string Format
		{
			get { return Type + ": " + Message + (string.IsNullOrEmpty(Description) ? "" : " (" + Description + ")"); }
		}
	}
}
