/*
 * Builds a ring of grid points around a source, keeping each offset whose Euclidean distance,
 * rounded half away from zero, lies between MinRange and MaxRange inclusive.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class EffectZone
    {
        [JsonProperty]
        public int MinRange { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int MaxRange { get; private set; }

        public ZoneGenerator ZoneGenerator(ZoneConstructor constructor)
        {
            if (constructor != ZoneConstructor.Default)
            {
                throw new ArgumentOutOfRangeException("constructor", constructor, null);
            }

            // Copied into locals, so the returned generator uses the ranges as they were when it
            // was built.
            var min = this.MinRange;
            var max = this.MaxRange;
            return (source, angle) =>
            {
                var zone = new HashSet<Point>();
                for (var dy = -max; dy <= max; dy++)
                {
                    for (var dx = -max; dx <= max; dx++)
                    {
                        // Rounding widens the ring. With max 2, offset (2, 1) has distance 2.236,
                        // rounds to 2 and is kept; (2, 2) has distance 2.83, rounds to 3 and is
                        // dropped.
                        var distance = Math.Round(Math.Sqrt(dx * dx + dy * dy), MidpointRounding.AwayFromZero);
                        if (distance >= min && distance <= max)
                        {
                            zone.Add(new Point(source.X + dx, source.Y + dy));
                        }
                    }
                }

                return zone;
            };
        }
    }
}
