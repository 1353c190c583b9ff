/*
 * An empty Unity MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Evrino.MadDogs.Shared.Components.Well
{
    public class Well : MonoBehaviour
    {
    }
}
