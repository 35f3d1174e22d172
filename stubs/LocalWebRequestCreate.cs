// Test and example helper, not part of the library: sends the requests that the library makes to
// a provider's https host to the stand-in server in stubs/ on 127.0.0.1 instead.
using System;
using System.Net;

namespace QuariBex.Stubs
{
    public class LocalWebRequestCreate : IWebRequestCreate
    {
        private readonly int _port;

        private LocalWebRequestCreate(int nPort)
        {
            _port = nPort;
        }

        /// <summary>
        /// Points every https address of the given hosts at http://127.0.0.1:port.
        /// </summary>
        public static void Register(int nPort, params string[] hosts)
        {
            foreach (string strHost in hosts)
                WebRequest.RegisterPrefix("https://" + strHost + "/", new LocalWebRequestCreate(nPort));
        }

        public WebRequest Create(Uri uri)
        {
            var builder = new UriBuilder(uri) { Scheme = "http", Host = "127.0.0.1", Port = _port };
            return WebRequest.CreateHttp(builder.Uri);
        }
    }
}
