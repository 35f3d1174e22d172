/*
 * Base for Dropbox resources that finds its owning Dropbox by walking up the Parent chain. Setting
 * the parent through IParent also runs the virtual Initialize hook, so subclasses can set
 * themselves up once attached.
 */
namespace QuariBex.Dropbox
{
    using System;
    using System.Runtime.Serialization;
    using Base;

    [Serializable]
    [DataContract]
    public abstract class DropboxResource : IDropboxComponent, IParent, IInitialize
    {
        /// <summary>
        /// Assigning this property directly does not run Initialize; only the IParent setter does.
        /// </summary>
        protected object Parent { get; set; }

        Dropbox IDropboxComponent.Dropbox => Dropbox;

        object IParent.Parent
        {
            get => Parent;
            set
            {
                Parent = value;
                SetParent();
            }
        }

        /// <summary>
        /// Returns the first Dropbox met while climbing parents, or null when the chain ends
        /// without one; each other parent must implement IDropboxComponent or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected Dropbox Dropbox
        {
            get
            {
                var parent = Parent;

                while (parent != null)
                {
                    if (parent is Dropbox dropboxParent)
                    {
                        return dropboxParent;
                    }

                    parent = ((IDropboxComponent)parent).Parent;
                }

                return null;
            }
        }

        void IInitialize.Initialize() => Initialize();

        protected virtual void Initialize()
        {
        }

        private void SetParent() => Initialize();
    }
}
