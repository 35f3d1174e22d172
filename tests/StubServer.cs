using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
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

        /// <summary>
        /// Opens a provider with the client id and secret that the stand-ins accept, signing in
        /// through the given panel, or else the windowless RedirectPanel.
        /// </summary>
        public static void SignIn(CloudOAuthStorageBase drive, Authentication.IOAuthPanel panel = null)
        {
            drive.Authenticator.ClientID = "client-id";
            drive.Authenticator.ClientSecret = "client-secret";
            drive.Authenticator.OAuthPanel = panel ?? new RedirectPanel();
            drive.Open();
        }

        /// <summary>
        /// Puts a token that the stand-in refuses into the bearer header that the provider keeps
        /// in its protected HeaderParam.
        /// </summary>
        public static void ExpireHeader(object drive)
        {
            var header = drive.GetType().GetProperty("HeaderParam", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ((Authentication.OAuthInitParam)header.GetValue(drive)).Value = "Bearer expired";
        }

        /// <summary>
        /// Reads a folder's children once through a request that fails as a dropped connection
        /// does, then again, and gives the names that the second read finds.
        /// </summary>
        public static string[] NamesAfterAFailedRead(CloudBase drive, ICloudStorageItem folder)
        {
            bool fFailed = false;
            drive.BeforeHttpRequest += (object sender, HttpRequestContext context, ref bool fHandled) =>
            {
                if (fFailed)
                    return;
                fFailed = true;
                throw new WebException("The connection was dropped.");
            };
            Xunit.Assert.Throws<WebException>(() => folder.Items);
            return folder.Items.Cast<ICloudStorageItem>().Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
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
