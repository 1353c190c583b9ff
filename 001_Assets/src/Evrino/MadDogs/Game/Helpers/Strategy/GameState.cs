namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public enum GameState
	{
		Initializing,
		Connected,
		InGame,
		WatchAdvertisement,
		NeedToReload,
		Reloading,
		ReloadingFailed
	}
}
