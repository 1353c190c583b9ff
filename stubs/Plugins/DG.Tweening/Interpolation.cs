// Stand-in for DOTween (DG.Tweening): unclamped interpolation of the tweened value types.
using UnityEngine;

namespace DG.Tweening
{
    internal static class Interpolation
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        public static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t);
        }

        private static float DeltaAngle(float from, float to)
        {
            var delta = (to - from) % 360f;
            if (delta > 180f) delta -= 360f;
            if (delta < -180f) delta += 360f;
            return delta;
        }
    }
}
