using System;
using System.Collections;
using System.IO;

namespace CommunityServer.Galleries.Components {

	/// <summary>
	/// A reader to read meta data (such as exif, iptc etc) off a jpeg file stream.
	/// You can download the specification at http://www.jpeg.org/public/jfif.pdf
	/// </summary>
	public class JpegPropertyReader {

		/// <summary>
		/// SOS - Start of Scan. Note SEGMENT_SOS serves as the EOI_MARKER since the EOI is zero length.
		/// </summary>
		private static readonly byte SEGMENT_SOS = 0xda;

		/// <summary>
		/// Baseline JPEG uses a single 0xFFD9 (End Of Image) marker to terminate the compressed image data.
		/// </summary>
		private static readonly byte MARKER_EOI = 0xd9;
	
		/// <summary>
		/// defining application specific segments 
		/// </summary>
		public static readonly  byte SEGMENT_APP0  = 0xe0;
		public static readonly  byte SEGMENT_APP1  = 0xe1;
		public static readonly  byte SEGMENT_APP2  = 0xe2;
		public static readonly  byte SEGMENT_APP3  = 0xe3;
		public static readonly  byte SEGMENT_APP4  = 0xe4;
		public static readonly  byte SEGMENT_APP5  = 0xe5;
		public static readonly  byte SEGMENT_APP6  = 0xe6;
		public static readonly  byte SEGMENT_APP7  = 0xe7;
		public static readonly  byte SEGMENT_APP8  = 0xe8;
		public static readonly  byte SEGMENT_APP9  = 0xe9;
		public static readonly  byte SEGMENT_APPA  = 0xea;
		public static readonly  byte SEGMENT_APPB  = 0xeb;
		public static readonly  byte SEGMENT_APPC  = 0xec;
		public static readonly  byte SEGMENT_APPD  = 0xed;
		public static readonly  byte SEGMENT_APPE  = 0xee;
		public static readonly  byte SEGMENT_APPF  = 0xef;

		/// <summary>
		/// SOI - Start of Image
		/// </summary>
		public static readonly byte SEGMENT_SOI  = 0xd8;

		/// <summary>
		/// DQT - Define quantization tables
		/// </summary>
		public static readonly byte SEGMENT_DQT  = 0xdb;

		/// <summary>
		/// DHT - Define Huffman tables
		/// </summary>
		public static readonly byte SEGMENT_DHT  = 0xc4;

		/// <summary>
		/// SOF 0 - Start of frame 0
		/// </summary>
		public static readonly byte SEGMENT_SOF0 = 0xc0;

		/// <summary>
		/// COM - Define Comment
		/// </summary>
		public static readonly byte SEGMENT_COM  = 0xfe;

		private System.IO.Stream stream;
		private Hashtable segmentMap;
		private Hashtable metadata;

		public JpegPropertyReader(System.IO.Stream stream)
		{
			this.stream = stream;
		}

		public JpegPropertyReader(System.IO.Stream stream, Hashtable metadata) : this(stream)
		{
			this.metadata = metadata;
		}

		public System.IO.Stream Stream{ set{ stream = value; } get{ return stream; } }

		public Hashtable Metadata{ set{ metadata = value; } get{ return metadata; } }

		/// <summary>
		/// Fills the shared metadata table with EXIF tags from every APP1 segment. Other segment
		/// types are read and then ignored.
		/// </summary>
		public void Process()
		{
			// read in each of the jpeg segments
			ReadSegments();

			// for each app1 segment, process into the metadata map
			foreach(byte key in this.segmentMap.Keys)
			{
				if(key == SEGMENT_APP1)
				{
					foreach(byte[] segmentBytes in (ArrayList)this.segmentMap[key])
					{
						ExifMetadataProcessor exifReader = new ExifMetadataProcessor(segmentBytes, this.metadata);
						exifReader.Extract();
					}
				}
			}
		}

		private void ReadSegments()
		{
			this.segmentMap = new Hashtable();
			System.IO.BufferedStream inStream;
			if(this.stream is System.IO.BufferedStream)
			{
				inStream = (System.IO.BufferedStream)this.stream;
			}
			else
			{
				inStream = new System.IO.BufferedStream(this.stream);
			}
			try
			{
				// The caller must have read or checked the SOI marker already. This code skips 2
				// bytes from the stream's current position, so the stream must be seekable.
				int currentOffset = 2; // we've already read the first 2 bytes earlier to validate it as a jpeg
			
				// first notch forward, since we already know the first two bytes are the SOI marker
				inStream.Position = inStream.Position + 2;

				while (true) 
				{
					// The second byte will always identify a Segment Marker
					// this marker is always FF hex a.k.a 255					
					byte segmentIdentifier = (byte)(inStream.ReadByte() & 0xff);
					if((segmentIdentifier & 0xff) != 0xff)
					{
						throw new Exception("expected jpeg segment start identifier 0xFF at offset " + currentOffset + ", not 0x" + ((segmentIdentifier & 0xff).ToString("X")));
					}
					currentOffset++;

					// The third byte identifies the specific type of marker, 
					// for example : APP1 Exif, COM comment etc (refer to the JPEG spec for more)
					byte segmentTypeByte = (byte)(inStream.ReadByte() & 0xff);
					currentOffset++;

					// The following two bytes serve as size of the segment in bytes
					// we store this in data & substract 2 since the size we're reading includes the 2 bytes used to store it
					byte[] sizeBytes = new byte[2];
					// The return value of Read is ignored. A short read leaves zeros in the
					// buffer, and at end of stream ReadByte's -1 becomes 0xFF.
					inStream.Read(sizeBytes, 0, 2);
					currentOffset += 2;

					// The length is big-endian and includes its own 2 bytes. For example, 0x00
					// 0x10 gives 16 - 2 = 14 data bytes. A stored length below 2 goes negative,
					// and the array allocation then throws.
					int segmentLength = (sizeBytes[0] << 8 & 0xff00) | (sizeBytes[1] & 0xff);
					segmentLength -= 2;

					if(segmentLength > (inStream.Length - inStream.Position))
					{
						throw new Exception("segment size would extend beyond file stream length");
					}

					byte[] segmentBytes = new byte[segmentLength];
					inStream.Read(segmentBytes, 0, segmentLength);
					currentOffset += segmentLength;						
					
					// did we just read the Start of Stream (SOS) marker? if so, we're at the end of the headers
					if((segmentTypeByte & 0xff) == (SEGMENT_SOS & 0xff))
					{
						return;
					}

					// did we just read the EOI (End of image) marker? this should never occur before SEGMENT_SOS, so we should never get here
					if((segmentTypeByte & 0xff) == (MARKER_EOI & 0xff))
					{
						return;
					}

					// next, we read all our segments into map for later processing, they will be by segment marker as key
					IList segmentList;
					if(this.segmentMap.Contains(segmentTypeByte))
					{
						segmentList = (IList)this.segmentMap[segmentTypeByte];
					}
					else
					{
						segmentList = new ArrayList();
						this.segmentMap.Add(segmentTypeByte, segmentList);
					}
					segmentList.Add(segmentBytes);
				}
			}
			catch(IOException ex)
			{
				throw new Exception("IOException processing Jpeg file: " + ex.Message, ex);
			}
			finally
			{
				try
				{
					if(inStream != null)
					{
						// Closes the buffer, and with it the caller's stream, even when the caller
						// passed in its own BufferedStream.
						inStream.Close();
					}
				}
				catch(IOException ex)
				{
					throw new Exception("IOException processing Jpeg file: " + ex.Message, ex);
				}
			}
		}
	}
}
