/*
 * Holds the items of one folder listing and builds them from the multistatus XML returned by a
 * PROPFIND. LoadFromXmlData replaces the contents: it clears the collection and parses the string.
 * It then creates one WebDavItem per response element, with this collection as its parent, and
 * lets each item read its own element. The Parent of the collection, set by the folder or root
 * that owns it, is what lets each item work out its Folder path. The supported actions cover
 * adding, removing and updating both files and folders.
 */
using System;
using System.Security.Cryptography;
using QuariBex.Base;
using QuariBex.Common;
using System.Xml;

namespace QuariBex.WebDav
{
    /// <summary>
    /// Collection of <see cref="WebDavItem"/>.
    /// </summary>
    public class WebDavItemCollection : CloudStorageItemCollection<WebDavItem>
    {
        public WebDavItemCollection()
        {
            // No copy or move flags are set, matching WebDav.Copy and WebDav.Move, which throw
            // NotSupportedException.
            SupportedItemActions = SupportedItemActions.AddFolder |
								   SupportedItemActions.RemoveFolder |
								   SupportedItemActions.UpdateFolder |
                                   SupportedItemActions.AddFile |
								   SupportedItemActions.RemoveFile |
								   SupportedItemActions.UpdateFile;
        }
        /// <summary>
        /// Gets an empty file or folder item object.
        /// </summary>
        /// <param name="strName">The name of the file or folder item.</param>
        /// <returns>Returns an empty <see cref="WebDavItem"/> object with the specified name.</returns>
        public override WebDavItem GetNew(string strName)
        {
            // The new item's parent is this collection, so Folder and UpdateFullPath resolve
            // against this collection's Parent. The item has a name only; its type, dates and path
            // are set when it is uploaded or created.
            return new WebDavItem(this) { Name = strName };
        }
        /// <summary>
        /// Loads the file and folder items from a XML string.
        /// Used by <see cref="QuariBex.Base.CloudStorageCollectionBase.Refresh"/> after the current file and folder items have been retrieved.
        /// </summary>
        /// <param name="strXmlData">The XML string containing the file and folder items.</param>
        //  Depth: 1
        /// <example>
        /// <code>
        /// <![CDATA[
        /// <?xml version="1.0" encoding="utf-8"?>
        /// <D:multistatus xmlns:D="DAV:">
        ///   <D:response>
        ///     <D:href>/development/_workspace/peldetra.git/</D:href>
        ///     <D:propstat>
        ///       <D:status>HTTP/1.1 200 OK</D:status>
        ///       <D:prop>
        ///         <D:displayname>peldetra.git</D:displayname>
        ///         <D:getlastmodified>Fri, 22 Jul 2011 23:50:53 GMT</D:getlastmodified>
        ///       </D:prop>
        ///     </D:propstat>
        ///   </D:response>
        ///   <D:response>
        ///     <D:href>/development/_workspace/peldetra.git/description</D:href>
        ///     <D:propstat>
        ///       <D:status>HTTP/1.1 200 OK</D:status>
        ///       <D:prop>
        ///         <D:displayname>description</D:displayname>
        ///         <D:getcontentlength>73</D:getcontentlength>
        ///         <D:getlastmodified>Fri, 22 Jul 2011 23:49:47 GMT</D:getlastmodified>
        ///         <D:lockdiscovery/>
        ///       </D:prop>
        ///     </D:propstat>
        ///   </D:response>
        ///   <D:response>
        ///     <D:href>/development/_workspace/peldetra.git/objects/</D:href>
        ///     <D:propstat>
        ///       <D:status>HTTP/1.1 200 OK</D:status>
        ///       <D:prop>
        ///         <D:displayname>objects</D:displayname>
        ///         <D:getlastmodified>Fri, 22 Jul 2011 23:50:53 GMT</D:getlastmodified>
        ///       </D:prop>
        ///     </D:propstat>
        ///   </D:response>
        ///   <D:response>
        ///     <D:href>/development/_workspace/peldetra.git/packed-refs</D:href>
        ///     <D:propstat>
        ///       <D:status>HTTP/1.1 200 OK</D:status>
        ///       <D:prop>
        ///         <D:displayname>packed-refs</D:displayname>
        ///         <D:getcontentlength>242</D:getcontentlength>
        ///         <D:getlastmodified>Fri, 22 Jul 2011 23:49:47 GMT</D:getlastmodified>
        ///         <D:lockdiscovery/>
        ///       </D:prop>
        ///     </D:propstat>
        ///   </D:response>
        ///   <D:response>
        ///     <D:href>/development/_workspace/peldetra.git/refs/</D:href>
        ///     <D:propstat>
        ///       <D:status>HTTP/1.1 200 OK</D:status>
        ///       <D:prop>
        ///         <D:displayname>refs</D:displayname>
        ///         <D:getlastmodified>Fri, 22 Jul 2011 23:50:53 GMT</D:getlastmodified>
        ///       </D:prop>
        ///     </D:propstat>
        ///   </D:response>
        /// </D:multistatus>
        /// ]]>
        /// </code>
        /// </example>
        //  Depth: 1
        /// <example>
        /// <code>
        /// <![CDATA[
        /// <?xml version="1.0" encoding="utf-8"?>
        /// <d:multistatus xmlns:d="DAV:">
        ///   <d:response>
        ///     <d:href>/</d:href>
        ///     <d:propstat>
        ///       <d:prop>
        ///         <d:creationdate>2011-07-12T01:53:35Z</d:creationdate>
        ///         <d:supportedlock>
        ///           <d:lockentry>
        ///             <d:lockscope><d:exclusive/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///           <d:lockentry>
        ///             <d:lockscope><d:shared/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///         </d:supportedlock>
        ///         <d:lockdiscovery/>
        ///         <d:ishidden>0</d:ishidden>
        ///       </d:prop>
        ///       <d:status>HTTP/1.1 200 OK</d:status>
        ///     </d:propstat>
        ///   </d:response>
        ///   <d:response>
        ///     <d:href>/.bash_logout</d:href>
        ///     <d:propstat>
        ///       <d:prop>
        ///         <d:getcontentlength>544</d:getcontentlength>
        ///         <d:displayname>.bash_logout</d:displayname>
        ///         <d:supportedlock>
        ///           <d:lockentry>
        ///             <d:lockscope><d:exclusive/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///           <d:lockentry>
        ///             <d:lockscope><d:shared/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///         </d:supportedlock>
        ///         <d:getlastmodified>Wed, 19 Feb 2003 02:30:04 GMT</d:getlastmodified>
        ///         <d:getetag>"30-252013255"</d:getetag>
        ///         <d:lockdiscovery/>
        ///         <d:getcontenttype>application/octet-stream</d:getcontenttype>
        ///         <d:ishidden>0</d:ishidden>
        ///       </d:prop>
        ///       <d:status>HTTP/1.1 200 OK</d:status>
        ///     </d:propstat>
        ///   </d:response>
        ///   <d:response>
        ///     <d:href>/.bashrc</d:href>
        ///     <d:propstat>
        ///       <d:prop>
        ///         <d:getcontentlength>244</d:getcontentlength>
        ///         <d:displayname>.bashrc</d:displayname>
        ///         <d:supportedlock>
        ///           <d:lockentry>
        ///             <d:lockscope><d:exclusive/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///           <d:lockentry>
        ///             <d:lockscope><d:shared/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///         </d:supportedlock>
        ///         <d:getlastmodified>Wed, 19 Feb 2003 02:30:04 GMT</d:getlastmodified>
        ///         <d:getetag>"f4-650183916"</d:getetag>
        ///         <d:lockdiscovery/>
        ///         <d:getcontenttype>application/octet-stream</d:getcontenttype>
        ///         <d:ishidden>0</d:ishidden>
        ///       </d:prop>
        ///       <d:status>HTTP/1.1 200 OK</d:status>
        ///     </d:propstat>
        ///   </d:response>
        ///   <d:response>
        ///     <d:href>/.cshrc</d:href>
        ///     <d:propstat>
        ///       <d:prop>
        ///         <d:getcontentlength>140</d:getcontentlength>
        ///         <d:displayname>.cshrc</d:displayname>
        ///         <d:supportedlock>
        ///           <d:lockentry>
        ///             <d:lockscope><d:exclusive/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///           <d:lockentry>
        ///             <d:lockscope><d:shared/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///         </d:supportedlock>
        ///         <d:getlastmodified>Wed, 19 Feb 2003 02:30:04 GMT</d:getlastmodified>
        ///         <d:getetag>"8c-1552222844"</d:getetag>
        ///         <d:lockdiscovery/>
        ///         <d:getcontenttype>application/octet-stream</d:getcontenttype>
        ///         <d:ishidden>0</d:ishidden>
        ///       </d:prop>
        ///       <d:status>HTTP/1.1 200 OK</d:status>
        ///     </d:propstat>
        ///   </d:response>
        ///   <d:response>
        ///     <d:href>/.cvsrc</d:href>
        ///     <d:propstat>
        ///       <d:prop>
        ///         <d:getcontentlength>9</d:getcontentlength>
        ///         <d:displayname>.cvsrc</d:displayname>
        ///         <d:supportedlock>
        ///           <d:lockentry>
        ///             <d:lockscope><d:exclusive/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///           <d:lockentry>
        ///             <d:lockscope><d:shared/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///         </d:supportedlock>
        ///         <d:getlastmodified>Wed, 19 Feb 2003 02:30:04 GMT</d:getlastmodified>
        ///         <d:getetag>"9-1846106276"</d:getetag>
        ///         <d:lockdiscovery/>
        ///         <d:getcontenttype>application/octet-stream</d:getcontenttype>
        ///         <d:ishidden>0</d:ishidden>
        ///       </d:prop>
        ///       <d:status>HTTP/1.1 200 OK</d:status>
        ///     </d:propstat>
        ///   </d:response>
        ///   <d:response>
        ///     <d:href>/.forward</d:href>
        ///     <d:propstat>
        ///       <d:prop>
        ///         <d:getcontentlength>5</d:getcontentlength>
        ///         <d:displayname>.forward</d:displayname>
        ///         <d:supportedlock>
        ///           <d:lockentry>
        ///             <d:lockscope><d:exclusive/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///           <d:lockentry>
        ///             <d:lockscope><d:shared/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///         </d:supportedlock>
        ///         <d:getlastmodified>Wed, 19 Feb 2003 02:30:04 GMT</d:getlastmodified>
        ///         <d:getetag>"5-1557130851"</d:getetag>
        ///         <d:lockdiscovery/>
        ///         <d:getcontenttype>application/octet-stream</d:getcontenttype>
        ///         <d:ishidden>0</d:ishidden>
        ///       </d:prop>
        ///       <d:status>HTTP/1.1 200 OK</d:status>
        ///     </d:propstat>
        ///   </d:response>
        ///   <d:response>
        ///     <d:href>/.login</d:href>
        ///     <d:propstat>
        ///       <d:prop>
        ///         <d:getcontentlength>293</d:getcontentlength>
        ///         <d:displayname>.login</d:displayname>
        ///         <d:supportedlock>
        ///           <d:lockentry>
        ///             <d:lockscope><d:exclusive/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///           <d:lockentry>
        ///             <d:lockscope><d:shared/></d:lockscope>
        ///             <d:locktype><d:write/></d:locktype>
        ///           </d:lockentry>
        ///         </d:supportedlock>
        ///         <d:getlastmodified>Wed, 19 Feb 2003 02:30:04 GMT</d:getlastmodified>
        ///         <d:getetag>"125-3894531026"</d:getetag>
        ///         <d:lockdiscovery/>
        ///         <d:getcontenttype>application/octet-stream</d:getcontenttype>
        ///         <d:ishidden>0</d:ishidden>
        ///       </d:prop>
        ///       <d:status>HTTP/1.1 200 OK</d:status>
        ///     </d:propstat>
        ///   </d:response>
        /// ]]>
        /// </code>
        /// </example>
        //  Model for a file:
        /*
         * <D:multistatus xmlns:D="DAV:">
         *   <D:response>...</D:response>
         *   <D:response>
         *     <D:href>/development/_workspace/peldetra.git/description</D:href>
         *     <D:propstat>
         *       <D:status>HTTP/1.1 200 OK</D:status>
         *       <D:prop>
         *         <D:displayname>description</D:displayname>
         *         <D:getcontentlength>73</D:getcontentlength>
         *         <D:getlastmodified>Fri, 22 Jul 2011 23:49:47 GMT</D:getlastmodified>
         *         <D:lockdiscovery></D:lockdiscovery>
         *       </D:prop>
         *     </D:propstat>
         *   </D:response>
         *   <D:response>...</D:response>
         * </D:multistatus>
         */
        //  Model for a folder:
        /*
         * <D:multistatus xmlns:D="DAV:">
         *   <D:response>...</D:response>
         *   <D:response>
         *     <D:href>/development/_workspace/peldetra.git/</D:href>
         *     <D:propstat>
         *       <D:status>HTTP/1.1 200 OK</D:status>
         *       <D:prop>
         *         <D:displayname>peldetra.git</D:displayname>
         *         <D:getlastmodified>Fri, 22 Jul 2011 23:50:53 GMT</D:getlastmodified>
         *       </D:prop>
         *     </D:propstat>
         *   </D:response>
         *   <D:response>...</D:response>
         * </D:multistatus>
         */
        public void LoadFromXmlData(String strXmlData)
        {
            //  Clear the file and folder items.
            Clear();

            //  Load the XML data into a document.
            XmlDocument xmlDocument = new XmlDocument();

            // LoadXml throws XmlException on an empty or malformed reply. The collection is
            // already cleared at that point, and LoadedFromServer is not set.
            xmlDocument.LoadXml(strXmlData);

            //  Load the XML in the document
            for (int i = 1; i < xmlDocument.DocumentElement.ChildNodes.Count; i++)
            {
                // The loop starts at index 1, so the first child of the multistatus element never
                // becomes an item. In both sample replies that first response describes the
                // requested collection itself, so only its members are loaded. Children other than
                // response elements are skipped.
                switch (xmlDocument.DocumentElement.ChildNodes[i].LocalName)
                {
                    case "response":
                        {
                            // Each item gets this collection as its parent before it loads, so its
                            // Folder resolves as soon as it is added.
                            WebDavItem item = new WebDavItem(this);

                            // LoadFromXmlNode fills name, path, dates, size and type, and supplies
                            // defaults for missing dates and size.
                            item.LoadFromXmlNode(xmlDocument.DocumentElement.ChildNodes[i]);

                            Add(item);

                            break;
                        }
                }
            }


            //  Set the LoadedFromServer property to true meaning the file and folder items were retrieved.
            LoadedFromServer = true;
        }
    }
}
