/*
 * Ranged weapon view. When UiManager.CheckForCity returns false, Awake spawns a muzzle-flash
 * instance and prepares pools for shell casings and trails; in every case it swaps in the
 * asset-bundle copy of its animator controller. Use builds a step sequence that waits out any hit
 * animation, turns toward the target, aims the torso and plays the shot animation. It then waits
 * for EndShot, ends the attack and returns the torso to idle. StartShot places the flash, fires a
 * trail and raises OnShotCallback, and Ejection takes a shell from the pool.
 */
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Tactical;
using UnityEngine;

namespace Game.Tactical.View
{
    public class RangeWeapon : MonoBehaviour, IWeapon
    {
        private static readonly Evrino.MadDogs.ILog Log = UnityLogManager.Default.GetLogger(typeof(RangeWeapon));

        [SerializeField] protected RuntimeAnimatorController _controller;
        /// <summary>
        /// Flashes and trails start from muzzleHolder. Aim also returns it, so the aiming rotation
        /// in Use is computed for this transform.
        /// </summary>
        public Transform muzzleHolder;
        public Transform shellHolder;
        public MuzzleWeapon muzzlePref;
        public GameObject shellPref;
        /// <summary>
        /// Instance created from muzzlePref in Awake. It stays null in the city or without a
        /// prefab, and StartShot then skips the flash.
        /// </summary>
        protected MuzzleWeapon muzzle;
        public DamageType attackType = DamageType.SingleHit;
        public bool isReloadeble = true;
        public GameObject Trail;

        [SerializeField] protected Vector3 _pivotOffset;
        [SerializeField] protected Vector3 _pivotRotation;

        public Renderer render;
        protected bool _waitShotAnimationEnd;
        protected bool isShooting;
        public int attackLayer;
        public int idleLayer;

        protected bool isFromRaid;
        public string attackAimNode = "Base Layer.Idles.Weapon.Shot.AIM";
        public string idleNode = "Base Layer.Idles.Idle";
        
        protected bool _isVisible = true;
        /// <summary>
        /// Always 0 here because GenerateRandomAttack resets it, so ranged attacks play the zero
        /// AttackType value.
        /// </summary>
        private int randomAttack;

        public event System.Action<ICharacter> OnShotCallback;

        public RuntimeAnimatorController controller => _controller;
        public Vector3 pivotOffset => _pivotOffset;
        public Vector3 pivotRotation => _pivotRotation;

        public DamageType damageType => attackType;

        public string prefabName { get; set; }
        public Transform Aim => muzzleHolder;

        public string WeponTemplateId { get; set; }
        public bool UseShootingSpread { get; protected set; }
        public ICharacter owner { get; set; }
        public bool IsReloadeble { get { return isReloadeble; }
                                   set { isReloadeble = value; } }

        public string AttackAimNode => attackAimNode;
        public int AttackLayer => attackLayer;
        public string IdleNode => idleNode;
        public int IdleLayer => idleLayer;

        protected virtual void Awake()
        {
            UseShootingSpread = false;

            if (!Assets.Scripts.Game.UI.UiManager.CheckForCity())
            {
                if (muzzlePref != null)
                {
                    // The flash is created once at the holder's pose without a parent. StartShot
                    // moves it back to the holder before every shot.
                    var muz = Instantiate(muzzlePref.gameObject, muzzleHolder.position, muzzleHolder.rotation) as GameObject;
                    muzzle = muz.GetComponent<MuzzleWeapon>();
                }

                if (shellPref != null)
                {
                    // Ejection and AddTrace later fetch items from the pool by prefab name, so
                    // these pools are prepared and warmed up here, before any shot.
                    Pool.CreatePool(shellPref, 3, EmptyActionType.create);
                    WarmUp.Up(shellPref);
                }
                if (this.Trail != null)
                {
                    Pool.CreatePool(this.Trail, 3, EmptyActionType.create);
                    WarmUp.Up(this.Trail);
                }
            }

            if (_controller != null)
            {
                // Same controller swap as the melee weapon: if the loaded object is not a
                // RuntimeAnimatorController, the serialized one is kept.
                var resController = AssetBundlesManager.LoadAsset(_controller.name);
                if (resController as RuntimeAnimatorController != null)
                {
                    _controller = resController as RuntimeAnimatorController;
                }
            }
            else
            {
                Log.Error("Controller not found! weapon=" + gameObject.name);
            }
        }

        /// <summary>
        /// Unlike the melee version, this one computes and snaps the angle inside the same step.
        /// The turn runs as a separate step that reads the captured angle.
        /// </summary>
        public virtual SequenceOfAction Use(Vector3 targetUnitPos)
        {
            var list = new SequenceOfAction();

            // The attack starts only after any hit-reaction animation on the owner has stopped
            // playing.
            list.Add(SequenceOfAction.While(() => owner.characterAnimation.IsHitAnimationPlay));

            var angle = 0f;
            var targetOrthoPos = TileMath.UnitToOrtho(targetUnitPos);

            list.Add(() =>
            {
                GenerateRandomAttack();
                angle = TileMath.SnapNumber(TileMath.GetSideAngle(owner.orthoPosition, targetOrthoPos, TileMath.Forward), 45f);
                _waitShotAnimationEnd = false;
                return SequenceOfAction.ActionStatus.Next;
            });

            list.Add(() => owner.characterAnimation.movement.Rotate(angle));

            var aimingRotation = Quaternion.identity;

            list.Add(() =>
            {
                // Plays the aim node on attackLayer and computes the rotation that points the Aim
                // transform at the target. It then passes the returned states back to
                // SetAnimationState. The rotation is stored for the next step.
                var states = owner.characterAnimation.GetCurrentStateAndPlay(attackAimNode, attackLayer);
                aimingRotation = owner.characterAnimation.GetTargetRotation(targetUnitPos, Aim, false);
                owner.characterAnimation.SetAnimationState(states);
                return SequenceOfAction.ActionStatus.Next;
            });

            // aimingRotation is captured by the closure, so this step sees the value assigned in
            // the previous step rather than identity.
            list.Add(() => owner.characterAnimation.AimTo(aimingRotation));

            list.Add(() =>
            {
                owner.characterAnimation.PrepareAttack();
                // The flag is set before PlayShotAnimation, so an EndShot during that call is not
                // lost.
                _waitShotAnimationEnd = true;
                owner.characterAnimation.PlayShotAnimation(GetAttackType());
                Log.Debug("Play shot anim");
                return SequenceOfAction.ActionStatus.Next;
            });

            // Holds the sequence until EndShot clears the flag, which WeaponManager does from its
            // shot-animation-end handler.
            list.Add(SequenceOfAction.While(() => _waitShotAnimationEnd));

            list.Add(() =>
            {
                Log.Debug("End shot anim");
                owner.characterAnimation.EndAttack();
                return SequenceOfAction.ActionStatus.Next;
            });

            list.Add(() => owner.characterAnimation.RotateTorsoToIdle());

            list.Add(() =>
            {
                // Runs after the torso has returned to idle, releasing the torso bone capture as
                // the final step.
                owner.characterAnimation.IsCaptureTorsoBone = false;
                Log.Debug("End");
                return SequenceOfAction.ActionStatus.Next;
            });

            return list;
        }

        /// <summary>
        /// WeaponManager's OnShot hangs off OnShotCallback. An override that skips
        /// OnShotCallbackHandler therefore also skips the manager's at-use effects.
        /// </summary>
        public virtual void StartShot()
        {
            if (!Assets.Scripts.Game.UI.UiManager.CheckForCity())
            {
                if (muzzle != null)
                {
                    // The flash is not a child of the weapon, so it is moved to the holder's
                    // current pose before it is initialized.
                    muzzle.transform.position = muzzleHolder.position;
                    muzzle.transform.rotation = muzzleHolder.rotation;
                    muzzle.Initialize();
                }

                if (this.Trail != null)
                {
                    this.AddTrace(this.Trail, this.muzzleHolder);
                }
            }

            // Raised in the city as well; only the visual effects are skipped there.
            OnShotCallbackHandler();
        }

        public void SetIsFromRaid()
        {
            isFromRaid = true;
        }

        /// <summary>
        /// Takes one casing from the shell pool at the holder's pose. If either the prefab or the
        /// holder is missing, it logs a warning and does nothing.
        /// </summary>
        public void Ejection()
        {
            if (shellPref == null || shellHolder == null)
            {
                Debug.LogWarning("Shell prefab or Shell holder is not set");
                return;
            }

            Pool.GetItem(shellPref.name, shellHolder.position, shellHolder.rotation);
        }
        protected void OnShotCallbackHandler()
        {
            if (OnShotCallback != null)
                OnShotCallback(owner);
        }

        public virtual void EndShot()
        {
            _waitShotAnimationEnd = false;
        }

        public void ShotComplete()
        {
            
        }
        public Transform GetTransform()
        {
            return transform;
        }

        public void Enable(bool value)
        {
            gameObject.SetActive(value);
        }

        public bool Visible
        {
            get { return _isVisible; }

            set
            {
                _isVisible = value;

                if (render != null)
                    render.enabled = value;
            }
        }

        protected virtual void Update()
        {
            
        }

        /// <summary>
        /// Takes a trail from the pool at the holder and raycasts forward up to 1000 units against
        /// the World and Characters layers. It then sets the trail length to the hit distance.
        /// Example: a wall 7.5 units ahead gives 7.5, and no hit leaves the default of 20. Returns
        /// null when the pool yields nothing.
        /// </summary>
        public Trail AddTrace(GameObject prefab, Transform muzzleHolder, bool isMiss = false)
        {
            var direction = muzzleHolder.forward;
            var item = Pool.GetItem(prefab.name, muzzleHolder.position, muzzleHolder.rotation, true);
            if (item == null)
                return null;

            var trail = item.GetComponent<Trail>();
            var distance = 20f;
            RaycastHit hit;
            LayerMask mask = 1 << LayerMask.NameToLayer("World") | 1 << LayerMask.NameToLayer("Characters");

            // For a miss, the Characters layer and another fixed bit are cleared, so the trail
            // runs past characters to the world geometry.
            if (isMiss)
                mask = mask & ~(1 << LayerMask.NameToLayer("Characters") | 16);

            if (Physics.Raycast(muzzleHolder.position, direction, out hit, 1000f, mask))
                distance = hit.distance;

            trail.SetDistance(distance);
            return trail;
        }

        public AttackType GetAttackType()
        {
            return (AttackType)randomAttack;
        }

        /// <summary>
        /// Ranged weapons have a single attack variant, so the index is fixed at 0.
        /// </summary>
        public void GenerateRandomAttack()
        {
            randomAttack = 0;
        }
    }
}
