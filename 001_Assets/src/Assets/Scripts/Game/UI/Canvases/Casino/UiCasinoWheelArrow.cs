/*
 * Spins the roulette arrow to a chosen sector with a DOTween sequence and calls OnComplete when it
 * stops. The final rotation is kept in a static field, so a newly created arrow starts where the
 * last spin ended.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Canvases.Casino
{
	public class UiCasinoWheelArrow : MonoBehaviour
	{
		[SerializeField]
		private Vector2 spinTimeRange = new Vector2(8, 8);

		private static Quaternion currentRotation;
		private Sequence sequence;
		public UnityAction OnComplete;

		/// <summary>
		/// With 24 sectors, each one spans 15 degrees; the negative sign makes sector indices
		/// advance clockwise.
		/// </summary>
		private float sectorAngleStep = -15f;

		private void Start()
		{
			transform.rotation = currentRotation;
		}

		public void MoveToSector(int sector)
		{
			var actualAngle = this.GetAngleFromSector(sector);
			// Subtracting three full turns makes the arrow go around three times before landing;
			// FastBeyond360 keeps those extra turns.
			var angle = actualAngle - 360f * 3f;
			this.sequence = DOTween.Sequence();
			this.sequence.SetEase(Ease.InOutCubic);
			this.sequence.Append(this.transform.DOLocalRotate(new Vector3(0f, 0f, angle), UnityEngine.Random.Range(spinTimeRange.x, spinTimeRange.y), RotateMode.FastBeyond360));
			this.sequence.AppendCallback(OnCompleteSequence);
		}
		private void OnCompleteSequence()
        {
			// The null check keeps the completion from running twice for one sequence.
			if (this.sequence == null)
				return;
			this.sequence = null;
			currentRotation = this.transform.rotation;
			this.OnComplete();
		}

		public float GetAngleFromSectorCenter(int sector)
		{
			if (sector < 0 || sector > 23)
			{
				throw new ArgumentOutOfRangeException("sector " + sector);
			}
			// Sector 5 gives -15 * 5 = -75 degrees.
			return this.sectorAngleStep * (float)sector;
		}

		public float GetAngleFromSector(int sector)
		{
			var centerAngle = this.GetAngleFromSectorCenter(sector);
			float rand = UnityEngine.Random.Range(-1f, 1f);
			// rand times (-15 - 1) / 2 = -8 shifts the stop point by up to 8 degrees either way
			// from the sector's center.
			var randomOffsetInSector = rand * (sectorAngleStep - 1)/2;
			return centerAngle + randomOffsetInSector;
		}
	}
}
