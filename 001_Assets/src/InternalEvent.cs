/*
 * An event carrying source and target ids and a function that builds a SequenceOfAction from an
 * EventWrapper; only func can be reassigned after construction.
 */
using Evrino.MadDogs.Game.Events;
using System;

public class InternalEvent : IEvent
{
    public readonly string sourceId;
    public readonly string targetId;
    public Func<EventWrapper, SequenceOfAction> func;

    public InternalEvent(string sourceId, string targetId, Func<EventWrapper, SequenceOfAction> func)
    {
        this.sourceId = sourceId;
        this.targetId = targetId;
        this.func = func;
    }
}
