/*
 * Smoke variant of ShapeParticles that adds nothing to it.
 */
using UnityEngine;

namespace Game.Tactical.View
{
	public class SmokeShapeParticles : ShapeParticles
	{
		
	}
}
