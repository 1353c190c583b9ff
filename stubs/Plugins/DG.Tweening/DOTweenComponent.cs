// Stand-in for DOTween (DG.Tweening.Core.DOTweenComponent): the object, kept across scene loads, whose Update
// advances every live tween by the engine's frame time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent instance;
        private static readonly List<Tween> Active = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                // Tweens made before the host was destroyed (the engine was reset) are dropped with it.
                Active.Clear();
                var host = new GameObject("[DOTween]");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<DOTweenComponent>();
            }
            Active.Add(tween);
        }

        private void Update()
        {
            var deltaTime = Time.deltaTime;
            var running = Active.ToArray();
            foreach (var tween in running)
            {
                if (!tween.killed && !tween.isNested)
                    tween.Update(deltaTime);
            }
            Active.RemoveAll(tween => tween.killed || tween.isNested);
        }
    }
}
