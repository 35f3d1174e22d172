using QuariBex.Base;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents all generic collections within the HiDrive API.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From DropBoxCollectionBase
    /// </summary>
    public class HiDriveCollectionBase<T> : CloudCollectionBase<T>, IHiDriveComponent, IParent
        where T : class
    {
        /// <summary>
        /// Stored value of the parent of this collection.
        /// </summary>
        private object _parent;

        /// <summary>
        /// Gets and sets parent using the specializing IParent interface.
        /// </summary>
        object IParent.Parent
        {
            get
            {
                return this.Parent;
            }
           
            set
            {
                this.Parent = value;
            }
        }

        /// <summary>
        /// Get the HiDrive access layer of this component.
        /// </summary>
        HiDrive IHiDriveComponent.HiDrive 
        {
            get
            {
                // The parent chain is walked upward until the HiDrive instance is found. Every
                // parent on the way must implement IHiDriveComponent, or the cast throws.
                var parent = this.Parent;

                while (parent != null)
                {
                    if (parent is HiDrive)
                    {
                        return (HiDrive)parent;
                    }

                    parent = ((IHiDriveComponent)parent).Parent;
                }

                // Returns null when the chain ends without reaching a HiDrive, for example when no
                // parent has been set.
                return null;
            }
        }
       
        /// <summary>
        /// Gets and sets the parent of this class.
        /// 
        /// Uses a protected method so we have more control when we change the parent.
        /// </summary>
        protected object Parent 
        {
            get
            {
                return this._parent;
            }
            
            set   
            {
                // The field is stored before SetParent runs, so overrides already see the new
                // parent.
                this._parent = value;

                SetParent();
            }
        }

        /// <summary>
        /// Called after the parent has been set. 
        /// 
        /// Used by specializations of this class.
        /// </summary>
        public virtual void SetParent()
        {
        }
    }
}
