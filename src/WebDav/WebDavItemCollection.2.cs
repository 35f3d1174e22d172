/*
 * Item collection for WebDAV that allows folders and files to be added, removed and updated.
 * LoadFromXmlData fills it from a PROPFIND response document.
 */
using QuariBex.Base;

namespace QuariBex.WebDav
{
    public class WebDavItemCollection : CloudStorageItemCollection<WebDavItem>
    {
        public WebDavItemCollection()
        {
            SupportedItemActions = SupportedItemActions.AddFolder
                                   | SupportedItemActions.RemoveFolder
                                   | SupportedItemActions.UpdateFolder
                                   | SupportedItemActions.AddFile
                                   | SupportedItemActions.RemoveFile
                                   | SupportedItemActions.UpdateFile;
        }

        /// <summary>
        /// The new item is parented to this collection and has only its Name set. Type, times and
        /// FullPath wait for InitWithDefaults.
        /// </summary>
        public override WebDavItem GetNew(string strName)
        {
            return new WebDavItem(this) { Name = strName };

        }

        /// <summary>
        /// Replaces the contents: it clears the collection, parses the XML, adds one item per
        /// response child of the root element, and finally marks the collection as loaded from the
        /// server.
        /// </summary>
        public void LoadFromXmlData(string strXmlData)
        {
            Clear();

            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(strXmlData);

            // Starting at index 1 skips the first child node, which in a depth-1 listing is the
            // response for the requested folder itself. This relies on that response being the
            // first child.
            for (int i = 1; i < xml.DocumentElement.ChildNodes.Count; i++)
            {
                string strNodeType = xml.DocumentElement.ChildNodes[i].LocalName;
                if ("response" == strNodeType)
                {
                    var item = new WebDavItem(this);
                    item.LoadFromXmlNode(xml.DocumentElement.ChildNodes[i]);
                    Add(item);
                }
            }

            LoadedFromServer = true;
        }
    }
}
