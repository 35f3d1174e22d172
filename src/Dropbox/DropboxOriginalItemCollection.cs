/*
 * Typed collection of raw MetaData records that adds nothing to its base.
 */
namespace QuariBex.Dropbox
{
    public class DropboxOriginalItemCollection : DropboxCollectionBase<MetaData>
    {
    }
}
