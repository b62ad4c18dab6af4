using System.IO;
using System.Security.Cryptography;

namespace Torrino.Shared.Encryption
{
    /// <summary>
    /// The encrypted file format shared by the media files and the offline update's update.txt:
    /// a 16-byte salt, a 16-byte IV, then the content in AES-256-CBC (PKCS7 padding). The key is
    /// derived from the token with PBKDF2 (Rfc2898, 10000 rounds) over the salt.
    /// </summary>
    public class FileEncryption
    {
        private const int SaltLength = 16;
        private const int IvLength = 16;
        private const int KeyLength = 32;
        private const int Iterations = 10000;

        private readonly string _token;

        public FileEncryption(string token)
        {
            _token = token;
        }

        /// <summary>
        /// Returns the plain content of an encrypted file. A wrong token ends in a
        /// CryptographicException.
        /// </summary>
        public byte[] DecryptFile(string fileName, string token)
        {
            var data = File.ReadAllBytes(fileName);
            var salt = new byte[SaltLength];
            var iv = new byte[IvLength];
            System.Array.Copy(data, 0, salt, 0, SaltLength);
            System.Array.Copy(data, SaltLength, iv, 0, IvLength);

            using (var aes = CreateAes(token, salt, iv))
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, SaltLength + IvLength, data.Length - SaltLength - IvLength);
            }
        }

        /// <summary>
        /// Writes fileName encrypted with this instance's token to encryptedFileName.
        /// </summary>
        public void EncryptFile(string fileName, string encryptedFileName)
        {
            var salt = new byte[SaltLength];
            var iv = new byte[IvLength];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
                random.GetBytes(iv);
            }

            var plain = File.ReadAllBytes(fileName);
            using (var aes = CreateAes(_token, salt, iv))
            using (var encryptor = aes.CreateEncryptor())
            using (var output = File.Create(encryptedFileName))
            {
                output.Write(salt, 0, salt.Length);
                output.Write(iv, 0, iv.Length);
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                output.Write(cipher, 0, cipher.Length);
            }
        }

        private static Aes CreateAes(string token, byte[] salt, byte[] iv)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var derive = new Rfc2898DeriveBytes(token, salt, Iterations))
            {
                aes.Key = derive.GetBytes(KeyLength);
            }

            aes.IV = iv;
            return aes;
        }
    }
}
