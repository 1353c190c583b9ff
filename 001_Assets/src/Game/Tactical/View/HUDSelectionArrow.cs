/*
 * A selection arrow that is shown and hidden through the animator's "Show" flag.
 */
using Game.Tactical.View;
using UnityEngine;

namespace Game.Tactical.View
{
	public class HUDSelectionArrow : HUDElement
	{
		public SpriteRenderer bg;

		public void Show ()
		{
			animator.SetBool ("Show", true);
		}

		public void Hide ()
		{
			animator.SetBool ("Show", false);
		}
		
		public override void SetIconColor(Color color)
		{
			// One block is reused for both renderers. Each renderer's block is read first, so its
			// other overrides are kept.
			MaterialPropertyBlock mpb = new MaterialPropertyBlock();
			bg.GetPropertyBlock(mpb);
			mpb.SetColor("_Color", color);
			bg.SetPropertyBlock(mpb);
			
			icon.GetPropertyBlock(mpb);
			mpb.SetColor("_Color", color);
			icon.SetPropertyBlock(mpb);
		}
	}
}
