/*
 * An immutable event carrying source and target ids and an angle, all set once in the constructor.
 */
using Evrino.MadDogs.Game.Events;

public class InternalRotateEntityEvent : IEvent
{
    public readonly string sourceId;
    public readonly string targetId;
    public readonly float angle; 

    public InternalRotateEntityEvent(string sourceId, string targetId, float angle)
    {
        this.sourceId = sourceId;
        this.targetId = targetId;
        this.angle = angle;
    }
}
