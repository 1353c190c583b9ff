/*
 * Declares the AI kinds: a random mover and five tutorial battle variants.
 */
namespace Evrino.MadDogs.Game.Ai
{
	public enum AiTypes
	{
		RandomMove,
		TutorialBattle1,
		TutorialBattle2,
		TutorialBattle3,
		TutorialBattle4,
		TutorialBattle5
	}
}
