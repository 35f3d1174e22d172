using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using QuariBex.Authentication;
using QuariBex.Base;
using QuariBex.Stubs;

namespace QuariBex.Tests
{
    /// <summary>
    /// Starts one stand-in server of stubs/ on 127.0.0.1 and points the provider's hosts at it.
    /// </summary>
    public sealed class StubServer : IDisposable
    {
        private readonly Process _process;

        public StubServer(string strScript, params string[] hosts)
        {
            _process = Process.Start(new ProcessStartInfo("python3", Path.Combine(StubDir(), strScript))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Port = int.Parse(_process.StandardOutput.ReadLine());
            LocalWebRequestCreate.Register(Port, hosts);
        }

        public int Port { get; private set; }

        /// <summary>
        /// The stubs/ folder of the checkout, found upwards from the test assembly.
        /// </summary>
        public static string StubDir()
        {
            string strDir = Path.GetDirectoryName(typeof(StubServer).Assembly.Location);
            while (!Directory.Exists(Path.Combine(strDir, "stubs")))
                strDir = Path.GetDirectoryName(strDir);
            return Path.Combine(strDir, "stubs");
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }

    /// <summary>
    /// Sign-in panel without a window: follows the authorize address to its redirect (the
    /// callback, or the authorize page with #code= for an out-of-band callback) and hands the
    /// result to the authenticator as the WinForms panel does with the callback.
    /// </summary>
    public class RedirectPanel : IOAuthPanel
    {
        public object BaseObject { get { return this; } }
        public bool Opening { get; private set; }
        public bool AsyncPanel { get { return true; } }

        public void RequestForPanel(string strUrl, OAuthAuthenticator oAuth)
        {
            var request = (HttpWebRequest)WebRequest.Create(strUrl);
            request.AllowAutoRedirect = false;
            string strLocation;
            using (var response = request.GetResponse())
                strLocation = response.Headers["Location"];
            var location = new Uri(new Uri(strUrl), strLocation);
            NameValueCollection query = System.Web.HttpUtility.ParseQueryString(location.Query);
            if (location.Fragment.StartsWith("#code"))
                query.Add("code", location.Fragment.Substring(6));
            oAuth.ReadResultQuery(query);
            oAuth.GetAuthTokens();
            oAuth.Login();
        }
    }

    public static class CloudText
    {
        /// <summary>
        /// Downloads an item of any provider and reads it as UTF-8 text.
        /// </summary>
        public static string Download(ICloudStorageItem item)
        {
            var stream = new MemoryStream();
            item.Download(stream);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
