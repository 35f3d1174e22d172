/*
 * Links a cloud collection into a parent chain: assigning its parent through IParent makes the
 * collection the parent of each Box drive member, and Box walks the chain upward to find the
 * owning drive.
 */
using QuariBex.Base;

namespace QuariBex.Box
{
	public class BoxDriveCollectionBase<T> : CloudCollectionBase<T>, IBoxDriveComponent, IParent
    where T : class
    {
		#region IParent Members

		object IParent.Parent
		{
			get
			{
				return Parent;
			}
			set
			{
				Parent = value;
                // Propagation happens only through this interface setter; assigning the protected
                // Parent directly leaves the members' parents unchanged.
                SetParent();
            }
		}

		#endregion

		#region IBoxDriveComponent Members

		BoxDrive IBoxDriveComponent.Box
		{
			get
			{
				return Box;
			}
		}

		#endregion

		#region Properties

		protected BoxDrive Box
		{
			get
			{
                object parent = Parent;

                // Returns the nearest BoxDrive ancestor, or null once the chain ends without one.
                while (parent != null)
                {
                    if (parent is BoxDrive)
                        return (BoxDrive)parent;
                    parent = ((IParent)parent).Parent;
                }
                return null;
            }
        }

        protected object Parent
        {
			get;
			set;
        }

        #endregion

		#region Methods

		private void SetParent()
		{
			foreach (T component in this)
			{
				if (component is IBoxDriveComponent)
					((IBoxDriveComponent)component).Parent = this;
			}
		}

		#endregion
	}
}
