/*
 * Runs the Dropbox drive against a local StubServer for the Dropbox hosts, with a new server and
 * sign-in for each fact. Unlike the ID-based drives, items are addressed by path, with "/" as the
 * root. Besides file operations, the facts cover encrypted saved tokens, sync of the root list,
 * and the BeforeHttpRequest hook, which can answer a request itself. They also cover the WinForms
 * sign-in panel, whose browser is driven by raising its Navigated event with the callback address.
 */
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
            // The entries of GetList are cast to DropboxItem to read their names.
            Assert.Contains("a.txt", _dropbox.GetList("/").Cast<Dropbox.DropboxItem>().Select(x => x.Name));
            Assert.Equal("hello", CloudText.Download(item));
            item.Update(new MemoryStream(Encoding.UTF8.GetBytes("changed")));
            Assert.Equal("changed", CloudText.Download(item));
            item.Delete();
            Assert.Empty(_dropbox.GetList("/"));
        }

        private string[] Names(string strPath)
        {
            // Sorting keeps the asserts independent of the order the server lists items in.
            return _dropbox.GetList(strPath).Cast<Dropbox.DropboxItem>().Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void FoldersRenameMoveCopy()
        {
            var items = _dropbox.RootFolders[0].Items;
            var folder = items.InsertDirectory("dir");
            folder.Upload();
            var item = UploadText("b.txt", "data");
            // Dropbox copy and move take a full target path that includes the new name.
            item.Copy("/dir/c.txt");
            item.Rename("d.txt");
            Assert.Equal(new[] { "d.txt", "dir" }, Names("/"));
            // The destination path keeps the name d.txt, so the folder then holds both the copy
            // and the moved file.
            item.Move("/dir/d.txt");
            Assert.Equal(new[] { "c.txt", "d.txt" }, Names("/dir"));
            // Listing through the folder object must agree with the listing by path.
            Assert.Equal(new[] { "c.txt", "d.txt" }, StubServer.NamesAfterAFailedRead(_dropbox, folder));
            // Deleting the folder while it still holds two files is enough to leave the root
            // empty.
            folder.Delete();
            Assert.Empty(Names("/"));
        }

        [Fact]
        public void FolderItemCreatesAndRemovesNamedSubfoldersAndKeepsItsDerivedPath()
        {
            var folder = _dropbox.RootFolders[0].Items.InsertDirectory("top");
            folder.Upload();
            // CreateFolder and RemoveFolder take a name relative to the folder, here giving
            // /top/sub.
            folder.CreateFolder("sub");
            Assert.Equal(new[] { "sub" }, Names("/top"));
            folder.RemoveFolder("sub");
            Assert.Empty(Names("/top"));
            Assert.Equal(new[] { "top" }, Names("/"));
            // FullPath and Folder both follow from the item's place, so setting either throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => folder.FullPath = "/elsewhere");
            Assert.Throws<NotSupportedException>(() => folder.Folder = "/elsewhere");
        }

        [Fact]
        public void SavingAfterTheCachedContentWasSentDownloadsItAgain()
        {
            // A fresh temporary directory keeps the saved files apart from other runs, and it is
            // deleted at the end.
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strDir);
            var item = UploadText("k.txt", "one");
            // SaveToPath writes the file under its own name, k.txt, into the directory.
            item.SaveToPath(strDir);
            Assert.Equal("one", File.ReadAllText(Path.Combine(strDir, "k.txt")));
            // Download to a path also returns a stream over the written content.
            Assert.Equal("one", new StreamReader(item.Download(Path.Combine(strDir, "l.txt"))).ReadToEnd());
            // Update without a stream sends the cached content. The save that follows must fetch
            // the content again and still write "one".
            item.Update();
            item.SaveToPath(strDir);
            Assert.Equal("one", File.ReadAllText(Path.Combine(strDir, "k.txt")));
            Directory.Delete(strDir, true);
        }

        [Fact]
        public void ShareAndStorageInfo()
        {
            var item = UploadText("e.txt", "12345");
            Assert.StartsWith("https://", item.GetShare().Link);
            StorageInfo info = _dropbox.GetStorageInfo();
            // Used is the five bytes of "12345". UserID is compared with the name the server gives
            // the account.
            Assert.Equal(5, info.Used);
            Assert.Equal(info.Total - 5, info.Remaining);
            Assert.Equal("Stub User", info.UserID);
        }

        [Fact]
        public void SavedTokensOpenWithoutSignIn()
        {
            // With an encryption key set, the saved token string must not contain the access token
            // in plain text.
            _dropbox.Authenticator.EncryptionKey = "key";
            string strTokens = _dropbox.Authenticator.GetTokens();
            Assert.DoesNotContain(_dropbox.Authenticator.GetValues("access_token"), strTokens);
            // A second drive with the same key reads the saved tokens and opens without any
            // sign-in panel.
            var second = new Dropbox.Dropbox();
            second.Authenticator.EncryptionKey = "key";
            second.Authenticator.SetTokens(strTokens);
            second.Open();
            Assert.True(second.Active);
        }

        [Fact]
        public void MissingItemRaisesTheServiceError()
        {
            // Deleting an unknown path fails with the service error, whose message holds Conflict.
            var error = Assert.Throws<CloudWebException>(() => _dropbox.DeleteItem("/missing.txt"));
            Assert.Contains("Conflict", error.Message);
        }

        [Fact]
        public void RootListSyncsDeletesAndRefreshes()
        {
            UploadText("s1.txt", "1");
            UploadText("s2.txt", "2");
            var items = _dropbox.RootFolders[0].Items;
            // Refresh reloads the root list so that it holds both uploads.
            items.Refresh();
            Assert.Equal(2, _dropbox.RootFolders[0].Items.Count);
            // The deletion from the local list reaches the server through SyncToServer on the root
            // folders, after which only s1.txt is left.
            items.DeleteItem("s2.txt");
            ((ISynchronizable)_dropbox.RootFolders).SyncToServer();
            Assert.Equal(new[] { "s1.txt" }, Names("/"));
        }

        [Fact]
        public void RefusedTokensTestAsInvalid()
        {
            var second = new Dropbox.Dropbox();
            // An access token the server refuses, with no refresh token beside it, makes
            // TestTokens report InvalidTokensOrExpired.
            second.Authenticator.SetTokens("access_token=bogus");
            Assert.Equal(TokensValidation.InvalidTokensOrExpired, second.TestTokens());
        }

        [Fact]
        public void BeforeHttpRequestSeesEachRequestAndAHandledOneIsNotSent()
        {
            var urls = new System.Collections.Generic.List<string>();
            bool fAnswer = false;
            // The handler records every request. While fAnswer is set, it also marks the request
            // handled and supplies "{}" as the reply body.
            _dropbox.BeforeHttpRequest += (object sender, HttpRequestContext context, ref bool fHandled) =>
            {
                urls.Add(context.Method + " " + context.Url);
                // fHandled takes the value of fAnswer, and the body runs only when that value is
                // true.
                if (fHandled = fAnswer)
                    ((CloudStringStream)context.ResponseStream).StringData = "{}";
            };
            UploadText("h.txt", "x");
            Assert.Contains(urls, x => x.StartsWith("POST ") && x.Contains("/files/upload"));
            fAnswer = true;
            // This delete is answered by the handler, so h.txt must still be listed by the server
            // afterwards.
            _dropbox.DeleteItem("/h.txt");
            // fAnswer is reset before the listing so that the listing goes to the server.
            fAnswer = false;
            Assert.Equal(new[] { "h.txt" }, Names("/"));
        }

        [Fact]
        public void ModelessWinformsPanelSignsInWhenTheBrowserReachesTheCallback()
        {
            var form = new Authentication.OAuthDefaultForm();
            var second = new Dropbox.Dropbox();
            // A modal form would block the test: it is closed at once, and the asserts then fail.
            form.Load += (sender, e) => { if (form.Modal) form.DialogResult = System.Windows.Forms.DialogResult.Cancel; };
            // With ShowModal off and a given form and browser, SignIn must show the form and
            // return, leaving the sign-in open until the browser reaches the callback.
            StubServer.SignIn(second, new Authentication.OAuthWinformsPanel { ShowModal = false, Form = form, Browser = form.WebBrowser });
            Assert.True(form.Visible);
            Assert.False(form.Modal);
            // Reaching the callback must finish the sign-in while the form is still open.
            ReachCallback(form.WebBrowser, second);
            Assert.True(second.Active);
        }

        /// <summary>
        /// Raises the browser's Navigated event with the callback address that the stand-in's
        /// sign-in page redirects the drive to.
        /// </summary>
        private static void ReachCallback(System.Windows.Forms.WebBrowser browser, Dropbox.Dropbox drive)
        {
            // The authorize address is followed one hop, with the drive's callback escaped into
            // redirect_uri. The Location that comes back is the callback address the browser would
            // reach.
            Uri callback = Stubs.RedirectPanel.Redirect(drive.Authenticator.AuthorizationUrl + "?redirect_uri=" + Uri.EscapeDataString(drive.Authenticator.CallbackUrl));
            // OnNavigated is not public, so reflection raises Navigated just as a real navigation
            // would.
            typeof(System.Windows.Forms.WebBrowser).GetMethod("OnNavigated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(browser, new object[] { new System.Windows.Forms.WebBrowserNavigatedEventArgs(callback) });
        }

        [Fact]
        public void APanelTemplateHandsEachCallbackOnlyToItsOwnRequest()
        {
            // One panel serves as the template for two drives. Each callback must reach only the
            // request that started it, so both drives end active.
            var template = new Authentication.OAuthWinformsPanel { Browser = new System.Windows.Forms.WebBrowser() };
            foreach (var drive in new[] { new Dropbox.Dropbox(), new Dropbox.Dropbox() })
            {
                StubServer.SignIn(drive, template);
                ReachCallback(template.Browser, drive);
                Assert.True(drive.Active);
            }
        }
    }
}
