// Stand-in for the XML-RPC.NET library (CookComputing.XmlRpc): attributes, exceptions and options.
using System;

namespace CookComputing.XmlRpc
{
    /// <summary>Names the XML-RPC method a .NET method answers (service) or sends (client).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute() { }
        public XmlRpcMethodAttribute(string method) { Method = method; }
        public string Method { get; set; }
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.ReturnValue)]
    public class XmlRpcReturnValueAttribute : Attribute
    {
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class XmlRpcParameterAttribute : Attribute
    {
        public string Description { get; set; }
    }

    /// <summary>Gives a struct member's XML-RPC name (when set) and description.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class XmlRpcMemberAttribute : Attribute
    {
        public XmlRpcMemberAttribute() { }
        public XmlRpcMemberAttribute(string member) { Member = member; }
        public string Member { get; set; }
        public string Description { get; set; }
    }

    public enum MappingAction
    {
        Ignore,
        Error
    }

    /// <summary>What happens when a struct member is missing from the XML: Error faults the call.</summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class XmlRpcMissingMappingAttribute : Attribute
    {
        public XmlRpcMissingMappingAttribute(MappingAction action) { Action = action; }
        public MappingAction Action { get; private set; }
    }

    /// <summary>Relaxations of the XML-RPC spec accepted when reading responses.</summary>
    [Flags]
    public enum XmlRpcNonStandard
    {
        None = 0,
        AllowStringFaultCode = 1,
        AllowNonStandardDateTime = 2,
        IgnoreDuplicateMembers = 4,
        All = AllowStringFaultCode | AllowNonStandardDateTime | IgnoreDuplicateMembers
    }

    public class XmlRpcException : ApplicationException
    {
        public XmlRpcException() { }
        public XmlRpcException(string message) : base(message) { }
        public XmlRpcException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>An XML-RPC fault: thrown by services to answer with a fault, and by clients that receive one.</summary>
    public class XmlRpcFaultException : ApplicationException
    {
        public XmlRpcFaultException(int faultCode, string faultString)
            : base("Server returned a fault exception: [" + faultCode + "] " + faultString)
        {
            FaultCode = faultCode;
            FaultString = faultString;
        }

        public int FaultCode { get; private set; }
        public string FaultString { get; private set; }
    }
}
