/*
 * Parses a URL query string into a name/value collection whose keys match without regard to case.
 * ParseQueryString drops one leading '?' and passes the rest to the constructor. The constructor
 * fills entries through FillFromString only when the text is non-empty. FillFromString splits the
 * text on '&' and at the first '=' of each segment, URL-decoding both halves when asked.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace QuariBex.Base
{
    /// <summary>
    /// A class to manage HTTP collection data
    /// </summary>
    internal class HttpValueCollection : NameValueCollection
    {
        internal HttpValueCollection(string strQuery)
            : base(StringComparer.OrdinalIgnoreCase)
        {
            if (!string.IsNullOrEmpty(strQuery))
            {
                FillFromString(strQuery, true);
            }
            // Leaves the collection writable, so callers can still add or change entries after
            // parsing.
            IsReadOnly = false;
        }

        internal void FillFromString(string strQuery, bool fUrlEncoded)
        {
            int nLength = strQuery != null ? strQuery.Length : 0;
            for (int nIndex = 0; nIndex < nLength; nIndex++)
            {
                int nStart = nIndex;
                int nSeparator = -1;
                while (nIndex < nLength)
                {
                    char ch = strQuery[nIndex];
                    if (ch == '=')
                    {
                        // Only the first '=' splits the segment: "a=b=c" gives key "a" and value
                        // "b=c".
                        if (nSeparator < 0)
                        {
                            nSeparator = nIndex;
                        }
                    }
                    else if (ch == '&')
                    {
                        break;
                    }
                    nIndex++;
                }
                string strKey = null;
                string strValue;
                if (nSeparator >= 0)
                {
                    strKey = strQuery.Substring(nStart, nSeparator - nStart);
                    strValue = strQuery.Substring(nSeparator + 1, nIndex - nSeparator - 1);
                }
                else
                {
                    // A segment with no '=' gets a null key, so "flag" gives (null, "flag").
                    strValue = strQuery.Substring(nStart, nIndex - nStart);
                }

                if (fUrlEncoded)
                {
                    Add(WebUtility.UrlDecode(strKey), WebUtility.UrlDecode(strValue));
                }
                else
                {
                    Add(strKey, strValue);
                }

                // A trailing '&' adds one more empty entry: "a=1&" gives ("a","1") and then
                // (null,"").
                if ((nIndex == nLength - 1) && (strQuery[nIndex] == '&'))
                {
                    Add(null, string.Empty);
                }
            }
        }

        public static NameValueCollection ParseQueryString(string strQuery)
        {
            // Null input throws, while an empty string gives an empty collection.
            if (strQuery == null)
            {
                throw new ArgumentNullException("strQuery");
            }
            if ((strQuery.Length > 0) && (strQuery[0] == '?'))
            {
                strQuery = strQuery.Substring(1);
            }
            return new HttpValueCollection(strQuery);
        }
    }
}
