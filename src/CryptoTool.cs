using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EVTAVAN.ARC.Engine
{
    public class CryptoTool
    {
        /// <summary>
        /// Convert a String into a Sha1Encrypted String
        /// </summary>
        /// <param name="ClearText">The Clear Text</param>
        /// <returns>The Sha1 string</returns>
        public static string Sha1(string ClearText)
        {
            // UnicodeEncoding is UTF-16 little-endian, so the same text hashed as UTF-8 elsewhere
            // gives a different digest.
            UnicodeEncoding ByteConverter = new UnicodeEncoding();
            byte[] FromData = ByteConverter.GetBytes(ClearText);

            SHA1CryptoServiceProvider Algo = new SHA1CryptoServiceProvider();
            var ToData = Algo.ComputeHash(FromData);
            // The 20-byte digest always becomes a 28-character Base64 string.
            string Sha1Result = Convert.ToBase64String(ToData);
            return Sha1Result;
        }

        /// <summary>
        /// Compare a Text with a SHA1 hash
        /// </summary>
        /// <param name="ClearText">The original clear text</param>
        /// <param name="sha1">The Encrypted String</param>
        /// <returns>True if the hash is valid for this Original Text</returns>
        public static bool CheckSha1(string ClearText, string sha1)
        {
            bool Ok = false;

            // The stored value must be in the Base64 form that Sha1 produces; a null sha1 throws
            // here.
            if (sha1.CompareTo(CryptoTool.Sha1(ClearText)) == 0)
            {
                Ok = true;
            }
            return Ok;
        }

        /// <summary>
        /// Encrypt a String using the RijnDael Algorythm
        /// </summary>
        /// <param name="ClearText">The Clear Text</param>
        /// <param name="Key">The Key Password</param>
        /// <returns>a String in a ASCII Encoding</returns>
        public static string Encrypt(string ClearText, string Key)
        {
            Rijndael RijndaelAlg = Rijndael.Create();

            MemoryStream ResultStream = new MemoryStream();

            byte[] KeyBytes = AdaptKey(Key);

            // Decrypt uses the same bytes; changing them in only one place makes existing
            // ciphertext unreadable.
            byte[] IVBytes = { 121, 241, 10, 1, 132, 74, 11, 39, 255, 91, 45, 78, 14, 211, 22, 62 };

            CryptoStream StreamCrypter = new CryptoStream(ResultStream, RijndaelAlg.CreateEncryptor(KeyBytes, IVBytes), CryptoStreamMode.Write);

            // Encoding.ASCII turns non-ASCII characters into '?', so such text does not come back
            // unchanged.
            Byte[] FromDataBytes = Encoding.ASCII.GetBytes(ClearText);
            StreamCrypter.Write(FromDataBytes, 0, FromDataBytes.Length);
            // Writes the padded last block; without it the output is short and Decrypt cannot read
            // it.
            StreamCrypter.FlushFinalBlock();
            StreamCrypter.Close();

            byte[] Result = ResultStream.ToArray();
            ResultStream.Close();

            string Res = Convert.ToBase64String(Result);

            return Res;
        }

        /// <summary>
        /// Decrypt a string encrypted with CryptoTool.Encrypt
        /// </summary>
        /// <param name="EncryptedText">The Clear String</param>
        /// <param name="Key">The Key</param>
        /// <returns>The readable string</returns>
        public static string Decrypt(string EncryptedText, string Key)
        {
            Rijndael RijndaelAlg = Rijndael.Create();

            Byte[] Original = System.Convert.FromBase64String(EncryptedText);

            MemoryStream MemStrim = new MemoryStream(Original);

            byte[] KeyBytes = AdaptKey(Key);

            byte[] IVBytes = { 121, 241, 10, 1, 132, 74, 11, 39, 255, 91, 45, 78, 14, 211, 22, 62 };

            CryptoStream StreamCrypter = new CryptoStream(MemStrim, RijndaelAlg.CreateDecryptor(KeyBytes, IVBytes), CryptoStreamMode.Read);

            // The ciphertext is never shorter than the plaintext, so this buffer fits it; unused
            // tail bytes stay zero.
            byte[] TempoResult = new byte[Original.Length];
            StreamCrypter.Read(TempoResult, 0, TempoResult.Length);

            StreamCrypter.Close();
            MemStrim.Close();

            string Res = Encoding.ASCII.GetString(TempoResult);

            // Strips the zero fill of the buffer, and with it any '\0' that was part of the text.
            return Res.Replace("\0", "");
        }

        /// <summary>
        /// Private Tool method to adapt the key to the Cryptographic algorythm that cannot bear string of any length!
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        private static byte[] AdaptKey(string Key)
        {
            string TempoResult = Key;
            // Forces exactly 32 characters, which gives a 256-bit key. For example, "secret" gets
            // 26 'X' appended, and a 40-character key keeps only its first 32.
            TempoResult = TempoResult.PadRight(32, char.Parse("X"));
            TempoResult = TempoResult.Substring(0, 32);

            byte[] Result = Encoding.ASCII.GetBytes(TempoResult);

            return Result;
        }
    }
}
