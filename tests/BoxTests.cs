/*
 * Runs the Box drive against a local StubServer for the Box hosts. xUnit builds a new instance for
 * each fact, so each fact gets its own server and a fresh sign-in in the constructor. Items are
 * made through the root folder's list and uploaded, then checked by listing folder ID "0". The
 * asserts on exact name lists rely on that root holding only what the fact itself created. Dispose
 * stops the server after each fact.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    public class BoxTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the server exists by the time
        /// SignIn reaches it.
        /// </summary>
        private readonly StubServer _server = new StubServer("box_stub.py", "api.box.com", "upload.box.com", "account.box.com");
        private readonly Box.BoxDrive _box = new Box.BoxDrive();

        public BoxTests()
        {
            StubServer.SignIn(_box);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private Box.BoxDriveItem UploadText(string strName, string strText)
        {
            // InsertFile adds the item to the root list, and Upload sends it; callers get the
            // uploaded item back.
            var item = _box.RootFolders[0].Items.InsertFile(strName, new MemoryStream(Encoding.UTF8.GetBytes(strText)));
            item.Upload();
            return item;
        }

        private string[] Names(string strFolderID)
        {
            // The names are sorted so that the asserts do not depend on the order in which the
            // server lists items.
            return _box.GetList(strFolderID).Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void OpenSignsInAndCloseEnds()
        {
            Assert.True(_box.Active);
            _box.Close();
            Assert.False(_box.Active);
        }

        [Fact]
        public void UploadListDownloadUpdateDelete()
        {
            var item = UploadText("a.txt", "hello");
            Assert.Equal(new[] { "a.txt" }, Names("0"));
            Assert.Equal("hello", CloudText.Download(item));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            Assert.Equal("changed", CloudText.Download(item));
            item.Delete();
            Assert.Empty(Names("0"));
        }

        [Fact]
        public void AnInsertedItemMarkedForUpdateIsStillCreatedOnPost()
        {
            var items = _box.RootFolders[0].Items;
            var item = items.InsertFile("p.txt", new MemoryStream(Encoding.UTF8.GetBytes("new")));
            // Marking a just-inserted item for update must not turn Post into an update of an item
            // the server has never had; the listing shows it was created.
            items.UpdateItem(item);
            item.Post();
            Assert.Equal(new[] { "p.txt" }, Names("0"));
        }

        [Fact]
        public void FoldersRenameMoveCopy()
        {
            var folder = _box.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            var item = UploadText("b.txt", "data");
            // A Box copy target is written as /# followed by the folder ID and then the new name,
            // so the copy lands in the folder as c.txt.
            item.Copy("/#" + folder.MetaData.ID + "/c.txt");
            item.Rename("d.txt");
            Assert.Equal(new[] { "d.txt", "dir" }, Names("0"));
            // Move takes the target folder's ID, not a path.
            item.Move(folder.MetaData.ID);
            Assert.Equal(new[] { "c.txt", "d.txt" }, StubServer.NamesAfterAFailedRead(_box, folder));
            Assert.Equal("data", CloudText.Download(folder.Items["c.txt"]));
            // The children are copied into an array first, so the loop does not walk a collection
            // that the deletions could change. The folder is emptied before it is deleted.
            foreach (var child in folder.Items.ToArray())
                child.Delete();
            folder.Delete();
            Assert.Empty(Names("0"));
        }

        [Fact]
        public void ShareAndStorageInfo()
        {
            var item = UploadText("e.txt", "12345");
            Assert.StartsWith("https://", item.GetShare().Link);
            // A public share asked for with 60 minutes must expire about an hour from now. The
            // window of one minute on each side absorbs the time between the call and the assert.
            var share = _box.GetShare(item, ShareVisibility.Public, 60);
            Assert.InRange(share.Expiry.Value, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
            // The MoveFile call keeps the same name and sets only sharedlinkAccess, and the reply
            // reports the link access as "company".
            Assert.Equal("company", _box.MoveFile(item.MetaData.ID, "e.txt", sharedlinkAccess: Box.SharedLinkAccess.Company).SharedLink.Access);
            StorageInfo info = _box.GetStorageInfo();
            // Used counts the five bytes of "12345", and Remaining must be Total less those five.
            Assert.Equal(5, info.Used);
            Assert.Equal(info.Total - 5, info.Remaining);
            Assert.Equal("42", info.UserID);
            Assert.Equal(Box.UserEnterpriseRole.User, _box.GetAccountInfo().Role);
        }

        [Fact]
        public void NonEmptyFolderIsDeletedOnlyWhenRecursive()
        {
            var folder = _box.RootFolders[0].Items.InsertDirectory("full");
            folder.Upload();
            folder.Items.InsertFile("x.txt", new MemoryStream(Encoding.UTF8.GetBytes("x"))).Upload();
            // Without the recursive flag, deleting a folder that holds a file is refused and
            // surfaces as CloudWebException.
            Assert.Throws<CloudWebException>(() => _box.DeleteFolder(folder.MetaData.ID));
            // The third argument asks for a recursive delete, which removes the folder together
            // with its file.
            _box.DeleteFolder(folder.MetaData.ID, null, true);
            Assert.Empty(Names("0"));
        }

        [Fact]
        public void ConflictDetailsWithoutAnErrorsListGiveNoErrorInfo()
        {
            // A conflict reply whose context info has no errors list must give an empty ErrorInfo
            // rather than fail.
            Assert.Equal("", JsonComponentUtil.LoadFromJson<Box.ErrorResponse>("{\"context_info\":{\"conflicts\":[]}}", _box).ErrorInfo);
        }

        [Fact]
        public void RefusedAccessTokenIsRefreshedAndTheCallRepeated()
        {
            string strOld = _box.Authenticator.GetValues("access_token");
            // After the current token is refused, the list call must refresh it and repeat. It
            // still returns the empty root, and it leaves a new token behind.
            StubServer.ExpireHeader(_box);
            Assert.Empty(Names("0"));
            Assert.NotEqual(strOld, _box.Authenticator.GetValues("access_token"));
        }

        [Fact]
        public void ChangedFileRefusesAStaleUpdate()
        {
            var item = UploadText("f.txt", "one");
            // The ETag is kept from before the second upload. An UpdateFile that passes this
            // outdated ETag must be refused with a message about modification, and the content
            // must stay "two".
            string strStaleETag = item.MetaData.ETag;
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("two")));
            var error = Assert.Throws<CloudWebException>(() =>
                _box.UpdateFile(item.MetaData.ID, "f.txt", new MemoryStream(Encoding.UTF8.GetBytes("three")), null, strStaleETag));
            Assert.Contains("modified", error.Message);
            Assert.Equal("two", CloudText.Download(item));
        }

        [Fact]
        public void InformationAndSearch()
        {
            var folder = _box.RootFolders[0].Items.InsertDirectory("Reports");
            folder.Upload();
            var item = UploadText("report.txt", "12345");
            UploadText("other.txt", "x");
            Assert.Equal(5, _box.GetFileInformation(item.MetaData.ID).Size);
            Assert.Equal("Reports", _box.GetFolderInformation(folder.MetaData.ID).Name);
            // The search matches "report" in both the file name and the folder name "Reports".
            Assert.Equal(new[] { "report.txt", "Reports" }, _box.Search("report").Select(x => x.Name).OrderBy(x => x).ToArray());
            // With both extra arguments set to 1, only a single match comes back.
            Assert.Equal(1, _box.Search("report", 1, 1).Count);
            var found = _box.Search("report");
            ((IParent)found).Parent = _box.GetFolderInformation(folder.MetaData.ID);
            Assert.Same(_box, ((Box.IBoxDriveComponent)found).Box);
        }
    }
}
