/*
 * Keeps a machine gun's muzzle effect and shot trace attached to the muzzle holder while it fires.
 * StartShot sets the shooting flag, shows the muzzle, spawns a trace and takes a shell from the
 * pool. Update then moves the muzzle and trace to the holder each frame until EndShot stops the
 * muzzle and clears the flags.
 */
#region

using UnityEngine;

#endregion

namespace Game.Tactical.View
{
	public class MachineGun : RangeWeapon
	{
		protected float shotTime;

		protected Transform trail;
		protected bool isSingleShot;
		protected bool _waitShotStart;

		public float rate = 5f;

		protected override void Awake()
		{
			base.Awake ();
			UseShootingSpread = true;
		}

		public override SequenceOfAction Use(Vector3 targetOrthoPos)
		{
			var seq = new SequenceOfAction();
			return seq;
		}

		public override void EndShot()
		{
			_waitShotAnimationEnd = false;
			isShooting = false;
			if(muzzle != null)
				muzzle.Stop();
		}

		public override void StartShot()
		{
			isShooting = true;
			_waitShotStart = false;
			shotTime = 0f;
			
			if (muzzle != null)
				muzzle.gameObject.SetActive(true);
			
			if (Trail != null)
			{
				trail = AddTrace(Trail, muzzleHolder, false).transform;
			}
			
			if (shellPref != null)
				Pool.GetItem(shellPref.name, muzzleHolder.position, muzzleHolder.rotation);
		}

		void OnShot(IDynamicObject target)
		{
			if (muzzle != null) 
			{
				muzzle.transform.position = muzzleHolder.position;
				muzzle.transform.rotation = muzzleHolder.rotation;	
				muzzle.Initialize ();
			}
			// After a shot, shooting stays on unless isSingleShot is set, so a single-shot gun
			// stops tracking the muzzle.
			isShooting = !isSingleShot;
			OnShotCallbackHandler();
		}

		protected override void Update()
		{
			if (isShooting)
			{
				shotTime += Time.deltaTime;

				// With rate 5, the timer wraps back to zero once it passes 0.2 seconds.
				if (shotTime > (1f / rate))
				{
					shotTime = 0f;
				}

				if (muzzle != null)
				{
					muzzle.transform.position = muzzleHolder.position;
					muzzle.transform.rotation = muzzleHolder.rotation;
				}
				if (trail != null)
				{
					trail.position = muzzleHolder.position;
					trail.rotation = muzzleHolder.rotation;
				}
			}
			
		}

	}
}
