using System.Collections.Generic;
using System.Text;

namespace QuariBex.Base
{
    /// <summary>
    /// Name - value pairs sent to a service, in the order they were first set.
    /// </summary>
    public class RequestParameters
    {
        private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

        public string this[string strName]
        {
            get
            {
                foreach (var pair in _values)
                    if (pair.Key == strName)
                        return pair.Value;
                return null;
            }
            set
            {
                int nIndex = _values.FindIndex(x => x.Key == strName);
                if (nIndex < 0)
                    _values.Add(new KeyValuePair<string, string>(strName, value));
                else
                    _values[nIndex] = new KeyValuePair<string, string>(strName, value);
            }
        }

        /// <summary>
        /// The pairs as an application/x-www-form-urlencoded string, for a query or a form body.
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (var pair in _values)
                {
                    if (builder.Length > 0)
                        builder.Append('&');
                    builder.Append(CloudBase.UrlEncode3986(pair.Key)).Append('=').Append(CloudBase.UrlEncode3986(pair.Value ?? ""));
                }
                return builder.ToString();
            }
        }
    }
}
