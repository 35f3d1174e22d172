using System.Text;

namespace QuariBex.Common
{
    public static class UrlEncoder
    {
        /// <summary>
        /// Percent-encodes every byte outside the unreserved set of RFC 1738 (letters, digits and
        /// "$-_.+!*'(),"), with uppercase hex.
        /// </summary>
        public static string UrlEncodeRfc1738(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                return strValue;
            StringBuilder builder = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(strValue))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "$-_.+!*'(),".IndexOf(c) >= 0)
                    builder.Append(c);
                else
                    builder.Append('%').Append(b.ToString("X2"));
            }
            return builder.ToString();
        }
    }
}
