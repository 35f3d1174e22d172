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
            _dropbox.Authenticator.ClientID = "client-id";
            _dropbox.Authenticator.ClientSecret = "client-secret";
            _dropbox.Authenticator.OAuthPanel = new RedirectPanel();
            _dropbox.Open();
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

        private string DownloadText(string strPath)
        {
            var item = _dropbox.GetList(CloudBase.GetPath(strPath)).Cast<Dropbox.DropboxItem>().Single(x => x.Name == CloudBase.GetFileName(strPath));
            var stream = new MemoryStream();
            item.Download(stream);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        [Fact]
        public void OpenSignsInAndCloseEnds()
        {
            Assert.True(_dropbox.Active);
            _dropbox.Close();
            Assert.False(_dropbox.Active);
        }
    }
}
