/*
 * A typed list of MetaData records, used to fill a BoxDriveItemCollection.
 */
namespace QuariBex.Box
{
    public class MetaDataCollection : BoxDriveCollectionBase<MetaData>
    {
    }
}
