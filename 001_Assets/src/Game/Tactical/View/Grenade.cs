/*
 * Flies a thrown grenade in a ballistic arc toward an ortho tile and explodes it on landing.
 * Dropped reparents it under the tactical view, solves the launch speed for a fixed angle and
 * gravity, and aims it at the target. Update then moves it each frame until its local height falls
 * to 0.05. At that point Explode spawns a pooled explosion at ground height, raises OnExploded and
 * returns the grenade to the pool.
 */
using UnityEngine;
using Evrino.MadDogs;
using Assets.Plugins.Logs;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/Grenade")]
public class Grenade : MonoBehaviour {
	private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(Grenade));
	public Explosion explosion_prefab;

	public Vector3 targetOrthoPosition { get; set; }
	public bool IsDropped { get; private set; }

	public event System.Action<Grenade> OnExploded;
	
	private float target_Distance;
	private float projectile_Velocity;
	private float firingAngle = 10.0f;
	private float gravity = 15.0f;

	float Vx;
	float Vy;

	float elapse_time;

	protected virtual void Awake () {
	}

	public void Dropped() {
        transform.parent = TacticalViewInstance.Instance.transform;
        IsDropped = true;
		elapse_time = 0.0f;

		Vector3 targetUnit = TileMath.OrthoToUnit( targetOrthoPosition );

		target_Distance = Vector3.Distance(transform.localPosition, targetUnit);
		
		// From range R = v²·sin(2θ)/g this holds v², not v. At 10° and gravity 15, a distance of 3
		// gives 3 / (0.342 / 15) ≈ 131.6, so v ≈ 11.47, Vx ≈ 11.30 and Vy ≈ 1.99.
		projectile_Velocity = target_Distance / (Mathf.Sin(2.0f * firingAngle * Mathf.Deg2Rad) / gravity);

		Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
		Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

		transform.rotation = Quaternion.LookRotation(targetUnit - transform.localPosition);
		Log.Debug("Dropped projectile_Velocity=" + projectile_Velocity + " Vx=" + Vx + " Vy=" + Vy);
	}

	public void Explode() {
		Log.Debug("Explode");
		IsDropped = false;
		Vector3 pos = transform.position;
		pos.y = 0.1f;
		
		GameObject obj = Pool.GetItem(explosion_prefab.gameObject.name, pos, Quaternion.identity);
		if (null != obj) {
			obj.GetComponent<Explosion>().Explode();
		}

		if (OnExploded != null) {
			OnExploded(this);
		}

		Pool.RestoreOrDestroyItem(gameObject, false);
	}

	void Update() {
		if( IsDropped ) {
			// Moves in local axes after LookRotation: forward at a constant Vx, and up at Vy minus
			// gravity times the elapsed time, so height rises and then falls.
			transform.Translate(0, ( Vy - (gravity * elapse_time) ) * Time.deltaTime, Vx * Time.deltaTime);
			elapse_time += Time.deltaTime;
			
			// Landing is the first frame at or below 0.05; Explode clears IsDropped, so this runs
			// once per drop.
			if(transform.localPosition.y <= 0.05f) {
				Explode();
			}
		}
	}
}
}
