using System;
using System.Security.Cryptography;
using System.Text;

namespace MSS60_Binary_Modification_Tool
{
    /// <summary>
    /// Decryption of the licence request kept in the registry.
    /// </summary>
    public static class HashingAlg
    {
        /// <summary>
        /// Decrypts Base64 text made of a 16-byte IV followed by the cipher bytes, with Rijndael (128-bit block, CBC, PKCS7)
        /// under the key SHA-256 of the UTF-8 pass phrase, and returns the UTF-8 plain text.
        /// </summary>
        public static string DecryptRijndael(string cipherText, string passPhrase)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            byte[] iv = new byte[16];
            Array.Copy(cipherBytes, iv, iv.Length);

            using (SHA256 sha = SHA256.Create())
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.BlockSize = 128;
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
                rijndael.IV = iv;

                using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
                {
                    byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, iv.Length, cipherBytes.Length - iv.Length);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
