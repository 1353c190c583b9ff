/*
 * Tutorial AI that adds nothing to RuleAi's behaviour.
 */
namespace Evrino.MadDogs.Game.Ai
{
	public sealed class Tutorial2Ai : RuleAi
	{
	}
}
