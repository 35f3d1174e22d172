using System.Collections.Generic;

namespace QuariBex.Base
{
    /// <summary>
    /// The internal represenation of a Data contract as a recursive structure
    /// of <c>&lt;string, object&gt;</c>
    /// </summary>
    public class DataContractList : Dictionary<string, object>
    {
        /// <summary>
        /// Each value is a type name, a nested DataContractList, or null once the depth limit is
        /// reached.
        /// </summary>
        public DataContractList()
        {
        }
    }
}
