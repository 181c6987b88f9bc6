// Stand-in for the XML-RPC.NET library (CookComputing.XmlRpc): reads and writes methodCall,
// methodResponse and fault documents and maps XML-RPC values to .NET values and back.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
    public class XmlRpcSerializer
    {
        const string DateFormat = "yyyyMMdd'T'HH':'mm':'ss";

        public XmlRpcNonStandard NonStandard { get; set; }

        // ---- writing ----

        public void SerializeRequest(Stream stream, string methodName, object[] args)
        {
            XmlWriter w = CreateWriter(stream);
            w.WriteStartDocument();
            w.WriteStartElement("methodCall");
            w.WriteElementString("methodName", methodName);
            w.WriteStartElement("params");
            foreach (object arg in args ?? new object[0])
            {
                w.WriteStartElement("param");
                WriteValue(w, arg);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
        }

        public void SerializeResponse(Stream stream, object result)
        {
            XmlWriter w = CreateWriter(stream);
            w.WriteStartDocument();
            w.WriteStartElement("methodResponse");
            w.WriteStartElement("params");
            w.WriteStartElement("param");
            WriteValue(w, result);
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
        }

        public void SerializeFaultResponse(Stream stream, XmlRpcFaultException fault)
        {
            XmlWriter w = CreateWriter(stream);
            w.WriteStartDocument();
            w.WriteStartElement("methodResponse");
            w.WriteStartElement("fault");
            Hashtable members = new Hashtable();
            members["faultCode"] = fault.FaultCode;
            members["faultString"] = fault.FaultString;
            WriteValue(w, members);
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
        }

        static XmlWriter CreateWriter(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.CloseOutput = false;
            return XmlWriter.Create(stream, settings);
        }

        void WriteValue(XmlWriter w, object value)
        {
            w.WriteStartElement("value");
            // A null value is written here as an empty string; XML-RPC.NET rejects a null
            // parameter with an exception instead.
            if (value == null)
                w.WriteElementString("string", "");
            else if (value is string)
                w.WriteElementString("string", (string)value);
            else if (value is int || value is short || value is byte)
                w.WriteElementString("i4", Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture));
            else if (value is bool)
                w.WriteElementString("boolean", (bool)value ? "1" : "0");
            else if (value is double || value is float || value is decimal)
                w.WriteElementString("double", Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is DateTime)
                w.WriteElementString("dateTime.iso8601", ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture));
            else if (value is byte[])
                w.WriteElementString("base64", Convert.ToBase64String((byte[])value));
            else if (value is IDictionary)
            {
                w.WriteStartElement("struct");
                foreach (DictionaryEntry e in (IDictionary)value)
                    WriteMember(w, e.Key.ToString(), e.Value);
                w.WriteEndElement();
            }
            else if (value is Array)
            {
                w.WriteStartElement("array");
                w.WriteStartElement("data");
                foreach (object item in (Array)value)
                    WriteValue(w, item);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            else
            {
                // a struct or class: its public fields and properties, unset (null) members left out
                w.WriteStartElement("struct");
                foreach (MemberInfo m in StructMembers(value.GetType()))
                {
                    object v = m is FieldInfo ? ((FieldInfo)m).GetValue(value) : ((PropertyInfo)m).GetValue(value, null);
                    if (v != null)
                        WriteMember(w, MemberName(m), v);
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        void WriteMember(XmlWriter w, string name, object value)
        {
            w.WriteStartElement("member");
            w.WriteElementString("name", name);
            WriteValue(w, value);
            w.WriteEndElement();
        }

        // ---- reading ----

        /// <summary>Reads a methodCall: its method name and its param value elements.</summary>
        public XmlElement[] DeserializeRequest(Stream stream, out string methodName)
        {
            XmlDocument doc = Load(stream);
            XmlElement call = doc.DocumentElement;
            if (call == null || call.Name != "methodCall")
                throw new XmlRpcException("Request XML not valid XML-RPC - missing methodCall element.");
            XmlNode name = call.SelectSingleNode("methodName");
            if (name == null || name.InnerText.Trim().Length == 0)
                throw new XmlRpcException("Request XML not valid XML-RPC - missing methodName element.");
            methodName = name.InnerText.Trim();
            XmlNodeList values = call.SelectNodes("params/param/value");
            XmlElement[] result = new XmlElement[values.Count];
            for (int i = 0; i < values.Count; i++)
                result[i] = (XmlElement)values[i];
            return result;
        }

        /// <summary>Reads a methodResponse: the returned value as returnType, or throws the fault it carries.</summary>
        public object DeserializeResponse(Stream stream, Type returnType)
        {
            XmlDocument doc = Load(stream);
            XmlElement response = doc.DocumentElement;
            if (response == null || response.Name != "methodResponse")
                throw new XmlRpcException("Response XML not valid XML-RPC - missing methodResponse element.");
            XmlElement fault = (XmlElement)response.SelectSingleNode("fault/value");
            if (fault != null)
            {
                Hashtable f = (Hashtable)ReadValue(fault, typeof(Hashtable));
                object code = f["faultCode"];
                int faultCode;
                if (!(code is int))
                {
                    if ((NonStandard & XmlRpcNonStandard.AllowStringFaultCode) == 0 || !int.TryParse(Convert.ToString(code), out faultCode))
                        throw new XmlRpcException("Response XML not valid XML-RPC - faultCode is not an integer.");
                }
                else
                    faultCode = (int)code;
                throw new XmlRpcFaultException(faultCode, Convert.ToString(f["faultString"]));
            }
            XmlElement value = (XmlElement)response.SelectSingleNode("params/param/value");
            if (value == null)
            {
                if (returnType == typeof(void))
                    return null;
                throw new XmlRpcException("Response XML not valid XML-RPC - missing params element.");
            }
            return ReadValue(value, returnType);
        }

        static XmlDocument Load(Stream stream)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(stream);
            }
            catch (XmlException ex)
            {
                throw new XmlRpcException("Request/response is not well-formed XML: " + ex.Message, ex);
            }
            return doc;
        }

        /// <summary>Maps a value element to the target type (object: the type the XML names).</summary>
        public object ReadValue(XmlElement value, Type target)
        {
            XmlElement typed = null;
            foreach (XmlNode n in value.ChildNodes)
                if (n is XmlElement) { typed = (XmlElement)n; break; }
            string kind = typed == null ? "string" : typed.Name;
            string text = typed == null ? value.InnerText : typed.InnerText;

            Type under = Nullable.GetUnderlyingType(target);
            if (under != null)
                target = under;

            switch (kind)
            {
                case "string":
                    return Check(text, target);
                case "i4":
                case "int":
                    return Check(int.Parse(text.Trim(), CultureInfo.InvariantCulture), target);
                case "boolean":
                    string b = text.Trim();
                    if (b != "0" && b != "1")
                        throw new XmlRpcException("Invalid boolean value: " + b);
                    return Check(b == "1", target);
                case "double":
                    return Check(double.Parse(text.Trim(), CultureInfo.InvariantCulture), target);
                case "dateTime.iso8601":
                    return Check(ParseDate(text.Trim()), target);
                case "base64":
                    return Check(Convert.FromBase64String(text.Trim()), target);
                case "array":
                    return ReadArray(typed, target);
                case "struct":
                    return ReadStruct(typed, target);
                default:
                    throw new XmlRpcException("Unknown XML-RPC value type: " + kind);
            }
        }

        DateTime ParseDate(string s)
        {
            DateTime d;
            if (DateTime.TryParseExact(s, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            if ((NonStandard & XmlRpcNonStandard.AllowNonStandardDateTime) != 0)
            {
                string[] formats = { "yyyyMMdd'T'HH':'mm':'ss'Z'", "yyyy'-'MM'-'dd'T'HH':'mm':'ss", "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", "yyyyMMdd'T'HHmmss" };
                if (DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out d))
                    return d;
            }
            throw new XmlRpcException("Invalid dateTime.iso8601 value: " + s);
        }

        static object Check(object v, Type target)
        {
            if (target == typeof(object) || target.IsInstanceOfType(v))
                return v;
            throw new XmlRpcException(string.Format("Type mismatch: expected {0}, got {1}.", target.Name, v.GetType().Name));
        }

        object ReadArray(XmlElement array, Type target)
        {
            XmlNodeList values = array.SelectNodes("data/value");
            Type element = target.IsArray ? target.GetElementType() : typeof(object);
            if (!target.IsArray && target != typeof(object))
                throw new XmlRpcException("Type mismatch: expected " + target.Name + ", got array.");
            Array result = Array.CreateInstance(element, values.Count);
            for (int i = 0; i < values.Count; i++)
                result.SetValue(ReadValue((XmlElement)values[i], element), i);
            return result;
        }

        object ReadStruct(XmlElement st, Type target)
        {
            if (target == typeof(object) || typeof(IDictionary).IsAssignableFrom(target))
            {
                Hashtable h = new Hashtable();
                foreach (XmlElement m in st.SelectNodes("member"))
                {
                    string key = m.SelectSingleNode("name").InnerText;
                    if (h.ContainsKey(key) && (NonStandard & XmlRpcNonStandard.IgnoreDuplicateMembers) == 0)
                        throw new XmlRpcException("Struct contains duplicate member " + key);
                    h[key] = ReadValue((XmlElement)m.SelectSingleNode("value"), typeof(object));
                }
                return h;
            }
            if (target.IsPrimitive || target == typeof(string) || target.IsArray)
                throw new XmlRpcException("Type mismatch: expected " + target.Name + ", got struct.");

            object result = Activator.CreateInstance(target);
            MappingAction typeAction = MissingAction(target, MappingAction.Error);
            foreach (MemberInfo m in StructMembers(target))
            {
                string name = MemberName(m);
                XmlElement v = (XmlElement)st.SelectSingleNode("member[name='" + name + "']/value");
                if (v == null)
                {
                    if (MissingAction(m, typeAction) == MappingAction.Error)
                        throw new XmlRpcException(string.Format("Missing member {0} in struct {1}.", name, target.Name));
                    continue;
                }
                Type memberType = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
                object mv = ReadValue(v, memberType);
                if (m is FieldInfo)
                    ((FieldInfo)m).SetValue(result, mv);
                else
                    ((PropertyInfo)m).SetValue(result, mv, null);
            }
            return result;
        }

        static MappingAction MissingAction(MemberInfo m, MappingAction fallback)
        {
            object[] a = m.GetCustomAttributes(typeof(XmlRpcMissingMappingAttribute), false);
            return a.Length > 0 ? ((XmlRpcMissingMappingAttribute)a[0]).Action : fallback;
        }

        static MemberInfo[] StructMembers(Type t)
        {
            ArrayList list = new ArrayList();
            list.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.Instance));
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    list.Add(p);
            return (MemberInfo[])list.ToArray(typeof(MemberInfo));
        }

        static string MemberName(MemberInfo m)
        {
            object[] a = m.GetCustomAttributes(typeof(XmlRpcMemberAttribute), false);
            if (a.Length > 0 && !string.IsNullOrEmpty(((XmlRpcMemberAttribute)a[0]).Member))
                return ((XmlRpcMemberAttribute)a[0]).Member;
            return m.Name;
        }
    }
}
