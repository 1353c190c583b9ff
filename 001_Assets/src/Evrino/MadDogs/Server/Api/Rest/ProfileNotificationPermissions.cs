/*
 * Permission values that combine: Both is 3, the bitwise OR of ClanOnly (1) and BattleOnly (2).
 */
namespace Evrino.MadDogs.Server.Api.Rest
{
	public enum ProfileNotificationPermissions
	{
		None = 0,
		ClanOnly = 1,
		BattleOnly = 2,
		Both = 3
	}
}
