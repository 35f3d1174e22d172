/*
 * Exercises the OneDrive provider against a stub server registered for the OneDrive API host and
 * login.live.com, with one server and one signed-in provider per test. Folders are addressed by
 * item ID, with "root" for the top, while a subclass reaches DownloadFile by path. Besides the
 * basic file jobs, the tests cover paged listing, a multi-megabyte upload and its storage
 * accounting, copy, move and share by ID, and refreshing a refused token. Names sorts the listed
 * names, so the order the server uses doesn't matter.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    public class OneDriveTests : IDisposable
    {
        private readonly StubServer _server = new StubServer("onedrive_stub.py", "api.onedrive.com", "login.live.com");
        private readonly OneDrive.OneDrive _drive = new OneDrive.OneDrive();

        public OneDriveTests()
        {
            StubServer.SignIn(_drive);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private OneDrive.OneDriveItem Upload(string strName, byte[] data)
        {
            var item = _drive.RootFolders[0].Items.InsertFile(strName, new MemoryStream(data));
            item.Upload();
            return item;
        }

        private string[] Names(string strFolderID)
        {
            return _drive.GetList(strFolderID).Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// Wraps DownloadFile so a test can call it with a path string instead of an item.
        /// </summary>
        private class PathOneDrive : OneDrive.OneDrive
        {
            public void DownloadPath(string strPath, Stream stream)
            {
                DownloadFile(strPath, stream);
            }
        }

        [Fact]
        public void DownloadByPathKeepsFoldersAndSpaces()
        {
            var folder = _drive.RootFolders[0].Items.InsertDirectory("my dir");
            folder.Upload();
            folder.Items.InsertFile("a b.txt", new MemoryStream(Encoding.UTF8.GetBytes("found"))).Upload();
            // A second provider, signed in on its own against the same server, downloads by path;
            // the assertion needs the spaces in both the folder and the file name to survive the
            // request.
            var drive = new PathOneDrive();
            StubServer.SignIn(drive);
            var stream = new MemoryStream();
            drive.DownloadPath("/my dir/a b.txt", stream);
            Assert.Equal("found", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void OpenSignsInAndCloseEnds()
        {
            Assert.True(_drive.Active);
            _drive.Close();
            Assert.False(_drive.Active);
        }

        [Fact]
        public void UploadListDownloadUpdateDelete()
        {
            var item = Upload("a.txt", Encoding.UTF8.GetBytes("hello"));
            Assert.Equal(new[] { "a.txt" }, Names("root"));
            Assert.Equal("hello", CloudText.Download(item));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            Assert.Equal("changed", CloudText.Download(item));
            item.Delete();
            Assert.Empty(Names("root"));
        }

        [Fact]
        public void FoldersRenameAndFileTime()
        {
            var folder = _drive.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            var item = Upload("b.txt", Encoding.UTF8.GetBytes("data"));
            item.Rename("c.txt");
            Assert.Equal(new[] { "c.txt", "dir" }, Names("root"));
            var time = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            item.SetFileTime(null, time);
            // LastModifiedDateTime is nullable here and is converted to UTC before it is compared
            // with the UTC time that was set.
            Assert.Equal(time, _drive.GetList("root")["c.txt"].LastModifiedDateTime.Value.ToUniversalTime());
            item.Delete();
            folder.Delete();
            Assert.Empty(Names("root"));
        }

        [Fact]
        public void ListFollowsEveryPage()
        {
            // Five small files are uploaded; the assertion only passes if GetList gathers every
            // page the stub returns.
            foreach (string strName in new[] { "p1", "p2", "p3", "p4", "p5" })
                Upload(strName, new byte[] { 1 });
            Assert.Equal(new[] { "p1", "p2", "p3", "p4", "p5" }, Names("root"));
        }

        [Fact]
        public void LargeUploadGoesInChunksAndStorageInfoCountsIt()
        {
            // 2 * 1024 * 1024 + 5 = 2,097,157 bytes; (byte)x wraps every 256 values, so a dropped
            // or misordered piece changes the bytes that are compared after download.
            var data = Enumerable.Range(0, 1024 * 1024 * 2 + 5).Select(x => (byte)x).ToArray();
            var item = Upload("big.bin", data);
            Assert.Equal((long?)data.Length, item.Size);
            var stream = new MemoryStream();
            item.Download(stream);
            Assert.Equal(data, stream.ToArray());
            var info = _drive.GetStorageInfo();
            Assert.Equal(data.Length, info.Used);
            // The assertion takes the stub's quota as 10,000,000 bytes, so the remaining space is
            // that figure minus the 2,097,157 bytes used.
            Assert.Equal(10000000 - data.Length, info.Remaining);
        }

        [Fact]
        public void CopyMoveAndShare()
        {
            var folder = _drive.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            var item = Upload("d.txt", Encoding.UTF8.GetBytes("12345"));
            // Copy and Move take the target folder's ID; the copy is read back through a forced
            // failed read first.
            item.Copy(folder.MetaData.ID);
            Assert.Equal(new[] { "d.txt" }, StubServer.NamesAfterAFailedRead(_drive, folder));
            var copy = folder.Items["d.txt"];
            Assert.NotEqual(item.MetaData.ID, copy.MetaData.ID);
            Assert.Equal("12345", CloudText.Download(copy));
            // The share link is expected to carry the item's ID.
            Assert.Contains(item.MetaData.ID, item.GetShare().Link);
            var other = Upload("e.txt", new byte[] { 1 });
            other.Move(folder.MetaData.ID);
            Assert.Equal(new[] { "d.txt", "dir" }, Names("root"));
            Assert.Equal(new[] { "d.txt", "e.txt" }, Names(folder.MetaData.ID));
        }

        [Fact]
        public void RefusedAccessTokenIsRefreshedAndTheCallRepeated()
        {
            string strOld = _drive.Authenticator.GetValues("access_token");
            // OneDrive keeps the bearer header in its protected HeaderParam, so the refused token
            // is planted there through reflection rather than in Authenticator.Values.
            StubServer.ExpireHeader(_drive);
            Assert.Empty(Names("root"));
            Assert.NotEqual(strOld, _drive.Authenticator.GetValues("access_token"));
        }

        [Fact]
        public void MissingItemReachesTheCallerAsCloudWebException()
        {
            // An unknown item ID surfaces as a CloudWebException that carries the server's
            // message.
            var error = Assert.Throws<CloudWebException>(() => _drive.GetList("nowhere"));
            Assert.Contains("Item does not exist", error.Message);
        }
    }
}
