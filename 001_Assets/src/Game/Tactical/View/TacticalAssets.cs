/*
 * A component that only holds the LifeValue_prefab and DefValue_prefab references.
 */
using UnityEngine;

namespace Game.Tactical.View
{
	public class TacticalAssets : MonoBehaviour
	{
		public GameObject LifeValue_prefab;
		public GameObject DefValue_prefab;
		public TacticalAssets()
		{
		}
	}
}
