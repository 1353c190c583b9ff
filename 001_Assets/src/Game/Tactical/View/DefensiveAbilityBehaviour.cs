/*
 * Subclass of ReloadAbilityBehaviour that adds nothing and behaves as its base.
 */
namespace Game.Tactical.View
{
	using UnityEngine;

	public class DefensiveAbilityBehaviour : ReloadAbilityBehaviour
	{
		
	}
}
