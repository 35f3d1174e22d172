/*
 * Extends List<T> so it can create its own elements: Add() and Insert(int) obtain a new T from a
 * CloudActivator, place it in the list and, if it implements IParent, set its Parent to this
 * collection. LoadedFromServer reaches subclasses through a protected virtual property behind the
 * interface member.
 */
using System.Collections.Generic;
using QuariBex.Common;

namespace QuariBex.Base
{
    public abstract class CloudCollectionBase<T> : List<T>, ILoadedFromServer where T : class
    {
        protected readonly CloudActivator<T> _cloudActivator = new CloudActivator<T>();

        bool ILoadedFromServer.LoadedFromServer
        {
            get
            {
                return LoadedFromServer;
            }
            set
            {
                LoadedFromServer = value;
            }
        }

        protected virtual bool LoadedFromServer
        {
            get;
            set;
        }
        

        /// <summary>
        /// The element is already in the list when its Parent is assigned.
        /// </summary>
        public T Add()
        {
            T newInstance = _cloudActivator.GetInstance();
            Add(newInstance);
            if (newInstance is IParent)
            {
                ((IParent) newInstance).Parent = this;
            }
            return newInstance;
        }

        public T Insert(int nIndex)
        {
            T newInstance = _cloudActivator.GetInstance();
            Insert(nIndex, newInstance);
            if (newInstance is IParent)
            {
                ((IParent) newInstance).Parent = this;
            }
            return newInstance;
        }
    }
}
