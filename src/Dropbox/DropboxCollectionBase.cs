/*
 * Base collection that links Dropbox objects into an ownership chain. Assigning its parent through
 * IParent also makes the collection the parent of each member that is a Dropbox component. The
 * Dropbox property climbs that chain to the owning Dropbox instance.
 */
using System.Collections.Generic;
using QuariBex.Base;

namespace QuariBex.Dropbox
{
    public class DropboxCollectionBase<T> : CloudCollectionBase<T>, IDropboxComponent, IParent where T : class
    {
        #region IParent Members
        object IParent.Parent
        {
            get
            {
                return this.Parent;
            }
            set
            {
                this.Parent = value;
                this.SetParent();
            }
        }
        #endregion

        #region IDropboxComponent Members
        Dropbox IDropboxComponent.Dropbox
        {
            get
            {
                return this.Dropbox;
            }
        }

        protected Dropbox Dropbox
        {
            get
            {
                object obj = this.Parent;
                // The walk stops at the first Dropbox found and returns null when the chain ends.
                // Every object in between must implement IDropboxComponent, or the cast throws.
                while (obj != null)
                {
                    if (obj is Dropbox)
                        return (Dropbox)obj;
                    obj = ((IDropboxComponent)obj).Parent;
                }
                return null;
            }
        }
        #endregion
        #region Utils
        private void SetParent()
        {
            foreach (T current in this)
            {
                if (current is IDropboxComponent)
                    ((IDropboxComponent)current).Parent = this;
            }
        }
        #endregion
        #region Properties
        protected object Parent
        {
            get;
            set;
        }
        #endregion
    }
}
