/*
 * WebDAV file or folder entry that fills itself from one response element of a PROPFIND result.
 * Its FullPath serves as the server path for every request about it. The parent is a
 * WebDavItemCollection, whose own parent is either a WebDavRootFolder or a folder item. Folder and
 * UpdateFullPath walk that chain to derive paths. Children are fetched lazily the first time Items
 * is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.WebDav
{
    public class WebDavItem : CloudCredentialStorageItem<WebDavItem>
    {
        public WebDavItem(object parent)
            : base(parent)
        {
        }

        #region public properties

        /// <summary>
        /// Reading Items on a file throws NotSupportedException.
        /// </summary>
        public WebDavItemCollection Items
        {
            get
            {
                if (ItemType != ItemType.Folder)
                {
                    throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");
                }

                // The first read lists this folder from the server, and later reads return the
                // cached collection. Remote changes therefore stay hidden until base.Items is
                // reset.
                if (base.Items == null)
                {
                    CloudStorageItemCollection<WebDavItem> itemCollection = ((WebDav)CloudBase).GetList(FullPath);
                    base.Items = new WebDavItemCollection();
                    base.Items.AddRange(itemCollection);
                    base.Items.Parent = this;
                }

                return (WebDavItemCollection)base.Items;
            }
        }

        /// <summary>
        /// Plain auto-property. It holds either the href text sent by the server or the path
        /// UpdateFullPath built, and folder paths end in "/".
        /// </summary>
        public override string FullPath
        {
            get;
            set;
        }

        /// <summary>
        /// Requires the item to sit in a WebDavItemCollection whose Parent is set, because the
        /// casts throw otherwise. A child of a root returns the root string, such as "/". A child
        /// of a folder returns that folder's FullPath, trailing slash included.
        /// </summary>
        public override string Folder
        {
            get
            {
                return ((WebDavItemCollection)Parent).Parent is WebDavRootFolder
                    ? ((WebDavRootFolder)((WebDavItemCollection)Parent).Parent).Root
                    : ((WebDavItem)((WebDavItemCollection)Parent).Parent).FullPath;
            }
        }

        protected override object ItemsObject
        {
            get { return Items; }
        }

        #endregion

        #region Load From Xml Data

        /// <summary>
        /// Reads one response element. href sets the paths, and each child of every prop inside a
        /// propstat sets the type, a time or the size. Unknown elements are ignored.
        /// </summary>
        public void LoadFromXmlNode(XmlNode xmlNode)
        {
            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                string strNodeType = xmlNode.ChildNodes[i].LocalName;
                switch (strNodeType)
                {
                    case "href":
                        // Example: href "/dav/My%20Docs/" loses its trailing slash, GetFileName
                        // takes "My%20Docs", and decoding gives the Name "My Docs". FullPath keeps
                        // the href text unchanged.
                        Name = QuariBex.Base.CloudBase.UrlDecode3986(Path.GetFileName(
                            QuariBex.Base.CloudBase.RemoveLastSlash(xmlNode.ChildNodes[i].InnerText)));
                        FullPath = xmlNode.ChildNodes[i].InnerText;
                        break;
                    case "propstat":
                        var nPropChildIndex = 0;
                        for (; nPropChildIndex < xmlNode.ChildNodes[i].ChildNodes.Count; nPropChildIndex++)
                        {
                            strNodeType = xmlNode.ChildNodes[i].ChildNodes[nPropChildIndex].LocalName;
                            if (strNodeType != "prop") continue;
                            for (var nSubChildIndex = 0;
                                 nSubChildIndex < xmlNode.ChildNodes[i].ChildNodes[nPropChildIndex].ChildNodes.Count;
                                 nSubChildIndex++)
                            {
                                var xmlPropNode = xmlNode.ChildNodes[i].ChildNodes[nPropChildIndex].ChildNodes[nSubChildIndex];
                                strNodeType = xmlPropNode.LocalName;
                                switch (strNodeType)
                                {
                                    case "resourcetype":
                                        // A resourcetype with child nodes, such as a collection
                                        // marker, means a folder. An empty one means a file.
                                        ItemType = xmlPropNode.HasChildNodes ? ItemType.Folder : ItemType.File;
                                        break;
                                    case "creationdate":
                                        CreationDateTime = DateTimeHelpers.Iso8601ToDateTime(xmlPropNode.InnerText);
                                        break;
                                    case "getlastmodified":
                                        LastModifiedDateTime = DateTimeHelpers.StandardToDateTime(xmlPropNode.InnerText);
                                        break;
                                    case "getcontentlength":
                                        // Non-numeric length text makes Convert.ToInt64 throw.
                                        // That stops this item and the whole LoadFromXmlData call
                                        // that is parsing the listing.
                                        Size = Convert.ToInt64(xmlPropNode.InnerText);
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            // A missing date falls back to the local current time and a missing size to zero, so
            // all three are non-null after loading.
            CreationDateTime = CreationDateTime ?? DateTime.Now;
            LastModifiedDateTime = LastModifiedDateTime ?? DateTime.Now;
            Size = Size ?? 0;

            // Folder paths get a trailing slash even when the server omits it, so names can be
            // appended to them directly.
            if (ItemType.Folder == ItemType)
            {
                if (false == FullPath.EndsWith("/"))
                {
                    FullPath = FullPath + "/";
                }
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Sets the type and both times, using the local current time for any null date, then
        /// rebuilds FullPath. Name and the parent chain must already be in place, because
        /// UpdateFullPath reads Folder.
        /// </summary>
        public void InitWithDefaults(bool fIsFolder, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            ItemType = fIsFolder ? ItemType.Folder : ItemType.File;
            CreationDateTime = dateTimeCreated ?? DateTime.Now;
            LastModifiedDateTime = dateTimeLastModified ?? DateTime.Now;
            UpdateFullPath();
        }

        /// <summary>
        /// Joins the parent folder path with the encoded name and adds a slash for folders.
        /// Example: under root "/", a folder Docs becomes "/Docs/", and a file a.txt inside it
        /// becomes "/Docs/a.txt".
        /// </summary>
        public void UpdateFullPath()
        {
            if (ItemType.Folder == ItemType)
                FullPath = Folder + QuariBex.Base.CloudBase.UrlEncode3986(Name) + "/";
            else
                FullPath = Folder + QuariBex.Base.CloudBase.UrlEncode3986(Name);
        }

        protected DateTime ParseDateTime(string strDateTime)
        {
            DateTime dtReturn = new DateTime();
            try
            {
                dtReturn = DateTimeHelpers.Iso8601ToDateTime(strDateTime);
            }
            catch (Exception)
            {
                try
                {
                    dtReturn = DateTimeHelpers.StandardToDateTime(strDateTime);
                }
                catch (Exception)
                {
                    // Last attempt
                    dtReturn = DateTime.Now;
                }
            }

            return dtReturn;
        }

        #endregion
    }
}
