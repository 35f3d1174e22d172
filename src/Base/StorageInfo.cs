namespace QuariBex.Base
{
    /// <summary>
    /// Quota figures of an account, in bytes.
    /// </summary>
    public class StorageInfo
    {
        public long Total { get; set; }
        public long Used { get; set; }
        public long Remaining { get; set; }
        public string UserID { get; set; }
    }
}
