/*
 * Returns its object to the pool, or destroys it, lifeTime seconds after Start, or at once if
 * lifeTime is zero or less; OnDestroy notifies the pool.
 */
using UnityEngine;

[AddComponentMenu("Evrino/AutoDestroy")]
public class AutoDestroy : MonoBehaviour, IWarmed
{
	public float lifeTime = 1.0f;

    void Start()
    {
        if (lifeTime > 0.0f)
        {
            this.WaitTime(() =>
            {
                Pool.RestoreOrDestroyItem(gameObject);
            }, lifeTime);
        }
        else
        {
            Pool.RestoreOrDestroyItem(gameObject);
        }
    }

	void OnDestroy()
	{
		Pool.RemoveRefAndAddNewItem(gameObject);
	}
}
