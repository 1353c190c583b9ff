// Stand-in for the Unity engine: a line renderer keeps its points and widths.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] points = { Vector3.zero, Vector3.forward };

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return points.Length; }
            set
            {
                var resized = new Vector3[value < 0 ? 0 : value];
                System.Array.Copy(points, resized, System.Math.Min(points.Length, resized.Length));
                points = resized;
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index);
                return;
            }
            var copy = (Vector3[])points.Clone();
            copy[index] = position;
            points = copy;
        }
    }
}
