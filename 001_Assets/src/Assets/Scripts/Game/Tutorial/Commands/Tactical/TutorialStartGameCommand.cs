/*
 * Sets up the first round of a tutorial battle. Every playcard and stuff entity gets its
 * round-start trigger and a one-turn speed multiplier. Entities matched by a tutorial rule are
 * teleported to the rule's position, and other team cars walk to their team's starting point in
 * random order. It then builds the playcard turn order by cycling through teams from the
 * round-ending team, swaps rule-matched playcards into their rule slots, and enables the first
 * playcard and its team. Rules apply only if SetRules was called before Commit, and Commit writes
 * matched entity ids back into those rule objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Utils;
using Evrino.MadDogs.Game.Helpers.Tactical;

using Assets.Scripts.Game.Tutorial;

namespace Assets.Scripts.Game.Tutorial.Commands.Tactical
{
    public class TutorialStartGameCommand : StartGameCommand
    {
        /// <summary>
        /// Each rule matches an entity by team and template, and Commit stores that entity's id in
        /// it. SetRules keeps the caller's list reference.
        /// </summary>
        private List<TutorialRules> _rules = new List<TutorialRules>();

        public TutorialStartGameCommand()
            : base()
        {
        }

        public void SetRules(List<TutorialRules> rules) {
            _rules = rules;
        }

        protected override void Commit(ExecutionContext context)
        {
            var gridHelper = context.Resolve<GridHelper>();
            var moveGraph = context.Resolve<MoveGraph>();
            var gameRandom = context.Random;
            var mission = gridHelper.GetMission();

            var playcardsHelper = context.Resolve<PlaycardsHelper>();
            var stuffHelper = context.Resolve<StuffHelper>();
            var teamsHelper = context.Resolve<TeamsHelper>();
            // Playcards and stuff are merged and sorted with OrderById, so later steps visit
            // entities in that order.
            var all = playcardsHelper.List().Concat(stuffHelper.List()).Select(e => EntityInfo.Create(e)).ToList();

            all.Sort(EntityInfo.OrderById);

            mission.Round = 1;
            mission.Turn = 1;

            var alternating = new List<EntityInfo>();
            // Cars that no rule places are pulled at random from this bag after the loop.
            var carsBag = new MagicBag<EntityInfo>(20);
            foreach (var entityInfo in all)
            {
                Common.Trigger(entityInfo, EntityEvents.NewBeginingOfRoundEvent(1), context);

                var speed = entityInfo;

                // The world-sourced effect multiplies speed by FirstTurnSpeedMultiplier and
                // expires after one end-of-turn unit.
                var effect = new Evrino.MadDogs.Game.Components.Tactical.Effect();
                effect.Source = Identity.World;
                effect.Attribute = EffectAttribute.Speed;
                effect.DurationUnits = EntityEvent.EndOfTurn;
                effect.Duration = 1;
                effect.ApplicationTime = EffectApplicationTime.BeforeEvent;
                effect.ApplicationMethod = EffectApplicationMethod.Multiply;
                effect.Value = context.GameData.BattleSettings.FirstTurnSpeedMultiplier;
                Effects.AddEffect(speed, effect, context);

                // A rule matches when both team id and template id are equal, and the first
                // matching rule wins. Entities without a team never match. If several entities
                // match one rule, the last one visited keeps its id.
                var _rule = _rules.FirstOrDefault(x => entityInfo.Team != null && x.team == entityInfo.Team.Id && x.TemplateId == entityInfo.TemplateId);
                if (_rule != null) {
                    _rule.id = entityInfo.Id;
                }           

                // Only team cars outside Noname that no rule places are walked to starting points.
                if (_rule == null && entityInfo.Playcard != null && entityInfo.Team != null && entityInfo.Team.Id != TeamId.Noname)
                {
                    carsBag.Add(entityInfo);
                }

                // Every playcard with a team joins the turn order, including rule-placed ones and
                // Noname cars.
                if (entityInfo.Playcard != null && entityInfo.Team != null)
                {
                    alternating.Add(entityInfo);
                }

                if (_rule != null) {
                    Common.Teleport(entityInfo, Identity.World, _rule.Position, context);
                }
            }

            // Cars are pulled using the game random. Each one walks from its position to its
            // team's starting point, and a car with no route stays where it is.
            while (carsBag.Count > 0)
            {
                var car = carsBag.Pull(gameRandom);
                var startingPoint = gridHelper.GetStartingPoint(car.Team.Id);
                var route = moveGraph.GetMovementRoute(car.Position, startingPoint);

                if (route != null)
                {
                    Common.Walk(car, Identity.World, route, context);
                }
            }

            var order = alternating.Select(p => p.Team.Id).Distinct().ToList(); //4-1-3-2
            order.Sort((x, y) => ((int)x).CompareTo((int)y)); //1-2-3-4

            // Sorting with OrderByTeam decides which playcard of a team the round-robin below
            // takes first.
            alternating.Sort(EntityInfo.OrderByTeam);

            // Starting at the round-ending team's index, each pass takes the first remaining
            // playcard of the current team and then moves cyclically to the next team. A team with
            // none left adds nothing in that pass. For example, teams 1 and 2, round-ending team 2
            // and playcards A1, B1, C2 give the order C2, A1, B1.
            int orderIndex = order.IndexOf(mission.RoundEndingTeam);
            while (alternating.Count > 0)
            {
                for (int i = 0; i < alternating.Count; i++)
                {
                    var playcardInfo = alternating[i];

                    if (playcardInfo.Team.Id == order[orderIndex % order.Count])
                    {
                        mission.PlaycardsTurnOrder.Add(playcardInfo.Id);
                        alternating.RemoveAt(i);

                        break;
                    }
                }

                orderIndex++;
            }

            EntityInfo first = null; 
            if (_rules != null && _rules.Count > 0)
            {
                // For each rule whose entity is in the turn order, the rule's playcard swaps
                // places with whichever playcard sits at the rule's Order slot. Later rules can
                // therefore move earlier-placed ones. For example, [C, A, B] with B at Order 0
                // becomes [B, A, C].
                foreach (var rule in _rules) {
                    var i = mission.PlaycardsTurnOrder.IndexOf(rule.id);
                    if (i >= 0)
                    {
                        if (mission.PlaycardsTurnOrder[rule.Order] != rule.id)
                        {
                            var x = mission.PlaycardsTurnOrder[rule.Order];
                            var y = mission.PlaycardsTurnOrder.IndexOf(rule.id);
                            mission.PlaycardsTurnOrder[y] = x;
                            mission.PlaycardsTurnOrder[rule.Order] = rule.id;
                        }
                    }
                }
                // The Order 0 rule names the first playcard. When no entity has its id, the
                // fallback below picks a playcard of the round-ending team.
                var firstRule = _rules.FirstOrDefault(x => x.Order == 0);
                first = all.FirstOrDefault(x => x.Id == firstRule.id);
            }
            if (first == null) {
                first = all.FirstOrDefault(x => x.Team == mission.RoundEndingTeam && x.IsPlaycard);
            }
            // The first playcard gets its turn-start trigger and is enabled. Its action points
            // then rise by the gap to MaxActionPoints, so 2 of 5 adds 3.
            Common.Trigger(first, EntityEvents.NewBeginingOfTurnEvent(1), context);
            first.Entity.AddComponent(new EnabledComponent());
            first.Entity.Refresh();
            if (first.Activity != null)
            {
                Effects.ModifyAttribute(first, EffectAttribute.ActionPoints, first.Activity.MaxActionPoints - first.Activity.ActionPoints, context);
            }
            if (first.Movement != null)
            {
                // Resetting distance traveled starts this turn's movement from zero.
                first.Movement.DistanceTraveled = 0;
            }

            // The first playcard's team is enabled as well.
            var teamEntity = teamsHelper.Get(first.Team.Id);
            teamEntity.AddComponent(new EnabledComponent());
            teamEntity.Refresh();
        }
    }
}
