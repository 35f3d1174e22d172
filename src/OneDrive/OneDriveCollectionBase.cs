/*
 * Gives item collections a settable parent and finds the owning OneDrive instance by walking up
 * the parent chain. Setting Parent always calls the SetParent hook, which does nothing unless a
 * subclass overrides it.
 */
using System.Linq;

using QuariBex.Base;

namespace QuariBex.OneDrive
{
    public abstract class OneDriveCollectionBase<T> : CloudCollectionBase<T>, IOneDriveComponent, IParent where T : OneDriveResource
    {
        #region FIELD(S)

        private object _parent = null; //Cannot be read only, not assigned from the constructor

        #endregion

        #region PROPERTY(IES)

        object IParent.Parent { get { return Parent; } set { Parent = value; } }

        OneDrive IOneDriveComponent.OneDrive
        {
            get
            {
                object parent = this.Parent;
                // Each ancestor before the OneDrive instance must implement IOneDriveComponent, or
                // the cast throws; a chain that ends in null returns null.
                while (parent != null)
                {
                    if (parent is OneDrive)
                        return (OneDrive)parent;

                    parent = ((IOneDriveComponent)parent).Parent;
                }

                return null;
            }
        }

        protected object Parent
        {
            get { return _parent; }
            set { _parent = value; SetParent(); }
        }

        #endregion

        #region VIRTUAL

        /// <summary>
        /// Called after every Parent assignment; empty here.
        /// </summary>
        public virtual void SetParent()
        {
        }

        #endregion
    }
}
