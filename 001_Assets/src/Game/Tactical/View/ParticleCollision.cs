/*
 * Relays particle hits to subscribers. When a particle strikes an object with an ICharacter on it
 * or on a parent, the event fires with that character.
 */
using System;
using UnityEngine;

namespace Game.Tactical.View
{
  public class ParticleCollision : MonoBehaviour
  {
    public event Action<ICharacter> OnCollision;

    private void OnParticleCollision(GameObject other)
    {
      var entity = other.GetComponentInParent<ICharacter>();
      if (entity != null && OnCollision != null)
      {
        OnCollision(entity);
      }
    }
  }
}
