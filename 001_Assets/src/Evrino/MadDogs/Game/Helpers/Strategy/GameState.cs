/*
 * States a game can be in; InGame is an alias.
 */
namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public enum GameState
	{
		Initializing,
		Connected,
		WatchAdvertisement,
		NeedToReload,
		Reloading,
		ReloadingFailed,
		/// <summary>
		/// Shares Connected's value, so the two compare equal and cannot both be switch cases.
		/// </summary>
		InGame = Connected
	}
}
