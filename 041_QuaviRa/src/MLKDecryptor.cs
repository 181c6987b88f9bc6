/*
 * Checks a master license key by decrypting two 8-byte blocks with Triple DES and comparing them.
 * Input bytes 7–14 decrypt to seven expected bytes plus one byte that completes a second block
 * built from input bytes 0–6. Both decryptions use a key and IV derived from the SHA-1 hash of the
 * stored passphrase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuaviRa
{
    public class MLKDecryptor:IMinonexCryptography
    {
        /// <summary>
        /// Set once in the constructor, so every call to TDESDecryptor hashes it to the same key.
        /// </summary>
        readonly private string _secreteKey ;

        public MLKDecryptor()
        {
	        _secreteKey= "<SECRET_KEY>";
        }


        #region IMinonexCryptography Members

        public byte[] ILDKey
        {
            get { return null; }
        }

        public byte[] EncryptData(byte[] dataToEncrypt)
        {
            return null;
        }
        
        public byte[] DecryptData(byte[] dataToDecrypt)
        {
            try
            {
                byte[] expecteArray = new byte[7];
                byte[] returnArray = new byte[7];
                byte[] dataForSecondDesKeyGeneration = new byte[8];
                byte[] initVector =new byte[8];
                byte[] SecondDesKey = new byte[8];
                
                //Separate the key first and then decrypt the last Key
                Array.Copy(dataToDecrypt,7,initVector,0,8);
                // The input needs at least 15 bytes, or Array.Copy throws and the call ends as
                // InValidMLKException. With no padding, this block decrypts to exactly 8 bytes.
                SecondDesKey = TDESDecryptor(initVector,PaddingMode.None);
                //to get the expected array
                Array.Copy(SecondDesKey,1,expecteArray,0,7);
                
                //Generate the key for Second Des Decryption 
                Array.Copy(dataToDecrypt, dataForSecondDesKeyGeneration, 7);
                // Byte 0 of the first result completes the second block, so the second decrypts as
                // expected only if the first did.
                Array.Copy(SecondDesKey,0, dataForSecondDesKeyGeneration, 7,1);
                // PKCS7 removes at least one padding byte from the single block, so a valid result
                // has at most 7 bytes. A shorter one makes the loop index past its end and fail.
                returnArray = TDESDecryptor(dataForSecondDesKeyGeneration,PaddingMode.PKCS7);
                for (int index=0;index<7;index++)
                {
                	if (expecteArray[index]!=returnArray[index])
                	{
                		throw new System.Exception("Invalid MasterLicense Key");
                	}
                }
                return returnArray;
            }
            catch(Exception)
            {
                // Every failure, including the mismatch above, is reported as this one exception
                // type.
                throw new InValidMLKException("License Not valid");
            }
        }
        #endregion
        private byte[] TDESDecryptor(byte[] dataToDecrypt, PaddingMode paddingMode)
        {
            try
            {
	            TripleDESCryptoServiceProvider tDESCryptoServiceProvider;
	            tDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
	            byte[] decryptedData;
	            byte[] desKey = new byte[8];
	            byte[] key = new byte[24];
				int keyLength = key.Length * 8; 
				
				// keyLength is 24 * 8 = 192 bits, so a 24-byte key comes back.
				key = GeneratePasswordHashKey(_secreteKey,keyLength);	
	           
	            Array.Copy(key,desKey,8);
	            tDESCryptoServiceProvider.Padding = paddingMode;
	            // The IV is the key's first 8 bytes, so both depend only on the passphrase.
	            tDESCryptoServiceProvider.IV = desKey;
				tDESCryptoServiceProvider.Key = key;  
				  
		     	ICryptoTransform decryptor = tDESCryptoServiceProvider.CreateDecryptor();
	            MemoryStream decMemoryStream = new MemoryStream();
	            
	            CryptoStream csDecrypt = new CryptoStream(decMemoryStream, decryptor, CryptoStreamMode.Write);
	            
	            csDecrypt.Write(dataToDecrypt,0,dataToDecrypt.Length);
	             
	            csDecrypt.FlushFinalBlock();
	            csDecrypt.Close();
	            decryptedData =decMemoryStream.ToArray();
	            
	            decMemoryStream.Close();
	            return decryptedData;
            }
            catch(Exception)
            {
            	throw new System.Exception();
            }
        }
        
   		/// <summary>
   		/// For keySize 192 the array is 24 bytes. SHA-1 gives 20, so the else branch copies all 20
   		/// and repeats hash bytes 0–3 into positions 20–23.
   		/// </summary>
   		private byte[] GeneratePasswordHashKey(string key, int keySize)
		{
			HashAlgorithm ha = new SHA1CryptoServiceProvider();
			byte[] hashKey = ha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
			byte[] passwordHashKey = new byte[keySize/8];
			if (hashKey.Length > passwordHashKey.Length)
			{
				Array.Copy(hashKey,passwordHashKey,passwordHashKey.Length);
			}
			else
			{
				Array.Copy(hashKey,passwordHashKey, hashKey.Length);
				Array.Copy(hashKey,0, passwordHashKey, hashKey.Length, passwordHashKey.Length - hashKey.Length);
			}
			return passwordHashKey;
		}

	}
}
