/*
 * Serializable base for OneDrive JSON resources that gives each one a parent link, a way to reach
 * the owning OneDrive through that link, and an empty Initialize hook.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    [Serializable, DataContract]
    public class OneDriveResource : IOneDriveComponent, IParent, IInitialize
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
                // Walks parents until a OneDrive is found; each parent in between must implement
                // IOneDriveComponent, and the result is null when the chain runs out.
                object objParent = this.Parent;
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

        #region IInitialize Members

        public virtual void Initialize()
        {
        }

        #endregion
    }
}
