/*
 * Typed collection of MetaData records built on OneDriveCollectionBase.
 */
namespace QuariBex.OneDrive
{
	public class MetaDataCollection : OneDriveCollectionBase<MetaData> 
	{
		public MetaDataCollection() { }
	}
}
