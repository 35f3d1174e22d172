/*
 * Base type for the serializable data-contract records read from and written to the service. It
 * keeps a parent reference and walks the parent chain to find the owning OneDrive instance, and
 * offers SetParent and Initialize as empty hooks for subclasses.
 */
using System;

using QuariBex.Base;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
    [Serializable, DataContract]
    public class OneDriveResource : IOneDriveComponent, IParent, IInitialize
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
                // Stops at the first OneDrive ancestor; every ancestor met before it must
                // implement IOneDriveComponent or the cast throws.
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
            // SetParent runs after every assignment, including assignments of null.
            set { _parent = value; SetParent(); }
        }

        #endregion

        #region VIRTUAL

        public virtual void SetParent()
        {
        }

        #endregion

        #region METHOD(S)

        #region PUBLIC

        /// <summary>
        /// An empty hook that subclasses may override.
        /// </summary>
        public virtual void Initialize()
        {
        }

        #endregion

        #region INTERNAL

        #endregion

        #endregion
    }
}
