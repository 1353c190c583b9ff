/*
 * Drives the view side of one tactical unit. Awake collects its animation, weapon, ability,
 * ragdoll and body-holder components, and all position and movement queries go to
 * characterAnimation.movement. Hit and Flinch write animator parameters, turn the body and tween
 * an emission colour through a MaterialPropertyBlock. Death and movement come back as
 * SequenceOfAction steps for a caller to run. MoveByPath's first step sets IsBusy, and each
 * movement completion, subscribed in Start, clears it, increments ActionCount and raises
 * OnActionCompleteCallback.
 */
using System.Collections.Generic;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Assets.Scripts.Game.Tactical.Controls;
using Evrino.MadDogs;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI;
using DG.Tweening;
using DG.Tweening.Core;
using Assets.Core;
using Assets.Plugins.Logs;
namespace Game.Tactical.View
{
    /// <summary>
    /// Unity adds these components automatically, and Awake fetches them with GetComponent.
    /// AbilityManager is not in the list, so abilities may be null.
    /// </summary>
    [RequireComponent(typeof(BodyHolders))]
    [RequireComponent(typeof(WeaponManager))]
    [RequireComponent(typeof(CharacterAnimation))]
    [RequireComponent(typeof(RagDoll))]
    public class Character : DynamicObject, ICharacter
    {
        static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(Character));

        // CONST Duration Animation and Action
        public const float DESTROY_TIME = 3.0f; // seconds
        private RagDoll _ragdoll;

        [SerializeField]
        UnityEngine.Collider BulletCollider;

        /// <summary>
        /// Kept so that a new hit can complete the previous flash before starting another.
        /// </summary>
        private Tween tweenAnimHitColor;
        /// <summary>
        /// Peak emission colour of the hit flash; UpdateHitColor writes it into "_ColorEmission".
        /// </summary>
        Color COLOR_HIT = new Color(0.9f, 0, 0, 1);

        /// <summary>
        /// Raised from OnActionComplete with this character as the argument.
        /// </summary>
        public event OnActionCompleteEvent OnActionCompleteCallback;


        SkinnedMeshRenderer ICharacter.Renderer
        {
            // Gives null when Render is not a SkinnedMeshRenderer.
            get { return Render as SkinnedMeshRenderer; }
        }

        /// <summary>
        /// Set by the first step of MoveByPath and cleared in OnActionComplete.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// IsFrozen skips the hit animation and turn in Hit and blocks Flinch. IsStanned only
        /// blocks Flinch.
        /// </summary>
        public bool IsFrozen { get; set; }
        public bool IsStanned { get; set; }
        
        //Заблокировать передвижение на это поле при атаке в пути
        public bool IsLockMovement { get; set; }

        public ICharacter MyTarget { get; set; }

        public BodyHolders holders { get; protected set; }

        public CharacterAnimation characterAnimation { get; protected set; }

        public WeaponManager weapons { get; set; }

        public Vector3 StartSpawnPosition { get; set; }

        /// <summary>
        /// Reset in StartTurn and incremented once per OnActionComplete.
        /// </summary>
        public int ActionCount { get; set; }

        public Transform FakeShadow { get; set; }

        /// <summary>
        /// Write-only; does nothing when no collider is assigned.
        /// </summary>
        public bool EnableBulletCollider{
            set {
                if (BulletCollider != null) BulletCollider.enabled = value;
            }
        }

        /// <summary>
        /// No position is stored on Character itself; these properties read and write the movement
        /// component.
        /// </summary>
        public override Vector3 orthoPosition
        {
            get { return characterAnimation.movement.orthoPosition; }
            protected set { characterAnimation.movement.orthoPosition = value; }
        }

        public Vector3 prevOrthoPosition
        {
            get { return characterAnimation.movement.prevOrthoPosition; }
            protected set { characterAnimation.movement.prevOrthoPosition = value; }
        }

        public Vector3 targetOrthoPosition
        {
            get { return characterAnimation.movement.targetOrthoPosition; }
            set { characterAnimation.movement.targetOrthoPosition = value; }
        }

        public override bool IsMoving
        {
            get { return characterAnimation.movement.IsMoving; }
        }

        /// <summary>
        /// Needs a SkinnedMeshRenderer in the children, because the material and outline defaults
        /// are read from it. _block starts from the renderer's current block, so later colour
        /// writes keep its other properties.
        /// </summary>
        protected override void Awake()
        {
            Render = GetComponentInChildren<SkinnedMeshRenderer>();
            characterAnimation = GetComponent<CharacterAnimation>();
            abilities = GetComponent<AbilityManager>();
            weapons = GetComponent<WeaponManager>();
            _ragdoll = GetComponent<RagDoll>();
            cacheInfo = new EntityInfoBuffer();
            _mainMaterial = Render.sharedMaterial;
            _defaultOutlineWidth = _mainMaterial.GetFloat("_OutlineWidth");
            _defaultOutlineColor = _mainMaterial.GetColor("_OutlineColor");
            holders = GetComponent<BodyHolders>();
            _block = new MaterialPropertyBlock();
            Render.GetPropertyBlock(_block);
            TurnCount = 0;
            ActionCount = 0;
        }

        // Use this for initialization
        void Start()
        {
            // Every movement completion is counted as an action completion.
            characterAnimation.movement.OnMovementCompleteCallback += OnActionComplete;
        }

        #region Hit Damage
        /// <summary>
        /// To immediatly face at the attacker without playing Flinch animation
        /// </summary>
        /// <param name="fromOrtho">Attacker position</param>
        /// <param name="damageType"></param>
        /// <param name="attackType"></param>
        public void Hit(Vector3 fromOrtho, DamageType damageType, AttackType attackType)
        {
            // When frozen, the animation and turn are skipped, but blood and the flash still
            // happen. A Trap hit only switches the idle to the Trap pose. Other types turn the
            // body to face the attacker and pass that absolute yaw to the hit animation. The yaw
            // is 0 when the attacker stands on the same tile.
            if (!IsFrozen)
                switch (damageType)
                {
                    case DamageType.Trap:
                        characterAnimation.PlayIdle(damageType);
                        break;
                    default:
                        characterAnimation.SetDamageTypeAnimation(damageType, attackType);
                        float angle = 0;

                        if (fromOrtho == orthoPosition)
                        {
                            angle = 0;
                        }
                        else
                        {
                            angle = TurnImmediately(fromOrtho);
                        }

                        characterAnimation.PlayHitAnimation(angle);
                        break;
                }

            // Blood is placed using the side angle from this unit towards the attacker.
            DecalManager.Instance.AddBlood(transform, TileMath.GetSideAngle(orthoPosition, fromOrtho, TileMath.Forward));

            // Completing the running tween snaps it to its end, so flashes never stack.
            if (tweenAnimHitColor != null) { tweenAnimHitColor.Complete(); }
            
            // The getter always returns black, so each flash runs black to COLOR_HIT in 0.2 s and
            // yoyos back, 0.4 s in total.
            tweenAnimHitColor = DOTween.To((DOGetter<Color>)(() => Color.black), UpdateHitColor, COLOR_HIT, 0.2f).SetLoops(2, LoopType.Yoyo);
        }

        void OnHitComplete()
        {

        }

        /// <summary>
        /// Queued rotate events for this Id are discarded so that none later overrides this snap.
        /// The side angle goes through TileMath.SnapNumber with a 45° step, is applied as local yaw
        /// and is returned.
        /// </summary>
        public float TurnImmediately(Vector3 fromOrtho)
        {
            TacticalViewInstance.Instance.EventsQueue.DiscardEvents(typeof(InternalRotateEntityEvent), this.Id.ToString());
            float angle = TileMath.SnapNumber(TileMath.GetSideAngle(orthoPosition, fromOrtho, TileMath.Forward), 45f);
            transform.localRotation = Quaternion.Euler(0, angle, 0);
            return angle;
        }

        /// <summary>
        /// Melee snaps the body to face the attacker and animates at angle 0. Other damage keeps
        /// the facing and passes the signed turn still needed, or 0 when rotateToAttaker is false.
        /// The bullet collider stays off until StopFlinch.
        /// </summary>
        public void Flinch(Vector3 fromOrtho, DamageType damageType, AttackType attackType, bool rotateToAttaker=true)
        {
			if (IsFrozen || IsStanned) {
                return;
            }
            EnableBulletCollider = false;
            float angle = TileMath.GetSideAngle(orthoPosition, fromOrtho, TileMath.Forward);
            characterAnimation.SetDamageTypeAnimation(damageType, attackType);
            if(damageType == DamageType.Melee){
                // IMMIDIATLY FLINCH
                transform.localRotation = Quaternion.Euler(0, angle, 0);
                characterAnimation.PlayFlinchAnimation(0);
            }else{
                // eulerAngles.y lies in [0,360) and is mapped to (-180,180], so 270 becomes -90.
                // DeltaAngle(-90, 90) then gives 180.
                float yAngle = (transform.eulerAngles).y;
                yAngle = (yAngle > 180f) ? yAngle - 360f : yAngle;
                characterAnimation.PlayFlinchAnimation((!rotateToAttaker) ? 0 : Mathf.DeltaAngle(yAngle, angle));
            }
        }

        /// <summary>
        /// Re-enables the collider that Flinch turned off and clears the flinch bool.
        /// </summary>
        public void StopFlinch(){
            EnableBulletCollider = true;
            characterAnimation.StopFlinchAnimation();
        }


        /// <summary>
        /// Writing through the property block changes only this renderer, not the shared material.
        /// </summary>
        private void UpdateHitColor(Color value)
        {
            _block.SetColor("_ColorEmission", value);
            Render.SetPropertyBlock(_block);
        }
        #endregion
        #region Dead & Visible

        /// <summary>
        /// IsDead is checked when the sequence is built. An already dead unit gets an empty
        /// sequence; otherwise a single step calls Die when it runs.
        /// </summary>
        public override SequenceOfAction Death(Vector3 vAttak)
        {
            Log.Debug("Death IsDead=" + IsDead + " id=" + Id);

            if (IsDead) { return new SequenceOfAction(); }
            var sequenceOfAction = new SequenceOfAction();
            sequenceOfAction.Add(() =>
            {
                Die(vAttak);
                return SequenceOfAction.ActionStatus.Next;
            });
            return sequenceOfAction;
        }

        /// <summary>
        /// Отобразить эффект смерти
        /// </summary>
        /// <param name="vAttak"></param>
        public override void Die(Vector3 vAttak)
        {
            // Visible is forced on before the weapon is hidden. Visible's setter also shows the
            // current weapon, so the later VisibilityWeapon(false) must come after it.
            Log.Debug("Die " + Id + " vAttak " + vAttak);
            IsDead = true;

            Visible = true;

            EnableBulletCollider = false;

            characterAnimation.PlayDieAnimation();

            HUD.AddFloatValue(
                TacticalViewInstance.Instance.hudManager.CreateFloatElement(IconType.Death, string.Empty, Color.white, Color.red, 24));

            HUD.SetLife(0);

            HUD.LifeBarVisible(false);

            HUD.buff.IsVisible = false; // change charv by buff element

            HUD.SetDefence(0); // reset bar , if defence up to move/attack abilities

            weapons.VisibilityWeapon(false);

            // Receiver and shadow go after 1.5 s, before the body goes at DESTROY_TIME.
            if (receiver != null) Destroy(receiver.gameObject, 1.5f);
            if (shadowProjector != null) Destroy(shadowProjector.gameObject, 1.5f);  //shadow

            Destroy(gameObject, DESTROY_TIME); //рэгдолл удаляется
            // The ragdoll gets a velocity-change impulse of vAttak at the head bone.
            if (_ragdoll != null)
            {
                _ragdoll.Enable = true;
                _ragdoll.AddForce(vAttak, ForceMode.VelocityChange, HumanBodyBones.Head);
            }
        }
        #endregion
        #region Actions

        public override void OnActionComplete()
        {
            // подтверждение, что action Character завершен
            IsBusy = false;
            // Counted on every completion, including movements started outside MoveByPath.
            ActionCount++;
            if (OnActionCompleteCallback != null)
            {
                OnActionCompleteCallback(this);
            }
        }

        /// <summary>
        /// Starts at 0 in Awake and only grows in StartTurn.
        /// </summary>
        public int TurnCount { get; protected set; }  // Счетчик итераций хода за игру!

        /// <summary>
        /// Новый ход для Character
        /// </summary>
        public void StartTurn()
        {
            // Clears the per-turn state, then activates operative abilities, which requires
            // abilities to be set.
            ActionCount = 0;
            TurnCount++;
            MyTarget = null;
            abilities.ActivateOperativeAbility();
        }

        /// <summary>
        /// Окончание хода для Character
        /// </summary>
        public void EndTurn()
        {
            abilities.DeactivatedOperativeAbility();
        }
        #endregion
        #region animation Movement

        #region Move
        /// <summary>
        /// A dead unit gets an empty sequence. Otherwise the busy flag is raised first and the
        /// animation component's movement steps follow; IsBusy is cleared later by
        /// OnActionComplete.
        /// </summary>
        public SequenceOfAction MoveByPath(List<Point> path, Vector3 nearEnemyOrthoPos)
        {
            if (IsDead) {
                return new SequenceOfAction();
            }

            var sequence = new SequenceOfAction();
            sequence.Add(() =>
            {
                IsBusy = true;
                return SequenceOfAction.ActionStatus.Next;
            });
            
            var actions = characterAnimation.MoveByPath(path, nearEnemyOrthoPos);

            sequence.AddRange(actions);

            return sequence;
        }

        public override Vector3 GetLocalPosition()
        {
            return characterAnimation.movement.GetLocalPosition();
        }

        public override void SetLocalPosition(Vector3 pos, bool first = false)
        {
            characterAnimation.movement.SetLocalPosition(pos, first);
        }

        public override void SetPositionOrtho(Vector3 ortho, bool first = false)
        {
			characterAnimation.movement.SetPositionOrtho(ortho, first);
        }
        #endregion
        #region Turn

        public SequenceOfAction.ActionStatus TurnInPlace(float angle)
        {
            // A dead unit reports Next so the caller's sequence moves on instead of waiting on a
            // rotation.
            if (IsDead)
            {
                return SequenceOfAction.ActionStatus.Next;
            }
            return characterAnimation.movement.Rotate(angle);
        }

        #endregion
        #endregion

        #region Visible
        public override bool Visible
        {
            get { return _isVisible; }
            // Toggles the renderer, the HUD and the current weapon together.
            set
            {
                _isVisible = value;
                Render.enabled = value;
                HUD.Visible = value;
                if (weapons.CurrentWeapon != null)
                {
                    weapons.CurrentWeapon.Visible = value;
                }
            }
        }

        #endregion
        #region Mesh

        /// <summary>
        /// Bakes only when a weapon is held and the animator is in that weapon's idle state.
        /// Otherwise the previous mesh, or null, is left as it is. The Mesh object is reused across
        /// bakes.
        /// </summary>
        public void SnapMesh()
        {
           
            if (weapons.CurrentWeapon == null)
            {
                return;
            }
            if (!characterAnimation.animator.IsState(
                weapons.CurrentWeapon.IdleNode,
                weapons.CurrentWeapon.IdleLayer,
                true))
            {
                return;
            }

            if (_ghostMesh == null)
            {
                _ghostMesh = new Mesh();
            }
            ((Render as SkinnedMeshRenderer)).BakeMesh(_ghostMesh);
        }
        protected Mesh _ghostMesh;
        public Mesh GhostMesh
        {
            // Can still return null when SnapMesh's conditions are not met.
            get { if (_ghostMesh == null) SnapMesh();  return _ghostMesh; }
        }
        #endregion

        #region abilities

        public override SequenceOfAction UseAbility(EventWrapper e)
        {
            return abilities.Use(e);
        }
        #endregion
        protected override void UpdateHUD()
        {
            // Bars are filled from cacheInfo percentages, effects are derived from its data, and
            // then a UI event is raised with this character.
            HUD.SetLife(cacheInfo.GetHPPercent());
            HUD.SetDefence(cacheInfo.GetArmorPercent());                        
            
            EffectsState effectsState = UiEffectsHelper.GetCharacterEffectsState(cacheInfo.data);
            HUD.ShowEffects(effectsState);
            UiManager.RaiseUiEvent(new UiBattleUpdateHudEvent(this));
        }

        public void UpdateStatusEffect()
        {
            // Only the prioritized status is passed on to the HUD buffs.
            var prioritizedStatus = UiEffectsHelper.GetPrioritizedEffectStatus(cacheInfo.data);
            HUD.AddBuffs(prioritizedStatus);
        }

        public override Transform TargetAim
        {
            // Attacks aim at the chest holder.
            get { return holders.Chest; }
        }
    }
}
