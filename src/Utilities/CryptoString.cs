using System;
using System.Text;
using System.IO;

using System.Security.Cryptography;

namespace EVTAVAN.ARC.Engine.Utilities
{
    /// <summary>
    /// CryptoString is a utility class used to encrypt , decrpt a string
    /// </summary>
    public sealed class CryptoString
    {
        /// <summary>
        /// Used by EncryptNoKey and DecryptNoKey. Changing it makes everything written before
        /// unreadable.
        /// </summary>
        private const string _CryptoKey = "<crypto-key-placeholder>";

        private CryptoString()
        {
        }

        /// <summary>
        /// Encrypts the specified original STR.
        /// </summary>
        /// <param name="originalStr">The original STR.</param>
        /// <param name="key">The key.</param>
        /// <returns>The encrypted string in Base64.</returns>
        public static string Encrypt(string originalStr, string key)
        {

            // The input is UTF-8 encoded. A null string throws here.
            byte[] inputByteArray = Encoding.UTF8.GetBytes(originalStr);

            byte[] outputByteArray = new Byte[] { };

            using (MemoryStream memoryStream = new MemoryStream(inputByteArray.Length))
            {
                using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                {

                    byte[] rgbKey = CreateKey(key);
                    // KeySize is set before Key because setting it afterwards would discard the
                    // assigned key. CreateKey always returns 32 bytes, which matches 256 bits.
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.Key = (byte[])rgbKey.Clone();

                    rijndaelManaged.IV = savedIV;

                    // Key and IV are passed to CreateEncryptor explicitly, so the transform uses
                    // rgbKey and savedIV directly.
                    using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(rgbKey, savedIV))
                    {
                        //Now write the cipher text using a CryptoStream for encrypting. 
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                            // Writes the padded last block. With the default padding the output is
                            // a whole number of 16-byte blocks: 5 bytes give 16, and 16 bytes give
                            // 32.
                            cryptoStream.FlushFinalBlock();
                            outputByteArray = memoryStream.ToArray();
                        }
                    }
                }
            }
            return Convert.ToBase64String(outputByteArray);
        }

        /// <summary>
        /// Decrypts the specified encrypted STR.
        /// </summary>
        /// <param name="encryptedStr">The encrypted STR.</param>
        /// <param name="key">The key.</param>
        /// <returns>The decrypted string.</returns>
        public static string Decrypt(string encryptedStr, string key)
        {
            // Text that is not valid Base64 throws FormatException here.
            byte[] inputByteArray = Convert.FromBase64String(encryptedStr);

            // Padding only adds bytes, so the ciphertext length is an upper bound for the
            // plaintext.
            byte[] outputByteArray = new Byte[inputByteArray.Length];

            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                using (MemoryStream memoryStream = new MemoryStream(inputByteArray))
                {

                    byte[] rgbKey = CreateKey(key);
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.Key = (byte[])rgbKey.Clone();
                    rijndaelManaged.IV = savedIV;

                    using (ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(rgbKey, savedIV))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // The part of the buffer that Read does not fill stays zero. A wrong
                            // key usually fails the padding check and throws
                            // CryptographicException.
                            cryptoStream.Read(outputByteArray, 0, outputByteArray.Length);

                        }
                    }
                }
            }
            // Removes the unfilled zero bytes, and also any NUL characters that were in the
            // original text.
            return Encoding.UTF8.GetString(outputByteArray).Replace("\0", "");

        }

        /// <summary>
        /// Creates the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The 32 byte key.</returns>
        private static byte[] CreateKey(string key)
        {
            // Short keys are padded with 'X' and long ones cut to 32 characters: "abc" becomes
            // "abc" followed by 29 'X'. A null key throws.
            string keyString = key;

            keyString = keyString.PadRight(32, 'X');

            keyString = keyString.Substring(0, 32);

            // Characters outside ASCII all become '?', so keys that differ only there produce the
            // same bytes.
            return Encoding.ASCII.GetBytes(keyString);

        }

        
        /// <summary>
        /// Encrypts the string without key.
        /// </summary>
        /// <param name="originalStr">The original STR.</param>
        /// <returns>The encrypted string in Base64.</returns>
        public static string EncryptNoKey(string originalStr)
        {
            return Encrypt(originalStr, _CryptoKey);
        }

        /// <summary>
        /// Decrypts a string encrypted by EncryptNoKey.
        /// </summary>
        /// <param name="encryptedStr">The encrypted STR in Base64.</param>
        /// <returns>The decrypted string.</returns>
        public static string DecryptNoKey(string encryptedStr)
        {
            return Decrypt(encryptedStr, _CryptoKey);
        }

        /// <summary>
        /// Shared by Encrypt and Decrypt, so changing it breaks all existing ciphertext. It must
        /// stay 16 bytes, the default Rijndael block size.
        /// </summary>
        static byte[] savedIV = new byte[]
        {
            0xd3, 0x76, 0x07, 0x40, 0xe6, 0x6f, 0x7b, 0x0e, 0xd8, 0x99, 0x07, 0x11, 0xbc, 0x5a, 0x49, 0x05
        };


    }

    /// <summary>
    /// Decrypts the strings written with CryptoString.EncryptNoKey (the vendor user file).
    /// </summary>
    public static class DeCryptoStringV2
    {
        /// <summary>
        /// Uses the same key and IV as DecryptNoKey, so it reads anything EncryptNoKey wrote.
        /// </summary>
        public static string Decrypt(string encryptedStr)
        {
            return CryptoString.DecryptNoKey(encryptedStr);
        }
    }
}
