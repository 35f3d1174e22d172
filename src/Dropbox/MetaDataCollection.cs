/*
 * Typed collection of MetaData records, the input to DropboxItemCollection.LoadFromMetaData.
 */
namespace QuariBex.Dropbox
{
    public class MetaDataCollection : DropboxCollectionBase<MetaData>
    {
    }
}
