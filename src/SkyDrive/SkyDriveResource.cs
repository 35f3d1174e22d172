/*
 * Base for SkyDrive data objects that sit in a parent chain. Setting Parent, directly or through
 * IParent, stores it and then calls the SetParent hook. The SkyDrive accessor walks up the chain
 * to find the owning SkyDrive.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Base;

namespace QuariBex.SkyDrive
{
	[DataContract]
	[Serializable]
	public class SkyDriveResource : ISkyDriveComponent, IParent, IInitialize
	{
		private object _parent;

		#region Implementation of methods for interface IParent

		object IParent.Parent
		{
			get { return Parent; }
			set { Parent = value; }
		}
		#endregion

		/// <summary>
		/// Walks parent by parent and returns the first SkyDrive found, or null at the chain's end.
		/// Each ancestor that is not a SkyDrive is cast to ISkyDriveComponent, so it must implement
		/// that interface.
		/// </summary>
		SkyDrive ISkyDriveComponent.SkyDrive
		{
			get
			{
				for (var parent = Parent; parent != null; parent = ((ISkyDriveComponent)parent).Parent)
				{
					if (parent is SkyDrive)
						return (SkyDrive)parent;
				}

				return null;
			}
		}

		protected object Parent
		{
			get { return _parent; }
			// SetParent runs after the field is stored, so overrides already see the new parent.
			set
			{
				_parent = value;
				SetParent();
			}
		}

		/// <summary>
		/// Empty hook that derived classes override to react when their parent changes.
		/// </summary>
		public virtual void SetParent()
		{
		}

		public virtual void Initialize()
		{
		}
	}
}
