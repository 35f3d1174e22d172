/*
 * Tests the SkyDrive provider against a stub server answering for apis.live.net, login.live.com
 * and api.onedrive.com, with a fresh server and signed-in provider per test. The top folder is
 * addressed as "me/skydrive" and items by ID. Uploads pass through one temporary local file that
 * is rewritten before each upload and deleted in Dispose. The tests cover file and folder jobs,
 * folder description updates, copy and move, large uploads and storage figures, account info and
 * permission flags, sharing, a refused file time, token refresh, errors, search and the user
 * picture.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    public class SkyDriveTests : IDisposable
    {
        private const string Root = "me/skydrive";
        private readonly StubServer _server = new StubServer("skydrive_stub.py", "apis.live.net", "login.live.com", "api.onedrive.com");
        private readonly SkyDrive.SkyDrive _drive = new SkyDrive.SkyDrive();
        /// <summary>
        /// One temp file per test instance is reused by every Upload call; each upload finishes
        /// before the next write overwrites it.
        /// </summary>
        private readonly string _localFile = Path.GetTempFileName();

        public SkyDriveTests()
        {
            StubServer.SignIn(_drive);
        }

        public void Dispose()
        {
            _server.Dispose();
            File.Delete(_localFile);
        }

        /// <summary>
        /// SkyDrive uploads read the item's local file, so the data goes through one.
        /// </summary>
        private SkyDrive.SkyDriveItem Upload(string strName, byte[] data)
        {
            File.WriteAllBytes(_localFile, data);
            var item = _drive.RootFolders[0].Items.InsertFile(strName, _localFile);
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
            var item = Upload("a.txt", Encoding.UTF8.GetBytes("hello"));
            Assert.Equal(new[] { "a.txt" }, Names(Root));
            Assert.Equal("hello", CloudText.Download(item));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            Assert.Equal("changed", CloudText.Download(item));
            // Replacing the contents must not add a second entry beside the original.
            Assert.Equal(new[] { "a.txt" }, Names(Root));
            item.Delete();
            Assert.Empty(Names(Root));
        }

        [Fact]
        public void FoldersRenameCopyAndMove()
        {
            var folder = _drive.RootFolders[0].Items.InsertDirectory("dir");
            folder.Upload();
            // The description reaches the server only through Update, and the listing then has to
            // show it.
            folder.Description = "papers";
            folder.Update();
            Assert.Equal("papers", _drive.GetList(Root)["dir"].Description);
            var item = Upload("b.txt", Encoding.UTF8.GetBytes("data"));
            item.Rename("c.txt");
            Assert.Equal(new[] { "c.txt", "dir" }, Names(Root));
            item.Copy(folder.MetaData.ID);
            Assert.Equal(new[] { "c.txt" }, Names(folder.MetaData.ID));
            item.Move(folder.MetaData.ID);
            Assert.Equal(new[] { "dir" }, Names(Root));
            // The folder holds both the copy and the moved original, two items named c.txt, and
            // the read after a forced failure must list both.
            Assert.Equal(new[] { "c.txt", "c.txt" }, StubServer.NamesAfterAFailedRead(_drive, folder));
            folder.Delete();
            Assert.Empty(Names(Root));
        }

        [Fact]
        public void LargeUploadGoesInChunksAndStorageInfoCountsIt()
        {
            var data = Enumerable.Range(0, 1024 * 1024 * 2 + 5).Select(x => (byte)x).ToArray();
            var item = Upload("big.bin", data);
            Assert.Equal((long?)data.Length, item.Size);
            var stream = new MemoryStream();
            item.Download(stream);
            Assert.Equal(data, stream.ToArray());
            var info = _drive.GetStorageInfo();
            Assert.Equal(data.Length, info.Used);
            Assert.Equal(10000000 - data.Length, info.Remaining);
            // Storage info also carries the name that the stub reports as UserID.
            Assert.Equal("Stub User", info.UserID);
        }

        [Fact]
        public void AccountInfoReadsEmailsAndAddressesAndPermissionsAreSingleFlags()
        {
            var user = _drive.GetAccountInfo();
            Assert.Equal("stub@example.com", user.Emails.Preferred);
            Assert.Equal("stub@example.com", user.Emails.Account);
            Assert.Equal("Springfield", user.Addresses.Personal.City);
            // The JSON key "wl.skydrive_update" with value 1 maps to the OneDriveUpdate flag
            // alone; the HasFlag check shows it does not also set OneDrive.
            var granted = JsonComponentUtil.LoadFromJson<SkyDrive.PermissionObject>("{\"wl.skydrive_update\":1}").Permission;
            Assert.Equal(SkyDrive.Permission.OneDriveUpdate, granted);
            Assert.False(granted.HasFlag(SkyDrive.Permission.OneDrive));
        }

        [Fact]
        public void ShareGivesTheReadLinkAndFileTimeIsRefused()
        {
            var item = Upload("d.txt", Encoding.UTF8.GetBytes("12345"));
            Assert.Contains(item.MetaData.ID, item.GetShare().Link);
            // SkyDrive refuses to set file times and throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => item.SetFileTime(null, DateTime.UtcNow));
        }

        [Fact]
        public void RefusedAccessTokenIsRefreshedAndTheCallRepeated()
        {
            string strOld = _drive.Authenticator.GetValues("access_token");
            // The refused token goes straight into Authenticator.Values; listing must still
            // succeed, and the stored token must then differ from both the planted one and the
            // original.
            _drive.Authenticator.Values["access_token"] = "expired";
            Assert.Empty(Names(Root));
            Assert.NotEqual("expired", _drive.Authenticator.GetValues("access_token"));
            Assert.NotEqual(strOld, _drive.Authenticator.GetValues("access_token"));
        }

        [Fact]
        public void MissingItemReachesTheCallerAsCloudWebException()
        {
            var error = Assert.Throws<CloudWebException>(() => _drive.GetList("folder.none"));
            Assert.Contains("could not be found", error.Message);
        }

        [Fact]
        public void SearchAndUserPicture()
        {
            Upload("report.txt", new byte[] { 1 });
            Upload("other.txt", new byte[] { 2 });
            // Of the two uploads, only report.txt matches the query.
            Assert.Equal(new[] { "report.txt" }, _drive.Search("report").Select(x => x.Name).ToArray());
            var picture = new MemoryStream();
            _drive.GetUserPicture(picture, "me", SkyDrive.UserPhotoSize.Small);
            // The picture bytes must decode as an image, and the small size is expected to be 16
            // pixels wide.
            using (var image = new System.Drawing.Bitmap(picture))
                Assert.Equal(16, image.Width);
        }
    }
}
