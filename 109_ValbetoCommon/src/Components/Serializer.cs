/*
 * Converts objects to and from binary form with BinaryFormatter, XML text with XmlSerializer,
 * files in either form, and a NameValueCollection packed into two strings. Only SaveAsBinary
 * consults the permission check, which is made once for the type. Packing writes one record
 * "name:S:start:length:" per pair into keys, locating the value as a slice of one concatenated
 * values string, and ConvertToNameValueCollection reads those records back. Each reader that turns
 * bytes, text, a node or a file into an object returns null for null, empty or missing input.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Converts objects to and from binary and XML form, files, and name/value pairs packed into
    /// two strings (keys "name:S:start:length:" describing slices of one values string).
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// This is computed once, when the type is initialised, and kept for the life of the
        /// process.
        /// </summary>
        private static readonly bool canBinarySerialize = CheckBinarySerialize();

        private Serializer() { }

        private static bool CheckBinarySerialize()
        {
            try
            {
                // Demand throws SecurityException when the serialization-formatter permission is
                // not granted, and that becomes false below.
                new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Demand();
                return true;
            }
            catch (SecurityException)
            {
                return false;
            }
        }

        /// <summary>Whether the code may use the binary formatter (full trust).</summary>
        public static bool CanBinarySerialize
        {
            get { return canBinarySerialize; }
        }

        public static byte[] ConvertToBytes(object objectToConvert)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // This throws SerializationException for a type not marked serializable, and
                // CanBinarySerialize is not checked here.
                new BinaryFormatter().Serialize(ms, objectToConvert);
                return ms.ToArray();
            }
        }

        /// <summary>Writes the binary form of the object to path; false when that fails.</summary>
        public static bool SaveAsBinary(object objectToSave, string path)
        {
            // A null object or a missing permission returns false before any file is opened.
            if (objectToSave == null || !CanBinarySerialize)
                return false;
            // Any failure, of serialization or of writing the path, is reported only as false, and
            // the exception is discarded.
            try
            {
                File.WriteAllBytes(path, ConvertToBytes(objectToSave));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string ConvertToString(object objectToConvert)
        {
            // The serializer is built for the runtime type, so a derived instance keeps its own
            // members. A null object fails at GetType.
            XmlSerializer serializer = new XmlSerializer(objectToConvert.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, objectToConvert);
                return writer.ToString();
            }
        }

        public static void SaveAsXML(object objectToConvert, string path)
        {
            if (objectToConvert == null)
                return;
            XmlSerializer serializer = new XmlSerializer(objectToConvert.GetType());
            // The false flag overwrites an existing file instead of appending to it.
            using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
                serializer.Serialize(writer, objectToConvert);
        }

        public static object ConvertToObject(byte[] byteArray)
        {
            // Null or empty input gives null instead of a formatter exception.
            if (byteArray == null || byteArray.Length == 0)
                return null;
            using (MemoryStream ms = new MemoryStream(byteArray))
                return new BinaryFormatter().Deserialize(ms);
        }

        public static object ConvertFileToObject(string path, Type objectType)
        {
            // objectType must be the type whose XML is in the file, as SaveAsXML writes it for
            // that type.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                return new XmlSerializer(objectType).Deserialize(fs);
        }

        public static object ConvertToObject(string xml, Type objectType)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            using (StringReader reader = new StringReader(xml))
                return new XmlSerializer(objectType).Deserialize(reader);
        }

        public static object ConvertToObject(XmlNode node, Type objectType)
        {
            if (node == null)
                return null;
            using (XmlNodeReader reader = new XmlNodeReader(node))
                return new XmlSerializer(objectType).Deserialize(reader);
        }

        public static object LoadBinaryFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                return new BinaryFormatter().Deserialize(fs);
        }

        /// <summary>
        /// Reads the pairs packed by ConvertFromNameValueCollection; a slice that runs past the end
        /// of values is skipped.
        /// </summary>
        public static NameValueCollection ConvertToNameValueCollection(string keys, string values)
        {
            NameValueCollection nvc = new NameValueCollection();
            if (string.IsNullOrEmpty(keys) || values == null)
                return nvc;

            // Example: keys "a:S:0:3:b:S:3:2:" with values "xyzhi" split into nine parts, the last
            // one empty from the trailing colon. The loop takes the groups at 0 and 4, giving a =
            // "xyz" and b = "hi", and stops at 8 because fewer than four parts remain.
            string[] parts = keys.Split(':');
            for (int i = 0; i + 3 < parts.Length; i += 4)
            {
                int start, length;
                // Groups are read in steps of four. A group not tagged S, or with bounds that are
                // not numbers, is skipped without shifting the groups after it.
                if (parts[i + 1] != "S" || !int.TryParse(parts[i + 2], out start) || !int.TryParse(parts[i + 3], out length))
                    continue;
                if (start < 0 || length < 0 || start + length > values.Length)
                    continue;
                // A name seen twice keeps the value of its last record.
                nvc[parts[i]] = values.Substring(start, length);
            }
            return nvc;
        }

        public static void ConvertFromNameValueCollection(NameValueCollection nvc, ref string keys, ref string values)
        {
            ConvertFromNameValueCollection(nvc, ref keys, ref values, false);
        }

        /// <summary>
        /// Packs the pairs of nvc into keys and values. Empty values are left out unless
        /// allowEmptyStrings; null values always are. A key holding ':' cannot be packed.
        /// </summary>
        public static void ConvertFromNameValueCollection(NameValueCollection nvc, ref string keys, ref string values, bool allowEmptyStrings)
        {
            StringBuilder keyBuilder = new StringBuilder();
            StringBuilder valueBuilder = new StringBuilder();
            if (nvc != null)
            {
                foreach (string key in nvc.AllKeys)
                {
                    // NameValueCollection allows a null key, and such a pair is not packed.
                    if (key == null)
                        continue;
                    // A colon would split the name into extra fields and misalign every later
                    // group of four in the reader.
                    if (key.IndexOf(':') != -1)
                        throw new ArgumentException("A key may not contain ':'.", "nvc");

                    string value = nvc[key];
                    if (value == null || (value.Length == 0 && !allowEmptyStrings))
                        continue;

                    // The start is the length of values so far, where this value will begin:
                    // packing a="xyz" then b="hi" writes "a:S:0:3:" then "b:S:3:2:".
                    keyBuilder.AppendFormat("{0}:S:{1}:{2}:", key, valueBuilder.Length, value.Length);
                    valueBuilder.Append(value);
                }
            }
            // Both outputs are always set, to empty strings when nvc is null or nothing was
            // packed.
            keys = keyBuilder.ToString();
            values = valueBuilder.ToString();
        }
    }
}
