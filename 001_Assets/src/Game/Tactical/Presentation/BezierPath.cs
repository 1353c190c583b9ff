/*
 * A class with no members.
 */
namespace Game.Tactical.Presentation
{
    public class BezierPath
    {
    }
}
