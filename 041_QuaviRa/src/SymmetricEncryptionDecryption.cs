using System;
using System.IO;
using System.Security.Cryptography;

namespace QuaviRa
{
    public class SymmetricEncryptionDecryption:IMinonexCryptography
	{
        private byte[] iLDKey;

        public byte[] ILDKey
        {
            get { return iLDKey;}
        }

        /// <summary>
        /// Method which encrypts the byte stream using symmetric encryption
        /// The ILDKey is derived from encryption process
        /// </summary>
        /// <param name="dataToEncrypt">the byte stream to be encrypted</param>
        /// <returns>encrypted byte stream</returns>
        public byte[] EncryptData(byte[] dataToEncrypt)
        {
            try
            {
                //TDESCryptoServcie Provider used for symmective encryption
                //Key generated is set as a class member accessible through ILDKey
                TripleDESCryptoServiceProvider tDESCryptoServiceProvider;
                tDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                tDESCryptoServiceProvider.GenerateKey();
                iLDKey = tDESCryptoServiceProvider.Key;
               
                byte[] encryptedData;
                
                //Block of code to encrypt the data
                byte[] desKey = new byte[8];
                byte[] key = tDESCryptoServiceProvider.Key;
                Array.Copy(key,desKey,8);
                tDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
                tDESCryptoServiceProvider.IV = desKey;
                tDESCryptoServiceProvider.Key = key;
                ICryptoTransform encryptor = tDESCryptoServiceProvider.CreateEncryptor();
                MemoryStream encMemoryStream = new MemoryStream();
                 CryptoStream csEncrypt = new CryptoStream(encMemoryStream, encryptor, CryptoStreamMode.Write);
                 csEncrypt.Write(dataToEncrypt,0,dataToEncrypt.Length);
                 
                 csEncrypt.FlushFinalBlock();
                 csEncrypt.Close();
                 encryptedData = encMemoryStream.ToArray();
                 encMemoryStream.Close();
                
                 return encryptedData;
                
            }
            catch(Exception )
            {
                throw new InValidLicenseDataException("Data or key is invalid");
            }   
        }


        /// <summary>
        /// Method to decrypt the encrypted byte stream using the ILDKey generated during the encryption process 
        /// </summary>
        /// <param name="dataToDecrypt">bye stream to be decrypted</param>
        /// <returns>decrypted byte stream</returns>
        public byte[] DecryptData(byte[] dataToDecrypt)
        {
            try
            {
                //Same tDESCryptoServiceProvider used for encryption
                TripleDESCryptoServiceProvider tDESCryptoServiceProvider;
                tDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                tDESCryptoServiceProvider.Key = iLDKey;
                byte[] decryptedData;
              
                //Code block to decrypt the data using the ILDKey
                byte[] desKey = new byte[8];
                tDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
                Array.Copy(tDESCryptoServiceProvider.Key,desKey,8);
                tDESCryptoServiceProvider.IV = desKey;
                ICryptoTransform decryptor = tDESCryptoServiceProvider.CreateDecryptor();

                MemoryStream decMemoryStream = new MemoryStream();
                CryptoStream csDecrypt = new CryptoStream(decMemoryStream, decryptor, CryptoStreamMode.Write);
                csDecrypt.Write(dataToDecrypt,0,dataToDecrypt.Length);
                 
                csDecrypt.FlushFinalBlock();
                csDecrypt.Clear();
                decryptedData = decMemoryStream.ToArray();
               decMemoryStream.Close();
              
             return decryptedData;                

               }
                       
         catch(Exception)
            {
                throw new InValidLicenseDataException("Data or key is invalid");
            }
        }

    }
}
