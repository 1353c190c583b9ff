/*
 * Ability whose Use returns an empty sequence, so playing it shows nothing.
 */
using UnityEngine;



namespace Game.Tactical.View
{
	public class CarDestructionBarrelToHPAbilityBehaviour : BaseAbilityBehaviour
	{
		public override SequenceOfAction Use(EventWrapper evt)
		{
			return new SequenceOfAction();
		} 
	}
}
