// Stand-in for the Unity engine: a particle system keeps its settings and play state; its clock runs with
// Time.time and playbackSpeed; no particles are made.
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized]
        private bool playing;
        [System.NonSerialized]
        private bool paused;
        [System.NonSerialized]
        private float clock;
        [System.NonSerialized]
        private float lastSync;
        private float speed = 1f;

        private bool shapeEnabled = true;
        private ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        private Mesh shapeMesh;
        private SkinnedMeshRenderer shapeSkinnedMeshRenderer;

        public float duration { get; internal set; } = 5f;

        public bool loop { get; set; } = true;

        public float startDelay { get; set; }

        public float startLifetime { get; set; } = 5f;

        public float startSpeed { get; set; } = 5f;

        public float playbackSpeed
        {
            get { return speed; }
            set
            {
                Sync();
                speed = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                return playing && !paused;
            }
        }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
            {
                system.Sync();
                if (system.playing && system.paused) system.paused = false;
                else if (!system.playing)
                {
                    system.clock = 0f;
                    system.playing = true;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
            {
                system.Sync();
                system.playing = false;
                system.paused = false;
            }
        }

        /// <summary>
        /// Empty because this stub makes no particles, so there is nothing to remove; Unity removes
        /// the live particles of this system, and of its children when withChildren is true.
        /// </summary>
        public void Clear(bool withChildren = true)
        {
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var system in Systems(withChildren))
            {
                system.Sync();
                system.clock = restart ? t : system.clock + t;
                system.playing = true;
                system.paused = true;
                system.Sync();
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        private void Sync()
        {
            float now = Time.time;
            if (playing && !paused) clock += (now - lastSync) * speed;
            lastSync = now;
            if (playing && !loop && clock >= startDelay + duration)
            {
                playing = false;
                paused = false;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.shapeEnabled; }
                set { system.shapeEnabled = value; }
            }

            public ParticleSystemShapeType shapeType
            {
                get { return system.shapeType; }
                set { system.shapeType = value; }
            }

            public Mesh mesh
            {
                get { return system.shapeMesh; }
                set { system.shapeMesh = value; }
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return system.shapeSkinnedMeshRenderer; }
                set { system.shapeSkinnedMeshRenderer = value; }
            }
        }
    }
}
