/*
 * Declares a missing-property exception and a serializable SDPException that reports a negative
 * quota limit for a named quota type.
 */
namespace Minonex.WebServices
{
	using System.Runtime.Remoting ;
	using Minonex.WVH;

#region MissingPropertyException
internal class MissingPropertyException : System.ApplicationException
{
	public MissingPropertyException() {}
	public MissingPropertyException(string propertyname) {
	}
}
#endregion

#region QuotaValueOutOfRangeException
[System.Serializable]
public class QuotaValueOutOfRangeException : SDPException
{ 
	public const string message = @"Error updating quota type '{0}'. Limit cannot be negative";
	public const string description = @"";
	/// <summary>
	/// QuotaType is the only element of the argument array, matching the single {0} placeholder in
	/// message.
	/// </summary>
	public QuotaValueOutOfRangeException(string QuotaType): base(message, description, new object[]{QuotaType}){}
}

#endregion
}
