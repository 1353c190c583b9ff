/*
 * Stretches a lightning particle effect from its ground point to a target tile and plays it. Stop
 * halts the effect and clears its particles.
 */
using UnityEngine;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/Shocker")]
public class Shocker : MonoBehaviour
{
	public ParticleSystem lighting;

	public void Fire(Vector3 ortho)
	{
		var targetPos = TacticalViewInstance.Instance.transform.TransformPoint(TileMath.OrthoToUnit(ortho));
		var pos = lighting.transform.position;
		pos.y = 0;
		float dist = Vector3.Distance(pos, targetPos);
		var renderer = lighting.GetComponent<ParticleSystemRenderer>();
		// Distances over 1 scale the length by 1.8 (5 gives 9); shorter ones subtract 1 (0.5 gives
		// -0.5).
		var delta = dist > 1.0f ? dist * 0.8f : -1.0f;
		renderer.lengthScale = dist + delta;

		lighting.Play();
	}

	public void Stop()
	{
		lighting.Stop();
		lighting.Clear();
	}
}
}
