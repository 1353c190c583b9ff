/*
 * Melee weapon view for the weapon interface. On wake it swaps its serialized animator controller
 * for the asset-bundle copy of the same name. Use builds a step sequence that picks a random
 * attack, turns the owner toward the target on a 45-degree grid and plays the shot animation. Its
 * last step waits while _waitShotAnimationEnd is set, and only EndShot clears that flag. StartShot
 * raises OnShotCallback, which WeaponManager subscribes to for its at-use effects.
 */
using Evrino.MadDogs;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Tactical;
using UnityEngine;
using System;

namespace Game.Tactical.View
{
    public class MeleeWeapon : MonoBehaviour, IWeapon
    {
        private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(MeleeWeapon));

        [SerializeField] protected RuntimeAnimatorController _controller;

        public DamageType _weaponType;
        public Renderer render;
       
        public int attackLayer;
        public int idleLayer;
        [SerializeField] protected Vector3 _pivotOffset;
        [SerializeField] protected Vector3 _pivotRotation;

        protected bool isShooting;
        protected bool _waitShotAnimationEnd;
        /// <summary>
        /// Number of attack variants: GenerateRandomAttack picks an index from 0 to countAttack-1,
        /// for example 0, 1 or 2 for a count of 3. The index is cast straight to AttackType, so the
        /// variants follow that enum's order.
        /// </summary>
        public int countAttack;
        public string attackAimNode = "Base Layer.Idles.Weapon.Fight.Attack.Combo_front_1";
        public string idleNode = "Base Layer.Idles.Idle";
        protected int randomAttack;

        public event Action<ICharacter> OnShotCallback;

        protected bool _isVisible = true;

        public RuntimeAnimatorController controller => _controller;
        public Vector3 pivotOffset => _pivotOffset;
        public Vector3 pivotRotation => _pivotRotation;

        public string prefabName { get; set; }

        public string WeponTemplateId { get; set; }

        public bool UseShootingSpread { get; protected set; }
        public ICharacter owner { get; set; }
        public bool IsReloadeble { get; set; }
        public DamageType damageType => _weaponType;
        public Transform Aim => transform;
        public string AttackAimNode => attackAimNode;
        public int AttackLayer => attackLayer;
        public string IdleNode => idleNode;
        public int IdleLayer => idleLayer;

        protected virtual void Awake()
        {
            if (_controller != null)
            {
                // The controller is looked up by name in the asset bundles. If the loaded object
                // is not a RuntimeAnimatorController, the serialized reference is kept.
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
            UseShootingSpread = false;
        }
        /// <summary>
        /// The steps capture angle and targetOrthoPos in closures. The facing angle is therefore
        /// computed from the owner's position when the step runs, not when the sequence is built.
        /// </summary>
        public virtual SequenceOfAction Use(Vector3 targetUnitPos)
        {
            var list = new SequenceOfAction();

            var angle = 0f;
            var targetOrthoPos = TileMath.UnitToOrtho(targetUnitPos);

            list.Add(() =>
            {
                GenerateRandomAttack();
                return SequenceOfAction.ActionStatus.Next;
            });

            list.Add(() =>
            {
                angle = TileMath.GetSideAngle(owner.orthoPosition, targetOrthoPos, TileMath.Forward);
                _waitShotAnimationEnd = false;
                // The angle is snapped to a 45-degree grid by SnapNumber, and the step's status
                // comes from Rotate.
                return owner.characterAnimation.movement.Rotate(angle.SnapNumber(45f));
            });

            list.Add(() =>
            {
                // The flag is set before the animation starts, so an EndShot that arrives during
                // PlayShotAnimation is not overwritten afterwards.
                _waitShotAnimationEnd = true;
                owner.characterAnimation.PlayShotAnimation(GetAttackType());

                return SequenceOfAction.ActionStatus.Next;
            });

            // Keeps the sequence here until EndShot clears the flag.
            list.Add(SequenceOfAction.While(() => _waitShotAnimationEnd));

            return list;
        }
        public void StartShot()
        {
            Vector3 dir = GetTransform().forward;
            dir.y = 0;
            
            // Forwards the shot to subscribers with the owner, for example WeaponManager.OnShot,
            // which runs pending at-use effects.
            if (OnShotCallback != null)
                OnShotCallback(owner);
        }
        protected void OnShotCallbackHandler()
        {
            if (OnShotCallback != null)
                OnShotCallback(owner);
        }
        public void EndShot()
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

        /// <summary>
        /// Only toggles the renderer, so the object stays active; Enable deactivates the whole
        /// GameObject instead.
        /// </summary>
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

        /// <summary>
        /// Casts the index stored by GenerateRandomAttack. Until that runs, randomAttack is 0, so
        /// the first AttackType value is used.
        /// </summary>
        public AttackType GetAttackType()
        {
            return (AttackType)randomAttack;
        }

        public void GenerateRandomAttack()
        {
            randomAttack = UnityEngine.Random.Range(0, countAttack);
        }

        public void Ejection()
        {
        }
    }
}
