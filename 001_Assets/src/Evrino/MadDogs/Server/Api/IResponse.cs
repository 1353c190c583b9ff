/*
 * Marker interface with no members, implemented by several response types.
 */
namespace Evrino.MadDogs.Server.Api
{
	public interface IResponse
	{
	}
}
