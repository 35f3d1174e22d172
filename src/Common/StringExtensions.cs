/*
 * Provides string extensions for symmetric encryption, an empty check and removal of null members
 * from JSON text. Encrypt and Decrypt must use the same hash key and the same SaltKey and VIKey
 * values, since both derive the cipher key and IV from them in the same way. RemoveJsonNulls
 * applies the two JSON patterns in turn.
 */
namespace QuariBex.Common
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class StringExtensions
    {
        /// <summary>
        /// Matches a quoted name of letters, digits or underscores followed by :null and an
        /// optional comma; whitespace around the colon is not matched.
        /// </summary>
        public static string JsonNullRegEx = "[\"][a-zA-Z0-9_]*[\"]:null[ ]*[,]?";
        /// <summary>
        /// Matches an array holding only null entries, such as [null, null].
        /// </summary>
        public static string JsonNullArrayRegEx = "\\[( *null *,? *)*]";
        public static string ValidEmailRegEx = "^([0-9a-zA-Z]([-.\\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\\w]*[0-9a-zA-Z]\\.)+[a-zA-Z]{2,9})$";
        private static string _saltKey = "SALT_PLACEHOLDER";
        /// <summary>
        /// Its ASCII bytes become the IV, so their count must equal the 16-byte block size or
        /// CreateEncryptor throws.
        /// </summary>
        private static string _viKey = "IV_PLACEHOLDER16";

        public static string SaltKey
        {
            get => _saltKey;
            set => _saltKey = value;
        }

        public static string VIKey
        {
            get => _viKey;
            set => _viKey = value;
        }

        public static string Encrypt(this string strPlain, string strHashKey)
        {
            byte[]            plainText      = Encoding.UTF8.GetBytes(strPlain);
            // The hash key and SaltKey are stretched into 32 bytes, giving a 256-bit Rijndael key
            // used in CBC mode.
            Rfc2898DeriveBytes  passwordBytes = new Rfc2898DeriveBytes(strHashKey, Encoding.ASCII.GetBytes(SaltKey));
            // Zero padding fills the last block with zero bytes; Decrypt strips them with TrimEnd,
            // so trailing NUL characters in the plain text are lost on a round trip.
            RijndaelManaged     symmetricKey  = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
            byte[]            keyBytes = passwordBytes.GetBytes(32);
            var               encryptor    = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
            byte[]            cipherTextBytes;

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainText, 0, plainText.Length);
                    cryptoStream.FlushFinalBlock();
                    // ToArray runs after FlushFinalBlock, so the padded final block is included.
                    cipherTextBytes = memoryStream.ToArray();
                    cryptoStream.Close();
                }

                memoryStream.Close();
            }

            return Convert.ToBase64String(cipherTextBytes);
        }

        public static string Decrypt(this string strEncrypted, string strHash)
        {
            byte[]              cipherTextBytes = Convert.FromBase64String(strEncrypted);
            Rfc2898DeriveBytes  keyGenerator    = new Rfc2898DeriveBytes(strHash, Encoding.ASCII.GetBytes(SaltKey));
            // No padding is removed here; the zero bytes added by Encrypt come back and are
            // trimmed at the end.
            ICryptoTransform    decryptor       = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.None }.CreateDecryptor(keyGenerator.GetBytes(32), Encoding.ASCII.GetBytes(VIKey));
            MemoryStream        memoryStream    = new MemoryStream(cipherTextBytes);
            CryptoStream        cryptoStream    = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            // A buffer the size of the cipher text is enough because CBC output is never shorter
            // than its input.
            byte[]              plainTextBytes  = new byte[cipherTextBytes.Length];
            int                 decryptedBytes  = 0;
            int                 nReadCount;

            // One Read may return only part of the data, so it is repeated until the end.
            while ((nReadCount = cryptoStream.Read(plainTextBytes, decryptedBytes, plainTextBytes.Length - decryptedBytes)) > 0)
            {
                decryptedBytes += nReadCount;
            }

            memoryStream.Close();
            cryptoStream.Close();

            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedBytes).TrimEnd("\0".ToCharArray());
        }

        public static bool IsEmptyOrNull(this string strValue)
        {
            if (strValue == null || strValue == string.Empty)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: {"a":1,"b":null} loses "b":null, leaving {"a":1,}, and the final replace gives
        /// {"a":1}. Null or empty input returns null.
        /// </summary>
        public static string RemoveJsonNulls(this string strValue)
        {
            if (!IsEmptyOrNull(strValue))
            {
                var regEx = new Regex(JsonNullRegEx);
                var result = regEx.Replace(strValue, string.Empty);
                regEx = new Regex(JsonNullArrayRegEx);
                result = regEx.Replace(result, "[]");

                // Remove trailing commas.
                return result.Replace(",}", "}");
            }

            return null;
        }
    }
}
