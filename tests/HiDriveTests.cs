/*
 * Runs the HiDrive provider through sign-in, file and folder jobs, refused operations, token
 * refresh and error reporting against a Python stub server that answers for the two HiDrive hosts.
 * xUnit builds a new instance for each test, so each test gets its own server process and freshly
 * signed-in provider, and Dispose stops that process afterward. The field initializers start the
 * server before the constructor body signs in, which is the order SignIn needs. The helpers upload
 * text into the first root folder and list names sorted, so assertions don't depend on the order
 * the server returns them in.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    public class HiDriveTests : IDisposable
    {
        private readonly StubServer _server = new StubServer("hidrive_stub.py", "api.hidrive.strato.com", "www.hidrive.strato.com");
        private readonly HiDrive.HiDrive _hiDrive = new HiDrive.HiDrive();

        public HiDriveTests()
        {
            StubServer.SignIn(_hiDrive);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private HiDrive.HiDriveItem UploadText(string strName, string strText)
        {
            var item = _hiDrive.RootFolders[0].Items.InsertFile(strName, new MemoryStream(Encoding.UTF8.GetBytes(strText)));
            item.Upload();
            return item;
        }

        private string[] Names(string strPathID)
        {
            return _hiDrive.GetList(strPathID).Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void OpenSignsInAndCloseEnds()
        {
            Assert.True(_hiDrive.Active);
            _hiDrive.Close();
            Assert.False(_hiDrive.Active);
        }

        [Fact]
        public void UploadListDownloadUpdateDelete()
        {
            var item = UploadText("a.txt", "hello");
            Assert.Equal(new[] { "a.txt" }, Names("/"));
            Assert.Equal("hello", CloudText.Download(item));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            Assert.Equal("changed", CloudText.Download(item));
            item.Delete();
            Assert.Empty(Names("/"));
        }

        [Fact]
        public void FoldersRenameAndFileTime()
        {
            var folder = _hiDrive.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            var item = UploadText("b.txt", "data");
            item.Rename("c.txt");
            folder.Rename("docs");
            Assert.Equal(new[] { "c.txt", "docs" }, Names("/"));
            // The upload goes by path to "/docs", so it only lands in the folder if the rename
            // above took effect on the server.
            _hiDrive.UploadFile("/docs", "x.txt", new MemoryStream(new byte[] { 1 }));
            // The folder object did not make this upload; its first read is forced to fail with a
            // WebException, and the second read must still list x.txt.
            Assert.Equal(new[] { "x.txt" }, StubServer.NamesAfterAFailedRead(_hiDrive, folder));
            folder.Items["x.txt"].Delete();
            var time = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            // Only the second time is given; it is built as UTC and compared exactly as the
            // listing returns it, with no conversion.
            item.SetFileTime(null, time);
            Assert.Equal(time, _hiDrive.GetList("/")["c.txt"].LastModifiedDateTime);
            item.Delete();
            folder.Delete();
            Assert.Empty(Names("/"));
        }

        [Fact]
        public void CopyMoveShareRefusedAndStorageInfoEmpty()
        {
            var item = UploadText("d.txt", "12345");
            // HiDrive turns down copy, move and share with NotSupportedException, and its storage
            // info reports a total of zero.
            Assert.Throws<NotSupportedException>(() => item.Copy("/e.txt"));
            Assert.Throws<NotSupportedException>(() => item.Move("/dir"));
            Assert.Throws<NotSupportedException>(() => item.GetShare());
            Assert.Equal(0, _hiDrive.GetStorageInfo().Total);
        }

        [Fact]
        public void RefusedAccessTokenIsRefreshedAndTheCallRepeated()
        {
            string strOld = _hiDrive.Authenticator.GetValues("access_token");
            // A token the stub rejects is planted; listing must still succeed, and the two checks
            // show that a new token replaced both the planted one and the original.
            _hiDrive.Authenticator.Values["access_token"] = "expired";
            Assert.Empty(Names("/"));
            Assert.NotEqual("expired", _hiDrive.Authenticator.GetValues("access_token"));
            Assert.NotEqual(strOld, _hiDrive.Authenticator.GetValues("access_token"));
        }

        [Fact]
        public void MissingFileReachesTheCallerAsCloudWebException()
        {
            var error = Assert.Throws<CloudWebException>(() => _hiDrive.GetList("/nowhere"));
            Assert.Contains("Not Found", error.Message);
        }
    }
}
