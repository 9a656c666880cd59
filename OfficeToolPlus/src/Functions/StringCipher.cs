/*
 * Decrypts a Base64 AES ciphertext back into text, using the UTF-8 bytes of data2 as the key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OfficeToolPlus.Functions
{
    public static class StringCipher
    {
        public static string Get(string data1, string data2)
        {
            var iv = new byte[16];
            var buffer = Convert.FromBase64String(data1);
            using var aes = Aes.Create();
            // The UTF-8 key must be 16, 24 or 32 bytes, or the Key setter throws.
            aes.Key = Encoding.UTF8.GetBytes(data2);
            aes.IV = iv;
            var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            using var memoryStream = new MemoryStream(buffer);
            using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            // The decrypted bytes are read as UTF-8 text by default.
            using var streamReader = new StreamReader(cryptoStream);
            return streamReader.ReadToEnd();
        }
    }
}
