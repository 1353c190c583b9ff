/*
 * Shows the listed objects when any collider enters this trigger and hides them when any collider
 * leaves; null entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

// Should have collider and kinematic rigidbody
// for enable/disable(active) other objects

[RequireComponent(typeof(Collider))]
public class TriggerCollider : MonoBehaviour
{    
    public List<GameObject> objectsForActivation =  new List<GameObject>();

    private void Start()
    {
        GetComponent<Collider>().isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        Activate(true);
    }

    private void OnTriggerExit(Collider other)
    {
        Activate(false);
    }

    /// <summary>
    /// Each enter or exit event sets every object, so one of two overlapping colliders leaving
    /// hides them.
    /// </summary>
    private void Activate(bool value) {
        foreach(var go in objectsForActivation) {
            if(go != null) {
                go.SetActive(value);
            }
        }
    }
}
