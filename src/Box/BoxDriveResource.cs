/*
 * Base for deserialized service records that need to know their owner. Setting the parent through
 * IParent stores it and then calls the virtual Initialize hook, which IInitialize.Initialize also
 * reaches. The Box property climbs the IParent chain from this object until it meets a BoxDrive.
 */
using System;
using QuariBex.Base;
using System.Runtime.Serialization;

namespace QuariBex.Box
{
    [Serializable]
    [DataContract]
    public class BoxDriveResource : IBoxDriveComponent, IParent, IInitialize
    {
        object IParent.Parent
        {
            get
            {
                return Parent;
            }
            set
            {
                Parent = value;
                SetParent();
            }
        }

        protected BoxDrive Box
        {
            get
            {
                // Returns null when the chain ends without a BoxDrive. A link that is neither a
                // BoxDrive nor an IParent makes the cast throw.
                object parent = Parent;
                while (parent != null)
                {
                    if (parent is BoxDrive)
                    {
                        return (BoxDrive)parent;
                    }

                    parent = ((IParent)parent).Parent;
                }
                return null;
            }
        }
        BoxDrive IBoxDriveComponent.Box
        {
            get
            {
                return Box;
            }
        }

        /// <summary>
        /// Has no DataMember, so a data-contract serializer leaves it unset after deserializing,
        /// and Box returns null until a parent is assigned.
        /// </summary>
        protected object Parent { get; set; }

        void IInitialize.Initialize()
        {
            Initialize();
        }

        private void SetParent()
        {
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

    }
}
