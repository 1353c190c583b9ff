/*
 * Pairs a predicate over EventWrapper with a function that maps an EventWrapper to a
 * SequenceOfAction.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class ReplaceAction
	{
		public Predicate<EventWrapper> predicate;
		public Func<EventWrapper, SequenceOfAction> action;
	}
}
