using System.Collections.Generic;
using System.ComponentModel;

namespace QuariBex.Base
{
    /// <summary>
    /// This component offers notification capability against other 
    /// components in design time or in run time
    /// </summary>
    [DesignerCategory("")]
    public abstract class ConnectableComponent : Component, IConnectableObjects, System.IDisposable
    {
        /// <summary>
        /// A list of objects this component is connected to
        /// </summary>
        private List<object> _connectedComponents = new List<object>();

        /// <summary>
        /// A list of objects this component is connected to
        /// </summary>
        private List<object> ConnectedComponents
        {
            get { return _connectedComponents; }
            set { _connectedComponents = value; }
        }

        /// <summary>
        /// The behavior on adding an objects to connect to this component
        /// </summary>
        protected ObjectConnectionAcceptType _connectionAcceptType;

        ObjectConnectionAcceptType IConnectableObjects.ConnectionAcceptType
        {
            get { return _connectionAcceptType; }
            set { _connectionAcceptType = value; }
        }

        /// <summary>
        /// Add a component to the object notification list
        /// </summary>
        /// <param name="anObject">An objects to add to the connected object notification list</param>
        void IConnectableObjects.AddObject(object anObject)
        {
            // Duplicates are ignored, judged by the objects' Equals, so each object is notified
            // once.
            if (ConnectedComponents.IndexOf(anObject) == -1)
            {
                ConnectedComponents.Add(anObject);
            }
        }

        /// <summary>
        /// Remove an object from the object notification list
        /// </summary>
        /// <param name="anObject">The objects to remove from object notification list</param>
        void IConnectableObjects.RemoveObject(object anObject)
        {
            // Removing an object that is not in the list does nothing.
            ConnectedComponents.Remove(anObject);
        }

        /// <summary>
        /// Get a read-only list of the objects this component is connected to
        /// </summary>
        /// <returns>Objects to accept notification from this component</returns>
        List<object> IConnectableObjects.GetConnectedObjects()
        {
            // Returns the live list, not a copy, so a caller's changes alter who is notified.
            return ConnectedComponents;
        }

        /// <summary>
        /// As a sender notify a message with data to all objects linked to it
        /// </summary>
        /// <param name="sender">The sender of the notification</param>
        /// <param name="strMessage">A message associated to this notification</param>
        /// <param name="values">Additional information</param>
        public void Notify(object sender, string strMessage, object values)
        {
            // Only ConnectableComponent entries receive the call; other objects are skipped. A
            // GetNotify that changes this list ends the loop with InvalidOperationException.
            foreach (var component in ConnectedComponents)
            {
                var connectedComponent = component as ConnectableComponent;
                if (connectedComponent != null)
                {
                    connectedComponent.GetNotify(sender, strMessage, values);
                }
            }
        }

        /// <summary>
        /// When receiving a notification this function is called
        /// </summary>
        /// <param name="sender">The sender of the notification</param>
        /// <param name="strMessage">A message associated to this notification</param>
        /// <param name="values">Additional information</param>
        public virtual void GetNotify(object sender, string strMessage, object values)
        {
        }

        /// <summary>
        /// The mandatory container of child components
        /// </summary>
        protected readonly IContainer components = null;

        /// <summary>
        /// Routes IDisposable callers to the public virtual Dispose so that overrides run.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            Dispose();
        }

        /// <summary>
        /// Clean up anything we use
        /// </summary>
        public virtual void Dispose()
        {
            // Component.Dispose() calls Dispose(true) once.
            base.Dispose();
        }

        /// <summary>
        /// Override to handle clean up the base component container
        /// </summary>
        protected override void Dispose(bool fDisposing)
        {
            // Child components are disposed only on an explicit Dispose, not during finalization.
            if (fDisposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(fDisposing);
        }

    }
}
