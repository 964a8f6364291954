using System;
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
            byte[] f_Salt = RandomBytes(SALT_SIZE);
            byte[] f_IV = RandomBytes(IV_SIZE);
            using (Aes f_Aes = CreateAes(p_strPassPhrase, f_Salt, f_IV))
            using (ICryptoTransform f_Encryptor = f_Aes.CreateEncryptor())
            {
                byte[] f_Plain = Encoding.UTF8.GetBytes(p_strPlainText ?? string.Empty);
                byte[] f_Cipher = f_Encryptor.TransformFinalBlock(f_Plain, 0, f_Plain.Length);
                byte[] f_Result = new byte[SALT_SIZE + IV_SIZE + f_Cipher.Length];
                Buffer.BlockCopy(f_Salt, 0, f_Result, 0, SALT_SIZE);
                Buffer.BlockCopy(f_IV, 0, f_Result, SALT_SIZE, IV_SIZE);
                Buffer.BlockCopy(f_Cipher, 0, f_Result, SALT_SIZE + IV_SIZE, f_Cipher.Length);
                return Convert.ToBase64String(f_Result);
            }
        }

        /// <summary>
        /// Throws CryptographicException for a wrong passphrase or damaged text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string Decrypt(string p_strCipherText, string p_strPassPhrase)
        {
            byte[] f_Data = Convert.FromBase64String(p_strCipherText);
            if (f_Data.Length < SALT_SIZE + IV_SIZE + 16)
                throw new CryptographicException("Cipher text is too short.");
            byte[] f_Salt = new byte[SALT_SIZE];
            byte[] f_IV = new byte[IV_SIZE];
            Buffer.BlockCopy(f_Data, 0, f_Salt, 0, SALT_SIZE);
            Buffer.BlockCopy(f_Data, SALT_SIZE, f_IV, 0, IV_SIZE);
            using (Aes f_Aes = CreateAes(p_strPassPhrase, f_Salt, f_IV))
            using (ICryptoTransform f_Decryptor = f_Aes.CreateDecryptor())
            {
                byte[] f_Plain = f_Decryptor.TransformFinalBlock(f_Data, SALT_SIZE + IV_SIZE, f_Data.Length - SALT_SIZE - IV_SIZE);
                return Encoding.UTF8.GetString(f_Plain);
            }
        }

        private static Aes CreateAes(string p_strPassPhrase, byte[] p_Salt, byte[] p_IV)
        {
            using (Rfc2898DeriveBytes f_Kdf = new Rfc2898DeriveBytes(p_strPassPhrase ?? string.Empty, p_Salt, ITERATIONS, HashAlgorithmName.SHA256))
            {
                Aes f_Aes = Aes.Create();
                f_Aes.Mode = CipherMode.CBC;
                f_Aes.Padding = PaddingMode.PKCS7;
                f_Aes.Key = f_Kdf.GetBytes(KEY_SIZE);
                f_Aes.IV = p_IV;
                return f_Aes;
            }
        }

        private static byte[] RandomBytes(int p_iCount)
        {
            byte[] f_Bytes = new byte[p_iCount];
            using (RandomNumberGenerator f_Rng = RandomNumberGenerator.Create())
                f_Rng.GetBytes(f_Bytes);
            return f_Bytes;
        }
    }
}
