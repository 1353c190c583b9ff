/*
 * Fire shows the flame and starts a timer. From then on, each frame sets every listed particle
 * system's playback speed from the curve at the elapsed time, skipping null entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/FlameThrower")]
public class FlameThrower : MonoBehaviour 
{
	public ParticleCollision collision;

	bool isFire;
	float _time;

	public List<ParticleSystem> particles = new List<ParticleSystem>();
	public GameObject flame;
	public AnimationCurve playbackSpeed;

	public void Fire()
	{
		isFire = true;
		_time = 0.0f;
		flame.SetActive(true);
	}
	
	void Update ()
	{
		if (isFire) {
			_time += Time.deltaTime;
			foreach (var particle in particles) {
				if (particle != null) {
					particle.playbackSpeed = playbackSpeed.Evaluate(_time);
				}
			}
		}
	}
}
}
