/*
 * Contract for an ability that can be activated or deactivated and asked whether it can shoot at a
 * cell given as a Unity vector.
 */
using UnityEngine;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public interface IOperativeAbility
	{
		void Activate();

		void Deactivate();

		bool CanShotAtCell(Vector3 ortho);
	}
}
