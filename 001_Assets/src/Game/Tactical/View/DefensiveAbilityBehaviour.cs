namespace Game.Tactical.View
{
	using UnityEngine;
	using Game.Model.Tactical;
	using Evrino.MadDogs.Game.Events;
	using Evrino.MadDogs.Game.Components.Tactical;
	using Evrino.MadDogs.GameParameters;
	using Assets.Scripts.Tactical.Controls;
	using Evrino.MadDogs;

	/// <summary>
	/// Behaves the same as the reload ability and adds nothing of its own.
	/// </summary>
	public class DefensiveAbilityBehaviour : ReloadAbilityBehaviour
	{
		
	}
}
