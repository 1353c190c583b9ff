/*
 * Keeps the GameObject active while at least one registered behaviour has asked for it to be on.
 * Each behaviour's last request is stored by reference, and every call re-evaluates the whole set.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Common
{
    public class UiGameObjectMultiActivator : MonoBehaviour
    {
        private readonly Dictionary<MonoBehaviour, bool> states = new Dictionary<MonoBehaviour, bool>();

        public void Disable(MonoBehaviour monoBehaviour)
        {
            states.AddOrUpdate(monoBehaviour, false);
            UpdateState();
        }

        public void Enable(MonoBehaviour monoBehaviour)
        {
            states.AddOrUpdate(monoBehaviour, true);
            UpdateState();
        }

        private void UpdateState()
        {
            // Example: A enables and B disables, so the object stays active; once A disables too,
            // it deactivates.
            gameObject.SetActiveFast(states.Values.Any(s => s));
        }

        public void SetActiveFast(bool state, MonoBehaviour monoBehaviour)
        {
            if (state)
    	        Enable(monoBehaviour);
    	    else
                Disable(monoBehaviour);
        }
    }
}
