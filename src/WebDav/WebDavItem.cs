/*
 * Represents one file or folder on the WebDAV server and fills itself from one PROPFIND response
 * element. An item finds its place in the tree through its owning WebDavItemCollection, whose
 * Parent is either a WebDavRootFolder, supplying Root as the folder path, or a parent WebDavItem,
 * supplying its FullPath. FullPath holds the encoded server path, with a trailing '/' for folders,
 * and WebDav passes it to GET, DELETE and listing requests. A folder's children are fetched from
 * the owning account on the first read of Items and cached after that.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using QuariBex.Base;
using QuariBex.Common;
using System.Xml;

namespace QuariBex.WebDav
{
    /// <summary>
    /// An item representing a file or folder for a <see cref="WebDav"/> account.
    /// </summary>
    public class WebDavItem : CloudCredentialStorageItem<WebDavItem>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="WebDavItem"/> class.
        /// </summary>
        /// <param name="parent">The Parent of the item being created.</param>
        public WebDavItem(object parent) : base(parent) { }
        /// <summary>
        /// Gets the collection of file and folder items.
        /// If the items are not loaded yet, it automatically gets its collection of file and folder items from the parent WebDAV account.
        /// </summary>
        public WebDavItemCollection Items
        {
            get
            {
                //  Only valid when the item is a folder.
                if (ItemType.Folder != ItemType)
                {
                    throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");
                }

                // Children are fetched only while base.Items is still null: the first read sends a
                // listing for FullPath, and later reads return the cached list without contacting
                // the server.
                if (null == base.Items)
                {
                    // CloudBase is cast to WebDav, so the item must belong to a WebDav account.
                    // The listing comes back in a separate collection whose items are copied
                    // across; a failed listing leaves base.Items unset, to be fetched again.
                    CloudStorageItemCollection<WebDavItem> list = ((WebDav)CloudBase).GetList(FullPath);

                    //  Get the list of file and folder items from the parent WebDAV account.
                    base.Items = new WebDavItemCollection();

                    // Setting the collection's Parent to this item afterwards makes each child's
                    // Folder return this item's FullPath.
                    base.Items.AddRange(list);

                    //  Set the child items Parent value to this.
                    base.Items.Parent = this;
                }

                return (WebDavItemCollection)base.Items;
            }
        }

        #region implemented abstract members of CloudStorageItem


        /// <summary>
        /// Set from the raw href when loaded, and rebuilt from Folder and Name by UpdateFullPath.
        /// </summary>
        public override string FullPath { get; set; }

        public override string Folder
        {
            get
            {
                // Folder has no stored value; it walks up through the owning collection. At top
                // level that collection's Parent is a WebDavRootFolder and its Root, such as "/",
                // is returned. Deeper down it is the parent item's FullPath, such as "/docs/". A
                // Parent that is not a WebDavItemCollection fails the cast.
                if ( ((WebDavItemCollection)Parent).Parent is WebDavRootFolder )
                {
                    return ((WebDavRootFolder)((WebDavItemCollection)Parent).Parent).Root;
                }
                else
                {
                    return ((WebDavItem)((WebDavItemCollection)Parent).Parent).FullPath;
                }
            }
        }

        #endregion

        protected override object ItemsObject
        {
            get
            {
                // Reading ItemsObject goes through Items, so it triggers the lazy load and throws
                // NotSupportedException for a file.
                return Items;
            }
        }

        /// <summary>
        /// Loads the file or folder items properties from a XML node.
        /// </summary>
        /// <param name="xmlNode">The XML node containing the file or folder item data.</param>
        public void LoadFromXmlNode(XmlNode xmlNode)
        {
            // Walks the children of the response element. href supplies the name and path, and
            // each prop inside each propstat supplies dates, size and type; elements such as
            // displayname, getetag or status are ignored. Matching uses LocalName, so replies
            // prefixed with either D: or d: are both read.
            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                switch (xmlNode.ChildNodes[i].LocalName)
                {
                    case "href":
                        {
                            // Name is the decoded last path segment. For example,
                            // "/development/_workspace/peldetra.git/" loses its trailing slash,
                            // and Path.GetFileName then yields "peldetra.git". FullPath keeps the
                            // href exactly as sent, still encoded.
                            Name = CloudBase.UrlDecode3986(Path.GetFileName(CloudBase.RemoveLastSlash(xmlNode.ChildNodes[i].InnerText)));
                            FullPath = xmlNode.ChildNodes[i].InnerText;
                            break;
                        }
                    case "propstat":
                        {
                            for (int s = 0; s < xmlNode.ChildNodes[i].ChildNodes.Count; s++)
                            {
                                switch (xmlNode.ChildNodes[i].ChildNodes[s].LocalName)
                                {
                                    case "prop":
                                        {
                                            for (int t = 0; t < xmlNode.ChildNodes[i].ChildNodes[s].ChildNodes.Count; t++)
                                            {
                                                XmlNode xmlNodeProp = xmlNode.ChildNodes[i].ChildNodes[s].ChildNodes[t];

                                                switch (xmlNodeProp.LocalName)
                                                {
                                                    case "creationdate":
                                                        {
                                                            CreationDateTime = ParseDateTime(xmlNodeProp.InnerText);

                                                            break;
                                                        }
                                                    case "getlastmodified":
                                                        {
                                                            LastModifiedDateTime = ParseDateTime(xmlNodeProp.InnerText);

                                                            break;
                                                        }
                                                    case "getcontentlength":
                                                        {
                                                            // An empty getcontentlength gives 0; non-numeric
                                                            // text makes Convert.ToInt64 throw FormatException,
                                                            // which ends the load.
                                                            Size = xmlNodeProp.InnerText.Length > 0 ? Convert.ToInt64(xmlNodeProp.InnerText) : 0;

                                                            break;
                                                        }
                                                    case "resourcetype":
                                                        {
                                                            // A resourcetype with any child element marks a
                                                            // folder, and an empty one marks a file. When the
                                                            // element is absent, ItemType keeps its previous
                                                            // value.
                                                            ItemType = xmlNodeProp.HasChildNodes ? ItemType.Folder
                                                                                        : ItemType.File;

                                                            break;
                                                        }
                                                }
                                            }

                                            break;
                                        }
                                }
                            }

                            break;
                        }
                }
            }

            //  Handle any null values.
            CreationDateTime = CreationDateTime ?? DateTime.Now;
            // Dates missing from the reply fall back to the current time and a missing size to 0,
            // so these properties are never null after loading.
            LastModifiedDateTime = LastModifiedDateTime ?? DateTime.Now;
            Size = Size ?? 0;

            //  Make sure the FullPath has a ending slash if its a folder.
            if (ItemType.Folder == ItemType && false == FullPath.EndsWith("/"))
            {
                // Guarantees the folder's trailing slash so child URLs can be built by appending a
                // name. For example, href "/a/b" with a non-empty resourcetype becomes "/a/b/".
                FullPath += "/";
            }
        }
        /// <summary>
        /// Initializes this file or folder item with defaults.
        /// </summary>
        /// <param name="fIsFolder">A boolean value indicating if the file or folder item should be considered a folder.</param>
        /// <param name="dateTimeCreated">The date and time the file or folder item was created.</param>
        /// <param name="dateTimeLastModified">The date and time the file or folder item was last modified.</param>
        public void InitWithDefaults(bool fIsFolder, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            // Called after upload, update and folder creation. Null dates become the current time,
            // and FullPath is rebuilt from Folder and Name, so the item must already sit in a
            // collection that has a Parent.
            ItemType = fIsFolder ? ItemType.Folder : ItemType.File;
            CreationDateTime = dateTimeCreated ?? DateTime.Now;
            LastModifiedDateTime = dateTimeLastModified ?? DateTime.Now;

            UpdateFullPath();
        }
        /// <summary>
        /// Updates the full file path.
        /// </summary>
        public void UpdateFullPath()
        {
            //  Reset FullPath
            if (ItemType.Folder == ItemType)
            {
                // Folders get a trailing '/': Folder "/docs/" and Name "new" give "/docs/new/",
                // while a file named "a.txt" gives "/docs/a.txt".
                FullPath = Folder + CloudBase.UrlEncode3986(Name) + "/";
            }
            else
            {
                FullPath = Folder + CloudBase.UrlEncode3986(Name);
            }
        }
        /// <summary>
        /// Parses a date and time string into a date time value.
        /// </summary>
        /// <param name="strDateTime">A date and time string containing the date and time.</param>
        /// <returns>Returns a DateTime value indicating the parsed date and time.</returns>
        protected DateTime ParseDateTime(String strDateTime)
        {
            DateTime dtConverted = new DateTime();

            try
            {
                // Tries ISO 8601 first, the form of a creationdate such as "2011-07-12T01:53:35Z".
                // It then tries the standard HTTP date form of getlastmodified, such as "Fri, 22
                // Jul 2011 23:49:47 GMT". If both throw, the current time is used, so an
                // unreadable date never stops a listing.
                dtConverted = DateTimeHelpers.Iso8601ToDateTime(strDateTime);
            }
            catch
            {
                try
                {
                    dtConverted = DateTimeHelpers.StandardToDateTime(strDateTime, null);
                }
                catch
                {
                    dtConverted = DateTime.Now;
                }
            }

            return dtConverted;
        }
    }
}
