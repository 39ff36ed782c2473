using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UpdateOptionPrireren.CommonTools
{
    /// <summary>
    /// Static helpers for decrypting stored passwords, checking a password typed at the console and
    /// hashing a file with SHA-1.
    /// </summary>
    public class Crypto
    {
        private static string loggingPassword;

        /// <summary>
        /// Decrypts Base64 text with fixed key-derivation parameters, which must match the ones
        /// used to encrypt it. Any failure, such as bad Base64 or a wrong key, is rethrown as a
        /// localized error that keeps the original as the inner exception.
        /// </summary>
        public static string DecryptPassword(string cipherText)
        {
            string passPhrase = @"<pass-phrase>";

            string saltValue = @"<salt-value>";
            string hashAlgorithm = "SHA1";

            int passwordIterations = 2;

            // As ASCII this gives 16 bytes, which matches the 128-bit default Rijndael block size
            // that CreateDecryptor expects for the IV.
            string initVector = @"405056C0AC0800FF";

            // This is in bits; Decrypt divides it by 8, giving a 32-byte key.
            int keySize = 256;

            string decriptedCipher = null;

            try
            {
                decriptedCipher = Decrypt(cipherText,
                passPhrase, saltValue, hashAlgorithm,
                passwordIterations, initVector,
                keySize);
            }
            catch (Exception e)
            {
                throw new Exception(Logging.__("_errorPasswordDecryption"), e);
            }

            return decriptedCipher;
        }

        private static string Decrypt(string cipherText,
                               string passPhrase, string saltValue,
                               string hashAlgorithm, int passwordIterations,
                               string initVector, int keySize)
        {

            // Convert strings defining encryption key characteristics into byte
            // arrays. Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8
            // encoding.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            // Convert our ciphertext into a byte array.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            // First, we must create a password, from which the key will be
            // derived. This password will be generated from the specified
            // passphrase and salt value. The password will be created using
            // the specified hash algorithm. Password creation can be done in
            // several iterations.
            PasswordDeriveBytes password = new PasswordDeriveBytes(
                                                            passPhrase,
                                                            saltValueBytes,
                                                            hashAlgorithm,
                                                            passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate decryptor from the existing key bytes and initialization
            // vector. Key size will be defined based on the number of the key
            // bytes.
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (Read mode for decryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold ciphertext;
            // plaintext is never longer than ciphertext.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Start decrypting.
            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            memoryStream.Close();
            cryptoStream.Close();

            // Convert decrypted data into a string.
            // Let us assume that the original plaintext string was UTF8-encoded.
            string plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);

            // Return decrypted string.   

            return plainText;
        }

        /// <summary>
        /// CheckLoginPassword compares input with this value. Until it is set, the field is null
        /// and no input can match.
        /// </summary>
        public static void SetLoggingPassword(string _password)
        {
            loggingPassword = _password;
        }

        /// <summary>
        /// Reads the password key by key and echoes '*' for each character. Reading stops at Enter
        /// or at 15 characters, so a longer stored password can never match.
        /// </summary>
        public static bool CheckLoginPassword()
        {
            bool checked_password = false;

            ConsoleKeyInfo key;
            string readed_password = string.Empty;
            do
            {
                key = Console.ReadKey();

                if (key.Key == ConsoleKey.Backspace)
                {
                    if (readed_password.Length > 0)
                    {
                        // The echoed Backspace has already moved the cursor left. The space
                        // overwrites the '*', and the cursor is then put back.
                        Console.Write(" ");
                        // vuelve a escribir la posicion del cursor
                        Console.SetCursorPosition(Console.CursorLeft - 1, Console.CursorTop);
                        readed_password = readed_password.Substring(0, (readed_password.Length - 1));
                    }
                }
                else if (key.Key != ConsoleKey.Enter)
                {
                    // ReadKey has already echoed the character, so stepping back lets the '*'
                    // overwrite it. Keys with KeyChar 0, such as arrows, are not added to the
                    // password.
                    Console.SetCursorPosition(Console.CursorLeft - 1, Console.CursorTop);
                    if (Convert.ToInt32(key.KeyChar) != 0)
                    {
                        Console.Write("*");
                        readed_password = readed_password + key.KeyChar;
                    }
                }
            }
            while (key.Key != ConsoleKey.Enter && readed_password.Length < 15);

            if (readed_password == loggingPassword)
            {
                checked_password = true;
                return checked_password;
            }
            else
                return checked_password;

        }

        /// <summary>
        /// Hashes the stream from its current position to the end. Returns 40 lowercase hex
        /// characters.
        /// </summary>
        public static string SHA1Checksum(FileStream FileSystemImage)
        {
            byte[] hashValueByte; //Hash As Byte
            string SHA1Value = string.Empty; //Hash As String
            string hexByte = string.Empty;

            SHA1CryptoServiceProvider mySHA1 = new SHA1CryptoServiceProvider();

            mySHA1.ComputeHash(FileSystemImage);
            hashValueByte = mySHA1.Hash;
            for (int i = 0; i < hashValueByte.Length; i++)
            {
                //transform each byte to its two-digit hexadecimal representation
                hexByte = Convert.ToString(hashValueByte[i], 16);
                // Convert.ToString drops the leading zero, so 0x0A gives "a" and is padded to
                // "0a".
                if (hexByte.Length == 1) hexByte = "0" + hexByte;
                SHA1Value += hexByte;
            }
            return SHA1Value;
        }
    }
}
