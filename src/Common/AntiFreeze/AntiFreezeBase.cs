/*
 * Abstract base for a connectable component whose subclasses pump events and react to the start,
 * end and progress of HTTP work, with a nesting counter that brackets update blocks.
 */
using System.ComponentModel;
using QuariBex.Base;

namespace QuariBex.Common.AntiFreeze
{
	public abstract partial class AntiFreezeBase : ConnectableComponent, IAntiFreezeBase
	{
		#region Constructors

		public AntiFreezeBase()
			: base()
		{ }

		public AntiFreezeBase(IContainer container)
			: this()
		{
			container.Add(this);
		}

		#endregion

		#region Properties

		private bool _showWaitingPanel = true;
		public virtual bool ShowWaitingPanel
		{
			get
			{
				return _showWaitingPanel;
			}
			set
			{
				_showWaitingPanel = value;
			}
		}

		/// <summary>
		/// Nesting depth of BeginUpdate calls; Updating is true while any call is unmatched, e.g.
		/// two BeginUpdate calls and one EndUpdate leave 1.
		/// </summary>
		private int _updating;
		public bool Updating
		{
			get
			{
				return _updating != 0;
			}
		}

		#endregion

		#region Methods

		public void BeginUpdate()
		{
			_updating++;
		}

		public void EndUpdate()
		{
			// Stops at zero, so an extra EndUpdate cannot push the count negative.
			_updating = _updating == 0 ? 0 : _updating - 1;
		}

		public abstract void DoEvents();

		public abstract void BeginWork(CloudBase parent);

		public abstract void EndWork(CloudBase parent);

		public abstract void WorkingProgress(HttpWorkType httpWorkType, HttpRequestContext httpRequestContext, long nWorkCount, long nContentLength);

		#endregion
	}
}
