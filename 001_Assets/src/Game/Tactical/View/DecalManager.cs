/*
 * Singleton component that warms one pool for each blood prefab in Awake. Each AddBlood call then
 * places one item from each pool at a hit target, turned by the attack angle around the vertical
 * axis. Callers reach it through Instance, which stays null until Awake has run.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class DecalManager : MonoBehaviour
    {
        public GameObject blood;
        public GameObject bloodDrops;
        private static DecalManager _instance;
        private int poolCount = 2;

        [HideInInspector]
        public Vector3 bullet_offset = Vector3.up;

        private void Awake()
        {
            // A second DecalManager throws here, and the first one stays as Instance.
            if (_instance != null)
            {
                throw new System.Exception("DecalManager is singleton!");
            }
            _instance = this;
            Pool.CreatePool(blood, poolCount, EmptyActionType.create);
            Pool.CreatePool(bloodDrops, poolCount, EmptyActionType.create);
        }

        public static DecalManager Instance
        {
            get { return _instance; }
        }

        public void AddBlood(Transform target, float angleAttack)
        {
            Vector3 range = new Vector3(0, 1, 0);
            Quaternion rotation = Quaternion.Euler(0, angleAttack, 0);
            if (blood != null)
            {
                // Items are looked up by prefab name, and a null result skips placement for that
                // prefab.
                GameObject item = Pool.GetItem(blood.name);
                if (null != item)
                {
                    // The blood decal sits one unit above the target, while the drops go at its
                    // position.
                    item.transform.position = target.position + range;
                    item.transform.rotation = rotation;
                }
            }

            if (bloodDrops != null)
            {
                GameObject item = Pool.GetItem(bloodDrops.name);
                if (null != item)
                {
                    item.transform.position = target.position;
                    item.transform.rotation = rotation;
                }
            }
        }
    }
}
