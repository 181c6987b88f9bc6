/*
 * Holds one component entry of a JPEG start-of-frame segment: id, sampling-factor byte and
 * quantization table number. It derives the two sampling factors and a name from these, and
 * JpegDirectory builds its component text from them.
 */
using System;
using System.Globalization;

namespace Valbeto.CommunityServer.MetadataExtractor.Jpeg
{
    /// <summary>One colour component of a JPEG frame (from its SOF segment).</summary>
    [Serializable]
    public class JpegComponent
    {
        private readonly int componentId;
        private readonly int samplingFactorByte;
        private readonly int quantizationTableNumber;

        public JpegComponent(int componentId, int samplingFactorByte, int quantizationTableNumber)
        {
            this.componentId = componentId;
            this.samplingFactorByte = samplingFactorByte;
            this.quantizationTableNumber = quantizationTableNumber;
        }

        public int ComponentId { get { return componentId; } }
        public int QuantizationTableNumber { get { return quantizationTableNumber; } }
        /// <summary>
        /// The high nibble is the horizontal factor and the low nibble the vertical one, so 0x21
        /// gives 2 horizontal and 1 vertical.
        /// </summary>
        public int HorizontalSamplingFactor { get { return samplingFactorByte >> 4; } }
        public int VerticalSamplingFactor { get { return samplingFactorByte & 0x0F; } }

        /// <summary>"Y", "Cb", "Cr", "I" or "Q" for the usual component ids.</summary>
        public string GetComponentName()
        {
            // Only ids 1 to 5 have names; id 7 gives "Unknown (7)".
            switch (componentId)
            {
                case 1: return "Y";
                case 2: return "Cb";
                case 3: return "Cr";
                case 4: return "I";
                case 5: return "Q";
                default: return "Unknown (" + componentId.ToString(CultureInfo.InvariantCulture) + ")";
            }
        }

        /// <summary>"id,samplingFactorByte,quantizationTableNumber", as the constructor takes them.</summary>
        public override string ToString()
        {
            // The invariant culture keeps the numbers free of culture-specific formatting.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", componentId, samplingFactorByte, quantizationTableNumber);
        }
    }
}
