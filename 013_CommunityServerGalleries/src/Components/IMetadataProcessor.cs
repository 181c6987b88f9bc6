/*
 * Base for metadata readers: holds one raw segment in dataSegment and a Hashtable that a
 * subclass's Extract fills, with helpers that turn byte runs into strings, one char per byte. The
 * table is passed in rather than created, so several processors can fill one table.
 */
using System.Collections;
using System.Text;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// An abstract class that defines property reader properties
	/// </summary>
	public abstract class IMetadataProcessor
	{
		
		public byte[] dataSegment;
		protected Hashtable metadata;
		
		public IMetadataProcessor(){}


		public IMetadataProcessor(byte[] data)
		{
			this.dataSegment = data;
		}
		
		public byte[] DataSegment
		{
			set{ dataSegment = value; }
			get { return dataSegment; }
		}

		/// <summary>
		/// The other constructors leave metadata null until the Metadata setter assigns it.
		/// </summary>
		public IMetadataProcessor(byte[] data, Hashtable metadata) : this(data)
		{
			this.metadata = metadata;
		}

		public Hashtable Metadata
		{
			get{ return metadata; }
			set{ this.metadata = value; }
		}

		public abstract void Extract();

		/// <summary>
		/// Stops at a zero byte, the end of the data or maxLength; e.g. bytes A, B, 0, C with
		/// maxLength 4 give "AB".
		/// </summary>
		protected string DecodeStringValue(int offset, int maxLength)
		{
			int length = 0;
			while((offset + length < this.dataSegment.Length) && (this.dataSegment[offset + length] != 0x0) && (length < maxLength))
			{
				++length;
			}
			return this.Decode(offset, length, true);
		}

		protected string Decode(int offset, int length)
		{
			return this.Decode(offset, length, false);
		}

		protected string Decode(int offset, int length, bool stripWhitespace)
		{
			StringBuilder sb = new StringBuilder(length);
			for (int i = offset; i < (length + offset); i++)
			{
				if (stripWhitespace == false || this.dataSegment[i] != 0x0)
				{
					sb.Append((char) this.dataSegment[i]);			
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// Bytes per component, indexed by MetaFormat value; slot 0 has no format.
		/// </summary>
		protected static readonly int[] BYTES_PER_FORMAT = {0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8};
  
		public enum MetaFormat
		{
			BYTE=1, 
			STRING = 2, 
			USHORT = 3, 
			ULONG = 4, 
			URATIONAL = 5, 
			SBYTE = 6, 
			UNDEFINED = 7, 
			SSHORT = 8, 
			SLONG = 9, 
			SRATIONAL = 10, 
			SINGLE = 11, 
			DOUBLE = 12
		}
	}
}
