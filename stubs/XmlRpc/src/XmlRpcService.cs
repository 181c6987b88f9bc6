// Stand-in for the XML-RPC.NET library (CookComputing.XmlRpc): a service answering XML-RPC
// methodCalls posted to it, as an IHttpHandler. Methods are found by the XmlRpcMethod
// attribute on the service class or on the interfaces it implements.
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Xml;

namespace CookComputing.XmlRpc
{
    public abstract class XmlRpcService : IHttpHandler
    {
        public virtual bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // This stub answers any request other than POST with 405; an XML-RPC.NET service
            // answers a GET with an HTML page describing its methods.
            if (context.Request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 405;
                context.Response.StatusDescription = "Method Not Allowed";
                return;
            }
            Stream response = Invoke(context.Request.InputStream);
            context.Response.ContentType = "text/xml";
            response.Position = 0;
            byte[] bytes = ((MemoryStream)response).ToArray();
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Reads a methodCall from the stream, runs the method it names and returns the methodResponse
        /// (a fault response when the call cannot be read or the method throws XmlRpcFaultException).</summary>
        public Stream Invoke(Stream requestStream)
        {
            XmlRpcSerializer serializer = new XmlRpcSerializer();
            MemoryStream output = new MemoryStream();
            try
            {
                string methodName;
                XmlElement[] values = serializer.DeserializeRequest(requestStream, out methodName);
                MethodInfo method = FindMethod(methodName);
                if (method == null)
                    throw new XmlRpcFaultException(-32601, "The server could not find the method " + methodName + ".");
                ParameterInfo[] ps = method.GetParameters();
                if (ps.Length != values.Length)
                    throw new XmlRpcFaultException(-32602, string.Format("Method {0} takes {1} parameters, the request holds {2}.", methodName, ps.Length, values.Length));
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    try
                    {
                        args[i] = serializer.ReadValue(values[i], ps[i].ParameterType);
                    }
                    catch (XmlRpcException ex)
                    {
                        throw new XmlRpcFaultException(-32602, "Parameter " + (i + 1) + ": " + ex.Message);
                    }
                }
                object result;
                try
                {
                    result = method.Invoke(this, args);
                }
                catch (TargetInvocationException ex)
                {
                    XmlRpcFaultException fault = ex.InnerException as XmlRpcFaultException;
                    throw fault ?? new XmlRpcFaultException(0, ex.InnerException.Message);
                }
                serializer.SerializeResponse(output, result);
            }
            catch (XmlRpcFaultException fault)
            {
                output.SetLength(0);
                serializer.SerializeFaultResponse(output, fault);
            }
            catch (XmlRpcException ex)
            {
                output.SetLength(0);
                serializer.SerializeFaultResponse(output, new XmlRpcFaultException(-32700, ex.Message));
            }
            output.Position = 0;
            return output;
        }

        MethodInfo FindMethod(string xmlRpcName)
        {
            Type type = GetType();
            MethodInfo found = Match(type.GetMethods(BindingFlags.Public | BindingFlags.Instance), xmlRpcName);
            if (found != null)
                return found;
            foreach (Type itf in type.GetInterfaces())
            {
                MethodInfo m = Match(itf.GetMethods(), xmlRpcName);
                if (m != null)
                {
                    InterfaceMapping map = type.GetInterfaceMap(itf);
                    int i = Array.IndexOf(map.InterfaceMethods, m);
                    return map.TargetMethods[i];
                }
            }
            return null;
        }

        static MethodInfo Match(MethodInfo[] methods, string xmlRpcName)
        {
            foreach (MethodInfo m in methods)
            {
                object[] a = m.GetCustomAttributes(typeof(XmlRpcMethodAttribute), true);
                if (a.Length == 0)
                    continue;
                string name = ((XmlRpcMethodAttribute)a[0]).Method;
                if (string.IsNullOrEmpty(name))
                    name = m.Name;
                if (name == xmlRpcName)
                    return m;
            }
            return null;
        }
    }
}
