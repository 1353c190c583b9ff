/*
 * Shows one case-capture indicator, with its UI sound, when the capture zone state changes.
 * Repeated states are ignored, and all three indicators are hidden before the new one is shown.
 */
using System;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	public class UiBattleCaseTimer : MonoBehaviour
	{
		[SerializeField]
		private GameObject dropCapture;

		[SerializeField]
		private GameObject willBeCaptured;

		[SerializeField]
		private GameObject readyToWin;

		[NonSerialized]
		public UiBattleTimer UiBattleTimer;

		/// <summary>
		/// Starts at the enum's default value, so a first call with that value does nothing.
		/// </summary>
		private CaseCaputeZoneState currentState;

		public void UpdateCapture(CaseCaputeZoneState state)
		{
			if (state == currentState)
			{
				return;
			}

			var previousState = currentState;
			currentState = state;

			dropCapture.Disable();
			willBeCaptured.Disable();
			readyToWin.Disable();
			
			switch (currentState)
			{
				case CaseCaputeZoneState.Inactive:
				case CaseCaputeZoneState.WillNotBeCaptured:
					// The dropped indicator and sound appear only when the new state is lower in
					// enum order than the previous one.
					if (currentState < previousState)
					{
						SoundManager.PlayUiSound(UiSound.BattleCaseCaptureDroppedEvent);
						dropCapture.Enable();
					}
					break;
				case CaseCaputeZoneState.WillBeCaptured:
					SoundManager.PlayUiSound(UiSound.BattleCaseCaptureStartedEvent);
					willBeCaptured.Enable();
					break;
				case CaseCaputeZoneState.ReadyToWin:
					SoundManager.PlayUiSound(UiSound.BattleCaseCaptureCompleteEvent);
					readyToWin.Enable();
					break;
				default:
					// Unknown states throw after the indicators have already been hidden.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
