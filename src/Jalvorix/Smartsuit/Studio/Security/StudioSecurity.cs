using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Jalvorix.Smartsuit.Studio.Security
{
    /// <summary>
    /// Encrypts what the studio keeps in PlayerPrefs (saved WiFi passwords) with AES. The key is
    /// derived from this machine and user, so the stored text is of no use elsewhere.
    /// </summary>
    public static class StudioSecurity
    {
        static byte[] Key
        {
            get
            {
                using (var sha = SHA256.Create())
                    return sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
            }
        }

        // Base64 of a random IV followed by the ciphertext.
        public static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                var plain = Encoding.UTF8.GetBytes(text);
                var cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                var all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string Decrypt(string text)
        {
            var all = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = all.AsSpan(0, 16).ToArray();
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
            }
        }
    }
}
