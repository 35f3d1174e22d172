using System.Collections.Generic;

namespace QuariBex.Base
{
    /// <summary>
    /// Represents the way how an object can connect to another or a group of objects
    /// </summary>    
    public enum ObjectConnectionAcceptType
    {
        /// <summary>
        /// The object accepts only one connected object.
        /// </summary>
        SingleObject,

        /// <summary>
        /// The object accepts any number of connected objects.
        /// </summary>
        Multiobject
    }

    public interface IConnectableObjects
    {
        /// <summary>
        /// Shows whether one or several objects may be connected.
        /// </summary>
        ObjectConnectionAcceptType      ConnectionAcceptType {get;set;}
        void                            AddObject(object objectToAdd);
        void                            RemoveObject(object objectToRemove);
        List<object>                    GetConnectedObjects();
        void                            Notify(object sender, string strMessage, object values);
        void                            GetNotify(object sender, string strMessage, object values);
    }
}
