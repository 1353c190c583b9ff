/*
 * Server modes numbered 0 to 4, with aliases: Game and Battle equal ProductionOpen, and Restricted
 * and Main equal StagingOpen.
 */
namespace Evrino.MadDogs.Server
{
	public enum ServerMode
	{
		ProductionClosed = 0,
		ProductionOpen = 1,
		ProductionFilled = 2,
		StagingClosed = 3,
		StagingOpen = 4,
		Game = ProductionOpen,
		Battle = ProductionOpen,
		Restricted = StagingOpen,
		Main = StagingOpen
	}
}
