/*
 * Unity component that hosts a tactical battle and acts as its service provider. Load binds it to
 * a battle room client and to the StrategyGameInstance on the same GameObject. It then starts a
 * coroutine that waits for the room to initialize, finds the player's team and loads the world.
 * While a room is bound, the world, command processor and event queue come from the room;
 * otherwise the locally set ones are used. OnDestroy unsubscribes the local queue and disposes the
 * room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Coroutine = Assets.Plugins.Async.Coroutine;

namespace Assets.Scripts.Game
{
    public class TacticalGameInstance : MonoBehaviour, IServiceProvider
    {
        protected static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(TacticalGameInstance));

        protected IServiceProvider parentServiceProvider;

        private readonly EventQueue eventQueue = new EventQueue();
        private BattleRoomClient battleRoom;
        private GameWorld gameWorld;
        private CommandProcessor commandProcessor;

        public virtual GameWorld GameWorld
        {
            // A bound room always takes precedence over a value set through the protected setter.
            get { return this.battleRoom != null ? this.battleRoom.GameWorld : this.gameWorld; }
            protected set { this.gameWorld = value; }
        }

        public virtual CommandProcessor CommandProcessor
        {
            get { return this.battleRoom != null ? this.battleRoom.CommandProcessor : this.commandProcessor; }
            protected set { this.commandProcessor = value; }
        }

        public EventQueue EventQueue
        {
            get { return this.battleRoom != null ? this.battleRoom.EventQueue : this.eventQueue; }
        }

        public GameData GameData { get; protected set; }

        public TeamId PlayerTeam { get; protected set; }

        public Promise Loading { get; protected set; }

        public void Load(BattleRoomClient roomClient)
        {
            if (roomClient == null) throw new ArgumentNullException("roomClient");

            var strategy = this.GetComponent<StrategyGameInstance>();
            if (strategy == null) throw new InvalidOperationException("StrategyGameInstance is not found on current GameObject.");

            this.battleRoom = roomClient;
            this.parentServiceProvider = strategy;
            this.GameData = strategy.GameData;
            // Callers wait on Loading; it finishes only after the player's team is known and the
            // world is loaded.
            this.Loading = new Coroutine(this.LoadAsync(strategy.AccountId));
        }

        public T Resolve<T>()
        {
            return ServiceProviderExtensions.Resolve<T>(this);
        }

        public string GetAbilityPrefabPath(string abilityTemplateId)
        {
            var prefab = this.GameData.GetAbilityTemplate(abilityTemplateId).Prefab;
            // A template without a prefab gives null instead of a path.
            return prefab == null ? null : prefab.FullPath;
        }

        public List<string> GetAllAssetsInBattle()
        {
            var prefabs = new List<Prefab>();
            // Gathers prefab paths for each playcard's template, its melee and ranged weapons and
            // its abilities, then for every stuff item. Null prefabs are dropped and repeated
            // paths kept once, so two playcards sharing one weapon template add its path only
            // once.
            var tactical = this.GameWorld.Tactical;
            foreach (var info in tactical.Playcards.List().Select(entity => new EntityInfo(entity)))
            {
                prefabs.Add(this.GameData.GetPlaycardTemplate(info.Playcard.TemplateId).Prefab);
                if (info.MeleeWeapon != null) prefabs.Add(this.GameData.GetWeaponTemplate(info.MeleeWeapon.TemplateId).Prefab);
                if (info.RangedWeapon != null) prefabs.Add(this.GameData.GetWeaponTemplate(info.RangedWeapon.TemplateId).Prefab);
                prefabs.AddRange(info.Abilities.Select(ability => this.GameData.GetAbilityTemplate(ability.TemplateId).Prefab));
            }
            foreach (var info in tactical.Stuff.List().Select(entity => new EntityInfo(entity)))
            {
                prefabs.Add(this.GameData.GetStuffTemplate(info.Stuff.TemplateId).Prefab);
            }
            return prefabs.Where(prefab => prefab != null).Select(prefab => prefab.FullPath).Distinct().ToList();
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Core services are answered before the world check, so GameData and the event queue
            // are available before a world loads; GameWorld itself may come back null.
            if (serviceType == typeof(GameData)) return this.GameData;
            if (serviceType == typeof(GameWorld)) return this.GameWorld;
            if (serviceType == typeof(EventQueue)) return this.EventQueue;
            if (serviceType == typeof(CommandProcessor)) return this.CommandProcessor;
            if (serviceType == typeof(ILogManager)) return UnityLogManager.Default;

            var world = this.GameWorld;
            if (world != null)
            {
                // World-bound helpers are offered only once a world exists, and the move graph is
                // fetched anew from the grid on each request.
                if (serviceType == typeof(GameTime)) return world.Time;
                if (serviceType == typeof(TacticalHelpers)) return world.Tactical;
                if (serviceType == typeof(GridHelper)) return world.Tactical.Grid;
                if (serviceType == typeof(PlaycardsHelper)) return world.Tactical.Playcards;
                if (serviceType == typeof(StuffHelper)) return world.Tactical.Stuff;
                if (serviceType == typeof(TeamsHelper)) return world.Tactical.Teams;
                if (serviceType == typeof(MoveGraph)) return world.Tactical.Grid.GetGrid().GetMoveGraph();
            }
            // Any other type goes to the parent, which Load sets to the strategy instance; without
            // a parent the result is null.
            return this.parentServiceProvider == null ? null : this.parentServiceProvider.GetService(serviceType);
        }

        private IEnumerable LoadAsync(string accountId)
        {
            // Waits for the room's initialization before reading its opponents.
            yield return this.battleRoom.Initialization;

            var self = this.battleRoom.Opponents.FirstOrDefault(opponent => opponent.AccountId == accountId);
            // An account that is not among the opponents fails the Loading promise with this
            // exception.
            if (self == null) throw new InvalidOperationException("Account '" + accountId + "' takes no part in battle '" + this.battleRoom.RoomId + "'.");
            this.PlayerTeam = self.Team;

            // PlayerTeam is already set when the world load starts, and this instance is passed to
            // it.
            yield return this.battleRoom.LoadWorld(this);
        }

        private void OnDestroy()
        {
            // The local queue drops its subscribers even when a room supplied the queue in use.
            this.eventQueue.UnsubscribeAll();
            if (this.battleRoom != null)
            {
                this.battleRoom.Dispose();
            }
        }
    }
}
