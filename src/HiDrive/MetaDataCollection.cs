namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents a collection of Meta objects within the HiDrive API.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From HiDrive
    /// </summary>
    public class MetaDataCollection : HiDriveCollectionBase<MetaData>
    {
        // Actual collection handled by HiDriveCollectionBase<T>.
    }
}
