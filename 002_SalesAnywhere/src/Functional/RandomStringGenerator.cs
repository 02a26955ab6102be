/*
 * Builds random strings of letters and digits: the system's cryptographic generator yields one
 * byte per character, and each byte, taken modulo the alphabet length, picks a character.
 */
using System.Security.Cryptography;
using System.Text;

namespace SalesAnywhere.Functional
{
    public static class RandomStringGenerator
    {
        private static string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static RNGCryptoServiceProvider randGen;

        public static string GetRandString(int length)
        {
            var result = new char[length];
            byte[] randomNumber = new byte[length];
            
            if (randGen == null)
            {
                randGen = new RNGCryptoServiceProvider();
            }

            randGen.GetBytes(randomNumber);

            for (int i = 0; i < length; i++)
            {
                // The alphabet has 62 symbols, so byte 200 gives 200 % 62 = 14, which is 'O'; a
                // length of zero returns an empty string.
                int ch = randomNumber[i] % chars.Length;
                result[i] = chars[ch];
            }

            return new string(result);
        }
    }
}
