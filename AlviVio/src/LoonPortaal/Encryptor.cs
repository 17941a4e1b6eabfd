/*
 * Encrypts a string with Rijndael in CBC mode and returns Base64. The 32-byte key comes from
 * PBKDF2 (Rfc2898DeriveBytes) over the pass phrase and salt. The IV is the UTF-8 bytes of
 * initVector. All resources are cleared before returning.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace LoonPortaal
{
    public abstract class Encryptor
    {
        public static string EncryptString(string stringToEncrypt, string passPhrase, string salt, string initVector)
        {
            var r = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.Zeros
            };

            byte[] saltBytes = UTF8Encoding.UTF8.GetBytes(salt);
            byte[] plainTextBytes = UTF8Encoding.UTF8.GetBytes(stringToEncrypt);
            byte[] initVectorBytes = UTF8Encoding.UTF8.GetBytes(initVector);
            
            // 10000 PBKDF2 iterations; taking 32 bytes gives a 256-bit key.
            var key = new Rfc2898DeriveBytes(passPhrase, saltBytes, 10000);
            byte[] keyBytes = key.GetBytes(32);
            
            // With the default 128-bit block size, initVector must encode to exactly 16 UTF-8
            // bytes.
            ICryptoTransform encryptor = r.CreateEncryptor(keyBytes, initVectorBytes);

            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    csEncrypt.Write(plainTextBytes, 0, plainTextBytes.Length);
                    // Zeros padding fills the last block with zero bytes. For example, a 5-byte
                    // plaintext becomes 16 bytes of ciphertext, which is 24 Base64 characters.
                    csEncrypt.FlushFinalBlock();
                }

                r.Clear();

                return Convert.ToBase64String(msEncrypt.ToArray());
            }
        }
    }
}
