using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    public class DropboxTests : IDisposable
    {
        private readonly StubServer _server = new StubServer("dropbox_stub.py", "api.dropbox.com", "content.dropboxapi.com", "www.dropbox.com");
        private readonly Dropbox.Dropbox _dropbox = new Dropbox.Dropbox();

        public DropboxTests()
        {
            StubServer.SignIn(_dropbox);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private Dropbox.DropboxItem UploadText(string strName, string strText)
        {
            var items = _dropbox.RootFolders[0].Items;
            var item = items.InsertFile(strName, new MemoryStream(Encoding.UTF8.GetBytes(strText)));
            item.Upload();
            return item;
        }

        [Fact]
        public void OpenSignsInAndCloseEnds()
        {
            Assert.True(_dropbox.Active);
            _dropbox.Close();
            Assert.False(_dropbox.Active);
        }

        [Fact]
        public void UploadListDownloadUpdateDelete()
        {
            var item = UploadText("a.txt", "hello");
            Assert.Contains("a.txt", _dropbox.GetList("/").Cast<Dropbox.DropboxItem>().Select(x => x.Name));
            Assert.Equal("hello", CloudText.Download(item));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            Assert.Equal("changed", CloudText.Download(item));
            item.Delete();
            Assert.Empty(_dropbox.GetList("/"));
        }

        private string[] Names(string strPath)
        {
            return _dropbox.GetList(strPath).Cast<Dropbox.DropboxItem>().Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void FoldersRenameMoveCopy()
        {
            var items = _dropbox.RootFolders[0].Items;
            var folder = items.InsertDirectory("dir");
            folder.Upload();
            var item = UploadText("b.txt", "data");
            item.Copy("/dir/c.txt");
            item.Rename("d.txt");
            Assert.Equal(new[] { "d.txt", "dir" }, Names("/"));
            item.Move("/dir/d.txt");
            Assert.Equal(new[] { "c.txt", "d.txt" }, Names("/dir"));
            folder.Delete();
            Assert.Empty(Names("/"));
        }

        [Fact]
        public void ShareAndStorageInfo()
        {
            var item = UploadText("e.txt", "12345");
            Assert.StartsWith("https://", item.GetShare().Link);
            StorageInfo info = _dropbox.GetStorageInfo();
            Assert.Equal(5, info.Used);
            Assert.Equal(info.Total - 5, info.Remaining);
            Assert.Equal("Stub User", info.UserID);
        }

        [Fact]
        public void SavedTokensOpenWithoutSignIn()
        {
            _dropbox.Authenticator.EncryptionKey = "key";
            string strTokens = _dropbox.Authenticator.GetTokens();
            Assert.DoesNotContain(_dropbox.Authenticator.GetValues("access_token"), strTokens);
            var second = new Dropbox.Dropbox();
            second.Authenticator.EncryptionKey = "key";
            second.Authenticator.SetTokens(strTokens);
            second.Open();
            Assert.True(second.Active);
        }

        [Fact]
        public void MissingItemRaisesTheServiceError()
        {
            var error = Assert.Throws<CloudWebException>(() => _dropbox.DeleteItem("/missing.txt"));
            Assert.Contains("Conflict", error.Message);
        }
    }
}
