/*
 * Runs the WebDav provider against a real Apache server, started for each test with the config in
 * stubs/webdav-apache.conf, basic authentication and a fresh temporary directory. The constructor
 * picks a free port, writes the password file, starts Apache and waits for its pid file before
 * opening the provider. Dispose kills the process named in that pid file. The tests cover file
 * jobs, including names that need URL escaping, folders, refused copy, move and share, a missing
 * folder, and raw PROPPATCH and PROPFIND requests. Paths here are plain server paths starting at
 * "/".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    /// <summary>
    /// Runs the WebDav jobs against a real Apache WebDAV server on 127.0.0.1 (stubs/webdav-apache.conf).
    /// </summary>
    public class WebDavTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's served files and pid file apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "webdav-" + Guid.NewGuid().ToString("N"));
        private readonly WebDav.WebDav _webDav = new WebDav.WebDav();

        public WebDavTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "data"));
            // Binding to port 0 lets the system choose a free port, which is read and then
            // released so Apache can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // -b takes the password on the command line and -c creates the file, giving user
            // "user" with password "secret".
            Run("htpasswd", "-bc " + _dir + "/htpasswd user secret");
            Run("chown", "-R www-data " + _dir);
            string strConf = Path.Combine(StubServer.StubDir(), "webdav-apache.conf");
            // env sets WEBDAV_DIR and WEBDAV_PORT in the environment Apache starts with.
            Run("env", "WEBDAV_DIR=" + _dir + " WEBDAV_PORT=" + nPort + " apache2 -f " + strConf + " -k start");
            // Waits up to 100 polls of 100 ms each, ten seconds in all, for the pid file to appear
            // before the provider connects.
            for (int i = 0; i < 100 && !File.Exists(_dir + "/apache.pid"); i++)
                Thread.Sleep(100);
            _webDav.Server = "http://127.0.0.1:" + nPort;
            _webDav.Authenticator.UserName = "user";
            _webDav.Authenticator.UserPassword = "secret";
            _webDav.Open();
        }

        private static void Run(string strFile, string strArgs)
        {
            Process.Start(new ProcessStartInfo(strFile, strArgs) { UseShellExecute = false }).WaitForExit();
        }

        public void Dispose()
        {
            Run("sh", "-c \"kill $(cat " + _dir + "/apache.pid)\"");
        }

        private WebDav.WebDavItem UploadText(string strName, string strText)
        {
            var item = _webDav.RootFolders[0].Items.InsertFile(strName, new MemoryStream(Encoding.UTF8.GetBytes(strText)));
            item.Upload();
            return item;
        }

        private string[] Names(string strPath)
        {
            return _webDav.GetList(strPath).Cast<WebDav.WebDavItem>().Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void OpenAndClose()
        {
            Assert.True(_webDav.Active);
            _webDav.Close();
            Assert.False(_webDav.Active);
        }

        [Fact]
        public void UploadListDownloadUpdateRenameDelete()
        {
            // The space and the '#' must be escaped in the request URL, or the '#' would cut the
            // path short as a fragment.
            var item = UploadText("a #1.txt", "hello");
            Assert.Equal(new[] { "a #1.txt" }, Names("/"));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            var stream = new MemoryStream();
            item.Download(stream);
            Assert.Equal("changed", Encoding.UTF8.GetString(stream.ToArray()));
            item.Rename("b.txt");
            Assert.Equal(new[] { "b.txt" }, Names("/"));
            item.Delete();
            Assert.Empty(Names("/"));
        }

        [Fact]
        public void CreateAndRemoveFolder()
        {
            var folder = _webDav.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            Assert.Equal(new[] { "dir" }, Names("/"));
            // The upload goes to the folder's FullPath, past the folder object, so the second read
            // after a forced failure must fetch the names fresh.
            _webDav.UploadFile(folder.FullPath, "x.txt", new MemoryStream(new byte[] { 1 }));
            Assert.Equal(new[] { "x.txt" }, StubServer.NamesAfterAFailedRead(_webDav, folder));
            folder.Delete();
            Assert.Empty(Names("/"));
        }

        [Fact]
        public void CopyMoveShareRefusedAndStorageInfoEmpty()
        {
            var item = UploadText("d.txt", "12345");
            Assert.Throws<NotSupportedException>(() => item.Copy("/e.txt"));
            Assert.Throws<NotSupportedException>(() => item.Move("/dir"));
            Assert.Throws<NotSupportedException>(() => item.GetShare());
            Assert.Equal(0, _webDav.GetStorageInfo().Total);
        }

        [Fact]
        public void MissingFolderReachesTheCaller()
        {
            // The 404 status reaches the caller inside the CloudWebException message.
            var error = Assert.Throws<CloudWebException>(() => _webDav.GetList("/nowhere/"));
            Assert.Contains("404", error.Message);
        }

        [Fact]
        public void PropPatchSetsAPropertyThatPropFindReturns()
        {
            UploadText("p.txt", "x");
            string strUrl = _webDav.Server + "/p.txt";
            // Sets a custom property in a test namespace on the file; PropFind then asks for only
            // that property, and the match expects the value red in the reply.
            _webDav.PropPatch(strUrl, "<?xml version=\"1.0\"?><D:propertyupdate xmlns:D=\"DAV:\" xmlns:Z=\"urn:quaribex:test\"><D:set><D:prop><Z:color>red</Z:color></D:prop></D:set></D:propertyupdate>", new HttpRequestInfo { ContentType = "text/xml" });
            string strFound = _webDav.PropFind(strUrl, "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\" xmlns:Z=\"urn:quaribex:test\"><D:prop><Z:color/></D:prop></D:propfind>", 0, new HttpRequestInfo { ContentType = "text/xml" });
            Assert.Matches(">red</", strFound);
        }
    }
}
