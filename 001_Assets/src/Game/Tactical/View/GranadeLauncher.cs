/*
 * Shows the projectile object at Start and hides it when Fire runs.
 */
using UnityEngine;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/GranadeLauncher")]
public class GranadeLauncher : MonoBehaviour
{
	public GameObject projectile;

	void Start()
	{
		projectile.SetActive(true);
	}

	public void Fire()
	{
		projectile.SetActive(false);
	}
}
}
