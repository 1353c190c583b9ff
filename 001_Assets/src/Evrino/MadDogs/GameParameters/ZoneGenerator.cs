/*
 * Delegate that returns the set of points a zone covers, given a source point and an angle.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.GameParameters
{
    public delegate HashSet<Point> ZoneGenerator(Point source, float angle);
}
