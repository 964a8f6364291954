using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace MailBackup.Model
{
    /// <summary>
    /// AES-256 (CBC) encryption of a text with a passphrase. The key comes from PBKDF2
    /// (SHA-256) over the passphrase and a random salt; the result is base64 of salt, IV and
    /// cipher text.
    /// </summary>
    internal static class StringCipher
    {
        private const int SALT_SIZE = 16;
        private const int IV_SIZE = 16;
        private const int KEY_SIZE = 32;
        private const int ITERATIONS = 10000;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string Encrypt(string p_strPlainText, string p_strPassPhrase)
        {
            byte[] f_Head = new byte[SALT_SIZE + IV_SIZE];
            using (RandomNumberGenerator f_Rng = RandomNumberGenerator.Create())
                f_Rng.GetBytes(f_Head);
            using (Aes f_Aes = CreateAes(p_strPassPhrase, f_Head))
            using (ICryptoTransform f_Encryptor = f_Aes.CreateEncryptor())
            {
                byte[] f_Plain = Encoding.UTF8.GetBytes(p_strPlainText);
                return Convert.ToBase64String(f_Head.Concat(f_Encryptor.TransformFinalBlock(f_Plain, 0, f_Plain.Length)).ToArray());
            }
        }

        /// <summary>
        /// Throws for a wrong passphrase or damaged text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string Decrypt(string p_strCipherText, string p_strPassPhrase)
        {
            byte[] f_Data = Convert.FromBase64String(p_strCipherText);
            using (Aes f_Aes = CreateAes(p_strPassPhrase, f_Data))
            using (ICryptoTransform f_Decryptor = f_Aes.CreateDecryptor())
                return Encoding.UTF8.GetString(f_Decryptor.TransformFinalBlock(f_Data, SALT_SIZE + IV_SIZE, f_Data.Length - SALT_SIZE - IV_SIZE));
        }

        /// <summary>
        /// AES for the salt and IV at the start of p_Head.
        /// </summary>
        private static Aes CreateAes(string p_strPassPhrase, byte[] p_Head)
        {
            using (Rfc2898DeriveBytes f_Kdf = new Rfc2898DeriveBytes(p_strPassPhrase, p_Head.Take(SALT_SIZE).ToArray(), ITERATIONS, HashAlgorithmName.SHA256))
            {
                Aes f_Aes = Aes.Create();
                f_Aes.Mode = CipherMode.CBC;
                f_Aes.Padding = PaddingMode.PKCS7;
                f_Aes.Key = f_Kdf.GetBytes(KEY_SIZE);
                f_Aes.IV = p_Head.Skip(SALT_SIZE).Take(IV_SIZE).ToArray();
                return f_Aes;
            }
        }
    }
}
