// Stand-in for the XML-RPC.NET library (CookComputing.XmlRpc): the client side. A proxy class
// derives from it, marks its methods with XmlRpcMethod and calls Invoke(.NET method name, args);
// the call is posted as a methodCall to Url and the methodResponse read back.
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace CookComputing.XmlRpc
{
    public class XmlRpcClientProtocol : System.ComponentModel.Component
    {
        public XmlRpcClientProtocol()
        {
            Timeout = 100000;
            UserAgent = "XML-RPC.NET";
        }

        public string Url { get; set; }
        public string UserAgent { get; set; }
        public int Timeout { get; set; }
        public IWebProxy Proxy { get; set; }
        public XmlRpcNonStandard NonStandard { get; set; }

        public object Invoke(string methodName, object[] parameters)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
                throw new XmlRpcException("No method " + methodName + " on " + GetType().Name);
            object[] a = method.GetCustomAttributes(typeof(XmlRpcMethodAttribute), true);
            string rpcName = a.Length > 0 && !string.IsNullOrEmpty(((XmlRpcMethodAttribute)a[0]).Method)
                ? ((XmlRpcMethodAttribute)a[0]).Method : methodName;
            if (string.IsNullOrEmpty(Url))
                throw new XmlRpcException("No Url set for the XML-RPC call " + rpcName);

            XmlRpcSerializer serializer = new XmlRpcSerializer();
            serializer.NonStandard = NonStandard;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.UserAgent = UserAgent;
            request.Timeout = Timeout;
            if (Proxy != null)
                request.Proxy = Proxy;
            MemoryStream body = new MemoryStream();
            serializer.SerializeRequest(body, rpcName, parameters);
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
                body.WriteTo(s);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream s = response.GetResponseStream())
                    return serializer.DeserializeResponse(s, method.ReturnType);
            }
            catch (WebException ex)
            {
                throw new XmlRpcException("XML-RPC call " + rpcName + " to " + Url + " failed: " + ex.Message, ex);
            }
        }
    }
}
