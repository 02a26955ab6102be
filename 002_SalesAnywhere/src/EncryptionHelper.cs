/*
 * Provides salted SHA-256 hashing, byte-array comparison, random alphanumeric strings, pass-phrase
 * based Rijndael CBC string encryption and decryption, UTF-8 Base64 helpers, an RC4 stream cipher
 * and hex-to-byte conversion. EncryptString and DecryptString share the constant initVector and
 * pick their key derivation by comparing Utility.currentVersion with
 * WS.minVerAutoAssignLotSerialAsSage, so a round trip only works when both calls take the same
 * branch. RandomString draws each character through NextRandomIndex, which reads the shared static
 * random generator.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere
{
    class EncryptionHelper
    {
        /// <summary>
        /// Its UTF-8 bytes serve both as the CBC initialization vector and as the
        /// Rfc2898DeriveBytes salt; its 16 characters give the 16-byte IV that Rijndael's default
        /// 128-bit block needs.
        /// </summary>
        private const string initVector = "pemgail9uzpgzl88";
        private const int keysize = 256;
        private static RandomNumberGenerator random = RandomNumberGenerator.Create();

        /// <summary>
        /// The digest input is the plain text followed by the salt; for example, 3 text bytes and 2
        /// salt bytes fill a 5-byte buffer with the salt at indexes 3 and 4. The 32-byte SHA-256
        /// result is returned as 44 Base64 characters.
        /// </summary>
        public static string GenerateSaltedHash(byte[] plainText, byte[] salt)
        {
            HashAlgorithm algorithm = new SHA256Managed();

            byte[] plainTextWithSaltBytes =
            new byte[plainText.Length + salt.Length];

            for (int i = 0; i < plainText.Length; i++)
            {
                plainTextWithSaltBytes[i] = plainText[i];
            }
            for (int i = 0; i < salt.Length; i++)
            {
                plainTextWithSaltBytes[plainText.Length + i] = salt[i];
            }

            return Convert.ToBase64String(algorithm.ComputeHash(plainTextWithSaltBytes));
        }

        /// <summary>
        /// Unequal lengths return false at once; otherwise the loop stops at the first differing
        /// byte. Two empty arrays compare equal.
        /// </summary>
        public static bool CompareByteArrays(byte[] array1, byte[] array2)
        {
            if (array1.Length != array2.Length)
                return false;

            for (int i = 0; i < array1.Length; i++)
            {
                if (array1[i] != array2[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Repeat yields the 36-character alphabet once per requested character, and each copy
        /// contributes one randomly indexed character; a length of 0 gives an empty string.
        /// </summary>
        public static string RandomString(int length)
        {
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                  .Select(s => s[NextRandomIndex(s.Length)]).ToArray());
        }

        private static int NextRandomIndex(int max)
        {
            var buffer = new byte[4];
            random.GetBytes(buffer);
            // Four random bytes form an unsigned 32-bit value reduced modulo max; for example, 100
            // with max 36 gives index 28.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }

        public static string EncryptString(string plainText, string passPhrase)
        {
            var initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            var valueBytes = Encoding.UTF8.GetBytes(plainText);
            byte[] keyBytes = null;
            // At or above the minimum version the key comes from Rfc2898DeriveBytes salted with
            // the IV bytes, otherwise from PasswordDeriveBytes with no salt; DecryptString repeats
            // this branch, so both must see the same version.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerAutoAssignLotSerialAsSage) >= 0)
            {
                // 256 / 8 = 32 bytes, a 256-bit key.
                keyBytes = new Rfc2898DeriveBytes(passPhrase, initVectorBytes).GetBytes(256 / 8);
            }
            else
            {
                keyBytes = new PasswordDeriveBytes(passPhrase, null).GetBytes(256 / 8);
            }
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC };
            var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(valueBytes, 0, valueBytes.Length);
                    // Writes the final padded block into the memory stream; without it ToArray
                    // would miss the last block.
                    cryptoStream.FlushFinalBlock();
                    var cipherTextBytes = memoryStream.ToArray();
                    memoryStream.Close();
                    cryptoStream.Close();
                    return Convert.ToBase64String(cipherTextBytes);
                }
            }
        }

        /// <summary>
        /// Reverses EncryptString: Base64-decodes the text, derives the same key and IV, then
        /// decrypts in CBC mode.
        /// </summary>
        public static string DecryptString(string cipherText, string passPhrase)
        {
            byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            // Convert our ciphertext into a byte array.
            var cipherTextBytes = Convert.FromBase64String(cipherText);
            byte[] keyBytes = null;
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerAutoAssignLotSerialAsSage) >= 0)
            {
                keyBytes = new Rfc2898DeriveBytes(passPhrase, initVectorBytes).GetBytes(256 / 8);
            }
            else
            {
                keyBytes = new PasswordDeriveBytes(passPhrase, null).GetBytes(256 / 8);
            }
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC };
            var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            using (var memoryStream = new MemoryStream(cipherTextBytes))
            {
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    // The buffer is sized to the ciphertext, which is never shorter than the
                    // padded plaintext; the returned byte count limits which bytes are decoded as
                    // UTF-8.
                    var plainTextBytes = new byte[cipherTextBytes.Length];
                    var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                    memoryStream.Close();
                    cryptoStream.Close();
                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                }
            }
        }

        public static string base64Encode(string sData)
        {
            try
            {
                byte[] encoded_data = Encoding.UTF8.GetBytes(sData);
                string encodedData = Convert.ToBase64String(encoded_data);
                return encodedData;
            }
            catch (Exception ex)
            {
                // Any failure, such as null input, is rethrown as a plain Exception whose message
                // is this prefix joined directly to the original message.
                throw new Exception("Error in base64Encode" + ex.Message);
            }
        }

        public static string base64Decode(string sData)
        {
            try
            {
                System.Text.Decoder utf8Decode = Encoding.UTF8.GetDecoder();
                byte[] todecode_byte = Convert.FromBase64String(sData);
                // The character count is computed first so the array is exactly large enough for
                // GetChars.
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                string result = new String(decoded_char);
                return result;
            }
            catch (Exception ex)
            {
                // Invalid Base64 or null input ends up here and is rethrown with this prefix.
                throw new Exception("Error in base64Decode" + ex.Message);
            }
        }

        public static byte[] EncryptRC4(byte[] pwd, byte[] data)
        {
            int a, i, j, k, tmp;
            int[] key, box;
            byte[] cipher;

            key = new int[256];
            box = new int[256];
            cipher = new byte[data.Length];

            // The password repeats cyclically across 256 key entries; a 3-byte password fills them
            // as bytes 0, 1, 2, 0, 1, 2 and so on. An empty password makes i % 0 throw
            // DivideByZeroException.
            for (i = 0; i < 256; i++)
            {
                key[i] = pwd[i % pwd.Length];
                box[i] = i;
            }
            // Key scheduling: each step swaps box[i] with an entry chosen by the running sum of
            // box and key values.
            for (j = i = 0; i < 256; i++)
            {
                j = (j + box[i] + key[i]) % 256;
                tmp = box[i];
                box[i] = box[j];
                box[j] = tmp;
            }
            // For each data byte, a and j advance, two box entries swap, and the box entry at
            // their summed index is XORed into the output, which has the same length as data.
            for (a = j = i = 0; i < data.Length; i++)
            {
                a++;
                a %= 256;
                j += box[a];
                j %= 256;
                tmp = box[a];
                box[a] = box[j];
                box[j] = tmp;
                k = box[((box[a] + box[j]) % 256)];
                cipher[i] = (byte)(data[i] ^ k);
            }
            return cipher;
        }

        /// <summary>
        /// Applying the same keystream XOR a second time restores the original bytes.
        /// </summary>
        public static byte[] DecryptRC4(byte[] pwd, byte[] data)
        {
            return EncryptRC4(pwd, data);
        }

        public static byte[] StringToByteArray(string hex)
        {
            // Only even start indexes are kept, and each two-character pair is parsed in base 16,
            // so "0AFF" gives {0x0A, 0xFF}. An odd-length string makes the last Substring throw
            // ArgumentOutOfRangeException.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
    }
}
