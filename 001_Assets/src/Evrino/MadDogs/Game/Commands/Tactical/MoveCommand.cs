/*
 * Moves a playcard or stuff entity to a reachable cell. GetCondition checks the game, the entity's
 * turn and reachability; Commit charges action points for the route, then walks the entity along
 * it.
 */
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public sealed class MoveCommand : TacticalCommand
	{
		public int StuffOrPlaycardId { get; set; }
		public Point Position { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsStarted },
				{ Check.EntityHasTurn, this.StuffOrPlaycardId },
				{ Check.PositionIsReachable, this.StuffOrPlaycardId, this.Position }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var tactical = context.GameWorld.Tactical;
			// Playcards are searched first, so a playcard wins if both lookups could match the id.
			var entity = tactical.Playcards.Find(this.StuffOrPlaycardId) ?? tactical.Stuff.Find(this.StuffOrPlaycardId);
			var info = EntityInfo.Create(entity);
			var route = tactical.Grid.GetMoveGraph().GetMovementRoute(info.Position, this.Position);
			var mover = Common.Identify(info);

			// The route includes the start cell, so a 4-cell route costs three steps. Points are
			// deducted before the walk begins.
			Effects.Change(info, EffectAttribute.ActionPoints, -info.Movement.GetMoveCost(route.Count - 1), mover, context);
			Common.Walk(info, mover, route, context);
		}

		public override string ToString()
		{
			return string.Format("MoveCommand StuffOrPlaycardId: {0}, Position: {1}", this.StuffOrPlaycardId, this.Position);
		}
	}
}
