/*
 * Base for OneDrive collections that keeps a parent link, so a collection can reach its owning
 * OneDrive component by walking up its parents.
 */
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    public abstract class OneDriveCollectionBase<T> : CloudCollectionBase<T>, IOneDriveComponent, IParent where T : OneDriveResource
    {
        #region members
        object IParent.Parent
        {
            get { return Parent; }
            set { Parent = value; }
        }

        OneDrive IOneDriveComponent.OneDrive
        {
            get
            {
                object objParent = this.Parent;
                // Each parent passed through must implement IOneDriveComponent or the cast throws;
                // the result is null when the chain ends without a OneDrive.
                while (objParent != null)
                {
                    if (objParent is OneDrive)
                        return (OneDrive)objParent;

                    objParent = ((IOneDriveComponent)objParent).Parent;
                }
                return null;
            }
        }

        protected object Parent
        {
            get { return this._parent; }
            set
            {
                this._parent = value;
                this.SetParent();
            }
        }
        private object _parent;

        public virtual void SetParent() { }
        #endregion
    }
}
