/*
 * Holds the values of a JPEG start-of-frame segment under its own tag numbers, as
 * JpegMetadataReader.ReadFrame stores them, and describes them as text. GetDescription adds units
 * to height, width and precision. It names the compression type from the marker offset and formats
 * JpegComponent values; the rest goes to FormatValue.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Valbeto.CommunityServer.MetadataExtractor.Jpeg
{
    /// <summary>The frame values of a JPEG image (from its start-of-frame segment).</summary>
    [Serializable]
    public class JpegDirectory : Directory
    {
        public const int TagCompressionType = -3;
        public const int TagDataPrecision = 0;
        public const int TagImageHeight = 1;
        public const int TagImageWidth = 3;
        public const int TagNumberOfComponents = 5;
        /// <summary>
        /// JpegMetadataReader stores component i under TagComponentData1 + i, so the four component
        /// tags must stay consecutive.
        /// </summary>
        public const int TagComponentData1 = 6;
        public const int TagComponentData2 = 7;
        public const int TagComponentData3 = 8;
        public const int TagComponentData4 = 9;

        /// <summary>Names of the JPEG frame tags by number.</summary>
        public static readonly Hashtable tagNameMap = new Hashtable();

        /// <summary>
        /// Runs once before the type is first used, so the names are in place before any
        /// GetTagNameMap call.
        /// </summary>
        static JpegDirectory()
        {
            tagNameMap[TagCompressionType] = "Compression Type";
            tagNameMap[TagDataPrecision] = "Data Precision";
            tagNameMap[TagImageHeight] = "Image Height";
            tagNameMap[TagImageWidth] = "Image Width";
            tagNameMap[TagNumberOfComponents] = "Number of Components";
            tagNameMap[TagComponentData1] = "Component 1";
            tagNameMap[TagComponentData2] = "Component 2";
            tagNameMap[TagComponentData3] = "Component 3";
            tagNameMap[TagComponentData4] = "Component 4";
        }

        public override string GetName() { return "Jpeg"; }

        protected override Hashtable GetTagNameMap() { return tagNameMap; }

        /// <summary>
        /// Indexed by marker - 0xC0; the nulls at 4, 8 and 12 belong to C4, C8 and CC, which are
        /// not frames.
        /// </summary>
        private static readonly string[] CompressionTypes = { "Baseline", "Extended sequential, Huffman", "Progressive, Huffman", "Lossless, Huffman", null, "Differential sequential, Huffman", "Differential progressive, Huffman", "Differential lossless, Huffman", null, "Extended sequential, arithmetic", "Progressive, arithmetic", "Lossless, arithmetic", null, "Differential sequential, arithmetic", "Differential progressive, arithmetic", "Differential lossless, arithmetic" };

        public override string GetDescription(int tagType)
        {
            object value = GetObject(tagType);
            if (value == null)
                return null;
            switch (tagType)
            {
                case TagImageHeight:
                case TagImageWidth:
                    return FormatValue(value) + " pixels";
                case TagDataPrecision:
                    return FormatValue(value) + " bits";
                case TagCompressionType:
                    // The cast expects the int ReadFrame stores: 0 gives "Baseline", 2 gives
                    // "Progressive, Huffman", and 4 gives "Unknown (4)".
                    int type = (int)value;
                    return type >= 0 && type < CompressionTypes.Length && CompressionTypes[type] != null ? CompressionTypes[type] : "Unknown (" + type.ToString(CultureInfo.InvariantCulture) + ")";
            }
            // Component tags: id 1, byte 0x22 and table 0 give "Y component: Quantization table 0,
            // Sampling factors 2 horiz/2 vert".
            JpegComponent component = value as JpegComponent;
            if (component != null)
                return string.Format(CultureInfo.InvariantCulture, "{0} component: Quantization table {1}, Sampling factors {2} horiz/{3} vert",
                    component.GetComponentName(), component.QuantizationTableNumber, component.HorizontalSamplingFactor, component.VerticalSamplingFactor);
            // Reached by the component count and by any other value.
            return FormatValue(value);
        }
    }
}
