/*
 * Service provider for a running strategy game. It exposes the game data and world, command and
 * event processing, account and profile info, server APIs and room clients. Sync and
 * RefreshProfileInfo return promises.
 */
using System;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;

namespace Evrino.MadDogs.Game
{
	public interface IStrategyGameInstance : IServiceProvider
	{
		GameData GameData { get; }
		GameWorld GameWorld { get; }
		CommandProcessor CommandProcessor { get; }
		EventQueue EventQueue { get; }
		string AccountId { get; }
		AccountInfo AccountInfo { get; }
		ProfileInfo ProfileInfo { get; }
		ServerApi ServerApi { get; }
		PlayerApi PlayerApi { get; }
		PlayerRoomClient Player { get; }
		ClanRoomClient Clan { get; }
		MatchmakerClient Matchmaker { get; }

		Promise Sync();
		Promise RefreshProfileInfo();
		void LookForStartedMissions();
	}
}
