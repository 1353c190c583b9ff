/*
 * Command processor for the tutorial. It passes the service provider, world time, initial revision
 * and executed-command handler to CommandProcessor unchanged.
 */
using System;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;

using Assets.Scripts.Game.Commands;

namespace Assets.Scripts.Game.Tutorial
{
    public sealed class TutorialCommandProcessor : CommandProcessor
    {
        public TutorialCommandProcessor(IServiceProvider serviceProvider, GameTime worldGameTime, string initialRevision, EventHandler<CommandExecutedArgs> commandExecutedHandler)
            : base(serviceProvider, worldGameTime, initialRevision, commandExecutedHandler)
        {

        }
    }
}
