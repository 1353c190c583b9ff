namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public abstract partial class StrategyCommand : Command
	{
	}
}
