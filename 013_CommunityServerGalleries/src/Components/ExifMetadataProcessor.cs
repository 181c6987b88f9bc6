using System;
using System.Collections;

namespace CommunityServer.Galleries.Components {
	
	/// <summary>
	/// Exchangeable image file format for digital still cameras: Exif Version 2.2 (April 2002)
	/// You can download this spec here: http://www.pima.net/standards/it10/PIMA15740/exif-23a.pdf
	/// For more info check out: http://www.exif.org/
	/// </summary>
	public class ExifMetadataProcessor : IMetadataProcessor 
	{
		private const int TAG_EXIF_OFFSET = 0x8769;
		private const int TAG_INTEROP_OFFSET = 0xa005;
		private bool _isMotorollaByteOrder = false;
		private int TIFF_HEADER_START_OFFSET = 6;
		private Hashtable processedDirectories = new Hashtable();

		public ExifMetadataProcessor() : base(){}


		public ExifMetadataProcessor(byte[] data) : base(data){}

		public ExifMetadataProcessor(byte[] data, Hashtable metadata) : base(data, metadata){}

		public override void Extract()
		{
			if(this.dataSegment == null)
			{
				return;
			}
			int segmentLength = this.dataSegment.Length;
			if(segmentLength <= 14)
			{
				return;
			}
			// The segment must start with "Exif" followed by two zero bytes. The TIFF header
			// begins after those 6 bytes, which is why offsets are shifted by
			// TIFF_HEADER_START_OFFSET.
			if(!"Exif\0\0".Equals(base.Decode(0, 6)))
			{
				return;
			}
			String byteOrderIdentifier = base.Decode(6, 2);
			if(!this.SetByteOrder(byteOrderIdentifier))
			{
				return;
			}
			// After the byte order mark, the TIFF header carries the fixed value 42. Reading it
			// here also checks that the byte order was set correctly.
			if(this.Get16Bits(8) != 0x002a)
			{
				return;
			}
			// The first IFD offset is relative to the TIFF header. For example, a stored 8 gives
			// segment offset 14. Any offset past the end falls back to 14.
			int startOffset = this.Get32Bits(10) + TIFF_HEADER_START_OFFSET;
			if(startOffset >= (this.dataSegment.Length - 1))
			{
				startOffset = 14;
			}
			this.Process(startOffset);
		}

		private void Process(int segmentOffset)
		{
			if((segmentOffset >= this.dataSegment.Length) || segmentOffset < 0)
			{
				return;
			}
			// Records every visited directory so that sub-IFD pointers that loop back can't
			// recurse forever.
			if(this.processedDirectories.Contains(segmentOffset))
			{
				return;
			}
			this.processedDirectories.Add(segmentOffset, null);
			int numEntries = this.Get16Bits(segmentOffset);
			if(!this.isDirectoryLengthValid(segmentOffset))
			{
				return;
			}
			for(int i = 0; i < numEntries; i++)
			{
				try
				{
					int dirEntryOffSet = this.CalculateDirectoryEntryOffSet(segmentOffset, i);
					ExifProperty property = (ExifProperty)this.Get16Bits(dirEntryOffSet);
					IMetadataProcessor.MetaFormat format = (IMetadataProcessor.MetaFormat)this.Get16Bits((dirEntryOffSet + 2));
					// Format codes above 12 would index past BYTES_PER_FORMAT, so they are read as
					// strings instead.
					if((int)format > 12) /// max of 12 formats
					{
						format = IMetadataProcessor.MetaFormat.STRING;
					}
					int numberOfComponents = this.Get32Bits((dirEntryOffSet + 4));
					if(numberOfComponents < 0 || numberOfComponents > this.dataSegment.Length)
					{
						continue;
					}
					// Computed in long so that a large component count times 8 can't overflow int
					// before the length check.
					long byteCountValue = (long)numberOfComponents * BYTES_PER_FORMAT[(int)format];
					if(byteCountValue > this.dataSegment.Length)
					{
						continue;
					}
					int byteCount = (int)byteCountValue;
					int tagValueOffSet = this.CalculateTagValueOffSet(byteCount, dirEntryOffSet);
					if(tagValueOffSet < 0)
					{
						continue;
					}
					// Only meaningful for the EXIF and interop pointer tags. For other tags, the
					// value read here is ignored.
					int subDirectoryOffSet = this.TIFF_HEADER_START_OFFSET + this.Get32Bits(tagValueOffSet);
					
					switch((int)property)
					{
						case TAG_EXIF_OFFSET :
						case TAG_INTEROP_OFFSET :
						{
							this.Process(subDirectoryOffSet);
							break;
						}
						case 0x9c9b : // XP title
						case 0x9c9c : // XP comment
						case 0x9c9d : // XP author
						case 0x9c9e : // XP keywords
						case 0x9c9f : // XP subject
						{
							// The XP tags store UTF-16 text. Decoding byte by byte and dropping
							// zero bytes keeps only the low bytes, which works for ASCII text.
							this.metadata.Add(property, this.Decode(tagValueOffSet, numberOfComponents, true));
							break;
						}
						default :
						{
							switch(format)
							{
								case IMetadataProcessor.MetaFormat.STRING :
								case IMetadataProcessor.MetaFormat.UNDEFINED :
								{
									this.metadata.Add(property, this.DecodeStringValue(tagValueOffSet, numberOfComponents));
									break;
								}
								case IMetadataProcessor.MetaFormat.URATIONAL :
								case IMetadataProcessor.MetaFormat.SRATIONAL :
								{
									// Only the first rational is read, even when the count is
									// above 1. The signed and unsigned forms both go through
									// Get32Bits.
									this.metadata.Add(property, new Rational(this.Get32Bits(tagValueOffSet), this.Get32Bits(tagValueOffSet + 4)));
									break;
								}
								case IMetadataProcessor.MetaFormat.BYTE :
								case IMetadataProcessor.MetaFormat.SBYTE :
								{
									if (numberOfComponents == 1)
									{
										this.metadata.Add(property, this.dataSegment[tagValueOffSet]);
									}
									else
									{
										int[] bytes = new int[numberOfComponents];
										for(int j = 0; j < numberOfComponents; j++)
										{
											bytes[j] = this.dataSegment[tagValueOffSet + j];
										}
										this.metadata.Add(property, bytes);
									}
									break;
								}
								case IMetadataProcessor.MetaFormat.SINGLE :
								case IMetadataProcessor.MetaFormat.DOUBLE :
								{
									// Only the first byte of the float or double is stored, not
									// the decoded number.
									this.metadata.Add(property, (int)this.dataSegment[tagValueOffSet]);
									break;
								}
								case IMetadataProcessor.MetaFormat.USHORT :
								case IMetadataProcessor.MetaFormat.SSHORT :
								{
									// Values above 32767 come out negative after the Int16 cast.
									this.metadata.Add(property, (Int16)this.Get16Bits(tagValueOffSet));
									break;
								}
								case IMetadataProcessor.MetaFormat.ULONG :
								case IMetadataProcessor.MetaFormat.SLONG :
								{
									this.metadata.Add(property, this.Get32Bits(tagValueOffSet));
									break;
								}
							}
							break;
						}
					}
				}
				catch
				{
					// make it silent it might throw exception if the property is not of that metadataformat type
					continue;
				}
			}
		}

		/// <summary>
		/// Returns a 16 bit value from the specified data segment.
		/// </summary>
		/// <param name="offset"></param>
		/// <returns></returns>
		private int Get16Bits(int offset)
		{
			if (offset < 0 || offset >= this.dataSegment.Length)
			{
				// This check only covers the first byte. A read at the last index still throws
				// IndexOutOfRangeException from the array itself, and the entry loop's catch
				// absorbs it.
				throw new IndexOutOfRangeException(String.Format("attempt to read data outside of exif segment (index {0} where max index is {1}", (Object)offset, (Object)(this.dataSegment.Length - 1)));
			}
			if (this._isMotorollaByteOrder)
			{
				return (this.dataSegment[offset] << 8 & (0xff << 8)) | (this.dataSegment[offset + 1] & 255);
			}
			else
			{
				return (this.dataSegment[offset + 1] << 8 & (0xff << 8)) | (this.dataSegment[offset] & 255);
			}
		}

		/// <summary>
		/// Get a 32 bit value from file's native byte order. 
		/// Between -2147483648 and +2147483647
		/// </summary>
		/// <param name="offset"></param>
		/// <returns></returns>
		private int Get32Bits(Int32 offset)
		{
			if (offset < 0 || offset >= this.dataSegment.Length)
			{
				throw new IndexOutOfRangeException(String.Format("attempt to read data outside of exif segment (index {0} where max index is {1}", (Object)offset, (Object)(this.dataSegment.Length - 1)));
			}
			if (this._isMotorollaByteOrder)
			{
				return (Int32)(UInt32)(this.dataSegment[offset] << 24 & (0xff << 24)) | (this.dataSegment[offset + 1] << 16 & (0xff << 16)) | (this.dataSegment[offset + 2] << 8 & (0xff << 8)) | this.dataSegment[offset + 3] & 255;
			}
			else
			{
				return (Int32)(UInt32)(this.dataSegment[offset + 3] << 24 & (0xff << 24)) | (this.dataSegment[offset + 2] << 16 & (0xff << 16)) | (this.dataSegment[offset + 1] << 8 & (0xff << 8)) | this.dataSegment[offset] & 255;
			}
		}

		/// <summary>
		/// How to Calculate tag value offset :
		/// Bytes 1–4 are the tag field, and the meaning of that bit pattern is defined in bytes 9–12. 
		/// Bytes 5–8 are Count, indicating the number of components in the settings pattern. 
		/// Because this field has a length of four bytes, data values can be stored directly in Bytes 9–12.
		/// If the size of the specified data exceeds four bytes, Bytes 9–12 are used to store the data offset - 
		/// that is, indicate where the data is stored in the larger field following the Other field.
		/// </summary>
		/// <param name="byteCount"></param>
		/// <param name="dirEntryOffSet"></param>
		/// <returns></returns>
		private int CalculateTagValueOffSet(int byteCount, int dirEntryOffSet) 
		{
			// Values of 4 bytes or fewer sit inline in the entry's last 4 bytes. Larger values are
			// stored elsewhere, and this field holds their offset, relative to the TIFF header.
			if (byteCount > 4) 
			{
				int offsetVal = this.Get32Bits(dirEntryOffSet + 8);
				if (offsetVal < 0 || ((long)this.TIFF_HEADER_START_OFFSET + offsetVal + byteCount) > this.dataSegment.Length) 
				{
					return -1;
				}
				return this.TIFF_HEADER_START_OFFSET + offsetVal;
			}
			return dirEntryOffSet + 8;
		}

		/// <summary>
		/// Calculate the offset on where an exif directory entry resides on the datasegment array.
		/// Each entry list occupies 12 bytes
		/// </summary>
		/// <param name="ifdStartOffSet"></param>
		/// <param name="entryNumber"></param>
		/// <returns></returns>
		private int CalculateDirectoryEntryOffSet(int ifdStartOffSet, int entryNumber)
		{
			// Skips the 2-byte entry count. For example, entry 3 of an IFD at 14 starts at
			// 14+2+36=52.
			return ifdStartOffSet + 2 + (12 * entryNumber);
		}

		/// <summary>
		/// Check if we have enough data present to parse out the directory data
		/// </summary>
		private bool isDirectoryLengthValid(int dirStartOffSet)
		{
			int numEntries = this.Get16Bits(dirStartOffSet);
			// The layout is a 2-byte count, 12 bytes per entry, and a 4-byte next-IFD link. The
			// TIFF header shift is added even though dirStartOffset is already a segment offset,
			// so this check is stricter than it needs to be.
			int dirLength = 2 + (12 * numEntries) + 4;
			return dirLength + dirStartOffSet + this.TIFF_HEADER_START_OFFSET < this.dataSegment.Length;
		}

		/// <summary>
		/// Sets the byte order for extracting data
		/// </summary>
		/// <param name="byteOrderIdentifier"></param>
		/// <returns></returns>
		private bool SetByteOrder(String byteOrderIdentifier)
		{
			if("MM".Equals(byteOrderIdentifier))
			{
				this._isMotorollaByteOrder = true;
			}
			else if("II".Equals(byteOrderIdentifier))
			{
				this._isMotorollaByteOrder = false;
			}
			else
			{
				return false;
			}
			return true;
		}
	}
}
