// Short example: opens Dropbox against its stand-in in stubs/ (started by example/run.sh, which
// passes its port), then lists, uploads, downloads and deletes a file and prints what came back.
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Stubs;

namespace QuariBex.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            LocalWebRequestCreate.Register(int.Parse(args[0]), "api.dropbox.com", "content.dropboxapi.com", "www.dropbox.com");
            var dropbox = new Dropbox.Dropbox();
            dropbox.Authenticator.ClientID = "client-id";
            dropbox.Authenticator.ClientSecret = "client-secret";
            dropbox.Authenticator.OAuthPanel = new RedirectPanel();
            dropbox.Open();
            Console.WriteLine("Signed in: " + dropbox.Active);

            var item = dropbox.RootFolders[0].Items.InsertFile("hello.txt", new MemoryStream(Encoding.UTF8.GetBytes("Hello, cloud")));
            item.Upload();
            Console.WriteLine("Listed: " + string.Join(", ", dropbox.GetList("/").Cast<Dropbox.DropboxItem>().Select(x => x.Name + " (" + x.Size + " bytes)")));

            var stream = new MemoryStream();
            item.Download(stream);
            Console.WriteLine("Downloaded: " + Encoding.UTF8.GetString(stream.ToArray()));

            item.Delete();
            Console.WriteLine("Left after delete: " + dropbox.GetList("/").Count());
            dropbox.Close();
        }
    }
}
