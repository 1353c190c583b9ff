/*
 * Flies a rocket in a straight line to a point in the tactical view's local space, then replaces
 * it with a pooled explosion. Fire reparents the projectile and records its start and target.
 * Update raises a 0-to-1 lerp factor at speed 5 per second, so the flight takes about 0.2 seconds.
 */
using UnityEngine;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/RPG")]
public class RPG : MonoBehaviour 
{
	public event System.Action OnTargeted;

	public GameObject projectile;
	public Explosion explosion;
	float speed = 5;

	bool _isFire;
	Vector3 _targetPos;
	Vector3 _startPosition;
	float _time;

	public void Fire(Vector3 targetUnit)
	{
		projectile.transform.parent = TacticalViewInstance.Instance.transform;
		_isFire = true;
		_targetPos = targetUnit;
		_startPosition = projectile.transform.localPosition;
	}

	void Update() {
		if (_isFire) {
			_time += Time.deltaTime * speed;
			projectile.transform.localPosition = Vector3.Lerp(_startPosition, _targetPos, _time);

			if (_time >= 1.0f) {
				_isFire = false;
				// Destroy takes effect at the end of the frame, so the projectile's position can
				// still be read below to place the explosion before OnTargeted is raised.
				Destroy(projectile);
				GameObject obj = Pool.GetItem(explosion.gameObject.name);
				if (null != obj) {
					obj.transform.parent = TacticalViewInstance.Instance.transform;
					obj.transform.localPosition = projectile.transform.localPosition;
					obj.transform.rotation = Quaternion.identity;
					obj.GetComponent<Explosion>().Explode();
				}

				if (OnTargeted != null) {
					OnTargeted();
				}
			}
		}
	}
}
}
