// Stand-in for the game's server: how the server decides a battle, with the program's own tactical commands, helpers and
// AI composed as the tutorial's TacticalGameInstance composes them: set-up, start, a turn timer, the AI team's turns,
// defeat when a team has no fighter left, the end of the battle on surrender, and the mission result sent to each
// player's strategy world.
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Ai;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;

namespace GameServer
{
    public static class BattleRules
    {
        public static string DefaultMission(GameData gameData)
        {
            return gameData.GetMissionTemplates().First(m => m.Type == MissionType.PVE).Id;
        }

        public static void Setup(BattleRoom room)
        {
            if (room.AiTeam != TeamId.None) TeamAi.InitAi(AiTypes.RandomMove);
            room.Execute(new InitializeCommand
            {
                MissionTemplateId = room.MissionTemplateId,
                FirstTurnTeam = TeamId.Team1,
                NpcTeam = room.AiTeam,
                WorldLevel = 1,
                NumberOfTeams = room.Players.Count
            });

            var grid = room.GameWorld.Tactical.Grid;
            foreach (var player in room.Players)
            {
                var world = room.Server.PlayerRooms.GetWorld(player.Account);
                var spawns = world.Read(w => player.PlaycardItemIds.Select(id => SpawnPlaycardCommand.Create(w.Strategy, id, player.Team, Point.Zero)).ToList());
                foreach (var spawn in spawns)
                {
                    spawn.Team = player.Team;
                    spawn.Position = grid.GetSpawnPoint(player.Team);
                    room.Execute(spawn);
                    player.PlaycardTemplateIds.Add(spawn.PlaycardTemplateId);
                }

                var car = world.Read(w => w.Strategy.Items.ListCars().Select(w.Strategy.Items.GetCar).FirstOrDefault(c => c.Id == player.CarItemId));
                if (car == null) continue;
                var carBonus = new ApplyCarBonusCommand { CarTemplateId = car.TemplateId, Team = player.Team };
                room.Execute(carBonus);
                player.CarTemplateId = carBonus.CarTemplateId;
            }
        }

        public static void Start(BattleRoom room)
        {
            room.Execute(new StartGameCommand());
        }

        public static void CheckPlayerCommand(BattleRoom room, BattlePlayer player, Command command)
        {
            var endTurn = command as EndTurnCommand;
            var surrender = command as SurrenderCommand;
            if ((endTurn != null && endTurn.Team != player.Team) || (surrender != null && surrender.Team != player.Team))
                throw new InvalidOperationException(string.Format("Team {0} may not act for another team.", player.Team));
        }

        public static void AfterCommand(BattleRoom room, Command command, IList<IEvent> events)
        {
            if (TacticalCommand.Check.GameIsNotStarted(room) ?? true) return;

            if (command is EndTurnCommand || command is StartGameCommand)
            {
                room.TurnStartTime = DateTime.UtcNow;
                room.Later(() => PlayAi(room));
            }
            if (events.Any(e => e is EntityHasDiedEvent)) room.Later(() => CheckTeamsForDefeat(room));

            var surrender = command as SurrenderCommand;
            if (surrender != null)
            {
                var victoryType = MissionVictoryType.Defeat;
                if (surrender.Reason == SurrenderReason.Timer) victoryType = MissionVictoryType.Timer;
                if (surrender.Reason == SurrenderReason.Victory) victoryType = MissionVictoryType.Victory;
                room.Later(() => CheckEndOfGame(room, victoryType));
            }
        }

        public static void OnTick(BattleRoom room)
        {
            if (TimeTillEndOfTurn(room) > TimeSpan.Zero) return;
            var teams = room.GameWorld.Tactical.Teams;
            var current = teams.List(TeamsFilter.HasTurn).FirstOrDefault();
            if (current != null) room.Execute(new EndTurnCommand { Team = teams.GetTeam(current).Id });
        }

        public static TimeSpan TimeTillEndOfTurn(BattleRoom room)
        {
            var left = room.GameData.BattleSettings.TurnTime - (DateTime.UtcNow - room.TurnStartTime);
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        public static Command StartMission(BattleRoom room, BattlePlayer player)
        {
            return new StartMissionCommand
            {
                MissionTemplateId = room.MissionTemplateId,
                CarItemId = player.CarItemId,
                UniqueId = room.Id,
                PlaycardItemIds = player.PlaycardItemIds
            };
        }

        public static Command CompleteMission(BattleRoom room, BattlePlayer player, TeamId winningTeam, MissionVictoryType victoryType)
        {
            return new CompleteMissionCommand
            {
                MissionResult = GetMissionResult(room, player, winningTeam, victoryType),
                MissionTemplateId = room.MissionTemplateId,
                UniqueId = room.Id
            };
        }

        private static void PlayAi(BattleRoom room)
        {
            var helpers = room.GameWorld.Tactical;
            if (helpers.Teams.List(TeamsFilter.IsNotDefeated).Count() <= 1) return;

            var current = helpers.Teams.List(TeamsFilter.HasTurn).FirstOrDefault();
            if (current == null || !current.HasComponent<AiComponent>()) return;

            var team = helpers.Teams.GetTeam(current).Id;
            try
            {
                TeamAi.Play(helpers, team, room.Execute, AiTypes.RandomMove);
            }
            catch (Exception error)
            {
                Console.WriteLine("The AI of battle '{0}' failed: {1}", room.Id, error.Message);
            }
            room.Execute(new EndTurnCommand { Team = team });
        }

        private static void CheckTeamsForDefeat(BattleRoom room)
        {
            var helpers = room.GameWorld.Tactical;
            foreach (var teamEntity in helpers.Teams.List().ToList())
            {
                var team = helpers.Teams.GetTeam(teamEntity).Id;
                if (team == TeamId.Neutral || TeamsFilter.IsDefeated(teamEntity)) continue;
                if (helpers.Playcards.List(team).Any(e => !EntityInfo.Create(e).IsDead)) continue;

                room.Execute(new SurrenderCommand { Team = team, Reason = SurrenderReason.NoPlaycard });
                if (TeamsFilter.HasTurn(teamEntity)) room.Execute(new EndTurnCommand { Team = team });
            }
        }

        private static void CheckEndOfGame(BattleRoom room, MissionVictoryType victoryType)
        {
            var teams = room.GameWorld.Tactical.Teams;
            var aliveTeams = teams.List(TeamsFilter.IsNotDefeated).ToList();
            if (aliveTeams.Count == 1) room.Resolve(TeamId.Neutral, victoryType);
            else if (aliveTeams.Count == 2) room.Resolve(teams.GetTeam(aliveTeams.Single(TeamsFilter.IsNotNeutral)).Id, victoryType);
        }

        private static MissionResult GetMissionResult(BattleRoom room, BattlePlayer player, TeamId winningTeam, MissionVictoryType victoryType)
        {
            var own = new OrderedSet<PlaycardMissionResult>();
            var enemies = new OrderedSet<PlaycardMissionResult>();
            var helpers = room.GameWorld.Tactical;
            foreach (var entity in helpers.Playcards.List())
            {
                var playcard = helpers.Playcards.GetPlaycard(entity);
                if (playcard.ExternalId == -1) continue;
                var info = new EntityInfo(entity);
                var result = new PlaycardMissionResult
                {
                    ItemId = playcard.ExternalId,
                    TemplateId = playcard.TemplateId,
                    RangedWeaponTemplateId = info.RangedWeapon == null ? null : info.RangedWeapon.TemplateId,
                    MeleeWeaponTemplateId = info.MeleeWeapon == null ? null : info.MeleeWeapon.TemplateId,
                    Kills = new OrderedSet<PlaycardKillResult>(),
                    Attacks = (info.MeleeWeapon == null ? 0 : info.MeleeWeapon.AttacksCount) + (info.RangedWeapon == null ? 0 : info.RangedWeapon.AttacksCount),
                    Steps = info.Movement == null ? 0 : info.Movement.TotalDistanceTraveled,
                    IsDead = info.IsDead
                };
                if (info.Team != null && info.Team.Id == player.Team) own.Add(result);
                else enemies.Add(result);
            }

            var isVictory = winningTeam == player.Team;
            var score = room.Server.PlayerRooms.GetStats(player.Account).Score;
            var opponentScore = room.Players.Where(p => p != player).Select(p => room.Server.PlayerRooms.GetStats(p.Account).Score).DefaultIfEmpty(score).Max();
            var settings = room.GameData.BattleSettings;
            var mission = helpers.Grid.GetMission();
            return new MissionResult
            {
                Playcards = own,
                Enemies = enemies,
                Round = mission.Round,
                Turn = mission.Turn,
                ScoreChange = isVictory ? (int)settings.ScoreGainFormula(score, opponentScore) : (int)settings.ScoreLossFormula(score, opponentScore),
                IsVictory = isVictory,
                VictoryType = victoryType
            };
        }
    }
}
