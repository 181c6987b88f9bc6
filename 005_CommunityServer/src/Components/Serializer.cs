using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using System.Collections.Specialized;

namespace CommunityServer.Components
{
	///<summary>
	/// Manages <see cref="Serializer" /> methods
	/// to convert between strings, <see cref="System.Xml.XmlNode" />, 
	/// <see cref="System.Byte" />, and other objects.
	///</summary>
	///<remarks>
	/// This class is a static class.
	///</remarks>
	public class Serializer
	{		
		// private constructor
		private Serializer()
		{}

		///<summary>
		/// Returns <b>true</b> if binary serialization is possible.
		///</summary>
		public static bool CanBinarySerialize
		{
			// Every member of this class passes straight through to
			// Valbeto.Common.Components.Serializer with the same arguments. Its behaviour,
			// including on null input or failure, is that class's behaviour.
			get {return Valbeto.Common.Components.Serializer.CanBinarySerialize;}
		}

		///<summary>
		/// Converts an object into an array of <see cref="System.Byte" />.
		///</summary>
		///<param name="objectToConvert"> 
		/// Object to convert
		///</param>
		///<returns>
		/// Array of bytes that represents the converted object
		///</returns>		
		public static byte[] ConvertToBytes(object objectToConvert)
		{
			// Binary form of the object; compare CanBinarySerialize before relying on it.
			return Valbeto.Common.Components.Serializer.ConvertToBytes(objectToConvert);
		}

		///<summary>
		/// Saves an object to a stream as binary data.
		///</summary>
		///<param name="objectToSave"> 
		/// Object to save
		///</param>
		///<param name="path"> 
		/// Path of stream to save
		///</param>
		///<returns>
		/// <b>true</b> if object is saved; <b>false</b> otherwise	
		///</returns>
		public static bool SaveAsBinary(object objectToSave, string path)
		{
			// The true or false result is passed on unchanged from the wrapped serializer.
			return Valbeto.Common.Components.Serializer.SaveAsBinary(objectToSave, path);
		}

		///<summary>
		/// Converts an object into an XML string.
		///</summary>
		///<param name="objectToConvert"> 
		/// Object to convert
		///</param>
		///<returns>
		/// XML string that represents the converted object	
		///</returns>
		public static string ConvertToString(object objectToConvert)
		{
			// XML text form of the object; ConvertToObject(string, Type) reads it back given the
			// same type.
			return Valbeto.Common.Components.Serializer.ConvertToString(objectToConvert);
		}

		///<summary>
		/// Saves an object to a stream as XML text.
		///</summary>
		///<param name="objectToConvert"> 
		/// Object to convert
		///</param>
		///<param name="path"> 
		/// Path of stream to save
		///</param>
		public static void SaveAsXML(object objectToConvert, string path)
		{
			// Writes the XML form to the file at path; nothing is returned, so failures surface
			// only as exceptions.
			Valbeto.Common.Components.Serializer.SaveAsXML(objectToConvert, path);
		}

		///<summary>
		/// Deserializes an array of <see cref="System.Byte" />
		/// into a <see cref="System.Object" />.
		///</summary>
		///<param name="byteArray"> 
		/// Array of bytes to deserialize
		///</param>
		///<returns>
		/// <see cref="System.Object" /> that represents
		/// the deserialized array of <see cref="System.Byte" />
		///</returns>
		public static object ConvertToObject(byte[] byteArray)
		{
			// Reverses ConvertToBytes. The caller casts the result to the expected type.
			return Valbeto.Common.Components.Serializer.ConvertToObject(byteArray);
		}
		
		///<summary>
		/// Deserializes a file that has a specified <see cref="Type" />
		/// into an <see cref="Object" />.
		///</summary>
		///<param name="path"> 
		/// Path of file to deserialize
		///</param>
		///<param name="objectType"> 
		/// Type of object
		///</param>
		///<returns>
		/// Deserialized object
		///</returns>
		public static object ConvertFileToObject(string path, Type objectType)
		{
			// The type must match what was written by SaveAsXML to that path.
			return Valbeto.Common.Components.Serializer.ConvertFileToObject(path, objectType);
		}
		
		///<summary>
		/// Deserializes a string that has a specified <see cref="Type" />
		/// into an <see cref="Object" />.
		///</summary>
		///<param name="xml"> 
		/// XML string
		///</param>
		///<param name="objectType"> 
		/// Type of object
		///</param>
		///<returns>
		/// Deserialized object
		///</returns>
		public static object ConvertToObject(string xml, Type objectType)
		{
			// Reverses ConvertToString; objectType must match the type that was serialized.
			return Valbeto.Common.Components.Serializer.ConvertToObject(xml, objectType);
		}
		
		///<summary>
		/// Deserializes an <see cref="System.Xml.XmlNode" /> that has 
		/// a specified <see cref="Type" /> into an <see cref="Object" />.
		///</summary>
		///<param name="node"> 
		/// Node of an XML document
		///</param>
		///<param name="objectType"> 
		/// Type of object
		///</param>
		///<returns>
		/// Deserialized object
		///</returns>
		public static object ConvertToObject(XmlNode node, Type objectType)
		{
			// Same as the string overload, but reads from an XmlNode already inside a loaded
			// document.
			return Valbeto.Common.Components.Serializer.ConvertToObject(node, objectType);
		}
		
		///<summary>
		/// Deserializes a binary file into an <see cref="System.Object" />
		///</summary>
		///<param name="path"> 
		/// Path of binary file to deserialize
		///</param>
		///<returns>
		/// Deserialized object
		///</returns>
		public static object LoadBinaryFile(string path)
		{
			// Reverses SaveAsBinary for the same path.
			return Valbeto.Common.Components.Serializer.LoadBinaryFile(path);
		}

		///<summary>
		/// Convert a set of specially formatted key and values strings into a NameValueCollection
		///</summary>
		///<param name="keys"> 
		/// NameVauleCollection keys
		///</param>
		///<param name="values"> 
		/// NameValueCollection values		
		///</param>
		///<returns>
		/// A <see cref="System.Collections.Specialized.NameValueCollection" />
		///  which is a combination of keys and values.
		///</returns>
		public static NameValueCollection ConvertToNameValueCollection(string keys, string values)
		{
			// keys and values are expected in the format produced by
			// ConvertFromNameValueCollection, so the two should be used as a pair.
			return Valbeto.Common.Components.Serializer.ConvertToNameValueCollection(keys, values);
		}

		///<summary>
		/// Convert a NameValueCollection into a set of specially formatted key and values strings
		///</summary>
		///<param name="nvc">
		/// A <see cref="System.Collections.Specialized.NameValueCollection" />
		///  which is a combination of keys and values.
		///</param>
		///<param name="keys"> 
		/// NameVauleCollection keys
		///</param>
		///<param name="values"> 
		/// NameValueCollection values	
		///</param>
		public static void ConvertFromNameValueCollection(NameValueCollection nvc, ref string keys, ref string values)
		{
			// Results come back through the ref parameters; whatever they held before is passed
			// into the wrapped call.
			Valbeto.Common.Components.Serializer.ConvertFromNameValueCollection(nvc, ref keys, ref values);
		}

        /// <summary>
        /// Same as the overload above, with allowEmptyStrings handed through to decide whether
        /// empty values are kept.
        /// </summary>
        public static void ConvertFromNameValueCollection(NameValueCollection nvc, ref string keys, ref string values, bool allowEmptyStrings)
        {
            Valbeto.Common.Components.Serializer.ConvertFromNameValueCollection(nvc, ref keys, ref values, allowEmptyStrings);
        }
	}
}
