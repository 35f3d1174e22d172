namespace QuariBex.Base
{
    /// <summary>
    /// Represents a root folder of a cloud storage service
    /// </summary>
    public interface ICloudStorageRootFolder
    {
        /// <summary>
        /// Server path of this root.
        /// </summary>
        string                          Root { get; set; }
        ICloudStorageItemCollection     Items { get; set; }
    }
}
