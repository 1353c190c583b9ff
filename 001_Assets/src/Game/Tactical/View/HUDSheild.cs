/*
 * A HUD element that adds nothing to HUDElement.
 */
using Game.Tactical.View;
using UnityEngine;

namespace Game.Tactical.View
{
	public class HUDSheild : HUDElement
	{
	}
}
