using System.ComponentModel.Design;
using QuariBex.Common;

namespace QuariBex.Base
{
    /// <summary>
    /// Represents an object that can act as a parent object
    /// </summary>
    public interface IParent
    {
        /// <summary>
        /// Gets or sets the parent object.
        /// </summary>
        object Parent { get; set; }
    }
}
