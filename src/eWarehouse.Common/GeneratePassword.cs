using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using eWarehouse.Data.Common;

namespace eWarehouse.Common
{
    // Reversible AES encryption of stored passwords, with the key from the tenants settings file.
    // The IV is derived from the key, so that the same text always gives the same cipher (logins compare it in a query).
    public class GeneratePassword
    {
        private static readonly Lazy<byte[]> key = new Lazy<byte[]>(() => SHA256.HashData(Encoding.UTF8.GetBytes(TenantHelper.ReadSettings()["EncryptionKey"].ToString())));

        public string Encrypt(string clearText)
        {
            using (Aes aes = CreateAes())
            {
                byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(clearBytes, 0, clearBytes.Length));
            }
        }

        public string Decrypt(string cipherText)
        {
            using (Aes aes = CreateAes())
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = key.Value;
            aes.IV = MD5.HashData(key.Value);
            return aes;
        }
    }
}
