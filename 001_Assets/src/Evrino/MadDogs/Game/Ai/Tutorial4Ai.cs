/*
 * Tutorial AI that adds nothing to RuleAi's behaviour.
 */
namespace Evrino.MadDogs.Game.Ai
{
	public sealed class Tutorial4Ai : RuleAi
	{
	}
}
