using System;
using System.Collections;
using System.Collections.Specialized;

namespace QuaviRa
{
	/// <summary>
	/// Summary description for Base32Decoder.
	/// </summary>
	public class Base32Decoder:IMinonexEncoderDecoder
	{
		/// <summary>
		/// supported Character set.
		/// </summary>
		

		public static char[] characterSet={'2', '3', '4', '5', '6', '7', '8', '9'
										  ,'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H'
										  ,'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R'
										  ,'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};

		private int paddingBits;//no of padding bits used.
		private const int CHARBITS=5;//number of bits to represent each character.

		/// <summary>
		/// Constructor initializing Base32 encoder/decoder obj.
		/// </summary>
		public Base32Decoder()
		{
		}

		/// <summary>
		/// Property to get or set the no. of padded bits to the encoding scheme.
		/// </summary>
		public int PaddingBits
		{
			get
			{
				return this.paddingBits;
			}
			set
			{
				this.paddingBits = value;
			}
		}

		/// <summary>
		/// EncodeData: encoding is not supported; always returns null.
		/// </summary>
		/// <param name="dataToEncode">Byte stream (UTF-8 Encoding) to be encoded</param>
		/// <returns>Encoded string</returns>
		public string EncodeData(byte[] dataToEncode)
		{
			string encodedString = null;

			return encodedString;
		}

		/// <summary>
		/// DecodeData: decodes data,by de-encoding it.
		/// If user does'nt specify the no. of padded bits used while encoding the
		/// data then it is deduced while decoding.
		/// </summary>
		/// <param name="dataToDecode">data to be decoded.</param>
		/// <returns>decoded byte-stream</returns>
		public byte[] DecodeData(string dataToDecode)
		{
			byte[] returnByteData=null;
			try
			{
				//first get the decoded bits for the given string.
				if(this.paddingBits==0)
				{
					BitArray allDataBits=DecodeData(dataToDecode,Base32Decoder.CHARBITS);
					// Any trailing bits short of a full byte are not counted.
					returnByteData=new byte[allDataBits.Length/8];
					allDataBits.CopyTo(returnByteData,0);
				}
				else
				{
					BitArray allDataBits=DecodeData(dataToDecode,this.paddingBits);
					returnByteData=new byte[allDataBits.Length/8];
					allDataBits.CopyTo(returnByteData,0);
				}

			}
			catch(Exception)
			{
				// Callers see every decoding failure only as an invalid license key.
				throw new InValidMLKException("Invalid License Key");
			}
			return returnByteData;
		}

		public System.Collections.BitArray DecodeData(string dataToDecode,int knownPaddingBits)
		{
			BitArray allBits;
			try
			{
				// Each character carries CHARBITS bits; e.g. 16 characters give 80 bits.
				allBits = new BitArray((dataToDecode.Length * Base32Decoder.CHARBITS));
				int i = 0;

				foreach (char c in dataToDecode.ToCharArray())
				{
					BitVector32 bits = new BitVector32(0x00);
					// BinarySearch only works because characterSet is in ascending ordinal order,
					// with digits before capitals. Lowercase or missing letters give a negative
					// index.
					int index = Array.BinarySearch(Base32Decoder.characterSet, c);
					if (index < 0)
					{
						throw new InValidMLKException("Invalid License Key");
					}
					// The BitVector32 int indexer treats index as a mask, so this copies the
					// character's 5-bit value into bits; e.g. 'C' at index 10 sets masks 0x02 and
					// 0x08.
					bits[index] = true;

					// Value bits are stored least significant first, five positions per character.
					allBits.Set(i, bits[0x01]);
					allBits.Set(i + 1, bits[0x02]);
					allBits.Set(i + 2, bits[0x04]);
					allBits.Set(i + 3, bits[0x08]);
					allBits.Set(i + 4, bits[0x10]);

					i += 5;
				}
				// The trailing knownPaddingBits are dropped from the end of the stream.
				allBits.Length = allBits.Length - knownPaddingBits;
				return allBits;
			}
			catch (Exception)
			{
				// Every failure here, including a null string or an invalid character, leaves as a
				// plain Exception.
				throw new System.Exception();
			}
		}
	}
}
