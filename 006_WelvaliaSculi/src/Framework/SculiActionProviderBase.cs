using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	[ComVisible(true)]
	public abstract class SculiActionProviderBase : SculiVersionableBase, ISculiActionsProvider
	{
		#region Variables

		protected SculiExecutableAction[] _actionsArray;

		#endregion
		#region Constructors
		public SculiActionProviderBase()
		{
			// Starts empty so ActionCount is zero until CreateActions replaces the array.
			_actionsArray = new SculiExecutableAction[0];
			// Virtual call from the base constructor: derived fields are not yet initialised when
			// CreateActions runs.
			this.CreateActions();
		}
		#endregion
		#region Methods

		/// <summary>
		/// Permet de créer toutes les actions liées à ce plugin.
		/// </summary>
		protected abstract void CreateActions();
		/// <summary>
		/// Permet de mettre à jour toutes les actions liées à ce plugin.
		/// </summary>
		public abstract void UpdateActions();
		public TSculiActionRec Action(int ActionIndex)
		{
			return _actionsArray[ActionIndex].Action;
		}
		#endregion
		#region ISculiActionsProvider Members
		public int ActionCount
		{
			get { return _actionsArray.Length; }
		}
		public void ExecuteAction(int ActionIndex)
		{
			// The index is passed to the method, so one method can serve several actions; an
			// out-of-range index throws.
			_actionsArray[ActionIndex].Executable(ActionIndex);
			// Actions are refreshed after every execution so enabled or checked states follow the
			// result.
			this.UpdateActions();
		}
		#endregion
	}
}
