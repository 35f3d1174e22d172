using System.Web;

namespace QuariBex.Common
{
    public static class MimeType
    {
        /// <summary>
        /// The MIME type registered for a file extension such as ".txt", or strDefault when the
        /// extension is unknown.
        /// </summary>
        public static string GetMimeType(string strExtension, string strDefault = "application/octet-stream")
        {
            string strMimeType = MimeMapping.GetMimeMapping("file" + strExtension);
            return strMimeType == "application/octet-stream" ? strDefault : strMimeType;
        }
    }
}
