/*
 * Server error severities; Error, with value 0, is the default.
 */
namespace Evrino.MadDogs.Server
{
	public enum ServerErrorSeverity
	{
		Error,
		UserFriendly
	}
}
