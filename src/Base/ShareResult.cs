using System;

namespace QuariBex.Base
{
    /// <summary>
    /// What a provider answers when an item is shared: the link and how it may be used.
    /// </summary>
    public class ShareResult
    {
        public string Link { get; set; }
        public DateTime? Expiry { get; set; }
        public ShareVisibility Visibility { get; set; }
    }
}
