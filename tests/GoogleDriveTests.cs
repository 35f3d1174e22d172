/*
 * Runs the Google Drive client against a local StubServer for the API and accounts hosts, with a
 * new server and sign-in for each fact. Folders are named by ID, with "root" as the top. The facts
 * go from the common item operations, through token refresh and error replies, to calls found only
 * on this drive: touch, trash, permissions, copy and patch, the change list and watch channels.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    public class GoogleDriveTests : IDisposable
    {
        private readonly StubServer _server = new StubServer("googledrive_stub.py", "www.googleapis.com", "accounts.google.com");
        private readonly GoogleDrive.GoogleDrive _drive = new GoogleDrive.GoogleDrive();

        public GoogleDriveTests()
        {
            StubServer.SignIn(_drive);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private GoogleDrive.GoogleDriveItem UploadText(string strName, string strText)
        {
            var item = _drive.RootFolders[0].Items.InsertFile(strName, new MemoryStream(Encoding.UTF8.GetBytes(strText)));
            item.Upload();
            return item;
        }

        private string[] Names(string strFolderID)
        {
            return _drive.GetList(strFolderID).Select(x => x.Name).OrderBy(x => x).ToArray();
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
            var item = UploadText("a.txt", "hello");
            // "root" is the ID of the top folder here.
            Assert.Equal(new[] { "a.txt" }, Names("root"));
            Assert.Equal("hello", CloudText.Download(item));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            Assert.Equal("changed", CloudText.Download(item));
            item.Delete();
            Assert.Empty(Names("root"));
            // Once the only file is deleted, the used storage falls back to zero.
            Assert.Equal(0, _drive.GetStorageInfo().Used);
        }

        [Fact]
        public void LargeUpdateGoesThroughAResumableSession()
        {
            // One chunk: mono refuses the 308 reply that asks for the next one.
            var item = UploadText("big.bin", "small");
            // A buffer of 1024 × 1024 = 1,048,576 bytes, repeating 0 to 255, so the download can
            // be compared byte for byte; this size sends Update through the resumable session.
            var data = Enumerable.Range(0, 1024 * 1024).Select(x => (byte)x).ToArray();
            item.Update(new MemoryStream(data));
            var stream = new MemoryStream();
            item.Download(stream);
            Assert.Equal(data, stream.ToArray());
        }

        [Fact]
        public void FoldersRenameAndFileTime()
        {
            var folder = _drive.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            var item = UploadText("b.txt", "data");
            item.Rename("c.txt");
            Assert.Equal(new[] { "c.txt", "dir" }, Names("root"));
            var time = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            item.SetFileTime(null, time);
            // The time is set in UTC and compared after ToUniversalTime, so the zone the listing
            // reports in does not matter.
            Assert.Equal(time, _drive.GetList("root")["c.txt"].LastModifiedDateTime.Value.ToUniversalTime());
            item.Delete();
            folder.Delete();
            Assert.Empty(Names("root"));
        }

        [Fact]
        public void ShareAndStorageInfoWhileCopyAndMoveAreRefused()
        {
            var item = UploadText("d.txt", "12345");
            // The share link carries the file's ID.
            Assert.Contains(item.MetaData.ID, item.GetShare().Link);
            // Copy and Move through the item throw NotSupportedException on this drive; CopyFile
            // on the drive itself is exercised later.
            Assert.Throws<NotSupportedException>(() => item.Copy("e.txt"));
            Assert.Throws<NotSupportedException>(() => item.Move("dir"));
            var info = _drive.GetStorageInfo();
            // Remaining is 1000000 less the five bytes of "12345".
            Assert.Equal(1000000 - 5, info.Remaining);
        }

        [Fact]
        public void RefusedAccessTokenIsRefreshedAndTheCallRepeated()
        {
            string strOld = _drive.Authenticator.GetValues("access_token");
            // Overwriting the stored token makes the next call refused. The listing must still
            // succeed after a refresh and leave a token that is neither "expired" nor the old one.
            _drive.Authenticator.Values["access_token"] = "expired";
            Assert.Empty(Names("root"));
            Assert.NotEqual("expired", _drive.Authenticator.GetValues("access_token"));
            Assert.NotEqual(strOld, _drive.Authenticator.GetValues("access_token"));
        }

        [Fact]
        public void MissingFileReachesTheCallerAsCloudWebException()
        {
            // Asking for an unknown ID surfaces as CloudWebException carrying the server's "File
            // not found" message.
            var error = Assert.Throws<CloudWebException>(() => _drive.GetMetaData("nowhere"));
            Assert.Contains("File not found", error.Message);
        }

        [Fact]
        public void RefusedRefreshEndsAsInvalidTokens()
        {
            var second = new GoogleDrive.GoogleDrive();
            // With both tokens refused, the refresh fails as well, and TestTokens reports
            // InvalidTokensOrExpired.
            second.Authenticator.SetTokens("access_token=bogus&refresh_token=bogus");
            Assert.Equal(TokensValidation.InvalidTokensOrExpired, second.TestTokens());
        }

        [Fact]
        public void TouchTrashAndUntrash()
        {
            var item = UploadText("t.txt", "x");
            // The modified time is first set back to 2020, so the change made by Touch shows as a
            // ModifiedDate without that year.
            item.SetFileTime(null, new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc));
            _drive.Touch(item.MetaData.ID);
            Assert.DoesNotContain("2020", _drive.GetMetaData(item.MetaData.ID).ModifiedDate);
            // A trashed file leaves the root list, and Untrash brings it back under the same ID.
            _drive.Trash(item.MetaData.ID);
            Assert.Empty(Names("root"));
            _drive.Untrash(item.MetaData.ID);
            Assert.Equal(new[] { "t.txt" }, Names("root"));
        }

        [Fact]
        public void PermissionsOfAFile()
        {
            var item = UploadText("p.txt", "x");
            string strID = item.MetaData.ID;
            // The permission for a user address must carry the ID that GetIDForEmail gives for
            // that address, and differ from the ID of another address.
            var bob = _drive.InsertPermission(strID, GoogleDrive.GoogleDriveRole.Reader, GoogleDrive.GoogleAccountType.User, "bob@example.com");
            Assert.Equal(_drive.GetIDForEmail("bob@example.com").ID, bob.ID);
            Assert.NotEqual(bob.ID, _drive.GetIDForEmail("ann@example.com").ID);
            // PatchPermission gets the role alone, while UpdatePermission gets role, type and
            // value together.
            _drive.PatchPermission(strID, bob.ID, new GoogleDrive.UserPermission { Role = GoogleDrive.GoogleDriveRole.Writer });
            Assert.Equal(GoogleDrive.GoogleDriveRole.Writer, _drive.GetPermission(strID, bob.ID).Role);
            _drive.UpdatePermission(strID, bob.ID, new GoogleDrive.UserPermission { Role = GoogleDrive.GoogleDriveRole.Reader, PermissionType = GoogleDrive.GoogleAccountType.User, Value = "bob@example.com" });
            Assert.Equal(GoogleDrive.GoogleDriveRole.Reader, _drive.ListPermission(strID).Single().Role);
            _drive.DeletePermission(strID, bob.ID);
            // After deletion the list is empty and reading the permission fails.
            Assert.Empty(_drive.ListPermission(strID));
            Assert.Throws<CloudWebException>(() => _drive.GetPermission(strID, bob.ID));
        }

        [Fact]
        public void ChangesWatchCopyAndPatch()
        {
            var folder = _drive.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            var item = UploadText("c.txt", "data");
            // The copy target gives a new title and names the folder as its only parent.
            var target = new GoogleDrive.MetaDataBase { Title = "copy.txt", FileParents = new GoogleDrive.FileParentCollection { new GoogleDrive.FileParent { ID = folder.MetaData.ID } } };
            var copy = _drive.CopyFile(item.MetaData.ID, target, null);
            var stream = new MemoryStream();
            // The copy's content is read through its DownloadUrl.
            _drive.DownloadFile(copy.DownloadUrl, stream);
            Assert.Equal("data", Encoding.UTF8.GetString(stream.ToArray()));
            Assert.Equal(new[] { "copy.txt" }, StubServer.NamesAfterAFailedRead(_drive, folder));
            _drive.PatchFile(item.MetaData.ID, new GoogleDrive.MetaData { Title = "renamed.txt" });
            Assert.Equal(new[] { "dir", "renamed.txt" }, Names("root"));
            _drive.DeleteItem(copy.ID);
            var changes = _drive.GetChangeList("");
            // There is one change per write, in order: folder, upload, copy, patch of the
            // original, and deletion of the copy. The deletion comes last and is marked Deleted.
            Assert.Equal(new[] { folder.MetaData.ID, item.MetaData.ID, copy.ID, item.MetaData.ID, copy.ID }, changes.Select(x => x.FileID));
            Assert.True(changes.Last().Deleted);
            // WatchChanges must return as many changes as the change list.
            Assert.Equal(changes.Count, _drive.WatchChanges().Count);
            // The fourth change is the patch, so its file carries the new title.
            Assert.Equal("renamed.txt", _drive.GetChangeID(changes[3].ID).File.Title);
            // The reply to Watch names the channel that was opened and the ID of the watched file.
            var channel = _drive.Watch(item.MetaData.ID, "chan-1", "tok", "web_hook", "https://hook.example/notify", "3600");
            Assert.Equal("chan-1", channel.Id);
            Assert.Equal(item.MetaData.ID, channel.ResourceId);
        }
    }
}
