namespace QuaviRa
{
	/// <summary>
	/// Encryption of licence data (MLKDecryptor, SymmetricEncryptionDecryption); ILDKey is the key
	/// the last encryption used.
	/// </summary>
	public interface IMinonexCryptography
	{
		byte[] ILDKey { get; }
		byte[] EncryptData(byte[] dataToEncrypt);
		byte[] DecryptData(byte[] dataToDecrypt);
	}
}
