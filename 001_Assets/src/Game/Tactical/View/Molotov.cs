/*
 * Behaves exactly like Grenade, under its own component menu entry.
 */
using UnityEngine;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/Molotov")]
public class Molotov : Grenade {

}
}
