/*
 * Market values, including Test.
 */
namespace Evrino.MadDogs.Server
{
	public enum GameMarket
	{
		Apple,
		Facebook,
		Google,
		Test
	}
}
