/*
 * Holds OAuth scope names and joins them into the text that fills {SCOPETEXT} placeholders.
 */
using System.Collections.Generic;
using System.Text;
using QuariBex.Common;

namespace QuariBex.Authentication
{
    public class ScopeCollection : List<string>
    {
        private bool _encode;
        private string _scopeSeparator =                ",";

        public ScopeCollection()
        {
        }

        public ScopeCollection(string strScopeSeparator, bool fEncode = false)
        {
            _scopeSeparator =                           strScopeSeparator;
            _encode =                                   fEncode;
        }

        public bool Encode
        {
            get {return _encode;}
            set { _encode =                 value;}
        }

        public string ScopeSeparator
        {
            get {return _scopeSeparator;}
            set { _scopeSeparator =         value;}

        }

        public string Text
        {
            get { return GetScopesText();}
        }

        /// <summary>
        /// Joins the scopes in list order with ScopeSeparator between them. When Encode is set,
        /// each scope is encoded by RFC 1738 but the separator is not. Example: "read" and "write"
        /// with the default "," give "read,write", and an empty list gives "".
        /// </summary>
        public string GetScopesText()
        {
            StringBuilder oBuilder = new StringBuilder();

            foreach(string str in this)
            {
                if(oBuilder.Length > 0)
                    oBuilder.Append(ScopeSeparator);

                oBuilder.Append(Encode ? UrlEncoder.UrlEncodeRfc1738(str) : str);
            }

            return oBuilder.ToString();
        }
    }
}
