/*
 * A sight icon whose visibility drives the animator. An extra icon_def sprite appears only when
 * the icon type is WithDefine.
 */
using Game.Tactical.View;
using UnityEngine;

namespace Game.Tactical.View
{
	public class HUDSightIcon : HUDElement
	{
		public SpriteRenderer icon_def;
		
		private SightIconType type;
			
		public enum SightIconType
		{
			Default,
			WithDefine
		}
		
		public void SetIconType(SightIconType type)
		{
			// This does not refresh icon_def, so the change only shows on the next visibility
			// change.
			this.type = type;
		}
		
		public override bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				if (value == _isVisible)
				{
					return;
				}
				
				_isVisible = value;
				
				icon_def.enabled = _isVisible && type == SightIconType.WithDefine;
				animator.SetBool ("Show", _isVisible);
			}
		}
	}
}
