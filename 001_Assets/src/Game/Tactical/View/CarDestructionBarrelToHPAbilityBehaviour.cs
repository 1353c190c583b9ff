using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Entities.Characters;
using UnityEngine;
using Evrino.MadDogs.GameParameters;

using Evrino.MadDogs.Shared.View.Game;


namespace Game.Tactical.View
{
	/// <summary>
	/// This ability has no visual playback; Use returns an empty sequence.
	/// </summary>
	public class CarDestructionBarrelToHPAbilityBehaviour : BaseAbilityBehaviour
	{
		public override SequenceOfAction Use(EventWrapper evt)
		{
			return new SequenceOfAction();
		} 
	}
}
