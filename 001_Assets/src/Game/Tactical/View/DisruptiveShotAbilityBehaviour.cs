/*
 * While active, reveals hidden enemy explosive objects to a non-enemy owner and allows shots only
 * at empty cells that hold one. Activate shows each living, invisible enemy ExplosiveStuff and
 * records it; Deactivate hides the recorded ones that are still alive and clears the list.
 */
namespace Game.Tactical.View
{
	using Evrino.MadDogs;
	using Evrino.MadDogs.Game.Components.Tactical;
	using Evrino.MadDogs.Game.Events;
	using Evrino.MadDogs.GameParameters;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;


	public class DisruptiveShotAbilityBehaviour : BaseAbilityBehaviour, IOperativeAbility
	{
		private List<IDynamicObject> explosiveStuff = new List<IDynamicObject>();

		public void Activate()
		{
			if (Owner.IsEnemy)
				return;

			var list = TacticalViewInstance.Instance.allEntities.Where(x => x.Value != null && x.Value.IsDead == false && x.Value.IsEnemy == true && (x.Value as ExplosiveStuff != null)).Select(x => x.Value).ToList();

			foreach (var i in list)
			{
				if (i != null && i.IsDead == false && i.Visible == false)
				{
					explosiveStuff.Add(i);
					i.Visible = true;
				}
			}
		}

		public void Deactivate()
		{
			if (Owner.IsEnemy)
				return;

			foreach(var i in explosiveStuff)
			{
				if (i != null && i.IsDead == false)
				{
					i.Visible = false;
				}
			}
			explosiveStuff.Clear();
		}

		/// <summary>
		/// True only when the owner's current weapon is a RangeWeapon, the cell state is empty and
		/// the entity at that position is ExplosiveStuff.
		/// </summary>
		public bool CanShotAtCell(Vector3 ortho)
		{
			if ((Owner as ICharacter).weapons.CurrentWeapon is RangeWeapon)
			{
				// клетка пуста и там находиться ExplosiveStuff.
				return TacticalViewInstance.Instance.GetCellState(ortho) == CellState.empty && (TacticalViewInstance.Instance.GetEntityByOrthoPosition(ortho) is ExplosiveStuff);
			}
			return false;		
		}
	}
}
