/*
 * An empty component that adds a Jetpack entry to the scripts menu.
 */
using UnityEngine;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/Jetpack")]
public class Jetpack : MonoBehaviour
{
}
}
