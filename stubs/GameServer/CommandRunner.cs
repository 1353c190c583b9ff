// Stand-in for the game's server: runs a command on the server's copy of a world the way the client's CommandProcessor
// does (the program's own condition check and commit, then GameWorld.OnCommandExecuted), after checking that a client's
// update follows the world's revision.
using System;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using ExecutionContext = Evrino.MadDogs.Game.Commands.ExecutionContext;

namespace GameServer
{
    public static class CommandRunner
    {
        private static readonly TimeSpan FutureTolerance = TimeSpan.FromSeconds(30);

        public static ExecutionContext Run(GameWorld world, IServiceProvider services, Command command, TimeSpan gameTime, string toRevision)
        {
            var context = new ExecutionContext(command, services, new GameTime(gameTime), toRevision);
            command.Execute(context);
            world.OnCommandExecuted(services, new CommandExecutedArgs(command, context, null));
            return context;
        }

        public static void Check(GameWorld world, GameWorldUpdateRequest update, TimeSpan now)
        {
            if (update.Command == null) throw new ArgumentException("The update carries no command.");
            if (update.FromRevision != world.Revision)
                throw new InvalidOperationException(string.Format("Update from revision '{0}' does not follow the world's revision '{1}'.", update.FromRevision, world.Revision));
            if (update.ToRevision == null || update.ToRevision.Length != 32)
                throw new ArgumentException(string.Format("Invalid target revision '{0}'.", update.ToRevision));
            if (update.GameTime > now + FutureTolerance)
                throw new InvalidOperationException(string.Format("Update game time {0} is ahead of the server's {1}.", update.GameTime, now));
        }
    }
}
