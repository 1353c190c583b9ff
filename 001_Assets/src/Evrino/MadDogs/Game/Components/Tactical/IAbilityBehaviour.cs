/*
 * Contract for ability behaviour: Initialize binds it to an ability and its type, and Use turns
 * each event into a sequence of actions.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public interface IAbilityBehaviour
	{
		string TemplateId { get; }

		void Initialize(Ability ability, AbilityType type);

		SequenceOfAction Use(EventWrapper evt);
	}
}
