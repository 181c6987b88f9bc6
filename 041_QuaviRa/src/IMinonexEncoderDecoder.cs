namespace QuaviRa
{
	/// <summary>
	/// Text encoding of licence key bytes (Base32Decoder).
	/// </summary>
	public interface IMinonexEncoderDecoder
	{
		string EncodeData(byte[] dataToEncode);
		byte[] DecodeData(string dataToDecode);
	}
}
