/*
 * Declares three movement kinds: Standart, Teleport and PushWall.
 */
namespace Evrino.MadDogs.Api.Data.Match
{
	public enum MovementType
	{
		Standart,
		Teleport,
		PushWall
	}
}
