/*
 * Encrypts and decrypts data with AES using a key derived from a password. The output is a fresh
 * 16-byte random salt followed by the ciphertext. Decrypt reads the salt back from the first 16
 * bytes, derives the same 32-byte key with PBKDF2 at 10000 iterations and decrypts the rest. All
 * three methods share the same fixed IV, which must match for decryption to succeed, and Encrypt
 * and EncryptFile write the same format.
 */
using System.IO;
using System.Security.Cryptography;

namespace SmartWorks_MFP6
{
    class EncryptStream
    {
        internal static void Encrypt(in Stream inStream, in Stream outStream, string password)
        {
            // Rewinds the input so the whole stream is encrypted wherever the caller left it; the
            // stream must therefore be seekable.
            inStream.Seek(0, SeekOrigin.Begin);

            using (Aes aesAlg = Aes.Create())
            {
                byte[] salt = GenerateRandomSalt();  // Should be saved with encrypted data
                byte[] key = GenerateKey(password, salt);

                aesAlg.Key = key;
                aesAlg.IV = new byte[] { 0xe9, 0xc6, 0x6c, 0xb0, 0x46, 0xb9, 0x8f, 0x1e, 0x0e, 0x0b, 0x0d, 0x0c, 0x0d, 0x0e, 0x0f, 0x10 };

                // The salt is written unencrypted ahead of the ciphertext, and Decrypt expects
                // exactly this order.
                outStream.Write(salt, 0, salt.Length);

                // Disposing the CryptoStream writes the final padded block and also closes
                // outStream, so the caller cannot keep using it afterwards.
                using (CryptoStream csEncrypt = new CryptoStream(outStream, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    inStream.CopyTo(csEncrypt);
                }
            }
        }

        /// <summary>
        /// Writes the same format as Encrypt but works on files. FileMode.Create replaces an
        /// existing output file, and the input file must already exist.
        /// </summary>
        public static void EncryptFile(string inputFile, string outputFile, string password)
        {
            // https://docs.microsoft.com/en-gb/dotnet/api/system.security.cryptography.aes?view=net-5.0
            // https://stackoverflow.com/questions/1220751/how-to-choose-an-aes-encryption-mode-cbc-ecb-ctr-ocb-cfb

            using (Aes aesAlg = Aes.Create())
            {
                byte[] salt = GenerateRandomSalt();  // Should be saved with encrypted data
                byte[] key = GenerateKey(password, salt);

                aesAlg.Key = key; 

                //https://stackoverflow.com/questions/1220751/how-to-choose-an-aes-encryption-mode-cbc-ecb-ctr-ocb-cfb
                //https://security.stackexchange.com/questions/184305/why-would-i-ever-use-aes-256-cbc-if-aes-256-gcm-is-more-modern
                aesAlg.IV = new byte[] { 0xe9, 0xc6, 0x6c, 0xb0, 0x46, 0xb9, 0x8f, 0x1e, 0x0e, 0x0b, 0x0d, 0x0c, 0x0d, 0x0e, 0x0f, 0x10 };

                using (FileStream fileStream = new FileStream(outputFile, FileMode.Create))
                {
                    fileStream.Write(salt, 0, salt.Length);

                    using (CryptoStream csEncrypt = new CryptoStream(fileStream, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        using (FileStream fsIn = new FileStream(inputFile, FileMode.Open))
                        {
                            fsIn.CopyTo(csEncrypt);
                        }
                    }
                }
            }
        }

        internal static void Decrypt(in Stream inStream, in Stream outStream, string password)
        {
            inStream.Seek(0, SeekOrigin.Begin);

            // The length must equal the 16 bytes that GenerateRandomSalt writes, or the salt and
            // ciphertext would be split in the wrong place.
            byte[] salt = new byte[16];
            inStream.Read(salt, 0, salt.Length);

            byte[] key = GenerateKey(password, salt);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = new byte[] { 0xe9, 0xc6, 0x6c, 0xb0, 0x46, 0xb9, 0x8f, 0x1e, 0x0e, 0x0b, 0x0d, 0x0c, 0x0d, 0x0e, 0x0f, 0x10 };

                // The default Aes settings (CBC with PKCS7 padding) must match the encryptor. A
                // wrong password usually shows up as a CryptographicException for bad padding when
                // the final block is read, and disposing this stream also closes inStream.
                using (CryptoStream csDecrypt = new CryptoStream(inStream, aesAlg.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    csDecrypt.CopyTo(outStream);
                }

            }

        }

        private static byte[] GenerateRandomSalt()
        {
            byte[] salt = new byte[16];

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                // Fille the array with a random value.
                rng.GetBytes(salt);

            }

            return salt;
        }

        /// <summary>
        /// Rfc2898DeriveBytes implements PBKDF2, and 32 bytes give a 256-bit AES key. The same
        /// password and salt always give the same key, which is what lets Decrypt rebuild it.
        /// </summary>
        private static byte[] GenerateKey(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes k1 = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                return k1.GetBytes(32);
            }
        }

    }
}
