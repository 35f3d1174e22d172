// Test and example helper, not part of the library: sends the requests that the library makes to
// a provider's https host to the stand-in server in stubs/ on 127.0.0.1 instead.
using System;
using System.Net;

namespace QuariBex.Stubs
{
    public class LocalWebRequestCreate : IWebRequestCreate
    {
        private static readonly System.Collections.Generic.Dictionary<string, int> Ports = new System.Collections.Generic.Dictionary<string, int>();

        /// <summary>
        /// Points every https address of the given hosts at http://127.0.0.1:port; a later call
        /// for the same host moves it to the new port.
        /// </summary>
        public static void Register(int nPort, params string[] hosts)
        {
            foreach (string strHost in hosts)
            {
                lock (Ports)
                    Ports[strHost] = nPort;
                WebRequest.RegisterPrefix("https://" + strHost + "/", new LocalWebRequestCreate());
            }
        }

        public WebRequest Create(Uri uri)
        {
            int nPort;
            lock (Ports)
                nPort = Ports[uri.Host];
            var builder = new UriBuilder(uri) { Scheme = "http", Host = "127.0.0.1", Port = nPort };
            return WebRequest.CreateHttp(builder.Uri);
        }
    }
}
