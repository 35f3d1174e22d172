using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

using QuariBex.Base;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents a resource within the HiDrive API.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From HiDrive
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class HiDriveResource : IHiDriveComponent, IParent, IInitialize
    {
        /// <summary>
        /// Get the HiDrive access layer of this resource. 
        /// </summary>
        HiDrive IHiDriveComponent.HiDrive
        {
            get
            {
                return this.HiDrive;
            }
        }

        /// <summary>
        /// Parent of this resource.  Supports our IParent interface.
        /// </summary>
        object IParent.Parent
        {
            get
            {
                return this.Parent;
            }
            set
            {
                // Setting the parent through IParent triggers Initialize, so subclasses see the
                // parent there. The protected setter does not trigger it.
                this.Parent = value;

                SetParent();
            }
        }

        /// <summary>
        /// Stored value of our parent.
        /// </summary>
        protected object Parent { get; set; }

        /// <summary>
        /// Get the HiDrive access layer of this resource. 
        /// </summary>
        protected HiDrive HiDrive
        {
            get
            {
                var parent = this.Parent;

                // As in the collection base, the parents are walked until the HiDrive is found,
                // and each one must implement IHiDriveComponent.
                while (parent != null)
                {
                    if (parent is HiDrive)
                    {
                        return (HiDrive)parent;
                    }

                    parent = ((IHiDriveComponent)parent).Parent;
                }

                // Returns null when no HiDrive is above this resource, for example before a parent
                // is set.
                return null;
            }
        }

        /// <summary>
        /// Performs any last minute initialization after construction.
        /// </summary>
        void IInitialize.Initialize()
        {
            this.Initialize();
        }

        /// <summary>
        /// Performs initialization, overridden by specializations.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Internal function to call initialize after the assignment is made.
        /// </summary>
        private void SetParent()
        {
            // Initialize may run more than once if the parent is assigned again through IParent.
            this.Initialize();
        }
    }
}
