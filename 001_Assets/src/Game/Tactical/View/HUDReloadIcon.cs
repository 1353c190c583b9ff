/*
 * Shows a reload icon that spins one full turn over about one second and then hides itself.
 * Clicking it asks TacticalViewInstance to reload the parent character's weapon, but clicks are
 * ignored while a spin is running.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Tactical.View;
using UnityEngine;

namespace Game.Tactical.View
{
	public class HUDReloadIcon : HUDElement
	{
		public bool isActivated { get; private set; }
		
		private bool _onClickReload;
		private Coroutine _currentCoroutine;

		void OnMouseUpAsButton()
		{
			if (_onClickReload)
			{
				return;
			}
			ICharacter character = this.GetComponentInParent<ICharacter>();
			TacticalViewInstance.Instance.ReloadWeapon(character);
		}
		
		public void Activate ()
		{
			isActivated = true;
            layout.ReloadIconVisible(true);
			_currentCoroutine = StartCoroutine (RotateReloadIcon ());
		}

		private IEnumerator RotateReloadIcon ()
		{
			float t = 0f;
			// Blocks further reload clicks until the spin finishes.
			_onClickReload = true;
			while (t < 1f)
			{
				// t grows by frame time, so t = 0.25 gives −90°, and the loop ends after about one
				// second.
				this.transform.localRotation = Quaternion.Euler(0f, 0f, -t * 360f);
				t += Time.deltaTime;
				yield return null;
			}
			layout.ReloadIconVisible(false);
			_onClickReload = false;
			isActivated = false;
			_currentCoroutine = null;
		}

		void OnEnable()
		{
			// A non-null handle means the spin was cut off, so it restarts from zero.
			if (_currentCoroutine != null)
			{
				_currentCoroutine = StartCoroutine(RotateReloadIcon());
			}
		}
	}
}
